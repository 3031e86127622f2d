/*
 * Shows the privilege list as an MMC result view. Show adds Name and Description columns, walks
 * the power-of-two ePrivilege values, inserts one row for each value that has a name, then sorts.
 * Row text is supplied on demand through callbacks. Each row's column strings and privilege are
 * kept in a ResultItem stored in Component.resultItems under its MMC item ID. Opening properties
 * on a row casts the data object back to that ResultItem and shows an AccessLevelProperty dialog
 * for the privilege in its Tag.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using LansaRel.Core;
using LansaRel.Win32;

using LansaRel.Win32.MMC;
using LansaRel.Win32.Shell;
using IDataObject = LansaRel.Win32.Shell.IDataObject;

namespace LansaRel.Admin
{
	
	/// <summary>
	/// Holds what the view keeps for one result row: the MMC item record, an image index, a Tag,
	/// and Columns keyed by column number (0 and 1 in Roles), whose values supply the row's text.
	/// </summary>
	public class ResultItem
	{
		public RESULTDATAITEM		rDataItem;
		public object Tag;
		public int ImageIndex;
		public string Comment;
		public string Description;
		public System.Collections.Hashtable Columns=new System.Collections.Hashtable();  
		
			
		public ResultItem (RESULTDATAITEM rDataItem,int ImageIndex)
		{
			this.rDataItem = rDataItem;
			this.ImageIndex = ImageIndex;
		}
		
		public ResultItem (RESULTDATAITEM rDataItem)
		{
			this.rDataItem = rDataItem;
		}

	}


	internal class IconsInfo
	{

		public IntPtr hSmallIcon;
		public IntPtr hLargeIcon;
		public int index;
		public string FileTypeNmae;

		public IconsInfo(IntPtr hs, IntPtr hl, int idx)
		{
			hSmallIcon = hs;
			hLargeIcon = hl;
			index = idx;
		}

		/// <summary>
		/// The finalizer releases both native icon handles, skipping any that are zero, so an
		/// IconsInfo owns the handles passed to its constructor.
		/// </summary>
		~IconsInfo()
		{
			if( hSmallIcon != IntPtr.Zero )
				Win32.User.API.DestroyIcon(hSmallIcon);
			if( hLargeIcon != IntPtr.Zero )
				Win32.User.API.DestroyIcon(hLargeIcon);
		}
	}


	internal class Roles: ResultView
	{
		
		public Roles(IConsole2 console):base(console) {}

		public override void AddImage()
		{
		
			Icon mmcIcon = new Icon(LansaRel.Core.Environment.Path.Icon +@"Roles.ico");

			// If the loaded icon has no handle, the method returns before base.AddImage runs.
			if (mmcIcon.Handle==IntPtr.Zero)
				return;

			// Index 0 gets a 16x16 copy, the image index that InsertItem gives every row.
			imgListResult.ImageListSetIcon(new Icon(mmcIcon, 16, 16).Handle,0);
			imgListResult.ImageListSetIcon(mmcIcon.Handle,ILSIF_LEAVE.SMALL_ICON);
			base.AddImage();

		}


		public override void Show()
		{
			
			try
			{
				// Without a peer the method returns from inside the try, so neither the columns
				// nor base.Show run. An exception instead shows a message and still reaches
				// base.Show.
				if(GlobalDefinitions.peerInfo.Peer == null)
					return;

				// add the columenheaders to resultview
				
				string local = GlobalDefinitions.peerInfo.Peer.IP;

				headerCtrl2.InsertColumn(0,RC.Labels.Name, 0, 200);
				headerCtrl2.InsertColumn(1,RC.Labels.Description, 0, 390);
                
				Component.resultItems.Clear();

				// Doubling i visits 1, 2, 4 and so on up to 2^21, the last power of two below
				// 0x3DFFFF. A value with no enum name formats as digits, so the letter test keeps
				// only named privileges.
				for ( int i = 1; i < 0x3DFFFF;i = (i*2) )
				{
					if(Char.IsLetter(((ePrivilege)i).ToString(),0) == true )
						InsertItem(((ePrivilege)i));
				}
				
				resultData.Sort(0,2,0);
			}
			catch(Exception exc)
			{
				MessageBox.Show(exc.Message, RC.MainLayout.LansaRel, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			base.Show ();
		}

		void InsertItem(ePrivilege prvg)
		{
			RESULTDATAITEM rDataItem = new RESULTDATAITEM();
			rDataItem.mask = RDI.STR|RDI.PARAM;
			rDataItem.str = (IntPtr)(MMCC.STR_CALLBACK);
			rDataItem.nCol = 0;
			rDataItem.lParam = 0;
			resultData.InsertItem(ref rDataItem);
			
			// The item ID exists only after InsertItem, so it is copied into lParam and written
			// back with SetItem, tying the MMC row to the ResultItem key.
			rDataItem.lParam = rDataItem.itemID;
			resultData.SetItem(ref rDataItem);

			ResultItem resultItem = new ResultItem(rDataItem, 0);
			resultItem.Columns[0] = new OriginalType(MyTypes.StringType, eEnums.Get(prvg));
			resultItem.Columns[1] = new OriginalType(MyTypes.StringType, eEnums.GetDescription(prvg));
		
			resultItem.Tag = prvg;
			Component.resultItems.Add(rDataItem.itemID, resultItem);
		}

		
		public override void Property(LansaRel.Win32.Shell.IDataObject ido)
		{
		
			ResultItem ri = ((DataObject)ido).m_ResultData;
			AccessLevelProperty prvgProp = new AccessLevelProperty((ePrivilege)ri.Tag);
			prvgProp.ShowDialog();
			base.Property (ido);
		}
		
		public override void QueryVerb(ResultItem item)
		{
			base.QueryVerb(item);
			// Enabling the Properties verb is what lets the console reach Property for a selected
			// row.
			consVerb.SetVerbState(MMCC.VERB_PROPERTIES, MMCC.ENABLED, 1);
		}
		
	}
}
