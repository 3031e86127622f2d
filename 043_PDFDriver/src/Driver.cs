using System;
using System.Text;
using System.Collections;
using System.IO;
using System.Globalization;



namespace PDFDriver
{
	/// <summary>
	/// Reads and updates the document information of a PDF file.
	/// </summary>
	public class Driver
	{
		#region --Variables--

		Hashtable properties = new Hashtable();
		Hashtable setProps = new Hashtable();
		ArrayList publicProps = new ArrayList(new string[]{"Title",
															  "Subject",
															  "Author",
															  "Keywords",
															  "Creator",
															  "CreationDate",
															  "Producer",
															  "ModDate"});
		string filePath;
		bool valid;

		#endregion
		
		#region --Util Methods--

		void FillProperties()
		{
			using(FileStream readStream = new FileStream(filePath,FileMode.Open,FileAccess.Read))
			{
				int read;

				byte[] chars = new byte[2048];

				//read the part of the file in which the startxref is
				readStream.Seek(-100,SeekOrigin.End);

				// At most 100 bytes are read, so startxref and %%EOF must lie in the last 100; the
				// rest of the buffer stays zero.
				read = readStream.Read(chars,0,chars.Length);	

				string str;

				int off;
				int t;
				int infoTrailer = -1;
				int prevTrailer = -1;
				bool first = true;
				Hashtable visitedXref = new Hashtable();

				while(true)
				{
					if(first)
					{
						str = Encoding.ASCII.GetString(chars);

						int search = str.LastIndexOf("startxref");

						int i = search + "startxref".Length;

						int f = str.LastIndexOf("%%EOF");

						if(f == -1) throw new Exception("File is invalid");

						string bytes = str.Substring(i, f - i);

						off = Convert.ToInt32(bytes.Trim());
						first = false;
					}
					else
						off = prevTrailer;

					// Each xref offset is visited once, so a /Prev chain that points back to an
					// earlier section ends with an error instead of looping.
					if(off < 0 || visitedXref.Contains(off))
						throw new Exception("File is invalid");
					visitedXref[off] = true;

					//create a buffer where the trailer and the rest of the end will be stored
					StringBuilder trailer = new StringBuilder();

					string buffer ="";

					int rd = 0;
					//until EOF is found read a block of 2kb
					do
					{
						// Each block continues where the previous read ended; reading stops at the
						// first block containing "EOF".
						readStream.Seek(off + rd, SeekOrigin.Begin);

						byte[] block = new byte[2048];

						int got = readStream.Read(block,0,block.Length);

						if(got <= 0) throw new Exception("File is invalid");

						rd += got;

						buffer = Encoding.ASCII.GetString(block);

						trailer.Append(buffer);
                    
					}while(buffer.IndexOf("EOF") == -1);


					str ="";
					int startAt = 0;
					int dec = 0;
					int top = 500;
				
				
					//look for "<<" in dictionary

					while(true)
					{
						// Windows of 500 characters step by 450, so a "<<" split across a boundary
						// is still found in the 50-character overlap: 0-500, 450-950, 900-1400.
						str = trailer.ToString(startAt, top - startAt);
						str = str.Trim(new char[]{'\0'});
						t = str.IndexOf("<<");
						if(t != -1)break;
					
						dec++;
						startAt += 450;
						top += 450;

						if(startAt > trailer.Length)
							throw new Exception("File is invalid");
						if(top > trailer.Length)
							top = trailer.Length;
					}
					//to get the info dictionary once we have found "<<" we must look for ">>"
					//but in the case that the Info dictionary has a dictionary nested we must look
					//for the last inner ">>" by looking for

					dec = 1;

					int startAt2 = 0;
					int dictDepth =0;
					int t2;

					while(true)
					{
						// The window from the first "<<" grows by 30 characters per pass until the
						// nesting depth returns to zero.
						str = trailer.ToString(startAt + t, 30 *dec);
						int newDict = str.IndexOf("<<", startAt2);
						startAt2 = newDict + "<<".Length;

						if(newDict != -1)
							dictDepth++;

						t2 = str.IndexOf(">>",0);

						if(t2 != -1)
						{
							dictDepth--;

							if(dictDepth == 0)break;
						}

						dec++;
					}
                    
					// infoDic holds the trailer text from the first "<<" up to the first ">>".
					string infoDic = str.Substring(0,t2);
					infoDic = infoDic.Trim(new char[]{' ','<','>'});

					string[] keys = infoDic.Split('/');

					bool hasPrev = false;

					foreach(string pair in keys)
					{
						if(pair.IndexOf("Info") != -1)
						{
							// Entries look like "Info 12 0 R", so the second token is the object
							// number.
							string[] keyVal = pair.Split(' ');
							keyVal[1] = keyVal[1].Trim();
							infoTrailer = Convert.ToInt32(keyVal[1]);
						}
						else if(pair.IndexOf("Prev") != -1)
						{
							string[] keyVal = pair.Split(new char[]{' '},2);
							keyVal[1] = keyVal[1].Trim();
							prevTrailer = Convert.ToInt32(keyVal[1]);

							hasPrev = true;
						}
						else if(pair.IndexOf("Encrypt") != -1)
						{
							// The constructor matches this exact message to report encryption;
							// other failures are swallowed there.
							throw new Exception("FileIsEncrypted");
						}
					}

					#region Get xref table

					ArrayList references = new ArrayList();

					str = trailer.ToString(0, 500);

					if(str.IndexOf("xref") != -1)
					{
						trailer.Remove(0, str.IndexOf("xref") + "xref".Length);
						str = str.Remove(0, str.IndexOf("xref") + "xref".Length);
					}
					else
					{
						throw new Exception("File is invalid");
					}

					string xrefTable = str;
					
					//look for all the references

					int offset = 0;
                    


					int refLen=0;

					bool foundFree = false;

					string[] decode;

					while(true)
					{
						str = str.Trim();
						// The subsection header is "first count"; the fallbacks handle LF-only and
						// CR-only line ends, since splitting CRLF on both characters leaves an
						// empty second element.
						string[] preDecode = str.Split(new char[]{'\r','\n'},3);

						if(preDecode[1] == "") preDecode = str.Split(new char[]{'\n'},3);
						if(preDecode[1] == "") preDecode = str.Split(new char[]{'\r'},3);

						for(int i=0; i<preDecode.Length;i++)
							preDecode[i] = preDecode[i].Trim();

						// trailer and str lost the same prefix up to "xref", so an index in
						// xrefTable is also an index in trailer, which is read at this offset
						// below.
						offset = xrefTable.IndexOf(preDecode[1]);

						decode = preDecode[0].Split(' ');

						refLen = Convert.ToInt32(decode[1]);
                        
						if(refLen == 0)
						{
							foundFree= true;
							break;
						}
						
						//if we are not at the end of the xref table.
						if(Convert.ToInt32(decode[0]) + Convert.ToInt32(decode[1]) < infoTrailer)
						{
							if(preDecode.Length == 3)
									str = preDecode[2];
							else
								break;
						}
						else
							break;

					}
                    

					if(foundFree)
					{
						if(!hasPrev)break;
						else continue;
					}

					// Each xref entry is 20 bytes, a ten-digit offset, a five-digit generation, a
					// type letter and a two-character line end; entries are read until count of
					// them are collected.
					do 
					{
						//read 20 bytes of xrefTable
						str = trailer.ToString(offset, 20);
                        
						offset += str.Length;

						str = str.Trim();

                        
						references.Add(str);
						
					}while(references.Count != refLen);

					#endregion

					int position = 0;

					string[] info = null;

					int val = Convert.ToInt32(decode[0]);

					for(int index = 0; index<references.Count;index++)
					{
						// The entry at index belongs to object first + index, so with first 0 the
						// Info object 12 is entry 12.
						if(index + val == infoTrailer)
						{
							info = ((string)references[index]).Split(' ');
							break;
						}
					}

					//if it wasn't found go to the previous xref table
					if(info == null)
					{
						if(hasPrev)
							continue;
						else
							throw new Exception("File is invalid");
					}

					position = Convert.ToInt32(info[0]);

                    
					readStream.Seek(position, SeekOrigin.Begin);

					read = readStream.Read(chars,0,chars.Length);	

                    
					str = Encoding.ASCII.GetString(chars,0, read);
					
					string[] objNum = str.Trim().Split(new char[]{' '},2);

					// The object at that offset must begin with the Info object number, otherwise
					// the file is rejected.
					if(objNum[0] != infoTrailer.ToString()) throw new Exception("File is invalid");

					//The contents of the dictionary
					StringBuilder sbKey = new StringBuilder();
					StringBuilder sbObj = new StringBuilder();

					string[] keyArr = new string[100];
					string[] objArr = new string[100];


					bool beginName = true;
					int keyIndex = 0;
					int valueIndex = 0;
					first = true;
					int leftBracket = 0;
					int beginChar = -1;

					for (int j = str.IndexOf('/'); j < str.Length; j++)
					{
						if(beginName && str[j] !='(')
						{
							if(str[j]=='<')
							{
								beginName = false;
								sbObj.Append(str[j]);
								continue;
							}
							
                            sbKey.Append(str[j]);

							// A key is committed when the next '/' or the closing '>' is reached,
							// after its value was stored, so keyArr[i] and objArr[i] stay paired;
							// first keeps the opening '/' from committing an empty key.
							if((str[j] == '/' && !first) || str[j] == '>')
							{
								keyArr[keyIndex]=(sbKey.ToString().Trim(new char[]{'<','/','(', ')','>','\r','\n',' '}));
								keyIndex++;
								sbKey.Remove(0,sbKey.Length);
								valueIndex++;
							}

							first = false;

							if(str[j]=='>' && str[j+1] == '>')break;

							continue;
						}
                        
						if(str[j] != 0x0)
							sbObj.Append(str[j]);

						// chars and str share indices because ASCII decoding yields one char per
						// byte, so a UTF-16 byte order mark FE FF or FF FE is found in the raw
						// bytes, and the text starts two bytes after it.
						if((chars[j] == 0xfe && chars[j+1]==0xff) ||
							(chars[j] == 0xff && chars[j+1]==0xfe))
						{
							beginChar = j + 2;
						}
                        

						beginName = false;

						//if an hex string 
						if(sbObj[0] == '<'  && str[j] == '>')
						{
							objArr[valueIndex] = DecodeHexString(sbObj.ToString());
							sbObj.Remove(0, sbObj.Length);
							beginName = true;
						}
						else
						{
							//if a string in parenthesis
							if(str[j] == ')' && leftBracket % 2 ==0)
							{
								string res ="";
								if(beginChar != -1)
								{
									Encoding encoding = (chars[beginChar - 2] == 0xfe) ? 
										Encoding.BigEndianUnicode : Encoding.Unicode;

									// The Unicode text is decoded from the raw bytes, because the
									// ASCII string has already replaced every byte above 0x7F.
									res = encoding.GetString(chars, beginChar, j - beginChar);
									beginChar = -1;
								}
								else
								{
									res = sbObj.ToString().TrimEnd(new char[]{'\\'});

									res = res.Remove(0,1);
									res = res.Remove(res.Length -1 , 1);
								}

								res = res.Replace(@"\(","(");
								res = res.Replace(@"\)",")");
								res = res.Replace(@"\\","\\");

							

								objArr[valueIndex] = res;
								sbObj.Remove(0, sbObj.Length);

								beginName = true;
							}                     
                        
							leftBracket = (str[j] == '\\') ? leftBracket + 1 : 0;
						}
						
					}


					for(int i=0; i<keyArr.Length;i++)
					{
						if(keyArr[i] == null)continue;

						//if it was already found (it could happen with files generated with open office
						//since they use attacmants in the info we are going to skip them
						if(properties.Contains(keyArr[i]))continue;

						properties[keyArr[i]] = objArr[i];							
					}

					//if one of the public properties was not found go to previews entries of the xref tables

					string searchForProps = "";

					bool propertyMissing = false;

					for(int i=0;i<publicProps.Count -1 ;i++)
					{
						if(!properties.Contains(publicProps[i].ToString()))
						{
							propertyMissing = true;

							searchForProps = (string)publicProps[i];
							break;
						}
					}

					if(propertyMissing)
					{
						if(hasPrev)
							continue;
						else
							properties.Add(searchForProps,"");
					}

					break;
				}

			}

			
			if(properties.ContainsKey("ModDate"))
				properties["ModDate"] = DecodeDate((string)properties["ModDate"]);

			if(properties.ContainsKey("CreationDate"))
				properties["CreationDate"] = DecodeDate((string)properties["CreationDate"]);


			
			// Reached only when parsing finished; the constructor swallows other exceptions,
			// leaving valid false, which blocks SetProperty and Commit.
			valid = true;
		}

		string DecodeHexString(string value)
		{
			if(value == null || value.Length == 0) return value;
            
			value = value.Trim(new char[]{'<','>'});


			if(value.StartsWith("FEFF"))
			{
				StringBuilder sb = new StringBuilder();

				value = value.Replace("FEFF","");

				// Only the last two hex digits of each four-digit group are kept, the low byte of
				// each UTF-16 unit: "0041" gives 'A'. Without the FEFF prefix the value stays as
				// hex digits.
				for(int h=2; h < value.Length;h+=4)
				{
					string str = value[h].ToString();
					str+=value[h+1];

					sb.Append((char)int.Parse(str, System.Globalization.NumberStyles.HexNumber));
				}

				value = sb.ToString();
			}

			return value;
            
		}


		/// <summary>
		/// Convert string to pdf format
		/// </summary>
		/// <param name="value">string to convert</param>
		/// <returns></returns>
		string EncodeString(string value)
		{

            

			foreach(char chr in value)
			{
				// One character above 0xFF switches the whole string to a FE FF marker plus
				// big-endian UTF-16, one byte per char; Commit casts each char to a byte, so these
				// bytes reach the file unchanged.
				if(chr > 0xff)
				{
					//Convert string a formato unicode 

					StringBuilder sb = new StringBuilder();

					//Encoding with Big Endian
					byte[] preamble = Encoding.BigEndianUnicode.GetPreamble();

					foreach(byte by in preamble)
						sb.Append((char)by);

					foreach(byte by in System.Text.Encoding.BigEndianUnicode.GetBytes(value))
						sb.Append((char)by);
                    
					return sb.ToString();
				}
			}

			return value;

		}

		/// <summary>
		/// Decode a PDF date to DateTime
		/// </summary>
		/// <param name="Date">PDF string Date</param>
		/// <returns></returns>
		string DecodeDate(string date)
		{
			if(date == null || date.Length == 0) return "";

			// Substring(2, 14) drops the "D:" prefix and any time zone suffix; a value shorter
			// than 16 characters falls through to DateTime.Parse.
			try
			{
				//From PDF reference remove D:
			
				date = date.Substring(2, 14);

				CultureInfo culture = CultureInfo.CurrentCulture;

				//Convert to DateTime and then to Long (.Net 1.0 support) 			
				
				DateTime dt = DateTime.ParseExact(date, "yyyyMMddHHmmss",culture, DateTimeStyles.None);

				// Dates are kept as FileTime numbers in decimal text; Commit parses them back with
				// Convert.ToInt64 and DateTime.FromFileTime.
				return dt.ToFileTime().ToString();
			}
			catch
			{
				try
				{
					return DateTime.Parse(date).ToFileTime().ToString();
				}
				catch
				{}
			}

			
			return "";
		}

		/// <summary>
		/// Convert date to PDF format
		/// </summary>
		/// <param name="date"></param>
		/// <returns></returns>
		string EncodeDate(DateTime date)
		{
			string result = "D:" + date.ToString("yyyyMMddHHmmss",CultureInfo.CurrentCulture);

			// "zzzz" gives a form like "+02:00", which is written as the PDF offset "+02'00'".
			string [] tz = date.ToString("zzzz").Split(':');

			result += tz[0] + "'" + tz[1] + "'";

			return result;
		}



		#endregion

		public Driver(string filePath)
		{
            
            
			try
			{
				this.filePath = filePath;
				FillProperties();
			}
			catch(Exception ex)
			{
				// Only encryption is reported; any other failure leaves valid false.
				if(ex.Message == "FileIsEncrypted")
                    throw new Exception("File is encrypted.");
			}
		}


		#region --Public Methods--


		/// <summary>
		/// Return true is valid. Obsolote.
		/// </summary>
		public bool isValid
		{
			get
			{
				return valid;
			}
		}


		/// <summary>
		/// If the property doesnt exist returns null
		/// </summary>
		/// <param name="prop">Property name</param>
		/// <returns>Property Value or null</returns>
		public string GetProperty(string prop)
		{
			return (string)properties[prop];
		}


		/// <summary>
		/// Set Property
		/// </summary>
		/// <param name="prop">Property Name</param>
		/// <param name="value">Property Value</param>
		/// <returns>True if success. False if fail</returns>
		public bool SetProperty(string prop, string value)
		{
			if(valid)
			{
				// Only the eight names in publicProps are accepted; values are held until Commit.
				if(publicProps.Contains(prop))
				{
					setProps[prop] = value;
					return true;
				}

			}

			return false;
		}


		/// <summary>
		/// Apply info changes
		/// </summary>
		/// <returns>True if success false if fail</returns>
		public bool Commit()
		{

            
			// Changes are appended as an incremental update: a new copy of the Info object under
			// the same number, a one-entry xref section and a trailer whose /Prev points at the
			// old xref, so earlier bytes stay unchanged.
			try
			{
				if(!valid) return false;

				FileStream writeStream = new FileStream(filePath,FileMode.Open,FileAccess.ReadWrite);

				byte[] chars;

				using(writeStream)
				{    


					#region Find Info Dictionary reference

					//Read 2048 bytes to get xreftable
					chars = new byte[2048];

					//Buscamos el startxref
					writeStream.Seek(-Math.Min(2048, writeStream.Length),SeekOrigin.End);

					// Files shorter than 2048 bytes are read from the start, so Read may return
					// fewer bytes than the buffer holds.
					int read = writeStream.Read(chars,0,chars.Length);	


					string str = Encoding.ASCII.GetString(chars,0, read);

					//find start of xref table
					int i = str.LastIndexOf("startxref");
					int xrefOffsetPos = i + "startxref".Length;                                       

					int endFile = str.LastIndexOf("%%EOF");

					string xrefStart = str.Substring(xrefOffsetPos, endFile - xrefOffsetPos);
					xrefStart = xrefStart.Trim();

					int off = Convert.ToInt32(xrefStart);
					int block = 1;
					while(true)
					{
						writeStream.Seek(off, SeekOrigin.Begin);
						// Each pass rereads from off with a buffer 256 bytes larger, until the
						// section through "EOF" fits.
						chars = new byte[256*block];

						//Read Block
						int got = writeStream.Read(chars,0,chars.Length);

						//get xref and trailer
						str = Encoding.ASCII.GetString(chars);

						//No EOF found read more blocks
						int eof = -1;
						eof = str.LastIndexOf("EOF");

						if(eof !=-1)
						{
							str = str.Substring(0, eof + "EOF".Length);
							break;
						}

						//end of file reached without finding EOF
						if(got < chars.Length) throw new Exception("File is invalid");

						block++;
					}

					int trailerPos = str.LastIndexOf("trailer");
					int trail = trailerPos + "trailer".Length;

					int startxrefPos = str.LastIndexOf("startxref");
					xrefOffsetPos = startxrefPos + "startxref".Length;

					string trailer = str.Substring(trail, startxrefPos - trail);            
					trailer = trailer.Trim();

					//Trim <<>> to get the properties in the trailer
					trailer = trailer.Trim(new char[]{'<','>'});

					trailer = trailer.Trim();
					string[] keyArr = trailer.Split('/');

					//get root and info reference
					string size ="";
					int info=0;

					foreach(string key in keyArr)
					{
						if(key.IndexOf("Size") != -1)
						{
							string[] keyVal = key.Split(' ');

							for(int j=0;j<keyVal.Length;j++)
							{
								keyVal[j] = keyVal[j].Trim();
								// The Size value is the first token that starts with a digit.
								if(char.IsNumber(keyVal[j],0))
								{
									size = keyVal[j];
									break;
								}
							}

						}
						else if(key.IndexOf("Info") != -1)
						{
							string[] keyVal = key.Split(' ');
							keyVal[1] = keyVal[1].Trim();
							info = Convert.ToInt32(keyVal[1]);
                            
						}
					}
					#endregion

					#region Encode properties

					string objProps ="";
                    
					string objInfo ="";
					objProps +="\r\n" + info.ToString() + " 0 obj<<";
                    

					string sep = "";

					foreach(string prop in publicProps)
					{
						if(setProps.Contains(prop))
						{
							objInfo +=  sep + "/"+ prop + "(" + EncodeString((string)setProps[prop]).Replace(@"\",@"\\").Replace("(",@"\(").Replace(")",@"\)") + ")";
							continue;
						}

						// Dates are skipped here and written below; ModDate always becomes the
						// current time.
						if(properties[prop] != null  && prop != "CreationDate" && prop!="ModDate")
						{
							objInfo += sep + "/" + prop + "(" + EncodeString((string)properties[prop]).Replace(@"\",@"\\").Replace("(",@"\(").Replace(")",@"\)") + ")";
						}
					}

					objProps +=  objInfo;

					//Write Creation Date (if not found the doc was probably 
					//created with 1.3
					if(properties.ContainsKey("CreationDate") && (string)properties["CreationDate"] != "")
					{
						objProps += "/CreationDate(" + EncodeDate(System.DateTime.FromFileTime(
							Convert.ToInt64((string)properties["CreationDate"])))  + ")";
					}
					objProps += "/ModDate(" + EncodeDate(System.DateTime.Now) + ")";

					objProps += ">>endobj\r\n";
        
					objProps += "\r\n";
                    

					#endregion

					#region BuildXref

					//Start of new trailer....
					long startTrailer = writeStream.Seek(0,SeekOrigin.End)+ objProps.Length;

					//Write start of trailer
					long writeStart= writeStream.Seek(0,SeekOrigin.End);


					//Build xref table

					objProps += "xref\r\n";
                    
					//write reference number and leave gen number
					objProps += info.ToString() + " 1\r\n";


					string offSet ="";
                    
					str="";
					// The offset is written as ten zero-padded digits, e.g. 5321 as "0000005321".
					offSet = writeStart.ToString().PadLeft(10,'0');
						
					objProps +=  offSet  + " 00000 n\r\n";

					objProps +="trailer\r\n";

					int sizeInt = Convert.ToInt32(size);

					string rem = "";

					// keyArr[0] holds the text before the first '/', so it is skipped; Size, Info,
					// Prev and ID are left out and rewritten or dropped.
					for(int k=1; k< keyArr.Length;k++)
					{
						if( keyArr[k].IndexOf("Size") == -1 &&
							keyArr[k].IndexOf("Info") == -1 &&
							keyArr[k].IndexOf("Prev") == -1 &&
							keyArr[k].IndexOf("ID") == -1)
						{
							rem += "/" + keyArr[k];
						}
					}

					// Size is written one above the value read, e.g. 20 becomes 21; /Prev points
					// at the section just parsed, and other entries such as /Root come through
					// rem.
					objProps += "<</Size "+ (++sizeInt) + "/Info " + info.ToString() +" 0 R/Prev " + off + rem + ">>\r\n";

					objProps+= "startxref\r\n" + startTrailer + "\r\n%%EOF";


					#endregion

					// One byte per char, so the character counts used for startTrailer equal byte
					// offsets in the file.
					chars = new byte[objProps.Length];

					//Make string Ascii
					for(int j = 0; j<objProps.Length ; j++)
						chars[j] =(byte) objProps[j];

		        
					//Save new data
					writeStream.Write(chars,0,chars.Length);
				
				}

				return true;

			}
			catch
			{}
			return false;
		}

		#endregion




	}
}
