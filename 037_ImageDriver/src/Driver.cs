/*
 * Reads an image file once and caches a fixed set of descriptive properties as strings for later
 * lookup by key. The constructor loads the image, fills the table through the private helpers,
 * which all read the loaded image, and then disposes it, so the helpers can only run during
 * construction. Any failure while loading or reading is caught, which leaves the table with
 * whatever entries were added before it. Later lookups touch only the table, not the file.
 */
using System; 
using System.Drawing;
using System.Drawing.Imaging;

namespace ImageDriver
{ 
	public class Driver
	{
		/// <summary>
		/// Held only during construction and disposed once the table is filled.
		/// </summary>
		Image img; 

		/// <summary>
		/// Maps property names to string values. It is created before the file is loaded, so
		/// GetProperty has a table even if loading throws.
		/// </summary>
		System.Collections.Hashtable properties;

		public Driver(string filepath)
		{ 
			try
			{ 
				properties = new System.Collections.Hashtable();

				img = Image.FromFile(filepath); 

				properties.Add("FileType", this.GetImageType()); 
				properties.Add("Width",img.Width.ToString());
				properties.Add("Height",img.Height.ToString());
				properties.Add("HorizontalResolution",img.HorizontalResolution.ToString());
				properties.Add("VerticalResolution",img.VerticalResolution.ToString());
				properties.Add("BitDepth", this.GetBitDepth());
				properties.Add("ColorReperens",this.GetColorRepresentation());
				properties.Add("Compression",this.GetCompressionType());

				// Disposal has to come after every Add because each helper reads img.
				img.Dispose(); 
			}
			catch
			{
			}
		}

		public  string  GetProperty(string Key)
		{ 
			// Unknown keys, and keys never added because construction failed partway, yield null
			// rather than an exception.
			if(properties.Contains(Key)) 
				return properties[Key].ToString();
			return null;  
		}

		public  bool  SetProperty(string Key, string value)
		{ 
			return false;  
		}

		public  bool  Commit()
		{ 
			return false;  
		}

		public   bool isValid
		{ 
			get
			{ 
				return true; 
			}
		}

		/// <summary>
		/// Translates the pixel format into its bits-per-pixel count, so Format24bppRgb gives "24".
		/// Formats not listed fall back to the enum's own name.
		/// </summary>
		private string GetBitDepth()
		{ 
			string sbitdepth;

			switch (img.PixelFormat)
			{ 
				case PixelFormat.Format32bppArgb:       
				case PixelFormat.Format32bppPArgb: 
				case PixelFormat.Format32bppRgb: 
					sbitdepth =  "32";
					break;
				case PixelFormat.Format48bppRgb: 
					sbitdepth =  "48";
					break;
				case PixelFormat.Format16bppArgb1555:  
				case PixelFormat.Format16bppGrayScale: 
				case PixelFormat.Format16bppRgb555: 
				case PixelFormat.Format16bppRgb565:
					sbitdepth =  "16";
					break;    
				case PixelFormat.Format64bppArgb: 
				case PixelFormat.Format64bppPArgb: 
					sbitdepth =  "64";
					break;    
				case PixelFormat.Format24bppRgb: 
					sbitdepth =  "24";
					break; 
				case PixelFormat.Format8bppIndexed: 
					sbitdepth =  "8";
					break; 
				case PixelFormat.Format4bppIndexed: 
					sbitdepth =  "4";
					break; 
				case PixelFormat.Format1bppIndexed: 
					sbitdepth =  "1";
					break; 
				default: 
					sbitdepth =  img.PixelFormat.ToString();
					break;
			} 

			return sbitdepth;  
		}

		/// <summary>
		/// Tests RawFormat against each known ImageFormat in turn and returns the label of the
		/// first match. A format matching none reaches the last branch, where sImageType is still
		/// null, so it becomes "Image file".
		/// </summary>
		private string GetImageType()
		{ 
			string sImageType = null;

			if (img.RawFormat.Equals(ImageFormat.Bmp)) 
				sImageType =  "Windows 3.x Bitmap (BMP)"; 
			else 
				if (img.RawFormat.Equals(ImageFormat.Jpeg)) 
				sImageType =  "Joint Photographic Experts Group (JPEG)"; 
			else 
				if (img.RawFormat.Equals(ImageFormat.Gif)) 
				sImageType =  "Graphics Interchange Format (GIF)"; 
			else 
				if (img.RawFormat.Equals(ImageFormat.Icon)) 
				sImageType =  "Icon"; 
			else 
				if (img.RawFormat.Equals(ImageFormat.Tiff)) 
				sImageType =  "Tagged Information File Format (TIFF)"; 
			else 
				if (img.RawFormat.Equals(ImageFormat.Emf)) 
				sImageType =  "Emf"; 
			else 
				if (img.RawFormat.Equals(ImageFormat.Exif)) 
				sImageType =  "Exif"; 
			else 
				if (img.RawFormat.Equals(ImageFormat.Png)) 
				sImageType =  "Portable Network Graphics (PNG)"; 
			else 
				if (img.RawFormat.Equals(ImageFormat.MemoryBmp)) 
				sImageType =  "Memory Bitmap"; 
			else 
				if (img.RawFormat.Equals(ImageFormat.Wmf)) 
				sImageType =  "Wmf"; 
			else 
				if (sImageType == null) 
				sImageType = "Image file";

			return sImageType;
		}

		/// <summary>
		/// Groups pixel formats into a colour description, so any listed 24, 32, 48 or 64 bpp
		/// format gives "True color RGB". Unlisted formats return the enum name, as in GetBitDepth.
		/// </summary>
		private string GetColorRepresentation()
		{ 
			string color;
			switch (img.PixelFormat)
			{ 
				case PixelFormat.Format32bppArgb:       
				case PixelFormat.Format32bppPArgb: 
				case PixelFormat.Format32bppRgb: 
				case PixelFormat.Format48bppRgb: 
				case PixelFormat.Format64bppPArgb: 
				case PixelFormat.Format64bppArgb: 
				case PixelFormat.Format24bppRgb: 
					color =  "True color RGB";
					break;
				case PixelFormat.Format16bppArgb1555:  
				case PixelFormat.Format16bppRgb555: 
				case PixelFormat.Format16bppRgb565:
					color =  "High Color RGB";
					break;
				case PixelFormat.Format16bppGrayScale: 
					color =  "Gray scale";
					break;
				case PixelFormat.Format8bppIndexed: 
					color =  "Palettized";
					break; 
				case PixelFormat.Format4bppIndexed: 
					color =  "Gray scale";
					break; 
				case PixelFormat.Format1bppIndexed: 
					color =  "Monochrome";
					break; 
				default: 
					color =  img.PixelFormat.ToString(); 
					break;
			} 

			return color; 
		}

		/// <summary>
		/// Reports the same fixed text for every image without reading img.
		/// </summary>
		private string GetCompressionType()
		{ 
			string compression = "(Uncompressed)";

			return compression;
		}
	}
}
