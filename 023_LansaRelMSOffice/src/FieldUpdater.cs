/*
 * Refreshes Word fields whose code contains "lansarel:" with property values from the stored
 * document behind a file path, on a background thread. The constructor stores the path and Word
 * document and starts Run. Run resolves the stored document through MelsaZoDocumentProvider. It
 * then walks the header fields of each section and the main text fields, passing every field to
 * UpdateField. All Word calls are late-bound through InvokeMember. Any failure in Run ends the
 * pass silently, and a failure inside UpdateField skips only that one field.
 */
namespace LansaRel.MSOffice
{
	using System;
	using System.Threading;
	using System.Reflection;
	using WordOrg = Microsoft.Office.Interop.Word;
	using LansaRel.Core;
	using System.Collections;
	using LansaRel.Explorer;

	/// <summary>
	/// Refreshes Word fields whose code holds a "lansarel:" reference with property values of the
	/// stored document, on a background thread.
	/// </summary>
	internal class FieldUpdater
	{
		private string filepath;
		/// <summary>
		/// The Word document is held as a plain object, so every call on it goes through
		/// reflection.
		/// </summary>
		private object document;
		/// <summary>
		/// Set in Run before any field is handled. UpdateField reads property values from it.
		/// </summary>
		private Document doc;

		public FieldUpdater(string filepath, WordOrg.Document document)
		{
			this.filepath = filepath;
			this.document = document;

			// The fields are assigned before the thread starts because Run reads them. The
			// constructor returns while the refresh is still pending.
			Thread mythread = new Thread(new ThreadStart(this.Run));
			mythread.Start();
		}

		private void Run() 
		{
			try 
			{
				// Pauses one second before resolving anything.
				System.Threading.Thread.Sleep(1000);

				MelsaZoDocumentProvider dp = new MelsaZoDocumentProvider(filepath);
				// forceGetDocument = true reloads an already cached document from its peer.
				// preventReceiveReadonly = true makes a receive-only document throw, which ends
				// the whole pass.
				doc = dp.GetDocument(true, true);

				if(doc != null) 
				{
					// Header fields are visited section by section first, then the document's main
					// Fields collection.
					object sections = document.GetType().InvokeMember("Sections", BindingFlags.GetProperty, null, document, new object[]{});
					IEnumerator sec_enum = (IEnumerator) sections.GetType().InvokeMember("GetEnumerator", BindingFlags.InvokeMethod, null, sections, new object[0]);
					
					while(sec_enum.MoveNext()) 
					{
						object headers = sec_enum.Current.GetType().InvokeMember("Headers", BindingFlags.GetProperty, null, sec_enum.Current, new object[0]);
						IEnumerator head_enum = (IEnumerator) headers.GetType().InvokeMember("GetEnumerator", BindingFlags.InvokeMethod, null, headers, new object[0]);
					
						while(head_enum.MoveNext()) 
						{
							object range = head_enum.Current.GetType().InvokeMember("Range", BindingFlags.GetProperty, null, head_enum.Current, new object[0]);
							object fields = range.GetType().InvokeMember("Fields", BindingFlags.GetProperty, null, range, new object[0]);

							IEnumerator fields_enum = (IEnumerator) fields.GetType().InvokeMember("GetEnumerator", BindingFlags.InvokeMethod, null, fields, new object[0]);

							while(fields_enum.MoveNext()) 
							{
								UpdateField(fields_enum.Current);
							}
						}
					}

					object fieldss = document.GetType().InvokeMember("Fields", BindingFlags.GetProperty, null, document, new object[]{});
					IEnumerator fieldss_enum = (IEnumerator) fieldss.GetType().InvokeMember("GetEnumerator", BindingFlags.InvokeMethod, null, fieldss, new object[0]);
					

					while(fieldss_enum.MoveNext()) 
					{
						UpdateField(fieldss_enum.Current);
					}

				}
			}
			catch
			{}
		}

		private void UpdateField(object field) 
		{
			try 
			{
				// The field code is read as text, and the lookup for "lansarel:" below ignores
				// case.
				object fldCodeRng = field.GetType().InvokeMember("Code", BindingFlags.GetProperty, null, field, new object[0]);
				string fldCode = (string) fldCodeRng.GetType().InvokeMember("Text", BindingFlags.GetProperty, null, fldCodeRng, new object[0]);

				string _searchString = "lansarel:";
				// Only the search is lower-cased. _propDescr is cut from the original text, so the
				// variable name keeps the field's casing.
				int fsIndx = fldCode.ToLower().IndexOf(_searchString);

				if(fsIndx != -1)
				{
					object fldResultRng = field.GetType().InvokeMember("Result", BindingFlags.GetProperty, null, field, new object[0]);
					string fldResult = (string) fldResultRng.GetType().InvokeMember("Text", BindingFlags.GetProperty, null, fldResultRng, new object[0]);

					// Field code looks like "lansarel:Group:Name:Type " and the part up to the
					// first space is taken; with no trailing space Substring throws and the field
					// is skipped.
					string _propDescr = fldCode.Substring(fsIndx + _searchString.Length);					
					_propDescr = _propDescr.Substring(0, _propDescr.IndexOf(' '));

					// Needs three colon parts unless the group and name are EDMS and AccessLevel.
					// For example "Doc:Created:2" gives md = {Doc, Created, 2}, and a third part
					// of 2 marks a file-time value. A missing or non-numeric third part throws,
					// and the field is skipped.
					string[] md = _propDescr.Split(new char[]{':'});
					string _data = doc.GetPropertyValue(md[0], md[1]);					

					if(md[0] == "EDMS" && md[1] == "AccessLevel") 
					{
						// The stored value is a numeric level id, which is replaced by that
						// level's name.
						_data = doc.Peer.AccessLevels.Get(System.Convert.ToInt32(_data)).Name;
					}					
					else if(System.Convert.ToInt32(md[2]) == 2) 
					{
						// The value is decimal text of a file time, parsed to Int64 and formatted
						// with the current culture's short date and time pattern "g".
						_data = System.DateTime.FromFileTime(System.Convert.ToInt64(_data)).ToString("g");
					}

					if(_data.Length == 0) 
					{
						// An empty value is written and compared as a single space.
						_data = " ";
					}
				
					// Case-insensitive compare. Only a changed value writes the variable and
					// updates the field, so unchanged fields are left as they are.
					if(fldResult.ToLower() != _data.ToLower()) 
					{						
						// The variable name is the prefix plus the reference, e.g.
						// "lansarel:Doc:Created:2". Its value is set before the field's Update
						// call.
						object _varN = _searchString + _propDescr;

						object _vars = document.GetType().InvokeMember("Variables", BindingFlags.GetProperty, null, document, new object[]{});
						object _var = _vars.GetType().InvokeMember("Item", BindingFlags.InvokeMethod, null, _vars, new object[]{_varN});
						_var.GetType().InvokeMember("Value", BindingFlags.SetProperty, null, _var, new object[]{_data});

						field.GetType().InvokeMember("Update", BindingFlags.InvokeMethod, null, field, new object[0]);
					}
				}
			}
			catch
			{}
		}
	}
}
