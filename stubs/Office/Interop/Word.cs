// Stand-in for Word's interop (Microsoft.Office.Interop.Word; built a second time as namespace Word
// for the Word 2000 wrapper), with only the members that 023 calls. A document is the text of its
// file: Open reads it, SaveAs/Save write it (wdFormatPDF writes the text as a one-page PDF; the Word
// formats write a compound file, see CompoundText; a file opened as plain text is saved as text). Fields
// are "{lansarel:...}" codes in the text whose results are document variables. Events go through
// the Application's events and, for DocumentBeforeSave, through its connection point.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices.ComTypes;
using System.Text.RegularExpressions;
using Microsoft.Office.Core;
using OpenMcdf;

#if WORD2000
namespace Word
#else
namespace Microsoft.Office.Interop.Word
#endif
{
	public enum WdSaveFormat { wdFormatDocument = 0, wdFormatTemplate = 1, wdFormatText = 2, wdFormatTextLineBreaks = 3, wdFormatDOSText = 4, wdFormatDOSTextLineBreaks = 5, wdFormatRTF = 6, wdFormatEncodedText = 7, wdFormatHTML = 8, wdFormatWebArchive = 9, wdFormatFilteredHTML = 10, wdFormatXML = 11, wdFormatXMLDocument = 12, wdFormatPDF = 17 }
	public enum WdHeaderFooterIndex { wdHeaderFooterPrimary = 1, wdHeaderFooterFirstPage = 2, wdHeaderFooterEvenPages = 3 }
	public enum WdSaveOptions { wdDoNotSaveChanges = 0, wdPromptToSaveChanges = -2, wdSaveChanges = -1 }
	public enum WdMergeTarget { wdMergeTargetSelected = 0, wdMergeTargetCurrent = 1, wdMergeTargetNew = 2 }
	public enum WdViewType { wdNormalView = 1, wdPrintView = 3 }

	public delegate void ApplicationEvents4_DocumentOpenEventHandler(Document Doc);
	public delegate void ApplicationEvents4_NewDocumentEventHandler(Document Doc);
	public delegate void ApplicationEvents4_DocumentBeforeCloseEventHandler(Document Doc, ref bool Cancel);
	public delegate void ApplicationEvents4_WindowActivateEventHandler(Document Doc, Window Wn);
	public delegate void ApplicationEvents4_WindowDeactivateEventHandler(Document Doc, Window Wn);

	public class Application : IConnectionPointContainer
	{
		public string Name = "Microsoft Word";
		public string Version;
		public Application() : this("11.0") { }
		public Application(string version) { Version = version; Documents = new Documents(this); }

		public CommandBars CommandBars = new CommandBars();
		public Documents Documents;
		public RecentFiles RecentFiles = new RecentFiles();
		public Options Options = new Options();
		public Template NormalTemplate = new Template();
		public FileConverters FileConverters = new FileConverters();
		public Selection Selection { get { return new Selection(ActiveDocument); } }
		public Document ActiveDocument { get { if (active == null) throw new InvalidOperationException("No document is open."); return active; } }
		internal Document active;

		public FileDialog get_FileDialog(MsoFileDialogType FileDialogType)
		{
			FileDialog d = new FileDialog(FileDialogType);
			d.Filters.Add("Word Documents", "*.doc", null);
			d.Filters.Add("Rich Text Format", "*.rtf", null);
			if (FileDialogType == MsoFileDialogType.msoFileDialogSaveAs)
				d.Filters.Add("PDF", "*.pdf", null);
			return d;
		}
		public void ScreenRefresh() { }

		public event ApplicationEvents4_DocumentOpenEventHandler DocumentOpen;
		public event ApplicationEvents4_NewDocumentEventHandler NewDocument;
		public event ApplicationEvents4_DocumentBeforeCloseEventHandler DocumentBeforeClose;
		public event ApplicationEvents4_WindowActivateEventHandler WindowActivate;
		public event ApplicationEvents4_WindowDeactivateEventHandler WindowDeactivate;

		internal void Activate(Document doc)
		{
			if (active != null && WindowDeactivate != null) WindowDeactivate(active, active.ActiveWindow);
			active = doc;
			if (doc != null && WindowActivate != null) WindowActivate(doc, doc.ActiveWindow);
		}
		internal void RaiseOpen(Document doc) { if (DocumentOpen != null) DocumentOpen(doc); }
		internal void RaiseNew(Document doc) { if (NewDocument != null) NewDocument(doc); }
		internal bool RaiseBeforeClose(Document doc) { bool cancel = false; if (DocumentBeforeClose != null) DocumentBeforeClose(doc, ref cancel); return cancel; }

		/// <summary>DocumentBeforeSave (DispId 8 of the application events) goes to the advised
		/// sinks; true when one of them cancels the save.</summary>
		internal bool RaiseBeforeSave(Document doc, bool saveAsUI)
		{
			bool cancel = false;
			foreach (object sink in events.Sinks)
			{
				object[] args = { doc, saveAsUI, false };
				sink.GetType().GetMethod("DocumentBeforeSave").Invoke(sink, args);
				cancel |= (bool)args[2];
			}
			return cancel;
		}

		ConnectionPoint events = new ConnectionPoint();
		public void EnumConnectionPoints(out IEnumConnectionPoints ppEnum) { throw new NotImplementedException(); }
		public void FindConnectionPoint(ref Guid riid, out IConnectionPoint ppCP) { ppCP = events; }
	}

	internal class ConnectionPoint : IConnectionPoint
	{
		internal Dictionary<int, object> sinks = new Dictionary<int, object>();
		int next = 1;
		internal IEnumerable<object> Sinks { get { return new List<object>(sinks.Values); } }
		public void Advise(object pUnkSink, out int pdwCookie) { sinks[pdwCookie = next++] = pUnkSink; }
		public void Unadvise(int dwCookie) { sinks.Remove(dwCookie); }
		public void EnumConnections(out IEnumConnections ppEnum) { throw new NotImplementedException(); }
		public void GetConnectionInterface(out Guid pIID) { pIID = new Guid("000209FE-0000-0000-C000-000000000046"); }
		public void GetConnectionPointContainer(out IConnectionPointContainer ppCPC) { throw new NotImplementedException(); }
	}

	public class Options { public bool SavePropertiesPrompt; }
	public class Template { public bool Saved = true; public void Save() { Saved = true; } }

	public class FileConverter { public bool CanOpen; public bool CanSave; public string FormatName; public string Extensions; public int SaveFormat; }
	public class FileConverters : IEnumerable
	{
		List<FileConverter> list = new List<FileConverter>();
		public FileConverters() { list.Add(new FileConverter { CanOpen = true, CanSave = true, FormatName = "Text", Extensions = "txt", SaveFormat = 2 }); }
		public IEnumerator GetEnumerator() { return list.GetEnumerator(); }
	}

	public class RecentFile
	{
		internal RecentFiles owner;
		public string Path;
		public string Name;
		public void Delete() { owner.list.Remove(this); }
	}

	/// <summary>Newest first; a file is added when opened or saved under a name.</summary>
	public class RecentFiles : IEnumerable
	{
		internal List<RecentFile> list = new List<RecentFile>();
		public int Maximum = 9;
		public int Count { get { return list.Count; } }
		[System.Runtime.CompilerServices.IndexerName("Default")] public RecentFile this[int index] { get { return list[index - 1]; } }
		public RecentFile Item(int index) { return this[index]; }
		internal void Add(string fullName)
		{
			list.RemoveAll(r => string.Compare(r.Path + "\\" + r.Name, fullName, true) == 0);
			list.Insert(0, new RecentFile { owner = this, Path = Document.DirOf(fullName), Name = Document.NameOf(fullName) });
			if (list.Count > Maximum) list.RemoveAt(list.Count - 1);
		}
		public IEnumerator GetEnumerator() { return list.GetEnumerator(); }
	}

	public class Documents : IEnumerable
	{
		Application app;
		internal List<Document> list = new List<Document>();
		internal Documents(Application app) { this.app = app; }
		public int Count { get { return list.Count; } }
		public Document this[object index] { get { return list[(int)index - 1]; } }
		public IEnumerator GetEnumerator() { return list.GetEnumerator(); }

		public Document Open(ref object FileName, ref object ConfirmConversions, ref object ReadOnly, ref object AddToRecentFiles, ref object PasswordDocument, ref object PasswordTemplate, ref object Revert, ref object WritePasswordDocument, ref object WritePasswordTemplate, ref object Format, ref object Encoding, ref object Visible, ref object OpenAndRepair, ref object DocumentDirection, ref object NoEncodingDialog)
		{
			return Open((string)FileName, ReadOnly is bool && (bool)ReadOnly, !(AddToRecentFiles is bool) || (bool)AddToRecentFiles);
		}
		public Document Open(ref object FileName, ref object ConfirmConversions, ref object ReadOnly, ref object AddToRecentFiles, ref object PasswordDocument, ref object PasswordTemplate, ref object Revert, ref object WritePasswordDocument, ref object WritePasswordTemplate, ref object Format, ref object Encoding, ref object Visible)
		{
			return Open((string)FileName, ReadOnly is bool && (bool)ReadOnly, !(AddToRecentFiles is bool) || (bool)AddToRecentFiles);
		}

		/// <summary>Opens a file; the same file opened again gives the open document.</summary>
		public Document Open(string fileName, bool readOnly, bool addToRecent)
		{
			string full = fileName;
			foreach (Document d in list)
				if (d.file == full) { app.Activate(d); return d; }
			bool binary;
			Document doc = new Document(app, full, CompoundText.Read(full, out binary));
			doc.binary = binary;
			doc.SaveFormat = binary ? (int)WdSaveFormat.wdFormatDocument : (int)WdSaveFormat.wdFormatText;
			doc.ReadOnly = readOnly;
			list.Add(doc);
			if (addToRecent) app.RecentFiles.Add(doc.FullName);
			app.Activate(doc);
			app.RaiseOpen(doc);
			return doc;
		}

		/// <summary>A new untitled document, filled from the template file when one is given.</summary>
		public Document Add(ref object Template, ref object NewTemplate, ref object DocumentType, ref object Visible)
		{
			bool binary;
			Document doc = new Document(app, null, Template is string ? CompoundText.Read((string)Template, out binary) : "");
			doc.untitled = "Document" + (++untitled);
			list.Add(doc);
			app.Activate(doc);
			app.RaiseNew(doc);
			return doc;
		}
		int untitled;

		/// <summary>As Word does, the closing window is deactivated while its document is still open.</summary>
		internal void Closed(Document doc)
		{
			if (doc == app.active)
				app.Activate(null);
			list.Remove(doc);
			app.Activate(list.Count > 0 ? list[list.Count - 1] : null);
		}
	}

	public class Window { public View View = new View(); public Document Document; }
	public class View { public WdViewType Type = WdViewType.wdPrintView; }
	public class EmailAuthor { }
	public class Email { public EmailAuthor CurrentEmailAuthor; }

	public class Document
	{
		Application app;
		internal string file;
		internal string untitled;
		internal bool binary;
		public string Text;

		internal Document(Application app, string file, string text)
		{
			this.app = app;
			this.file = file;
			Text = text;
			ActiveWindow = new Window { Document = this };
		}

		internal static string NameOf(string path) { return path.Substring(path.LastIndexOfAny(new char[] { '/', '\\' }) + 1); }
		internal static string DirOf(string path) { int i = path.LastIndexOfAny(new char[] { '/', '\\' }); return i < 0 ? "" : path.Substring(0, i); }

		public string FullName { get { return file ?? untitled; } }
		public string Name { get { return file == null ? untitled : NameOf(file); } }
		public string Path { get { return file == null ? "" : DirOf(file); } }
		public bool ReadOnly;
		public bool Saved = true;
		public int SaveFormat;
		public Email Email = new Email();
		public Window ActiveWindow;
		public CommandBars CommandBars { get { return app.CommandBars; } }
		public DocumentProperties BuiltInDocumentProperties = new DocumentProperties();
		public Variables Variables { get; } = new Variables();

		public Range Content { get { return new Range(this); } }
		public Range Range(ref object Start, ref object End) { return new Range(this); }
		public Sentences Sentences { get { return new Sentences(Text); } }
		public Sections Sections { get { return new Sections(this); } }
		public Fields Fields { get { return new Fields(this); } }

		public void Save()
		{
			if (file == null)
				throw new InvalidOperationException("The document has no file name.");
			if (app.RaiseBeforeSave(this, false))
				return;
			CompoundText.Write(file, Text, binary, BuiltInDocumentProperties);
			Saved = true;
		}

		public void SaveAs(ref object FileName, ref object FileFormat, ref object LockComments, ref object Password, ref object AddToRecentFiles, ref object WritePassword, ref object ReadOnlyRecommended, ref object EmbedTrueTypeFonts, ref object SaveNativePictureFormat, ref object SaveFormsData, ref object SaveAsAOCELetter, ref object Encoding, ref object InsertLineBreaks, ref object AllowSubstitutions, ref object LineEnding, ref object AddBiDiMarks)
		{
			SaveAs(ref FileName, ref FileFormat, ref LockComments, ref Password, ref AddToRecentFiles, ref WritePassword, ref ReadOnlyRecommended, ref EmbedTrueTypeFonts, ref SaveNativePictureFormat, ref SaveFormsData, ref SaveAsAOCELetter);
		}

		public void SaveAs(ref object FileName, ref object FileFormat, ref object LockComments, ref object Password, ref object AddToRecentFiles, ref object WritePassword, ref object ReadOnlyRecommended, ref object EmbedTrueTypeFonts, ref object SaveNativePictureFormat, ref object SaveFormsData, ref object SaveAsAOCELetter)
		{
			if (app.RaiseBeforeSave(this, true))
				return;
			string path = (string)FileName;
			int format = FileFormat is int ? (int)FileFormat : FileFormat is Enum ? Convert.ToInt32(FileFormat) : SaveFormat;
			if (format == (int)WdSaveFormat.wdFormatPDF)
			{
				WritePdf(path, Text, BuiltInDocumentProperties);
				return;
			}
			binary = format == (int)WdSaveFormat.wdFormatDocument || format == (int)WdSaveFormat.wdFormatTemplate;
			CompoundText.Write(path, Text, binary, BuiltInDocumentProperties);
			file = path;
			SaveFormat = format;
			Saved = true;
			ReadOnly = false;
			if (!(AddToRecentFiles is bool) || (bool)AddToRecentFiles)
				app.RecentFiles.Add(FullName);
		}

		/// <summary>The text as a one-page PDF, each line a text line in Helvetica; its document
		/// information holds the creation date and the Title, Subject, Author and Keywords set.</summary>
		internal static void WritePdf(string path, string text, DocumentProperties properties)
		{
			Func<object, string> literal = v => "(" + v.ToString().Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)") + ")";
			System.Text.StringBuilder content = new System.Text.StringBuilder("BT /F1 12 Tf 72 770 Td 14 TL\n");
			foreach (string line in text.Replace("\r", "").Split('\n'))
				content.Append(literal(line) + " Tj T*\n");
			content.Append("ET");
			System.Text.StringBuilder info = new System.Text.StringBuilder("<< /CreationDate (D:" + DateTime.Now.ToString("yyyyMMddHHmmss") + ")");
			foreach (string name in new string[] { "Title", "Subject", "Author", "Keywords" })
			{
				object value = ((DocumentProperty)properties[name]).Value;
				if (value != null && value.ToString() != "")
					info.Append(" /" + name + " " + literal(value));
			}
			string[] objs = {
				"<< /Type /Catalog /Pages 2 0 R >>",
				"<< /Type /Pages /Kids [3 0 R] /Count 1 >>",
				"<< /Type /Page /Parent 2 0 R /MediaBox [0 0 612 792] /Contents 4 0 R /Resources << /Font << /F1 5 0 R >> >> >>",
				"<< /Length " + content.Length + " >>\nstream\n" + content + "\nendstream",
				"<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica >>",
				info + " >>" };
			System.Text.StringBuilder pdf = new System.Text.StringBuilder("%PDF-1.4\n");
			List<int> offsets = new List<int>();
			for (int i = 0; i < objs.Length; i++) { offsets.Add(pdf.Length); pdf.Append((i + 1) + " 0 obj\n" + objs[i] + "\nendobj\n"); }
			int xref = pdf.Length;
			pdf.Append("xref\n0 " + (objs.Length + 1) + "\n0000000000 65535 f \n");
			foreach (int o in offsets) pdf.Append(o.ToString("D10") + " 00000 n \n");
			pdf.Append("trailer\n<< /Size " + (objs.Length + 1) + " /Root 1 0 R /Info 6 0 R >>\nstartxref\n" + xref + "\n%%EOF\n");
			File.WriteAllText(path, pdf.ToString(), System.Text.Encoding.ASCII);
		}

		public void Close(ref object SaveChanges, ref object OriginalFormat, ref object RouteDocument)
		{
			if (app.RaiseBeforeClose(this))
				return;
			if (!Saved && SaveChanges is bool && (bool)SaveChanges && file != null)
				Save();
			app.Documents.Closed(this);
		}

		/// <summary>Merges the other file's text into this document (appended after it).</summary>
		public void Merge(string FileName, ref object MergeTarget, ref object DetectFormatChanges, ref object UseFormattingFrom, ref object AddToRecentFiles)
		{
			bool binary;
			Text += CompoundText.Read(FileName, out binary);
			Saved = false;
		}
		public void Merge(string FileName) { object m = null; Merge(FileName, ref m, ref m, ref m, ref m); }
		public void Compare(string Name) { Merge(Name); }
		public void Compare(string Name, ref object AuthorName, ref object CompareTarget, ref object DetectFormatChanges, ref object IgnoreAllComparisonWarnings, ref object AddToRecentFiles) { Merge(Name); }
	}

	public class Variable { public string Name { get; set; } public string Value { get; set; } }
	public class Variables : IEnumerable
	{
		List<Variable> list = new List<Variable>();
		public int Count { get { return list.Count; } }
		/// <summary>The named variable, created when it does not exist yet.</summary>
		public Variable Item(object Index)
		{
			Variable v = list.Find(x => x.Name == (string)Index);
			if (v == null) list.Add(v = new Variable { Name = (string)Index });
			return v;
		}
		public IEnumerator GetEnumerator() { return list.GetEnumerator(); }
	}

	/// <summary>A field "{code}" of the text: its result is the variable the code names.</summary>
	public class Field
	{
		Document doc;
		internal Field(Document doc, string code) { this.doc = doc; Code = new Range(code); }
		public Range Code { get; }
		public Range Result { get { return new Range(doc.Variables.Item(Code.Text.Trim()).Value ?? ""); } }
		public bool Update() { return true; }
	}

	public class Fields : IEnumerable
	{
		List<Field> list = new List<Field>();
		internal Fields(Document doc)
		{
			foreach (Match m in Regex.Matches(doc.Text ?? "", @"\{([^{}]*)\}"))
				list.Add(new Field(doc, m.Groups[1].Value));
		}
		public int Count { get { return list.Count; } }
		public IEnumerator GetEnumerator() { return list.GetEnumerator(); }
	}

	public class Words { string text; internal Words(string text) { this.text = text; } public int Count { get { return text.Split(new char[] { ' ', '\n', '\r', '\t' }, StringSplitOptions.RemoveEmptyEntries).Length; } } }
	public class Shapes { public int Count { get { return 0; } } }

	public class Range
	{
		Document doc;
		string text;
		internal Range(Document doc) { this.doc = doc; }
		internal Range(string text) { this.text = text; }
		public string Text { get { return doc != null ? doc.Text : text; } set { if (doc != null) { doc.Text = value; doc.Saved = false; } else text = value; } }
		public Range FormattedText { get { return this; } set { Text = value.Text; } }
		public Words Words { get { return new Words(Text); } }
		public Sections Sections { get { return new Sections(doc); } }
		public Fields Fields { get { return new Fields(new Document(null, null, "")); } }
	}

	public class Sentences
	{
		string[] list;
		internal Sentences(string text) { list = Regex.Split(text ?? "", @"(?<=[.!?\n])"); }
		public int Count { get { return list.Length; } }
		[System.Runtime.CompilerServices.IndexerName("Default")] public Range this[int index] { get { return new Range(list[index - 1]); } }
		public Range Item(int index) { return this[index]; }
	}

	/// <summary>One section; headers and footers are empty.</summary>
	public class HeaderFooter { public Range Range { get; } = new Range(""); public Shapes Shapes = new Shapes(); }
	public class HeadersFooters : IEnumerable
	{
		[System.Runtime.CompilerServices.IndexerName("Default")] public HeaderFooter this[WdHeaderFooterIndex index] { get { return new HeaderFooter(); } }
		public HeaderFooter Item(WdHeaderFooterIndex index) { return this[index]; }
		public IEnumerator GetEnumerator() { return new HeaderFooter[] { new HeaderFooter() }.GetEnumerator(); }
	}
	public class Section { public HeadersFooters Headers { get; } = new HeadersFooters(); public HeadersFooters Footers { get; } = new HeadersFooters(); }
	public class Sections : IEnumerable
	{
		internal Sections(Document doc) { }
		public int Count { get { return 1; } }
		[System.Runtime.CompilerServices.IndexerName("Default")] public Section this[int index] { get { return new Section(); } }
		public Section Item(int index) { return this[index]; }
		public IEnumerator GetEnumerator() { return new Section[] { new Section() }.GetEnumerator(); }
	}

	public class InlineShape { }
	public class InlineShapes
	{
		Document doc;
		internal InlineShapes(Document doc) { this.doc = doc; }
		/// <summary>A picture is kept as a reference to its file in the text.</summary>
		public InlineShape AddPicture(string FileName, ref object LinkToFile, ref object SaveWithDocument, ref object Range) { doc.Text += "[picture " + FileName + "]"; doc.Saved = false; return new InlineShape(); }
		public InlineShape AddOLEObject(ref object ClassType, ref object FileName, ref object LinkToFile, ref object DisplayAsIcon, ref object IconFileName, ref object IconIndex, ref object IconLabel, ref object Range) { doc.Text += "[object " + FileName + "]"; doc.Saved = false; return new InlineShape(); }
	}

	/// <summary>The insertion point at the end of the active document.</summary>
	public class Selection
	{
		Document doc;
		internal Selection(Document doc) { this.doc = doc; }
		public InlineShapes InlineShapes { get { return new InlineShapes(doc); } }
		public void InsertFile(string FileName, ref object Range, ref object ConfirmConversions, ref object Link, ref object Attachment)
		{
			bool binary;
			doc.Text += CompoundText.Read(FileName, out binary);
			doc.Saved = false;
		}
	}

	/// <summary>
	/// A Word file (.doc, .dot) is a compound file whose "Contents" stream holds the text, and whose
	/// SummaryInformation property set holds the Title, Subject, Author and Keywords set in the document.
	/// Saving over a compound file keeps its other streams, such as the property sets that a metadata
	/// driver writes there, and keeps its SummaryInformation when the document has none of them set.
	/// </summary>
	internal static class CompoundText
	{
		const string Contents = "Contents";

		static bool IsCompound(string path)
		{
			byte[] head = new byte[8];
			if (!File.Exists(path))
				return false;
			using (FileStream f = File.OpenRead(path))
				f.Read(head, 0, 8);
			return BitConverter.ToUInt64(head, 0) == 0xE11AB1A1E011CFD0;
		}

		internal static string Read(string path, out bool binary)
		{
			if (!(binary = IsCompound(path)))
				return File.ReadAllText(path);
			using (RootStorage root = RootStorage.OpenRead(path, StorageModeFlags.None))
			using (StreamReader r = new StreamReader(root.OpenStream(Contents)))
				return r.ReadToEnd();
		}

		internal static void Write(string path, string text, bool binary, DocumentProperties properties)
		{
			bool compound = binary && IsCompound(path);
			if (!binary)
				File.WriteAllText(path, text);
			else
				using (RootStorage root = compound ? RootStorage.Open(path, FileMode.Open, FileAccess.ReadWrite, StorageModeFlags.None) : RootStorage.Create(path, OpenMcdf.Version.V3, StorageModeFlags.None))
				{
					CfbStream stream;
					if (!root.TryOpenStream(Contents, out stream))
						stream = root.CreateStream(Contents);
					byte[] bytes = System.Text.Encoding.UTF8.GetBytes(text);
					using (stream)
					{
						stream.SetLength(0);
						stream.Write(bytes, 0, bytes.Length);
					}
					byte[] summary = Summary(properties);
					if (summary != null)
					{
						if (!root.TryOpenStream("\u0005SummaryInformation", out stream))
							stream = root.CreateStream("\u0005SummaryInformation");
						using (stream)
						{
							stream.SetLength(0);
							stream.Write(summary, 0, summary.Length);
						}
					}
				}
		}

		/// <summary>
		/// The SummaryInformation property set (one section: the UTF-8 code page, then each property set
		/// as a string, Title = 2 to Keywords = 5), or null when none is set.
		/// </summary>
		static byte[] Summary(DocumentProperties properties)
		{
			string[] names = { "Title", "Subject", "Author", "Keywords" };
			List<int> ids = new List<int> { 1 };
			List<byte[]> values = new List<byte[]> { new byte[] { 2, 0, 0, 0, 0xE9, 0xFD, 0, 0 } };
			for (int i = 0; i < names.Length; i++)
			{
				object value = ((DocumentProperty)properties[names[i]]).Value;
				if (value == null || value.ToString() == "")
					continue;
				byte[] text = System.Text.Encoding.UTF8.GetBytes(value + "\0");
				byte[] v = new byte[8 + (text.Length + 3) / 4 * 4];
				v[0] = 30;
				BitConverter.GetBytes(text.Length).CopyTo(v, 4);
				text.CopyTo(v, 8);
				ids.Add(i + 2);
				values.Add(v);
			}
			if (ids.Count == 1)
				return null;
			MemoryStream ms = new MemoryStream();
			BinaryWriter w = new BinaryWriter(ms);
			w.Write((ushort)0xFFFE); w.Write((ushort)0); w.Write(0); w.Write(new byte[16]); w.Write(1);
			w.Write(new Guid("F29F85E0-4FF9-1068-AB91-08002B27B3D9").ToByteArray()); w.Write(48);
			int offset = 8 + 8 * ids.Count, size = offset;
			foreach (byte[] v in values) size += v.Length;
			w.Write(size); w.Write(ids.Count);
			for (int i = 0; i < ids.Count; i++) { w.Write(ids[i]); w.Write(offset); offset += values[i].Length; }
			foreach (byte[] v in values) w.Write(v);
			return ms.ToArray();
		}
	}
}
