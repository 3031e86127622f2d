/*
 * Supplies shell icons for one item by reading the PIDLDATA of the pidl's last id once, at
 * construction. GetIconLocation picks a system image list index by asking SHGetFileInfo about an
 * extension with SHGFI_USEFILEATTRIBUTES, so no real file is needed. Extract then takes icons at
 * that index from the global large and small image lists, adding the item's overlay.
 */
using System;
using System.Runtime.InteropServices;
using LansaRel.Win32.ComCtl;
using LansaRel.Win32.Shell;
using LansaRel.Core;
using LansaRel.Controls;
using LansaRel.Controls.Utility;

namespace LansaRel.Explorer
{
	public class ExtractIcon : IExtractIcon
	{
		PIDLDATA data;
		public ExtractIcon(nint pidl)
		{
			data = PIDLManager.GetPIDLData( PIDLManager.GetLastItem( pidl));
		}
		#region IExtractIcon Members

		public uint Extract(nint pszFile, int nIconIndex, out nint  hiconLarge, out nint hiconSmall, int nIconSize)
		{
			// The item's overlay index is shifted into overlay mask bits and combined with
			// ILD_TRANSPARENT for both icon sizes.
			uint overlayMask = (uint)LansaRel.Win32.ComCtl.API.INDEXTOOVERLAYMASK( Global.GetIconOverlayIndex( data));
			hiconLarge = LansaRel.Win32.ComCtl.API.ImageList_GetIcon( Global.himlLarge, nIconIndex, LansaRel.Win32.ComCtl.API.ILD_TRANSPARENT | overlayMask);
			hiconSmall = LansaRel.Win32.ComCtl.API.ImageList_GetIcon( Global.himlSmall, nIconIndex, LansaRel.Win32.ComCtl.API.ILD_TRANSPARENT | overlayMask);
			
			return (uint)HRESULT.S_OK;
		}

		public uint GetIconLocation(uint uFlags, nint szIconFile, uint cchMax, out int iIndex, out uint Flags)
		{
			// GIL_NOTFILENAME tells the shell that the location is not a file path, so the shell
			// must call Extract to get the icon.
			Flags = (uint)GIL.NOTFILENAME;
			SHFILEINFO shfi = new SHFILEINFO();
			if( data.IsFolder)
			{
				if( (uFlags & (uint)GIL.OPENICON) == (uint)GIL.OPENICON)
				{
					// Folders use per-FolderFlag extension tables, with a separate table for the
					// open icon.
					LansaRel.Win32.Shell.API.SHGetFileInfo( Global.FolderOpenExt[ data.FolderFlag], 
						LansaRel.Win32.FileSystem.API.FILE_ATTRIBUTE_NORMAL, 
						ref shfi, 
						Marshal.SizeOf(shfi),
						LansaRel.Win32.Shell.API.SHGFI_USEFILEATTRIBUTES | LansaRel.Win32.Shell.API.SHGFI_SYSICONINDEX);
				}
				else
				{
					LansaRel.Win32.Shell.API.SHGetFileInfo( Global.FolderExt[ data.FolderFlag],
						LansaRel.Win32.FileSystem.API.FILE_ATTRIBUTE_NORMAL, 
						ref shfi, 
						Marshal.SizeOf(shfi),
						LansaRel.Win32.Shell.API.SHGFI_USEFILEATTRIBUTES | LansaRel.Win32.Shell.API.SHGFI_SYSICONINDEX);
				}
			}
			else
			{
				// Files use only the extension of their name, so every item sharing an extension
				// gets the same index.
				LansaRel.Win32.Shell.API.SHGetFileInfo( System.IO.Path.GetExtension( data.Name),
					LansaRel.Win32.FileSystem.API.FILE_ATTRIBUTE_NORMAL, 
					ref shfi, 
					Marshal.SizeOf(shfi),
					LansaRel.Win32.Shell.API.SHGFI_USEFILEATTRIBUTES | LansaRel.Win32.Shell.API.SHGFI_SYSICONINDEX);

				if (SystemEnvironment.OSIsXPOrLater)
					Flags |= (uint)GIL.SIMULATEDOC;
				
			}

			iIndex = shfi.iIcon;

			// On XP or later the icon is marked not to be cached.
			if (SystemEnvironment.OSIsXPOrLater)
				Flags |= (uint)GIL.DONTCACHE;
			
			return (uint)HRESULT.S_OK;
		}

		#endregion
	}
}
