/*
 * Shows two fixed rows under a common classification node, the common mapping and the peer's
 * common schema, in a two-column result pane. AddImage registers three icons, at indexes 1 (schema
 * enabled), 2 (schema disabled) and 3 (mapping). Show inserts both rows and gives only the schema
 * row the Tag "Common"; Property and AddMenuItems use this to tell the rows apart. Enabling or
 * disabling writes Schemas.Common back through the peer's Schemas and switches the row icon
 * between 1 and 2.
 */
using System;
using System.IO;
using System.Windows.Forms;
using LansaRel;
using LansaRel.Core;
using LansaRel.Events;
using LansaRel.Rdf;
using LansaRel.Util;
using Schemas = LansaRel.Core.Schemas;
using LansaRel.Win32;
using LansaRel.Win32.MMC;
using LansaRel.Win32.Shell;
using IDataObject = LansaRel.Win32.Shell.IDataObject;
using CMD = LansaRel.Win32.MMC.MMC_VERB;
using LansaRel.Explorer;
using LansaRel.Controls;

namespace LansaRel.Admin
{
	public class CommonClsf : ResultView
	{
		public CommonClsf(IConsole2 console) : base(console)
		{
		}


		public override void AddImage()
		{
			// Each file is set twice: a 16x16 copy at the plain index, and the file's own icon at
			// the index combined with ILSIF_LEAVE.SMALL_ICON.
			System.Drawing.Icon tmpIcon = new System.Drawing.Icon(LansaRel.Core.Environment.Path.Icon + @"CommonSchema.ico");
			imgListResult.ImageListSetIcon(new  System.Drawing.Icon(tmpIcon, 16, 16).Handle , 1 );
			imgListResult.ImageListSetIcon(tmpIcon.Handle ,ILSIF_LEAVE.SMALL_ICON | 1);

			tmpIcon = new System.Drawing.Icon(LansaRel.Core.Environment.Path.Icon + @"CommonSchemaDisable.ico");
			imgListResult.ImageListSetIcon(new  System.Drawing.Icon(tmpIcon, 16, 16).Handle , 2 );
			imgListResult.ImageListSetIcon(tmpIcon.Handle ,ILSIF_LEAVE.SMALL_ICON | 2);

			tmpIcon = new System.Drawing.Icon(LansaRel.Core.Environment.Path.Icon + @"CommonMapping.ico");
			imgListResult.ImageListSetIcon(new  System.Drawing.Icon(tmpIcon, 16, 16).Handle , 3 );
			imgListResult.ImageListSetIcon(tmpIcon.Handle ,ILSIF_LEAVE.SMALL_ICON | 3);


			base.AddImage ();
		}


		public override void Show()
		{
			try
			{

				Cursor oldCursor = Cursor.Current;
				Cursor.Current = Cursors.WaitCursor;
				headerCtrl2.InsertColumn ( 0, RC.Labels.Name , 0 , 200 ) ;
				headerCtrl2.InsertColumn ( 1, RC.Labels.Description , 0 , 200 ) ;

				Component.resultItems.Clear();

				// Without a peer, the columns are shown but no rows are inserted, and the method
				// returns before base.Show.
				if(null == GlobalDefinitions.peerInfo.Peer)
					 return;         
  
				this.InsertItem(RC.Labels.CommonMapping, RC.Labels.CommonMappingDescription, 3);
				// The schema row's icon reflects the stored state: 1 when enabled, 2 when
				// disabled.
				this.InsertItem(RC.Labels.CommonSchema, GlobalDefinitions.peerInfo.Peer.Schemas.Common.Description ,GlobalDefinitions.peerInfo.Peer.Schemas.Common.Enable ? 1 :2 );
        Cursor.Current = oldCursor;
	
			}

			catch ( Exception ex )
			{
				System.Windows.Forms.MessageBox.Show ( ex.Message , RC.MainLayout.LansaRel , MessageBoxButtons.OK , MessageBoxIcon.Error);
			}
			base.Show();
		}

		public override void Property(IDataObject ido)
		{
			ResultItem resultItem = ((DataObject)ido).m_ResultData;                        
			// Rows are told apart by their name text; the mapping row opens the mapping editor,
			// the other row opens the schema editor.
			if(((OriginalType)resultItem.Columns[0]).Value.ToString() == RC.Labels.CommonMapping)
			{
				EditCommonProp dlg = new EditCommonProp();
				dlg.ShowDialog();
			}
			else
			{
				// The Tag "Common" selects the schema; on OK the row's description and icon are
				// refreshed from the edited schema, and UpdateItem redraws it.
				SchemaProp dlg = new SchemaProp((string)resultItem.Tag);
				if(dlg.ShowDialog() == DialogResult.OK)
				{
					((OriginalType)resultItem.Columns[1]).Value = dlg.schema.Description;
					resultItem.ImageIndex = dlg.schema.Enable ? 1 : 2;
                    resultData.UpdateItem ( (uint)resultItem.rDataItem.lParam );
				}
			}

			 
			base.Property (ido);

		}


		public override void Command(int cmd, IDataObject ido, bool selected)		
		{
			switch(cmd)
			{
				case (int)MyProgramCommands.Schema_Enable:
					this.OnEnableSchema(ido, true);
					break;
				case (int)MyProgramCommands.Schema_Disable:
					this.OnEnableSchema(ido, false);
					break;

			}
			base.Command (cmd, ido, selected);
		}


		public override void QueryVerb(ResultItem item)
		{
			base.QueryVerb(item);
			consVerb.SetVerbState ( (uint)CMD.REFRESH , (uint)MMC_BUTTON_STATE.ENABLED , 1);
		}


		public override void AddMenuItems(IDataObject piDataObject, IContextMenuCallback piCallback, int pInsertionAllowed,bool multiSel) 
		{
			if ( ( pInsertionAllowed &  (int)CCM.INSERTIONALLOWED_TOP) > 0 )
			{
				ResultItem resultItem = ((DataObject)piDataObject).m_ResultData;                     
				// Only the schema row carries a Tag, so only it gets a menu item, either Disable
				// or Enable depending on the schema's current stored state.
				if(null != resultItem.Tag)
				{
					Schemas schemas = GlobalDefinitions.peerInfo.Peer.Schemas;
					LansaRel.Core.Schema schema = schemas.Get((string)resultItem.Tag);
					CONTEXTMENUITEM menuItemFilter;
					if(schema.Enable)
					{
						menuItemFilter = new CONTEXTMENUITEM( RC.Labels.DisableSchema , RC.StatusBarText.DisableSchema , (int)MyProgramCommands.Schema_Disable );
					}
					else
					{
						menuItemFilter = new CONTEXTMENUITEM( RC.Labels.EnableSchema , RC.StatusBarText.EnableSchema , (int)MyProgramCommands.Schema_Enable );
					}
					piCallback.AddItem ( ref  menuItemFilter ) ;
				}
			}
			base.AddMenuItems(piDataObject,piCallback,pInsertionAllowed,multiSel);		
		}

		private void OnEnableSchema(IDataObject ido, bool enable)
		{
			Schemas schemas = GlobalDefinitions.peerInfo.Peer.Schemas;
			ResultItem resultItem = ((DataObject)ido).m_ResultData;                     
			// Always changes the common schema, the only row that offers these commands.
			LansaRel.Core.Schema schema = GlobalDefinitions.peerInfo.Peer.Schemas.Common;
			schema.Enable = enable;
			schemas.Update(schema);
			resultItem.ImageIndex = enable ? 1 :2;
            resultData.UpdateItem((uint)resultItem.rDataItem.lParam);
		}

		private void InsertItem(string Name, string Description, int imgIdx)
		{
			RESULTDATAITEM resultItem = new  RESULTDATAITEM();
			resultItem.mask =  RDI.STR | RDI.PARAM;  // requested item information
			resultItem.str        = API.LPSTR_TEXTCALLBACK;
			resultItem.nCol       = 0;
			// Set the itemID and retrieve the result pane data
			resultItem.lParam     = 0 ;
			resultData.InsertItem( ref resultItem );
			resultItem.lParam = resultItem.itemID;
			resultData.SetItem (ref resultItem);
			ResultItem resultItemIndex = new ResultItem(resultItem , imgIdx);
			resultItemIndex.Columns[0]	= new OriginalType(MyTypes.StringType , Name ) ;
			resultItemIndex.Columns[1]	= new OriginalType(MyTypes.StringType , Description ) ;
			// This Tag is what Property and AddMenuItems use to recognise the schema row.
			if(Name == RC.Labels.CommonSchema)
				resultItemIndex.Tag = "Common";
			Component.resultItems.Add ( resultItem.itemID , resultItemIndex );
		}
	}
}
