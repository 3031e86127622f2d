/*
 * Supplies system-drawn resources as native handles and colors. Bitmaps loads the two arrow images
 * from shell32 once each, repaints their transparent-key pixels in the control color and caches
 * the new GDI bitmap handles. Colors reads system colors through the theme API, falling back to
 * the plain system color call, and converts Windows color values to Color.
 */
namespace LansaRel.Controls.Utility {
	using System;
	using System.Drawing;
	using Win32 = LansaRel.Win32;

	public class SystemResource {
		public SystemResource() {}
		public class Bitmaps {
			private static IntPtr down;
			private static IntPtr up;
			/// <summary>
			/// The top-left pixel's color is treated as the transparency key; every pixel matching
			/// it becomes SystemColors.Control and all others are copied, producing a new bitmap
			/// handle.
			/// </summary>
			private static IntPtr LoadBitmap(int resourceID) {
				IntPtr hmodule=Win32.Kernel.API.LoadLibrary("shell32.dll");
				IntPtr hbitmap =Win32.User.API.LoadBitmap(hmodule, (IntPtr)resourceID);
				Bitmap image=Image.FromHbitmap(hbitmap);
				Win32.Gdi.API.DeleteObject(hbitmap);

				Bitmap newImage=new Bitmap(image.Width, image.Height);
				int color;
				int i, j;
				Color transparent;
				transparent=image.GetPixel(0, 0);
				color=transparent.ToArgb();
				for(i=0; i<image.Width; i++) {
					for(j=0; j<image.Height; j++) {
						if(image.GetPixel(i, j).ToArgb()==color) {
							newImage.SetPixel(i, j, SystemColors.Control);
						} else {
							newImage.SetPixel(i, j, image.GetPixel(i,j));
						}
					}
				}
				return newImage.GetHbitmap();
			}
			/// <summary>
			/// Loaded on first access and cached; later reads return the same handle.
			/// </summary>
			public static IntPtr Down { get { if(down==IntPtr.Zero) { down=LoadBitmap(134); } return down; } }
			public static IntPtr Up { get { if(up==IntPtr.Zero) { up=LoadBitmap(133); } return up; } }
		}
		public class Colors {
			static Color GetSystemColor(int index) {
				int rgb;
				int r, g, b;
				try {
					rgb=Win32.UxTheme.API.GetThemeSysColor(IntPtr.Zero, index);
				} catch {
					rgb=Win32.User.API.GetSysColor(index);
				}
				// Windows color values keep red in the low byte and blue in bits 16 to 23, so
				// 0x0000FF becomes pure red.
				b = (rgb & 0xff0000)>>16;
				g = (rgb & 0x00ff00)>>8;
				r = (rgb & 0x0000ff);
				return Color.FromArgb(r, g, b);
			}
			public static Color ActiveBorder { get { return GetSystemColor(10); } }
			public static Color InActiveCaption { get { return GetSystemColor(3); } }
			public static Color ActiveCaption2 { get { return GetSystemColor(27); } }
		}
	}
}
