/*
 * Supplies the console with the snap-in's description, provider, version and folder images, and
 * returns each string as a new COM task-memory buffer. The provider comes from the executing
 * assembly's company attribute and the version from the assembly name. GetStaticFolderImage loads
 * one icon file and derives a 16x16 copy from it. It passes each bitmap through
 * GetCompatibleBitmapHandle, which converts it to the display's bit depth when the two differ.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using LansaRel.Controls;
using LansaRel.Core;
using LansaRel.Win32.MMC;


namespace LansaRel.Admin
{
	/// <summary>
	/// Provides the snap-in's about information to the console.
	/// </summary>
	// add a GUID for the CoClass
	[ClassInterface(ClassInterfaceType.None),Guid("9CD56B7F-E3DE-4382-99F7-1FA22F8BF955")]
	public class About : ISnapinAbout
	{
		public About()
		{
		}

		// ISnapinAbout
		public void GetSnapinDescription(out IntPtr lpDescription)
		{
			lpDescription = Marshal.StringToCoTaskMemUni(RC.Labels.Description);
		}

		public void GetProvider(out IntPtr pName)
		{
			Assembly asmbly = Assembly.GetExecutingAssembly();
			object[] obj = asmbly.GetCustomAttributes(Type.GetType("System.Reflection.AssemblyCompanyAttribute"),false);
			// Takes the first company attribute found; an assembly without one gives an empty
			// array, and indexing it throws.
			pName = Marshal.StringToCoTaskMemUni(((AssemblyCompanyAttribute)obj[0]).Company);

		}
		public void GetSnapinVersion(out IntPtr lpVersion)
		{
			lpVersion = Marshal.StringToCoTaskMemUni(typeof(About).Assembly.GetName().Version.ToString());
		}
        public void GetSnapinImage(out IntPtr hAppIcon)
        {
            hAppIcon = IntPtr.Zero;
        }
		// Get the folder image
		/// <param name="hSmallImage">The closed smalll image</param>
		/// <param name="hSmallImageOpen">The opened small image. </param>
		/// <param name="hLargeImage">The large image</param>
		/// <param name="cMask"> 
		/// rgb color value for pixel that will be transparent
		/// </param>
		public void GetStaticFolderImage(out IntPtr hSmallImage,out IntPtr  hSmallImageOpen, out IntPtr hLargeImage, out uint cMask)
		{
            Icon icLarge = new Icon(LansaRel.Core.Environment.Path.Icon + "LansaRel.ico");
            Icon ic = new Icon(icLarge, 16, 16);
            
            hSmallImage = this.GetCompatibleBitmapHandle(ic.ToBitmap());
            hSmallImageOpen = this.GetCompatibleBitmapHandle(ic.ToBitmap());
            hLargeImage = this.GetCompatibleBitmapHandle(icLarge.ToBitmap());// for our bitmap, the standard 32x32size is used
            cMask = (uint)Color.Black.ToArgb();
		}

		/// <summary>
		/// Returns an HBITMAP for the bitmap. If its bit count matches the depth reported for a
		/// memory DC on the screen, the handle from GetHbitmap is returned as is. Otherwise a DIB
		/// section is created at the screen depth, the original bits are copied into it and the
		/// original handle is deleted. Either way the memory DC is released, and the caller owns
		/// the returned handle.
		/// </summary>
		internal IntPtr GetCompatibleBitmapHandle(Bitmap bm)
		{
		
			IntPtr hBitmap, copyHBitmap;
			copyHBitmap =  hBitmap = new Bitmap(bm).GetHbitmap();

			IntPtr screenDC = LansaRel.Win32.Gdi.API.CreateCompatibleDC(IntPtr.Zero);
			LansaRel.Win32.Gdi.DIBSECTION ds = new LansaRel.Win32.Gdi.DIBSECTION();
			LansaRel.Win32.Gdi.API.GetObject(copyHBitmap,Marshal.SizeOf(typeof(LansaRel.Win32.Gdi.DIBSECTION)) ,ref ds);
			LansaRel.Win32.Gdi.BITMAPINFO  bmpInfo = new LansaRel.Win32.Gdi.BITMAPINFO ();
			bmpInfo.bmiHeader = ds.dsBmih;
			LansaRel.Win32.Gdi.BITMAPINFO bmpInfo2 = new  LansaRel.Win32.Gdi.BITMAPINFO ();
			bmpInfo2.bmiHeader = ds.dsBmih;
			// The copy's header differs from the original only in bit count, so the comparison
			// below decides whether conversion is needed.
			bmpInfo2.bmiHeader.biBitCount = (ushort)LansaRel.Win32.Gdi.API.GetDeviceCaps(screenDC, 12);
	  
			if (bmpInfo2.bmiHeader.biBitCount != bmpInfo.bmiHeader.biBitCount) 
			{
				IntPtr bits;
				hBitmap = LansaRel.Win32.Gdi.API.CreateDIBSection(screenDC,ref bmpInfo2, 1 ,out bits, IntPtr.Zero, 0);
				LansaRel.Win32.Gdi.API.SetDIBits(screenDC, hBitmap, 0, ds.dsBmih.biHeight,ds.dsBm.bmBits , ref bmpInfo, 1);
				LansaRel.Win32.Gdi.API.DeleteObject(copyHBitmap);
			}
			LansaRel.Win32.Gdi.API.DeleteDC(screenDC);
			return  hBitmap;
		}
	
	}
}
