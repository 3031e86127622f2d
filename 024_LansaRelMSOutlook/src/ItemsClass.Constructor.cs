using System.Collections;

namespace LansaRel.MSOutlook
{
	internal partial class ItemsClass
	{
		/// <summary>
		/// Watches the items of the folder entryID; each added item is queued for the folder's rule.
		/// </summary>
		public ItemsClass(string entryID, object items)
		{
			EntryID = entryID;
			Items = items;
			FolderPath = ((Microsoft.Office.Interop.Outlook.MAPIFolder)((Microsoft.Office.Interop.Outlook.Items)items).Parent).FullFolderPath;
			ItemsEntryIDs = ArrayList.Synchronized(new ArrayList());
			SettingCache = Hashtable.Synchronized(new Hashtable());
			((Microsoft.Office.Interop.Outlook.Items)items).ItemAdd += new Microsoft.Office.Interop.Outlook.ItemsEvents_ItemAddEventHandler(ItemsClass_ItemAdd);
		}
	}
}
