using System;
using System.IO;
using System.Collections;
using System.Reflection;
using SimpleID3;

namespace MP3Driver
{
	/// <summary>
	/// Exposes the header and tag properties of an MP3 file.
	/// </summary>
	public class Driver
	{
		/// <summary>
		/// Underlying hashtable
		/// </summary>
		private Hashtable properties;

		/// <summary>
		/// Property changed flag
		/// </summary>
		private Hashtable propertiesChangedFlag;

		/// <summary>
		/// Simple ID3 Driver
		/// </summary>
		private ID3Tag tag;

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="filePath"></param>
		public Driver(String filePath)
		{
			//Check for valid file
			if (!File.Exists(filePath))
				throw new Exception("File Driver: File not found.");

			//Try to load the MP3 File
			try
			{
				// Create a SimpleID3 object
				tag = new ID3Tag(filePath);
				
				// Create the properties hash table
				properties = new Hashtable();
				propertiesChangedFlag = new Hashtable();
				
				// If we don't have the Header info then the file is not a valid MP3 file
				if (tag.HasHeaderInfo)
				{
					// Get the available data
					properties.Add("Bitrate",tag.Bitrate.ToString());
					properties.Add("VBR",tag.IsVBR);
					properties.Add("Duration",tag.Duration.ToString());
					properties.Add("IsStereo",tag.IsStereo);
					properties.Add("ChannelMode",tag.ChannelMode);
					properties.Add("IsCopyRighted",tag.IsCopyRighted);
					properties.Add("Crc",tag.Crc);
					properties.Add("Emphasis",tag.Emphasis);
					properties.Add("Frames",tag.Frames.ToString());
					properties.Add("FrameSize",tag.FrameSize.ToString());
					properties.Add("Frequency",tag.Frequency.ToString());
					properties.Add("Layer",tag.Layer.ToString());
					properties.Add("ModeExt",tag.ModeExt.ToString());
					properties.Add("Original",tag.Original);
					properties.Add("PrivateBit",tag.PrivateBit);
					properties.Add("Version",tag.Version.ToString());
				}

				// If we don't have the ID3 Info then the file is not a valid ID3 file
				if (tag.HasTag)
				{
					// Get the data available
					properties.Add("Album",GetSafeString(tag.Album));
					// Hashtable.Add throws on a duplicate key, so every key added here must be
					// unique, including across the header block above.
					properties.Add("Artist",GetSafeString(tag.Artist));
					properties.Add("Comment",GetSafeString(tag.Comment));
					properties.Add("Composer",GetSafeString(tag.Composer));
					properties.Add("Copyright",GetSafeString(tag.Copyright));
					properties.Add("EncodedBy",GetSafeString(tag.EncodedBy));
					properties.Add("Genre",GetSafeString(tag.Genre));
					properties.Add("OriginalArtist",GetSafeString(tag.OriginalArtist));
					properties.Add("Title",GetSafeString(tag.Title));
					properties.Add("Track",GetSafeString(tag.Track));
					properties.Add("UserURL",GetSafeString(tag.UserURL));
					properties.Add("Year",GetSafeString(tag.Year));
					properties.Add("Lyrics",GetSafeString(tag.Lyrics));
				}
			}
			catch
			{
				// Any failure while reading is reported with this single message, and the original
				// exception is not kept.
				throw new Exception("File Driver: Cannot read MP3 properties");
			}
		}

		/// <summary>
		/// True if the Driver is valid.
		/// </summary>
		public bool isValid
		{
			get
			{
				bool valid = false;

				// SimpleID3 does not limit the type of file that you can load.
				// So, basicly, we need to ensure that at least one of the headers is valid
				if (this.tag!=null)
				{
					// Any one of the header or tag checks is enough to count the file as valid,
					// since SimpleID3 will load any file.
					if ((tag.HasHeaderInfo)||
						(tag.HasTag)||
						(tag.HasTagV1)||
						(tag.HasTagV2))
						valid = true;
				}
				return valid;
			}
		}

		/// <summary>
		/// Return the property value for the coresponding Name
		/// </summary>
		/// <param name="name">The name of the property</param>
		/// <returns>The value of the property</returns>
		public string GetProperty(string name)
		{
			// We need to preserve this design so MP3Core does not complain during a foreach
			string value = "";
			try
			{
				// Check to see if the property exists
				if (properties.Contains(name))
				{
					// Extract the property
					object oValue = properties[name];
					// A missing key or a null value both yield "", so callers never receive null.
					if (oValue != null)
					{
						// Assign to the return value
						value = (string)oValue;
					}
				}
			}
				// If we fail, return an empty string.
			catch{}
			// Return the value to the caller
			return value;
		}

		/// <summary>
		/// Set a file's ID3 property value. 
		/// </summary>
		/// <param name="name">The property to change</param>
		/// <param name="value">The value to set the property</param>
		/// <returns>True if successful, otherwise false</returns>
		public bool SetProperty(string name, string value)
		{
			// Setup an object array for InvokeMember
			object[] args = new object[]{value};
			// Set success to false by default
			bool success = false;
			// The name must match a public settable member of ID3Tag exactly. An unknown name or a
			// value the member rejects makes this return false. The properties table is not
			// updated, so GetProperty keeps returning the value read at construction.
			try
			{
				// Try to call the coresponding ID3 field
				tag.GetType().InvokeMember(name,BindingFlags.SetProperty,null,tag,args);
				// By now we are successful
				success = true;
			}
			catch{}
			
			// Return success to the caller
			return success;
		}

		/// <summary>
		/// Commit the changes made via SetProperty().
		/// </summary>
		/// <returns>True if write to disk was successfully completed, otherwise false.</returns>
		public bool Commit()
		{
			bool success = false;
			// False is also returned when nothing was changed, so a false result does not by
			// itself mean the save failed.
			try
			{
				// Check to see if the file has changed			
				if (tag.HasChanged)
				{
					// Commit the data
					tag.Save();

					// Overall success
					success=true;
				}
			}
			catch{}
			// All done, so return success to the caller
			return success;
		}

		/// <summary>
		/// Turns a null tag field into "", so every tag entry stored in properties is a non-null
		/// string.
		/// </summary>
		protected string GetSafeString(string possibleString)
		{
			// Pseudo SimpleID3 bug, need to convert null strings to ""
			if (possibleString == null)
				return "";

			return possibleString;
		}

	}
}
