/*
 * Shows the peer's business schemas, other than "Common", in an MMC result pane with name,
 * description and URN columns, and handles their properties, deletion, enabling and disabling and
 * new-schema creation. FillOrderly and InsertItem build each row so that its MMC item ID, its
 * lParam and its key in resultItems are the same number, and its Tag holds the schema ID.
 * Property, Delete and OnEnableSchema use those values to find the stored schema and the row to
 * redraw or remove. Most operations read GlobalDefinitions.peerInfo.Peer, and Delete also uses the
 * current multi-selection in peerInfo.rdataItems.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Resources;
using System.Collections;
using LansaRel.Core;
using LansaRel.Events;
using LansaRel.Win32.Shell;
using LansaRel.Win32.MMC;
using IDataObject = LansaRel.Win32.Shell.IDataObject;
using static LansaRel.Admin.Component;

namespace LansaRel.Admin
{
	/// <summary>
	/// BusinessClsfResultView
	/// Tag: Business schema id
	/// </summary>
	public class BusinessClsf : ResultView
	{
		public BusinessClsf(IConsole2 console):base(console) {}
		public override void  AddImage()
		{
			// Image index 1 is the enabled-schema icon and index 2 the disabled one; InsertItem,
			// Property and OnEnableSchema pick between them with Enable ? 1 : 2.
			Icon icon1 = new Icon(Core.Environment.Path.Icon + "BusinessSchema.ico");
			// Each icon is registered twice: once as a 16x16 copy, and once as the original handle
			// with the SMALL_ICON flag.
			imgListResult.ImageListSetIcon(new Icon(icon1, 16, 16).Handle, 1);
			imgListResult.ImageListSetIcon(icon1.Handle, ILSIF_LEAVE.SMALL_ICON | 1);
            
			Icon icon2 = new Icon(Core.Environment.Path.Icon + "BusinessSchemaDisable.ico");
			this.imgListResult.ImageListSetIcon(new Icon(icon2, 16, 16).Handle, 2);

			imgListResult.ImageListSetIcon(icon2.Handle, ILSIF_LEAVE.SMALL_ICON | 2);
			
			base.AddImage();
		}

		public override void Show()
		{
			try
			{
				Cursor storeCursor = Cursor.Current;
				Cursor.Current = Cursors.WaitCursor;

				// The three columns are added in this order, and InsertItem fills Columns[0..2] to
				// match: label, description, URN.
				headerCtrl2.InsertColumn(0, LansaRel.Admin.RC.Labels.Name, LansaRel.Win32.RESULTDATAITEM_I.COL_SUBITEMS, 200);
				headerCtrl2.InsertColumn(1, LansaRel.Admin.RC.Labels.Description, LansaRel.Win32.RESULTDATAITEM_I.COL_SUBITEMS, 200);
				headerCtrl2.InsertColumn(2, LansaRel.Admin.RC.Labels.URN, LansaRel.Win32.RESULTDATAITEM_I.COL_SUBITEMS, 200);

				// The item table is emptied before the rows are rebuilt, so rows from an earlier
				// Show do not stay as stale keys.
				resultItems.Clear();

				// With no connected peer, the method returns with the headers added and no rows.
				if (GlobalDefinitions.peerInfo.Peer == null)
					return;

				FillOrderly();

				Cursor.Current = storeCursor;
			}
			catch( System.Exception exA )
			{
				MessageBox.Show( exA.Message, LansaRel.Admin.RC.MainLayout.LansaRel, MessageBoxButtons.OK, MessageBoxIcon.Stop );
			}
			base.Show();
		}
		
		public override void Refresh()
		{
			try
			{
				// The peer's schema collection is reloaded before the base refresh rebuilds the
				// view.
				GlobalDefinitions.peerInfo.Peer.Schemas.Refresh();
				base.Refresh();
			}
			catch( System.Exception exA )
			{
				// On failure, both the MMC rows and the local item table are cleared so that the
				// two stay in step.
				resultData.DeleteAllRsltItems();
				resultItems.Clear();
				MessageBox.Show( exA.Message, LansaRel.Admin.RC.MainLayout.LansaRel, MessageBoxButtons.OK, MessageBoxIcon.Stop );
			}
		}

		public override void Property(IDataObject ido)
		{
			ResultItem item = ((DataObject) ido ).m_ResultData; 
			// The dialog is opened on the schema ID stored in the row's Tag.
			SchemaProp dlg = new SchemaProp((string)item.Tag);
			if( DialogResult.OK == dlg.ShowDialog()) 
			{
				((OriginalType)item.Columns[0]).Value = dlg.schema.Label;
				((OriginalType)item.Columns[1]).Value = dlg.schema.Description;
				((OriginalType)item.Columns[2]).Value = dlg.schema.Urn;
				// The icon follows the edited Enable flag only when the schema is of Business
				// type.
				if( dlg.schema.Type == eSchemaType.Business)
				{
					item.ImageIndex = dlg.schema.Enable? 1:2 ;
				}
				// The row is found again by its lParam, which InsertItem set to the MMC item ID.
				this.resultData.UpdateItem((uint)item.rDataItem.lParam);
			}
			base.Property (ido);
		}

		public override void Delete(IDataObject ido)
		{
			try
			{
				ArrayList itemArray = new ArrayList();
				string sqlMessage = null;
				// When more than one row is selected, the whole selection is deleted and the ido
				// argument is ignored. Otherwise only the row in ido is deleted.
				if(GlobalDefinitions.peerInfo.rdataItems.Count > 1)
				{	
					itemArray.AddRange(GlobalDefinitions.peerInfo.rdataItems);
					sqlMessage = string.Format( LansaRel.Admin.RC.Messages.MultipleItemDeleteConfirm, itemArray.Count);
				}
				else 
				{
					ResultItem item = ((DataObject) ido ).m_ResultData; 
					itemArray.Add(item);
					sqlMessage = string.Format( LansaRel.Admin.RC.Messages.SingleItemDeleteConfirm, item.Columns[0] );
				}
				if (DialogResult.Yes == MessageBox.Show(sqlMessage ,LansaRel.Admin.RC.MainLayout.LansaRel, MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation ))
				{
					// Every schema is deleted only after a single Yes answer covers all of them.
					foreach( ResultItem item in itemArray)
					{
						Cursor storeCursor = Cursor.Current;
						Cursor.Current = Cursors.WaitCursor;
						if(GlobalDefinitions.peerInfo.Peer == null)
							return;
						Schemas schemas = GlobalDefinitions.peerInfo.Peer.Schemas;
						string schemaId = (string)item.Tag;
						Schema schema = schemas.Get(schemaId);
						// The deleted schema's two order positions are read before Remove, because
						// they are needed to close the gap afterwards.
						int dispOrder = (int)schema.DisplayOrder;
						int orderView = (int)schema.ViewByOrder;
						// The schema is removed from the peer, the MMC view, the item table and
						// the selection list, in that order.
						schemas.Remove(schemaId);
						resultData.DeleteItem((uint)item.rDataItem.lParam, 0);
						resultItems.Remove( item.rDataItem.lParam );
						GlobalDefinitions.peerInfo.rdataItems.Remove(item);

						LansaRel.Core.Enumerator schemaEnum = schemas.Enum();
						bool bUpdate = false;
						// Schemas ranked after the deleted one move up by one in each order. For
						// example, if the deleted schema had DisplayOrder 3, schemas at 4 and 5
						// become 3 and 4. A schema is saved only once, even when both of its
						// orders change.
						while( schemaEnum.MoveNext() )
						{
							schema = (Schema)schemaEnum.Current;
							if(schema.ViewByOrder > orderView)
							{
								schema.ViewByOrder-=1;
								bUpdate = true;
							}
							if(schema.DisplayOrder > dispOrder)
							{
								schema.DisplayOrder-=1;
								bUpdate = true;
							}

							if(bUpdate)
								schemas.Update(schema);
							// The flag is reset so that the next schema is saved only when it
							// changed itself.
							bUpdate = false;
						}
						Cursor.Current = storeCursor;
					}
				}
			}
			catch( System.Exception exA )
			{
				MessageBox.Show( exA.Message, LansaRel.Admin.RC.MainLayout.LansaRel, MessageBoxButtons.OK, MessageBoxIcon.Stop );
			}
			base.Delete (ido);
		}

		public override void Command(int cmd, IDataObject ido, bool selected)
		{
			switch( cmd )
			{
				case (int)eCommand.SchemaVieworder :
					OnSetSchemaVieworder();
					break;
				case (int)eCommand.SchemaDisplayOrder:
					OnSetSchemaDisplayOrder(selected);
					break;
				case (int)eCommand.NewBusinessSchema:
					OnNewSchema(selected);
					break;
				// Commands 20 and 21 are the IDs that AddMenuItems gives to the Enable and Disable
				// entries. The boolean tells OnEnableSchema which one was chosen.
				case 20 : // enable schema
				case 21 : // disable schema
					OnEnableSchema(ido,cmd==20);
					break;
				default:
					break;
			}
			base.Command (cmd, ido, selected);
		}
		public override void QueryVerb( ResultItem item )
		{
			base.QueryVerb (item);
			// The Delete verb is enabled only when the edition supports schemas. Refresh is always
			// enabled.
			if( Edition.Support(eFeature.Schema) ) //schema
			{
				this.consVerb.SetVerbState( (uint)MMC_VERB.DELETE, (uint)MMC_BUTTON_STATE.ENABLED, 1); //delete verb
			}
			this.consVerb.SetVerbState( (uint)MMC_VERB.REFRESH, (uint)MMC_BUTTON_STATE.ENABLED, 1); //refresh
		}

		public override void AddMenuItems(IDataObject piDataObject, IContextMenuCallback piCallback, int pInsertionAllowed, bool multiSel)
		{
			// Bit 1 of pInsertionAllowed allows items at the top of the menu. The toggle entry is
			// offered only when fewer than two rows are selected, and it shows the opposite of the
			// schema's current Enable state.
			if ( (pInsertionAllowed & 1) > 0 && GlobalDefinitions.peerInfo.rdataItems.Count < 2 ) 
			{
				Schemas schemas = GlobalDefinitions.peerInfo.Peer.Schemas;
				ResultItem item = ((DataObject) piDataObject ).m_ResultData; 
				Schema schema = schemas.Get((string)item.Tag);
				CONTEXTMENUITEM menuItem;
				if(schema.Enable)
					menuItem = new CONTEXTMENUITEM(RC.Labels.DisableSchema, RC.StatusBarText.DisableSchema, 21);
				else
					menuItem = new CONTEXTMENUITEM(RC.Labels.EnableSchema, RC.StatusBarText.EnableSchema, 20);

				piCallback.AddItem(ref menuItem);
			}
			base.AddMenuItems (piDataObject, piCallback, pInsertionAllowed, multiSel);
		}

		public override void AddMenuScopeItems(bool selectedShow, IContextMenuCallback piCallback, int pInsertionAllowed)
		{
			// Scope-menu entries need both the selected-node flag and the view's privilege. The
			// reduced flag is also what the base class receives.
			selectedShow = selectedShow && this.hasPrivilege;
			if( (pInsertionAllowed & 1) > 0 )
			{
				if(selectedShow && Edition.Support(eFeature.Schema) )
				{
					CONTEXTMENUITEM menuItem = new CONTEXTMENUITEM(RC.Labels.NewBusinessSchema, RC.StatusBarText.NewBusinessSchema, (int)eCommand.NewBusinessSchema);
					piCallback.AddItem(ref menuItem);
					// add seperator
					menuItem = new CONTEXTMENUITEM();
					menuItem.InsertionPointID = (uint)CCM_INSERTIONPOINTID.PRIMARY_TOP;
					menuItem.SpecialFlags =(int)CCM_SPECIAL.SEPARATOR;
					piCallback.AddItem(ref menuItem);

					menuItem = new CONTEXTMENUITEM(RC.Labels.SetSchemaViewOrder, RC.StatusBarText.SetSchemaViewOrder, (int)eCommand.SchemaVieworder);
					piCallback.AddItem(ref menuItem);

					menuItem = new CONTEXTMENUITEM(RC.Labels.SetSchemaDisplayOrder, RC.StatusBarText.SetSchemaDisplayOrder, (int)eCommand.SchemaDisplayOrder);
					piCallback.AddItem(ref menuItem);

				}
			}
			base.AddMenuScopeItems (selectedShow, piCallback, pInsertionAllowed);
		}

		private void InsertItem(Schema schema)
		{
			// The row's text is set to the MMC text callback value, so MMC asks the snap-in for
			// the cell text rather than storing it.
			RESULTDATAITEM rdata = new RESULTDATAITEM();
			rdata.mask = RDI.STR |RDI.PARAM;
			rdata.str = (IntPtr)MMCConstants.MMC_TEXTCALLBACK;
			rdata.nCol = 0;
			rdata.lParam = 0;
			// InsertItem gives back the new itemID. The row is then updated so that its lParam
			// equals that ID, which later UpdateItem and DeleteItem calls use as the row key.
			resultData.InsertItem(ref rdata);
				
			rdata.lParam = (int)(rdata.itemID);
			resultData.SetItem(ref rdata);
			int image = schema.Enable ? 1: 2;
			ResultItem item = new ResultItem(rdata, image);
			item.Columns[0] = new OriginalType(MyTypes.StringType, schema.Label);
			item.Columns[1] = new OriginalType(MyTypes.StringType, schema.Description);
			item.Columns[2] = new OriginalType(MyTypes.StringType, schema.Urn);
			item.Tag = schema.ID ;
			// The item table is keyed by the same itemID, so resultItems.Remove(lParam) in Delete
			// matches it.
			resultItems.Add( rdata.itemID, item);
		}

		private void OnSetSchemaVieworder()
		{
			SchemaViewOrder dlg = new SchemaViewOrder();
			dlg.ShowDialog();
		}

		private void OnSetSchemaDisplayOrder(bool Selected)
		{
			DisplayOrderForm disOrderDlg = new DisplayOrderForm(null);
			if( DialogResult.OK == disOrderDlg.ShowDialog())
			{
				// The view is reloaded only when this node is the one shown.
				if(Selected)
				{
					Refresh();
				}
			}
		}

		private void OnNewSchema(bool Selected)
		{
			try
			{
				if(null == GlobalDefinitions.peerInfo.Peer)
					return;
				SchemaWizard.SchemaWizard dlg = new LansaRel.Admin.SchemaWizard.SchemaWizard();
				dlg.Icon = new Icon(Core.Environment.Path.Icon + "Business.ico");
				dlg.SchemaType = eSchemaType.Business;
				dlg.ShowDialog();
				// When the node is not shown, nothing is added to the pane.
				if(!Selected)
					return;
				Schemas schemas =  GlobalDefinitions.peerInfo.Peer.Schemas;
				LansaRel.Core.Enumerator schemaEnum = schemas.Enum();
				// Only the first Business schema that is not already in the pane and is not
				// "Common" is added, taken to be the one the wizard created. Any exception here is
				// swallowed.
				while( schemaEnum.MoveNext() )
				{
					Schema schema = (Schema)schemaEnum.Current;
					if(schema.Type == eSchemaType.Business &&
						!ResultViewContain(schema.ID) 
						&& schema.ID !="Common" )
					{
						InsertItem(schema);
						break;
					}
				}
			}
			catch(Exception)
			{}
		}

		private void OnEnableSchema(IDataObject ido, bool enable)
		{
			Schemas schemas = GlobalDefinitions.peerInfo.Peer.Schemas;
			ResultItem item = ((DataObject) ido ).m_ResultData; 
			Schema schema = schemas.Get((string)item.Tag);
			schema.Enable = enable;
			schemas.Update(schema);

			item.ImageIndex = enable? 1:2 ;
			this.resultData.UpdateItem((uint)item.rDataItem.lParam);
		}

		/// <summary>
		/// Linear scan over every row's Tag. It returns true on the first row whose schema ID
		/// matches.
		/// </summary>
		private bool ResultViewContain(string schemaId)
		{
			// check if given schama is already in result view

			foreach( int lItem in resultItems.Keys)
			{
				ResultItem item = (ResultItem) resultItems[lItem];
				string resultSchemaId = (string)item.Tag;
				if (resultSchemaId == schemaId)
					return true;
							
			}
			return false;
		}

		private void FillOrderly()
		{
			Schemas schemas = GlobalDefinitions.peerInfo.Peer.Schemas;
			LansaRel.Core.Enumerator schemaEnum = schemas.Enum();

			ArrayList schemaArray = new ArrayList();
			Schema schema;
			while( schemaEnum.MoveNext() )
			{
				schema = (Schema)schemaEnum.Current;
				// "Common" is left out here, as it is in OnNewSchema.
				if( schema.Type == eSchemaType.Business && schema.ID != "Common" )
				{
					schemaArray.Add(schema);
				}
			}

			DisplayOrderComparer dispComparer = new DisplayOrderComparer( ComparisionType.SchemaDisplayOrder );
			// Rows are inserted in the order the DisplayOrderComparer produces, set up for schema
			// display order.
			schemaArray.Sort(dispComparer);
			for(int count = 0; count < schemaArray.Count; count++)
			{
				try
				{
					schema = (Schema) schemaArray[count];
				}
				catch
				{
					// An entry that cannot be cast to Schema is skipped, so the remaining rows
					// still appear.
					continue;
				}
				InsertItem(schema);
			}

		}
	}
}
