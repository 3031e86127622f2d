/*
 * Reads the header block of a mail file into a table, stopping at the first empty line, and
 * answers lookups by header name. The constructor joins continuation lines onto their header and
 * passes each value through DecodeProperty. Address headers are then reshaped, and DATE is turned
 * into a file-time number by DateTime2LString. GetProperty reads the table and derives "Thread"
 * from Subject. SetProperty, Commit and isValid return fixed values.
 */
using System;
using System.IO;
using System.Text;
using System.Collections;
using System.Text.RegularExpressions;
namespace EMailDriver
{
	public class Driver
	{
		private Hashtable properties;
		public string DecodeProperty(string encValue) 
		{
			string decoded = "";
			string utf8Base64Prefix="=?utf-8?b?";
			try
			{
				if (encValue.Trim().ToLower().StartsWith(utf8Base64Prefix))
				{
					encValue = encValue.Remove(0,utf8Base64Prefix.Length);
					int index = encValue.IndexOf('?');
					if (index != -1) 
					{
						encValue = encValue.Substring(0,index);
					}
					byte[] buf = Convert.FromBase64String(encValue);
					// Sizing by the base64 text length is enough, because that text is longer than
					// the bytes it decodes to, and UTF-8 never yields more chars than bytes.
					char[] dst = new char[encValue.Length];
					int count = Encoding.UTF8.GetDecoder().GetChars(buf,0,buf.Length,dst,0);
					decoded = new string(dst, 0, count);
				}
				else
					decoded = encValue;
			}
			catch 
			{}
			return decoded;
		}

		private string DateTime2LString(string value)
		{
			try
			{				
				// For example, "Mon, 1 Jan 2001 10:00:00 EST" gets "-0500" inserted before its
				// last space, giving "...10:00:00-0500 EST".
				int index = value.LastIndexOf(' ');
				if (index != -1)
				{
					//insert numeric offset for timezone abbreviations
					string tz = value.Substring(index).Trim(new char[]{' ','"'}).ToUpper();
					switch (tz) 
					{
						case "GMT":
						case "UT":
						case "UTC":
							value = value.Insert(index, "+0000");
							break;
						case "EDT":
							value = value.Insert(index, "-0400");
							break;
						case "EST":
						case "CDT":
							value = value.Insert(index, "-0500");
							break;
						case "CST":
						case "MDT":
							value = value.Insert(index, "-0600");
							break;
						case "MST":
						case "PDT":
							value = value.Insert(index, "-0700");
							break;
						case "PST":
							value = value.Insert(index, "-0800");
							break;
					}
				}

				// Continuing the example, date[0] is "Mon, 1 Jan 2001 10:00:00" and date[1] is
				// "0500 EST", which becomes "05:00".
				string[] date = value.Split(new char[]{'+','-'});

				DateTime dt = DateTime.Parse(date[0]);				
				
				//if string containes timezone value, get it and adjust time
				if (date.Length > 1) 
				{
					try 
					{
						string time;
						if (date[1].IndexOf(':') == -1)
							time = date[1].Substring(0,4).Insert(2,":");
						else
							time = date[1].Substring(0, 5);
						TimeSpan ts = TimeSpan.Parse(time);
						// A '-' anywhere in the value adds the offset, so 10:00 plus 5 hours gives
						// 15:00. Without one, the offset is subtracted.
						if (value.IndexOf('-') != -1)
							dt = dt.Add(ts);
						else
							dt = dt.Subtract(ts);
					} catch 
					{}
				}
				// The adjusted time has no kind set, so ToLocalTime treats it as UTC. Any parse
				// failure returns "".
				return dt.ToLocalTime().ToFileTime().ToString();				
			}
			catch 
			{}
			return "";
		}

		public Driver(string filepath)
		{
			properties = new Hashtable();
			try
			{
				if (File.Exists(filepath)) 
				{
					StreamReader sr = new StreamReader(filepath);
					string ln;
					string prop = "";
					string value = "";
					while (sr.Peek() > -1) 
					{
						ln = sr.ReadLine();
						// An empty line ends the header block, so the body is never read.
						if (ln.Length == 0) 
						{
							//body is encountered
							break;
						}
						else if (ln.IndexOf(":") > 0 && !ln.StartsWith("\t") && !ln.StartsWith(" "))
						{
							//add previous property value pair to hashtable
							if ((prop.Length > 0) && !properties.Contains(prop.Replace("-","_"))) 
							{
								//properties that need special processing
								string tmp;
								tmp = DecodeProperty(value);
								if (prop == "FROM" || prop == "TO" ||
									prop == "CC" || prop == "BCC")
								{
									tmp = tmp.Replace('<','[').Replace('>',']').Replace("\"","").Replace("\t","").Replace("\r\n"," ");
								}
								else if (prop == "DATE")
								{
									tmp = DateTime2LString(tmp);
								}
                                properties.Add(prop.Replace("-","_"), tmp);
							}
							
							int i = ln.IndexOf(":");
							prop = ln.Substring(0, i).ToUpper();
							try 
							{
								// Skips the colon and one following space. A line ending at its
								// colon makes Substring throw, which gives an empty value.
								value = ln.Substring(i + 2, ln.Length -i -2).TrimEnd(new char[]{'\r'});
							} 
							catch 
							{
								value = "";
							}
						}
						else // multiline property value
						{
							// Lines starting with a tab or space, or lacking a colon past position
							// zero, continue the previous value.
							value = value + "\r\n" + ln.TrimEnd(new char[]{'\r'});
						}
					}
					//add last property
					if ((prop.Length > 0) && !properties.Contains(prop.Replace("-","_"))) 
					{
						//properties that need special processing
						string tmp;
						tmp = DecodeProperty(value);
						if (prop == "FROM" || prop == "TO" ||
							prop == "CC" || prop == "BCC")
						{
							tmp = tmp.Replace('<','[').Replace('>',']').Replace("\"","").Replace("\t","").Replace("\r\n"," ");
						}
						else if (prop == "DATE")
						{
							tmp = DateTime2LString(tmp);
						}
                        properties.Add(prop.Replace("-","_"), tmp);
					}

					sr.Close();
				}
			}
			catch {;}
		}

		public string GetProperty(string name)
		{			
			if (String.Compare(name, "Thread",true) == 0) 
			{		
				//Cut off forward/reply prefix			
				string tmp = GetProperty("Subject");
				if (tmp == null || tmp.Length == 0)
					return tmp;
				else
				{
					// Strips repeated one-to-three-letter prefixes, so "Re: Fwd: Hello" yields
					// "Hello".
					Match m = Regex.Match(tmp, @"^(([A-Z]|[A-Z][A-Z]|[A-Z][A-Z][A-Z]): \s*)+", 
						RegexOptions.IgnoreCase);
					return tmp.Substring(m.Value.Length);
				}
			}
			// Only upper-casing is applied here, so callers must already use '_' where the header
			// had '-'. Unknown names return null.
			return properties[name.ToUpper()] as string;
		}

		public bool SetProperty(string name, string value) 
		{			
			return false;
		}

		public bool Commit()
		{
			return false;
		}

		public bool isValid 
		{
			get
			{
				return true;
			}
		}
	}
}
