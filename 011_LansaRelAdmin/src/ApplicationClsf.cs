/*
 * Fills an MMC result pane with one row per Application schema of the current peer and keeps a
 * per-extension cache of shell icons for those rows. AddImage builds that cache and the console
 * image slots. Show then looks up each row's slot in the cache, so AddImage must run first against
 * the same schema set. Property and OnNewSchema add to the cache and Refresh clears it.
 * InsertItem, Delete and ResultViewContain keep Component.resultItems in step with the rows MMC
 * holds, keyed by the item ID that MMC assigns.
 */
using System;
using System.IO;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using StdGuidPtr = System.IntPtr;
using OLECHAR = System.Char;
using OLECHAR_PTR = System.IntPtr;

using LansaRel.Core;
using LansaRel.Util;
using Schemas = LansaRel.Core.Schemas;
using LansaRel.Events;
using LansaRel.Win32;
using LansaRel.Win32.MMC;
using LansaRel.Win32.User;
using LansaRel.Win32.Shell;
using IDataObject = LansaRel.Win32.Shell.IDataObject;
using Shell = LansaRel.Win32.Shell;

namespace LansaRel.Admin
{
	public class ApplicationClsf:ResultView
	{
		/// <summary>
		/// Next free image-list slot. Each newly cached extension takes this value and then
		/// increments it, and AddImage resets it to 0.
		/// </summary>
		private int				GlbImageIdx		= 0;
		/// <summary>
		/// Maps an extension string to the IconsInfo holding its large and small icon handles and
		/// its slot. Schemas with no extension use the empty-string key.
		/// </summary>
		private Hashtable		ImgIdxs			= new Hashtable();

		public ApplicationClsf(LansaRel.Win32.MMC.IConsole2 console):base(console)
		{
		}

		/// <summary>
		/// Rebuilds the cache from scratch: slot 0 gets the icon for the empty extension, then each
		/// Application schema's first extension gets the next slot unless it is already cached.
		/// Example: three schemas, where two share an extension and one has none, give slots 0 and
		/// 1, and GlbImageIdx ends at 2.
		/// </summary>
		public override void AddImage()
		{
			if(GlobalDefinitions.peerInfo.Peer == null)return;
			Cursor.Current = Cursors.WaitCursor;
			Schemas			schemas = GlobalDefinitions.peerInfo.Peer.Schemas;
			Enumerator		enm = schemas.Enum();
			GlbImageIdx		= 0;
			ImgIdxs.Clear();
			Schema			schema;
			string			ext		= String.Empty;
			SHFILEINFO		fileInfo= new SHFILEINFO();
			
			int nFlags = (int)(Shell.SHGFI.SMALLICON|Shell.SHGFI.LARGEICON);							

			// The first call's icon goes to the plain slot index and its handle is kept. The
			// second call, with SHELLICONSIZE, stores its icon at the same index combined with
			// ILSIF_LEAVE.SMALL_ICON. Both handles then go into the cache.
			Shell.API.SHGetFileInfo(ext,(int)Shell.FILE_FLAGS.FILE_ATTRIBUTE_NORMAL,ref fileInfo,Marshal.SizeOf(fileInfo),(uint)nFlags);
			imgListResult.ImageListSetIcon(fileInfo.hIcon,GlbImageIdx);
			IntPtr lIcon =	fileInfo.hIcon;
					
			nFlags = (int)(Shell.SHGFI.SMALLICON|Shell.SHGFI.SHELLICONSIZE);

			Shell.API.SHGetFileInfo(ext,(int)Shell.FILE_FLAGS.FILE_ATTRIBUTE_NORMAL,ref fileInfo,Marshal.SizeOf(fileInfo),(uint)nFlags);
			imgListResult.ImageListSetIcon(fileInfo.hIcon,GlbImageIdx|ILSIF_LEAVE.SMALL_ICON);
			ImgIdxs[ext]	= new IconsInfo(lIcon,fileInfo.hIcon,GlbImageIdx);
			GlbImageIdx++;

			while(enm.MoveNext())
			{
				schema = (Schema)enm.Current;
				// Reset on each pass so that a schema with no registered extension falls back to
				// the empty-extension entry in slot 0.
				ext = String.Empty;
				if(schema.Type == eSchemaType.Application)
				{

					// Only the first extension in the list decides the schema's icon.
					ArrayList arrList = GlobalDefinitions.peerInfo.Peer.DocumentsType.GetTypeExtensions(schema.ID);
					if(arrList != null)
						ext = (string)arrList[0];
	
					// An extension that is already cached reuses its slot instead of taking a new
					// one.
					if(!ImgIdxs.Contains(ext))
					{
						Shell.API.SHGetFileInfo(ext,(int)Shell.FILE_FLAGS.FILE_ATTRIBUTE_NORMAL,ref fileInfo,Marshal.SizeOf(fileInfo),(uint)Shell.SHGFI.SMALLICON|(uint)Shell.SHGFI.LARGEICON);
						imgListResult.ImageListSetIcon(fileInfo.hIcon,GlbImageIdx);
						lIcon = fileInfo.hIcon;
                    
						Shell.API.SHGetFileInfo(ext,(int)Shell.FILE_FLAGS.FILE_ATTRIBUTE_NORMAL,ref fileInfo,Marshal.SizeOf(fileInfo),(uint)Shell.SHGFI.SMALLICON|(uint)Shell.SHGFI.SHELLICONSIZE);
						imgListResult.ImageListSetIcon(fileInfo.hIcon,GlbImageIdx | ILSIF_LEAVE.SMALL_ICON);
						ImgIdxs[ext] = new IconsInfo(lIcon,fileInfo.hIcon,GlbImageIdx);
						GlbImageIdx++;
					}
				}

			}
			Cursor.Current = Cursors.Default;
			base.AddImage();
		}

		/// <summary>
		/// Adds the Name, Description and URN columns, clears the tracked rows and inserts one row
		/// per Application schema. The ImgIdxs lookup assumes AddImage has already cached every
		/// extension; a missing key makes the cast yield null, and the .index access then throws.
		/// </summary>
		public override void Show()
		{
			console		= console;
			Cursor c = Cursor.Current;
			Cursor.Current = Cursors.WaitCursor;

			headerCtrl2.InsertColumn(0,RC.Labels.Name,0,200);
			headerCtrl2.InsertColumn(1,RC.Labels.Description,0,200);
			headerCtrl2.InsertColumn(2,RC.Labels.URN,0,200);


			// Cleared before the peer check, so with no peer the pane has its columns but no
			// tracked rows.
			Component.resultItems.Clear();

			
			if(GlobalDefinitions.peerInfo.Peer == null)return;

			Schemas					schemas = GlobalDefinitions.peerInfo.Peer.Schemas;
			Core.Enumerator			enm = schemas.Enum();
			while(enm.MoveNext())
			{
				Schema			schema = (Schema)enm.Current;
				if(schema.Type == eSchemaType.Application)
				{
					int nImageIndex = 0;
					string ext = String.Empty;

					ArrayList arrList = GlobalDefinitions.peerInfo.Peer.DocumentsType.GetTypeExtensions(schema.ID);
					if(arrList != null)
						ext = (string)arrList[0];

					
					nImageIndex = ((IconsInfo)ImgIdxs[ext]).index;

					
					InsertItem(schema,nImageIndex);
				}
			}
			// Restores the cursor captured on entry rather than forcing the default one.
			Cursor.Current = c;
			base.Show();

		}

		#region Events

		/// <summary>
		/// If the schema refresh fails, the pane rows, the tracked items and the icon cache are all
		/// dropped, so nothing is left that refers to the old schema list. The error message is
		/// then shown to the user.
		/// </summary>
		public override void Refresh()
		{
			try
			{
				GlobalDefinitions.peerInfo.Peer.Schemas.Refresh();
				base.Refresh();
			}
			catch(Exception ex)
			{
				resultData.DeleteAllRsltItems();
				Component.resultItems.Clear();
				ImgIdxs.Clear();
				System.Windows.Forms.MessageBox.Show(ex.Message,RC.MainLayout.LansaRel,System.Windows.Forms.MessageBoxButtons.OK,System.Windows.Forms.MessageBoxIcon.Stop);
			}
		}
		/// <summary>
		/// 属性 应用程序信息 编辑
		/// </summary>
		public override void Property(LansaRel.Win32.Shell.IDataObject ido)
		{
			// The row's Tag holds the schema ID stored by InsertItem, which the property dialog
			// loads and edits.
			ResultItem rItem = ((DataObject)ido).m_ResultData;
			SchemaProp sp = new SchemaProp(((string)rItem.Tag));
			if(sp.ShowDialog() == DialogResult.OK)
			{
				// The columns are rewritten from the dialog's schema, so the row shows the edits
				// once UpdateItem redraws it.
				rItem.Columns[0] = new OriginalType(MyTypes.StringType,sp.schema.Label);
				rItem.Columns[1] = new OriginalType(MyTypes.StringType,sp.schema.Description);
				rItem.Columns[2] = new OriginalType(MyTypes.StringType,sp.schema.Urn);
				if(sp.schema.Type == eSchemaType.Application)
				{
					SHFILEINFO		fileInfo= new SHFILEINFO();
					int nImageIndex = rItem.ImageIndex;
					string ext = String.Empty;
					// The extension is built by prefixing a dot to the first entry in the dialog's
					// extension list. With an empty list, ext stays empty.
					if(sp.lstvExtns.Items.Count > 0)ext = "."+sp.lstvExtns.Items[0].Text;
					// A new extension takes the next free image slot, so icons in slots shared
					// with other rows stay intact.
					if(!ImgIdxs.Contains(ext))
					{
                        IconsInfo iInfo = (IconsInfo)ImgIdxs[ext];
						if(iInfo != null)
						{
							if(iInfo.hSmallIcon != IntPtr.Zero)
								LansaRel.Win32.User.API.DestroyIcon(iInfo.hSmallIcon);
							if(iInfo.hLargeIcon != IntPtr.Zero)
								LansaRel.Win32.User.API.DestroyIcon(iInfo.hLargeIcon);
						}

						Shell.API.SHGetFileInfo(ext,(int)Shell.FILE_FLAGS.FILE_ATTRIBUTE_NORMAL,ref fileInfo,Marshal.SizeOf(fileInfo),(uint)Shell.SHGFI.SMALLICON|(uint)Shell.SHGFI.LARGEICON);
						nImageIndex = GlbImageIdx;
						imgListResult.ImageListSetIcon(fileInfo.hIcon,nImageIndex);
						IntPtr lIcon = fileInfo.hIcon;
                    
						Shell.API.SHGetFileInfo(ext,(int)Shell.FILE_FLAGS.FILE_ATTRIBUTE_NORMAL,ref fileInfo,Marshal.SizeOf(fileInfo),(uint)Shell.SHGFI.SMALLICON|(uint)Shell.SHGFI.SHELLICONSIZE);
						imgListResult.ImageListSetIcon(fileInfo.hIcon,nImageIndex | ILSIF_LEAVE.SMALL_ICON);
						ImgIdxs[ext] = new IconsInfo(lIcon,fileInfo.hIcon,nImageIndex);
						// The row is pointed at the new slot before GlbImageIdx moves past it.
						rItem.ImageIndex = nImageIndex;
						GlbImageIdx++;
					}
					else
						rItem.ImageIndex = (int)((IconsInfo)ImgIdxs[ext]).index;
				}
					


				// lParam equals the MMC item ID (see InsertItem), so only this row is redrawn.
				resultData.UpdateItem((uint)rItem.rDataItem.lParam);
			}
			base.Property (ido);
		}
		//删除
		public override void Delete(LansaRel.Win32.Shell.IDataObject ido)
		{
			try
			{
				ArrayList arrList = new ArrayList();
				string message;
				// When several rows are selected, the peer's selection list drives the deletion
				// and the data object is ignored. Otherwise only the row in the data object is
				// deleted.
				if(GlobalDefinitions.peerInfo.rdataItems.Count > 1)
				{
					// Copied into arrList because rdataItems is modified inside the loop below.
					arrList.AddRange(GlobalDefinitions.peerInfo.rdataItems);
					message = string.Format(RC.Messages.MultipleItemDeleteConfirm,arrList.Count);
				}
				else
				{
					ResultItem rItem = ((DataObject)ido).m_ResultData;
					arrList.Add(rItem);
					message = string.Format(RC.Messages.SingleItemDeleteConfirm,rItem.Columns[0]);
				}

				if(DialogResult.Yes == MessageBox.Show(message,RC.MainLayout.LansaRel,MessageBoxButtons.YesNo,MessageBoxIcon.Exclamation))
				{
					foreach(ResultItem rItem in arrList)
					{
						
						Cursor c = Cursor.Current;

						Cursor.Current = Cursors.WaitCursor;

						if(GlobalDefinitions.peerInfo.Peer == null)return;

						// Checked once per item. An exception here or later ends the loop, leaves
						// earlier items deleted, and is reported by the catch below.
						GlobalDefinitions.peerInfo.Peer.Actor.CheckPrivilege(ePrivilege.ManageSchema);
						string schemeId = (string)rItem.Tag;
						// The schema's document-type extensions are removed before the schema
						// itself.
						ArrayList extArray = GlobalDefinitions.peerInfo.Peer.DocumentsType.GetTypeExtensions(schemeId);
						if(extArray != null)
						{
							foreach(string extn in extArray)
								GlobalDefinitions.peerInfo.Peer.DocumentsType.Remove(extn);
						}
						GlobalDefinitions.peerInfo.Peer.Schemas.Remove(schemeId);
						// The row is removed from MMC, from Component.resultItems (keyed by
						// itemID, which equals lParam) and from the selection list, keeping all
						// three in step.
						resultData.DeleteItem((uint)rItem.rDataItem.lParam,0);
						Component.resultItems.Remove(rItem.rDataItem.lParam);
						GlobalDefinitions.peerInfo.rdataItems.Remove(rItem);
						Cursor.Current = c;
					}
				}
			}
			catch(Exception ex)
			{
				MessageBox.Show(ex.Message,RC.MainLayout.LansaRel,MessageBoxButtons.OK,MessageBoxIcon.Stop);
			}
			// Runs whether the user confirmed, declined or an error occurred.
			base.Delete(ido);
		}
		public override void Command(int cmd, LansaRel.Win32.Shell.IDataObject ido, bool selected)
		{
			switch(cmd)
			{
				// 10 is the command ID given to the new-application-schema menu item in
				// AddMenuScopeItems.
				case 10:
					OnNewSchema(selected);
					break;
			}
			base.Command (cmd, ido, selected);
		}
		//右键菜单弹出前决定是否要激活
		public override void QueryVerb(ResultItem item)
		{
			base.QueryVerb (item);
			// Delete and Refresh are enabled for every item after the base call.
			consVerb.SetVerbState(MMCMenuCmd.MMC_VERB_DELETE,MMCConsoleVerbEnum.MMC_VERB_ENABLED_TRUE ,MMCConsoleVerbEnum.TRUE);
			consVerb.SetVerbState(MMCMenuCmd.MMC_VERB_REFRESH,MMCConsoleVerbEnum.MMC_VERB_ENABLED_TRUE ,MMCConsoleVerbEnum.TRUE);
		}

		/// <summary>
		/// Runs the schema wizard for an Application schema. Then, only when Selected is true and a
		/// peer exists, it adds a row for the first Application schema not yet in the pane.
		/// </summary>
		private void OnNewSchema(bool Selected)
		{
			Admin.SchemaWizard.SchemaWizard sw = new LansaRel.Admin.SchemaWizard.SchemaWizard();
			sw.Icon = new Icon(Core.Environment.Path.Icon+"Application.ico");
			sw.SchemaType = eSchemaType.Application;
			sw.ShowDialog();
			
			if(!Selected)return;

			if(GlobalDefinitions.peerInfo.Peer == null)return;

			Schemas					schemas = GlobalDefinitions.peerInfo.Peer.Schemas;
			Core.Enumerator			enm = schemas.Enum();
			while(enm.MoveNext())
			{
				Schema			schema = (Schema)enm.Current;
				if(schema.Type == eSchemaType.Application && !ResultViewContain(schema.ID))
				{
					string ext = String.Empty;

					ArrayList arrList = GlobalDefinitions.peerInfo.Peer.DocumentsType.GetTypeExtensions(schema.ID);
					if(arrList != null)
						ext = (string)arrList[0];
	
					IImageList iimage ;
					// Icons here are set through the console's current result image list rather
					// than imgListResult.
					console.QueryResultImageList(out iimage);

					SHFILEINFO		fileInfo= new SHFILEINFO();
					if(!ImgIdxs.Contains(ext))
					{
						Shell.API.SHGetFileInfo(ext,(int)Shell.FILE_FLAGS.FILE_ATTRIBUTE_NORMAL,ref fileInfo,Marshal.SizeOf(fileInfo),(uint)Shell.SHGFI.SMALLICON|(uint)Shell.SHGFI.LARGEICON);
						iimage.ImageListSetIcon(fileInfo.hIcon,GlbImageIdx);
						IntPtr lIcon = fileInfo.hIcon;
                    
						Shell.API.SHGetFileInfo(ext,(int)Shell.FILE_FLAGS.FILE_ATTRIBUTE_NORMAL,ref fileInfo,Marshal.SizeOf(fileInfo),(uint)Shell.SHGFI.SMALLICON|(uint)Shell.SHGFI.SHELLICONSIZE);
						iimage.ImageListSetIcon(fileInfo.hIcon,GlbImageIdx | ILSIF_LEAVE.SMALL_ICON);

						ImgIdxs[ext] = new IconsInfo(lIcon,fileInfo.hIcon,GlbImageIdx);
						
						// The row is inserted with the new slot before GlbImageIdx advances.
						InsertItem(schema,GlbImageIdx);
						GlbImageIdx++;
					}
					else
					{
						InsertItem(schema,((IconsInfo)ImgIdxs[ext]).index);
					}
					// Only the first unlisted Application schema gets a row in each call.
					break;

				}
			}
		}

		/// <summary>
		/// Scans every tracked row and compares its Tag, which InsertItem sets to the schema ID.
		/// </summary>
		private bool ResultViewContain(string schemaId)
		{
			foreach(int id in Component.resultItems.Keys)
			{
				ResultItem ri =  (ResultItem)(Component.resultItems[id]);

				string tmpSchemaId = ((string)ri.Tag);
				if(tmpSchemaId == schemaId)
					return true;
			}

			return false;
		}
		#endregion

		public override void AddMenuScopeItems(bool selectedShow,IContextMenuCallback piCallback, int pInsertionAllowed)
		{
			// The new-schema item appears only when the node is selected, the user has the
			// privilege and top-level insertion is allowed. The base class receives this narrowed
			// flag.
			selectedShow = selectedShow && hasPrivilege;
			if((pInsertionAllowed & (int)MMCContextMenu.CCM_INSERTIONALLOWED_TOP) > 0)
			{
				if(selectedShow)
				{
					// ID 10 routes back through Command to OnNewSchema.
					CONTEXTMENUITEM ctxtmnuitem = new CONTEXTMENUITEM(RC.Labels.NewApplicationSchema,RC.StatusBarText.NewApplicationSchema,10);
					piCallback.AddItem(ref ctxtmnuitem); 
				}
			}
			base.AddMenuScopeItems (selectedShow, piCallback, pInsertionAllowed);
		}

		private void InsertItem(Schema schema,int imageIndex)
		{
			// MMCCALLBACK makes MMC ask for the display text on demand. MMC fills itm.itemID on
			// insert; lParam is then set to that ID and written back, so the row is found by the
			// same number in MMC and in Component.resultItems.
			RESULTDATAITEM  itm = new RESULTDATAITEM ();//必须重新声明
			itm.mask	= (uint)MMCResultDataMask.RDI_STR|(uint)MMCResultDataMask.RDI_PARAM;
			itm.str		= (IntPtr)MMCResultDataCallback.MMCCALLBACK;
			itm.nCol	= 0;
			itm.lParam	= 0;
									
			resultData.InsertItem(ref itm);

			itm.lParam	= itm.itemID;
			resultData.SetItem(ref itm); 

			ResultItem ri = new ResultItem(itm,imageIndex);
										
			ri.Columns[0] = new OriginalType(MyTypes.StringType,schema.Label);
			ri.Columns[1] = new OriginalType(MyTypes.StringType,schema.Description);
			ri.Columns[2] = new OriginalType(MyTypes.StringType,schema.Urn);

			// The schema ID stored here is what Property, Delete and ResultViewContain read back.
			ri.Tag		= schema.ID;
			Component.resultItems.Add(itm.itemID,ri);
		}

	}
}
