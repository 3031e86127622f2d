/*
 * Shows the peer's system-type schemas in an MMC result pane with name, description and URN
 * columns, all using one icon at image index 0. Show enumerates the schemas and inserts a row for
 * each system schema, with the schema ID in its Tag. Property uses that ID to open the schema
 * dialog and writes the edited label and description back into the row. Refresh reloads the schema
 * list from the peer before the base refresh and empties the pane if that fails.
 */
namespace LansaRel.Admin
{
	using System;
	using System.Drawing;
	using LansaRel.Explorer;
	using LansaRel.Win32.MMC;
	using MMC			= LansaRel.Win32.MMC;
	using Labels	= LansaRel.Admin.RC.Labels;
	using Messages	= LansaRel.Admin.RC.Messages;
	using LansaRel.Controls;
	using LansaRel.Core;
	using LansaRel.Util;
	using Schemas = LansaRel.Core.Schemas;
	using LansaRel.Win32.Shell;
	using System.Windows.Forms;
	using IDataObject = LansaRel.Win32.Shell.IDataObject;

	public class SystemClsf : ResultView
	{
		public SystemClsf(MMC.IConsole2 console) : base(console){}

		#region AddImage()
		public override void AddImage()
		{
			Icon ico = new Icon(LansaRel.Core.Environment.Path.Icon + "FileSchema.ico");
			try
			{
				// A 16x16 copy goes to index 0, which every row uses. Icon errors are ignored, and
				// base.AddImage still runs.
				this.imgListResult.ImageListSetIcon(new Icon(ico, new Size(16,16)).Handle, 0);
				this.imgListResult.ImageListSetIcon(ico.Handle, ILSIF_LEAVE.SMALL_ICON);
			}
			catch{}
			base.AddImage ();
		}
		#endregion

		#region Show()
		public override void Show()
		{
			try
			{
				Cursor.Current = Cursors.WaitCursor;
				headerCtrl2.InsertColumn(0, Labels.Name, LansaRel.Win32.RESULTDATAITEM_I.COL_SUBITEMS,200);
				headerCtrl2.InsertColumn(1, Labels.Description, LansaRel.Win32.RESULTDATAITEM_I.COL_SUBITEMS,200);
				headerCtrl2.InsertColumn(2, Labels.URN, LansaRel.Win32.RESULTDATAITEM_I.COL_SUBITEMS,200);
			
				Component.resultItems.Clear();
				// With no peer the method returns before base.Show, leaving only the columns.
				if (GlobalDefinitions.peerInfo.Peer == null)
				{
					return;
				}
				Schemas schemas = GlobalDefinitions.peerInfo.Peer.Schemas;
				Enumerator schemaEnum = schemas.Enum();
				while (schemaEnum.MoveNext())
				{
					Schema schema = (Schema)schemaEnum.Current;
					// Only system schemas are listed; all others are skipped.
					if (schema.Type == eSchemaType.System)
					{
						InsertItem(schema);
					}
				}
				Cursor.Current = Cursors.Default;
			}
			catch(Exception exc)
			{
				MessageBox.Show(exc.Message, RC.MainLayout.LansaRel, MessageBoxButtons.OK, MessageBoxIcon.Stop);
			}
			base.Show();
		}
		#endregion

		#region Refresh()
		public override void Refresh()
		{
			try
			{
				GlobalDefinitions.peerInfo.Peer.Schemas.Refresh();
				base.Refresh();
			}
			catch(Exception exc)
			{
				// On failure, both the pane and the item map are emptied so no stale rows remain.
				resultData.DeleteAllRsltItems();
				Component.resultItems.Clear();
				MessageBox.Show(exc.Message, RC.MainLayout.LansaRel, MessageBoxButtons.OK, MessageBoxIcon.Stop);
			}
		}
		#endregion

		#region Property
		public override void Property(IDataObject ido)
		{
			ResultItem item = ((DataObject)ido).m_ResultData;
			// Tag holds the schema ID set by InsertItem, cast to string for the dialog.
			SchemaProp dlg = new SchemaProp((string) item.Tag);
			if (dlg.ShowDialog() == DialogResult.OK)
			{
				((OriginalType)item.Columns[0]).Value = dlg.schema.Label;
				((OriginalType)item.Columns[1]).Value = dlg.schema.Description;
				// The columns are updated in place, and the pane redraws the row found by lParam,
				// which InsertItem set to the item ID.
				resultData.UpdateItem((uint)item.rDataItem.lParam);
			}
			base.Property(ido);
		}
		#endregion

		public override void Command(int cmd, IDataObject ido, bool selected)
		{
			base.Command (cmd, ido, selected);
		}
		#region QueryVerb
		public override void QueryVerb(ResultItem item)
		{
			base.QueryVerb (item);
			consVerb.SetVerbState((uint)MMC_VERB.REFRESH, (uint)MMC_BUTTON_STATE.ENABLED, 1);
		}
		#endregion

		#region Private <NotificationHandler>
		private void InsertItem(Schema schema)
		{
			RESULTDATAITEM rsltItem = new RESULTDATAITEM();
			rsltItem.mask= RDI.RDI_STR | RDI.RDI_PARAM;
			rsltItem.str = LansaRel.Win32.Shell.API.LPSTR_TEXTCALLBACK;
			rsltItem.nCol=0;
			rsltItem.lParam = 0;

			resultData.InsertItem(ref rsltItem);
			// itemID exists only after insertion, so a second SetItem copies it into lParam. The
			// same ID keys resultItems.
			rsltItem.lParam = rsltItem.itemID; 
			resultData.SetItem(ref rsltItem);

			int index = 0;
			ResultItem c = new ResultItem(rsltItem, index);
			c.Columns[0] = new OriginalType(MyTypes.StringType, schema.Label);
			c.Columns[1] = new OriginalType(MyTypes.StringType, schema.Description);
			c.Columns[2] = new OriginalType(MyTypes.StringType, schema.Urn);
			c.Tag = schema.ID;

			Component.resultItems.Add(rsltItem.itemID, c);
		}
		#endregion
	}
}
