/*
 * Loads 18 summary and 15 document-summary properties from an Office_File_Property into a table
 * keyed by name with spaces turned into underscores, plus a parallel table of changed flags.
 * SetProperty only edits the in-memory value and sets its flag. Commit then writes each flagged
 * entry back through fp.
 */
using System;
using System.Collections;
using OfficeUtil;

namespace OfficeDriver
{
	public class Driver
	{
		private Hashtable properties;
		private Hashtable propertiesChangedFlag;
		private Office_File_Property fp;
		public Driver(string filePath) 
		{
			if(!System.IO.File.Exists(filePath))
			{
				throw new Exception("File Driver: File not found.");
			}
			try
			{
				fp = new Office_File_Property(filePath, false);
				properties = new Hashtable();
				propertiesChangedFlag = new Hashtable();
				int i;
				for(i = 0; i < 18; i++)
				{
					//special case to remove ".0000000" from the value for ID==10. 
					//this issue came because of Address book. 
					if(fp.SummaryProperties[i].ID == 10)
					{
						string sTime;
						try
						{
							sTime = fp.SummaryProperties[i].Value;
							sTime = sTime.Substring(0, sTime.Length - 7);
							long lTime = Convert.ToInt64(sTime);
							// Removes the last seven characters and divides by 60, so the stored
							// text is a whole number of minutes; text that still fails to parse is
							// caught and stored as null.
							lTime = lTime / 60; //convert into minutes from seconds
							sTime = lTime + " Minutes";
						}
						catch
						{
							sTime = null;
						}
						// Hashtable.Add throws on a duplicate name, which the outer catch turns
						// into the generic exception.
						properties.Add(fp.SummaryProperties[i].Name.Replace(" ", "_"), sTime);
					}
					else
					{
						properties.Add(fp.SummaryProperties[i].Name.Replace(" ", "_"), fp.SummaryProperties[i].Value);
					}
					propertiesChangedFlag.Add(fp.SummaryProperties[i].Name.Replace(" ", "_"), false);
				}

				for(i = 0; i < 15; i++)
				{
					properties.Add(fp.DocSummaryProperties[i].Name.Replace(" ", "_"), fp.DocSummaryProperties[i].Value);
					propertiesChangedFlag.Add(fp.DocSummaryProperties[i].Name.Replace(" ", "_"), false);
				}
			}
			catch
			{
				// Any inner failure, including fewer than 18 or 15 entries, surfaces only as this
				// message.
				throw new Exception("File Driver: Cannot read NTFS properties");
			}
		}

		public bool isValid
		{
			get
			{
				return(fp.isValid);
			}

		}

		public string GetProperty(string name)
		{
			try
			{
				if(properties.Contains(name))
				{
					object val = properties[name];
					// A stored null comes back as "", while an unknown name gives null, so callers
					// can tell the two apart.
					return((val == null)? "" : (string) val);
				}
				else
					return(null);
			}
			catch
			{
				return(null);
			}
		}
		
		public bool SetProperty(string name, string value)
		{
			try
			{
				if(properties.Contains(name))
				{
					properties[name] = value;
					// The flag is set even when the value is unchanged, so Commit will rewrite it.
					propertiesChangedFlag[name] = true;
					return(true);
				}
				else
					return(false);
			}
			catch
			{
				return(false);
			}
		}

		public bool Commit()
		{
			try
			{
				IDictionaryEnumerator myEnumerator = properties.GetEnumerator();
				bool allSaved = true;
				while (myEnumerator.MoveNext())
				{
					string key = (string) myEnumerator.Key;
					if(key != null)
						if((bool) propertiesChangedFlag[key])
						{
							// The flag stays true when the write fails, so a later Commit retries
							// it.
							propertiesChangedFlag[key] = !fp.SetProperty(key.Replace("_", " "), (string) properties[key]);
							if((bool) propertiesChangedFlag[key])
								allSaved = false;
						}
				}
		
				// True as well when nothing was flagged.
				return(allSaved);
			}
			catch
			{
				return(false);
			}
		}
	}
}
