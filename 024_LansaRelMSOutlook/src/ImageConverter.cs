/*
 * Derives from AxHost only to reach its protected static converters between System.Drawing images
 * and OLE picture objects; the base constructor just needs a class id string.
 */
using System.Windows.Forms;
using System.Drawing;
using stdole;

namespace LansaRel.MSOutlook
{
	class ImageConverter : AxHost
	{
		public ImageConverter() : base("59EE46BA-677D-4d20-BF10-8D8067CB8B33")
		{
		}

		public static stdole.IPictureDisp ImageToIpicture(System.Drawing.Image image)
		{
			return (stdole.IPictureDisp)GetIPictureDispFromPicture(image);
		}

		public static System.Drawing.Image IPictureToImage(stdole.StdPicture picture)
		{ 
			return GetPictureFromIPicture(picture);
		}
	}
}
