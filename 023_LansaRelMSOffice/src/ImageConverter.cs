namespace LansaRel.MSOffice
{
	using System.Drawing;
	using System.Windows.Forms;

	/// <summary>
	/// Converts between <see cref="Image"/> objects and OLE pictures.
	/// </summary>
	internal class ImageConverter : AxHost
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		public ImageConverter()
			: base("59EE46BA-677D-4d20-BF10-8D8067CB8B33")
		{

		}


		public static stdole.IPictureDisp ImageToIpicture(System.Drawing.Image image) 
		{ 
			return (stdole.IPictureDisp)AxHost.GetIPictureDispFromPicture(image); 
		}


		public static System.Drawing.Image IPictureToImage(stdole.StdPicture picture) 
		{
			return AxHost.GetPictureFromIPicture(picture);		
		}
	}
}
