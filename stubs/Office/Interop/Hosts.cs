// Stand-in for the Excel, PowerPoint, Visio and Project interop assemblies, with only the members
// that 023 calls. Each application keeps its open documents (workbooks, presentations, drawings,
// projects) as text files read on open and written on save; inserted files are appended.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Microsoft.Office.Core;

namespace Microsoft.Office.Interop
{
	/// <summary>What the hosts' documents share: a file on disk holding the document's text.</summary>
	public class FileDocument
	{
		internal HostApplication host;
		internal string file;
		public string Text = "";
		/// <summary>
		/// Opening reads the whole file as text, so a missing file throws FileNotFoundException
		/// here, where the real Office hosts raise a COMException.
		/// </summary>
		internal FileDocument(HostApplication host, string file) { this.host = host; this.file = file; if (file != null) Text = System.IO.File.ReadAllText(file); }
		public string FullName { get { return file ?? "Untitled"; } }
		/// <summary>
		/// An unsaved document is named "Untitled" in this stub, unlike the real hosts, which give
		/// numbered names such as Book1 or Presentation1.
		/// </summary>
		public string Name { get { return file == null ? "Untitled" : file.Substring(file.LastIndexOfAny(new char[] { '/', '\\' }) + 1); } }
		public string Path { get { return file == null ? "" : file.Substring(0, Math.Max(0, file.LastIndexOfAny(new char[] { '/', '\\' }))); } }
		public bool Saved = true;
		public bool ReadOnly;
		public DocumentProperties BuiltInDocumentProperties = new DocumentProperties();
		public DocumentProperties BuiltinDocumentProperties { get { return BuiltInDocumentProperties; } }
		internal static string Full(object path) { return (string)path; }
		/// <summary>A file marked read-only is not written, as on Windows (under Mono, root could write it).</summary>
		public void Save() { if (host.BeforeSave(this, false)) return; if (new FileInfo(file).IsReadOnly) throw new UnauthorizedAccessException("Access to the path '" + file + "' is denied."); System.IO.File.WriteAllText(file, Text); Saved = true; }
		internal void SaveTo(object path, bool rename)
		{
			if (rename && host.BeforeSave(this, true)) return;
			string full = Full(path);
			System.IO.File.WriteAllText(full, Text);
			if (rename) { file = full; Saved = true; host.Recent.Insert(0, full); }
		}
		public void SaveCopyAs(object Filename) { SaveTo(Filename, false); }
		public void Close() { host.Close(this); }
		internal void Append(string what) { Text += what; Saved = false; }
		public DocWindows Windows { get { return new DocWindows { doc = this }; } }
	}

	public class DocWindow { internal FileDocument doc; public void Activate() { doc.host.Activate(doc); } }
	public class DocWindows { internal FileDocument doc; public DocWindow this[object index] { get { return new DocWindow { doc = doc }; } } }

	/// <summary>The hosts' shared application part: open documents, recent files, command bars.</summary>
	public class HostApplication
	{
		internal List<FileDocument> docs = new List<FileDocument>();
		internal List<string> Recent = new List<string>();
		internal FileDocument active;
		public CommandBars CommandBars { get; } = new CommandBars();
		/// <summary>
		/// Fixed at "11.0" in this stub, while the real hosts report their installed version.
		/// </summary>
		public string Version = "11.0";
		internal virtual bool BeforeSave(FileDocument doc, bool saveAsUI) { return false; }
		internal virtual void Opened(FileDocument doc) { }
		internal virtual void Activated(FileDocument doc, bool active) { }
		internal T Open<T>(T doc) where T : FileDocument
		{
			foreach (FileDocument d in docs) if (d.file == doc.file && doc.file != null) { Activate(d); return (T)d; }
			docs.Add(doc);
			if (doc.file != null) Recent.Insert(0, doc.file);
			Activate(doc);
			Opened(doc);
			return doc;
		}
		internal void Activate(FileDocument doc) { if (active != null) Activated(active, false); active = doc; if (doc != null) Activated(doc, true); }
		/// <summary>As Office does, the closing window is deactivated while its document is still open.</summary>
		internal void Close(FileDocument doc) { if (doc == active) Activate(null); docs.Remove(doc); Activate(docs.Count > 0 ? docs[docs.Count - 1] : null); }
		/// <summary>
		/// Throws InvalidOperationException when nothing is open, where PowerPoint's
		/// ActivePresentation, for one, raises a COMException.
		/// </summary>
		internal FileDocument Active { get { if (active == null) throw new InvalidOperationException("No document is open."); return active; } }
		public FileDialog get_FileDialog(MsoFileDialogType FileDialogType) { FileDialog d = new FileDialog(FileDialogType); d.Filters.Add("All Files", "*.*", null); return d; }
	}

	public class DocumentList<T> : IEnumerable where T : FileDocument
	{
		internal HostApplication app;
		public int Count { get { return app.docs.Count; } }
		public IEnumerator GetEnumerator() { return app.docs.GetEnumerator(); }
	}
}

namespace Excel
{
	using Microsoft.Office.Interop;
	public enum XlFileFormat { xlAddIn = 18, xlCSV = 6, xlCSVMac = 22, xlCSVMSDOS = 24, xlCurrentPlatformText = -4158, xlDBF2 = 7, xlDBF3 = 8, xlDBF4 = 11, xlDIF = 9, xlExcel2 = 16, xlExcel3 = 29, xlExcel4 = 33, xlExcel4Workbook = 35, xlExcel5 = 39, xlExcel9795 = 43, xlExcel = 39, xlHtml = 44, xlSYLK = 2, xlTemplate = 17, xlTextMac = 19, xlTextMSDOS = 21, xlTextPrinter = 36, xlUnicodeText = 42, xlWK = 0, xlWK1 = 5, xlWK1ALL = 31, xlWK1FMT = 30, xlWK3 = 15, xlWK3FM3 = 32, xlWK4 = 38, xlWKS = 4, xlWQ = 0, xlWQ1 = 34, xlWorkbookNormal = -4143, xlXMLSpreadsheet = 46 }
	public enum XlSaveAsAccessMode { xlExclusive = 3, xlNoChange = 1, xlShared = 2 }
	public enum XlSaveConflictResolution { xlLocalSessionChanges = 2, xlOtherSessionChanges = 3, xlUserResolution = 1 }
	public enum XlBuiltInDialog { xlDialogOpen = 1, xlDialogSaveAs = 5 }

	public delegate void AppEvents_WorkbookOpenEventHandler(Workbook Wb);
	public delegate void AppEvents_WorkbookBeforeSaveEventHandler(Workbook Wb, bool SaveAsUI, ref bool Cancel);
	public delegate void AppEvents_WindowActivateEventHandler(Workbook Wb, Window Wn);
	public delegate void AppEvents_WindowDeactivateEventHandler(Workbook Wb, Window Wn);

	public class Window { }
	public class _Workbook : FileDocument
	{
		internal _Workbook(HostApplication host, string file) : base(host, file) { }
		/// <summary>
		/// Only Filename is used: format, passwords and access mode are ignored and the text is
		/// written as is, unlike Excel, which converts the file.
		/// </summary>
		public void SaveAs(object Filename, object FileFormat, object Password, object WriteResPassword, object ReadOnlyRecommended, object CreateBackup, XlSaveAsAccessMode AccessMode, object ConflictResolution, object AddToMru, object TextCodepage, object TextVisualLayout) { SaveTo(Filename, true); }
		/// <summary>
		/// The arguments are ignored, so unsaved changes are dropped without a prompt, where Excel
		/// saves, discards or asks as SaveChanges says.
		/// </summary>
		public void Close(object SaveChanges, object Filename, object RouteWorkbook) { Close(); }
		public XlFileFormat FileFormat = XlFileFormat.xlWorkbookNormal;
	}
	public class Workbook : _Workbook { internal Workbook(HostApplication host, string file) : base(host, file) { } }

	public class Workbooks : DocumentList<Workbook>
	{
		public Workbook Open(string Filename, object UpdateLinks, object ReadOnly, object Format, object Password, object WriteResPassword, object IgnoreReadOnlyRecommended, object Origin, object Delimiter, object Editable, object Notify, object Converter, object AddToMru)
		{ return app.Open(new Workbook(app, FileDocument.Full(Filename))); }
		/// <summary>A new workbook, filled from the template file when one is given.</summary>
		public Workbook Add(object Template)
		{ Workbook wb = app.Open(new Workbook(app, null)); if (Template is string) wb.Text = System.IO.File.ReadAllText(FileDocument.Full(Template)); return wb; }
	}

	public class RecentFiles { public int Maximum = 9; }
	/// <summary>The active sheet of the active workbook: inserted pictures and objects are noted in its text.</summary>
	public class _Worksheet
	{
		internal _Workbook wb;
		/// <summary>
		/// Index is ignored and a collection always comes back, unlike Excel, which returns the
		/// single picture or object for a given index.
		/// </summary>
		public object Pictures(object Index) { return new Pictures { wb = wb }; }
		public object OLEObjects(object Index) { return new OLEObjects { wb = wb }; }
	}
	public class Worksheet : _Worksheet { }
	/// <summary>
	/// Returns null here, where Excel returns the inserted Picture.
	/// </summary>
	public class Pictures { internal _Workbook wb; public object Insert(string Filename, object Converter) { wb.Append("[picture " + Filename + "]"); return null; } }
	public class OLEObjects
	{
		internal _Workbook wb;
		/// <summary>
		/// Returns null here, where Excel returns the new OLEObject.
		/// </summary>
		public object Add(object ClassType, object Filename, object Link, object DisplayAsIcon, object IconFileName, object IconIndex, object IconLabel, object Left, object Top, object Width, object Height)
		{ wb.Append("[object " + Filename + "]"); return null; }
	}
	/// <summary>
	/// Shows nothing and always returns false, as if cancelled, while Excel shows the built-in
	/// dialog.
	/// </summary>
	public class Dialog { internal _Application app; public bool Show(params object[] args) { return false; } }
	public class Dialogs { internal _Application app; public Dialog this[XlBuiltInDialog index] { get { return new Dialog { app = app }; } } }

	public class _Application : HostApplication
	{
		public string Name = "Microsoft Excel";
		public Workbooks Workbooks;
		public RecentFiles RecentFiles = new RecentFiles();
		public Dialogs Dialogs;
		/// <summary>The File menu holds the built-in Open (23), Save (3) and Save As (748) buttons.</summary>
		public _Application()
		{
			Workbooks = new Workbooks { app = this }; Dialogs = new Dialogs { app = this };
			CommandBarPopup file = (CommandBarPopup)CommandBars.ActiveMenuBar.Controls.Add(MsoControlType.msoControlPopup, null, null, null, null);
			file.Caption = "&File";
			foreach (int id in new int[] { 23, 3, 748 })
				file.Controls.Add(MsoControlType.msoControlButton, id, null, null, null);
		}
		public Workbook ActiveWorkbook { get { return (Workbook)active; } }
		public object ActiveSheet { get { return new Worksheet { wb = (Workbook)Active }; } }

		public event AppEvents_WorkbookOpenEventHandler WorkbookOpen;
		public event AppEvents_WorkbookBeforeSaveEventHandler WorkbookBeforeSave;
		public event AppEvents_WindowActivateEventHandler WindowActivate;
		public event AppEvents_WindowDeactivateEventHandler WindowDeactivate;
		internal override void Opened(FileDocument doc) { if (WorkbookOpen != null) WorkbookOpen((Workbook)doc); }
		internal override void Activated(FileDocument doc, bool on)
		{
			if (on && WindowActivate != null) WindowActivate((Workbook)doc, new Window());
			if (!on && WindowDeactivate != null) WindowDeactivate((Workbook)doc, new Window());
		}
		internal override bool BeforeSave(FileDocument doc, bool saveAsUI) { bool cancel = false; if (WorkbookBeforeSave != null) WorkbookBeforeSave((Workbook)doc, saveAsUI, ref cancel); return cancel; }
	}
	public class Application : _Application { }
}

namespace Microsoft.Office.Interop.PowerPoint
{
	public enum PpSaveAsFileType { ppSaveAsPresentation = 1, ppSaveAsDefault = 11, ppSaveAsPDF = 32 }

	public delegate void EApplication_PresentationOpenEventHandler(Presentation Pres);
	public delegate void EApplication_PresentationBeforeSaveEventHandler(Presentation Pres, ref bool Cancel);
	public delegate void EApplication_WindowActivateEventHandler(Presentation Pres, DocumentWindow Wn);
	public delegate void EApplication_WindowDeactivateEventHandler(Presentation Pres, DocumentWindow Wn);

	public class Shape
	{
		/// <summary>
		/// Empty bodies: nothing is scaled or selected, unlike PowerPoint.
		/// </summary>
		public void ScaleWidth(float Factor, MsoTriState RelativeToOriginalSize, MsoScaleFrom fScale) { }
		public void ScaleHeight(float Factor, MsoTriState RelativeToOriginalSize, MsoScaleFrom fScale) { }
		public void Select(MsoTriState Replace) { }
	}
	public class Shapes
	{
		internal Presentation pres;
		public Shape AddPicture(string FileName, MsoTriState LinkToFile, MsoTriState SaveWithDocument, float Left, float Top, float Width, float Height) { pres.Append("[picture " + FileName + "]"); return new Shape(); }
		public Shape AddOLEObject(float Left, float Top, float Width, float Height, string ClassName, string FileName, MsoTriState DisplayAsIcon, string IconFileName, int IconIndex, string IconLabel, MsoTriState Link) { pres.Append("[object " + FileName + "]"); return new Shape(); }
	}
	public class Slide { public Shapes Shapes; }
	public class Slides
	{
		internal Presentation pres;
		/// <summary>
		/// Any index gives a slide, where PowerPoint raises an error for an index out of range.
		/// </summary>
		[System.Runtime.CompilerServices.IndexerName("Default")] public Slide this[object index] { get { return new Slide { Shapes = new Shapes { pres = pres } }; } }
		public Slide Item(object index) { return this[index]; }
	}
	/// <summary>
	/// Fixed at 1 in this stub, whereas PowerPoint reports the selected slide's number.
	/// </summary>
	public class SlideRange { public int SlideIndex = 1; }
	public class Selection { public SlideRange SlideRange = new SlideRange(); }
	public class DocumentWindow { public Selection Selection = new Selection(); }

	public class Presentation : Microsoft.Office.Interop.FileDocument
	{
		internal Presentation(Microsoft.Office.Interop.HostApplication host, string file) : base(host, file) { }
		public Slides Slides { get { return new Slides { pres = this }; } }
		public new MsoTriState Saved { get { return base.Saved ? MsoTriState.msoTrue : MsoTriState.msoFalse; } set { base.Saved = value == MsoTriState.msoTrue; } }
		public new MsoTriState ReadOnly { get { return base.ReadOnly ? MsoTriState.msoTrue : MsoTriState.msoFalse; } }
		/// <summary>
		/// File format and font embedding are ignored, so even ppSaveAsPDF writes the
		/// presentation's text.
		/// </summary>
		public void SaveAs(string FileName, PpSaveAsFileType FileFormat, MsoTriState EmbedTrueTypeFonts) { SaveTo(FileName, true); }
		public void SaveCopyAs(string FileName, PpSaveAsFileType FileFormat, MsoTriState EmbedTrueTypeFonts) { SaveTo(FileName, false); }
		public void Merge(string Path) { Append(System.IO.File.ReadAllText(Full(Path))); }
	}

	public class Presentations : Microsoft.Office.Interop.DocumentList<Presentation>
	{
		/// <summary>Untitled opens a copy of the file as a new presentation.</summary>
		public Presentation Open(string FileName, MsoTriState ReadOnly, MsoTriState Untitled, MsoTriState WithWindow)
		{
			Presentation p = new Presentation(app, Microsoft.Office.Interop.FileDocument.Full(FileName));
			if (Untitled == MsoTriState.msoTrue) p.file = null;
			return app.Open(p);
		}
	}

	public class Application : Microsoft.Office.Interop.HostApplication
	{
		public string Name = "Microsoft PowerPoint";
		public Presentations Presentations;
		public Application() { Presentations = new Presentations { app = this }; }
		public Presentation ActivePresentation { get { return (Presentation)Active; } }
		public DocumentWindow ActiveWindow = new DocumentWindow();

		public event EApplication_PresentationOpenEventHandler PresentationOpen;
		public event EApplication_PresentationBeforeSaveEventHandler PresentationBeforeSave;
		public event EApplication_WindowActivateEventHandler WindowActivate;
		public event EApplication_WindowDeactivateEventHandler WindowDeactivate;
		internal override void Opened(Microsoft.Office.Interop.FileDocument doc) { if (PresentationOpen != null) PresentationOpen((Presentation)doc); }
		internal override void Activated(Microsoft.Office.Interop.FileDocument doc, bool on)
		{
			if (on && WindowActivate != null) WindowActivate((Presentation)doc, ActiveWindow);
			if (!on && WindowDeactivate != null) WindowDeactivate((Presentation)doc, ActiveWindow);
		}
		internal override bool BeforeSave(Microsoft.Office.Interop.FileDocument doc, bool saveAsUI) { bool cancel = false; if (PresentationBeforeSave != null) PresentationBeforeSave((Presentation)doc, ref cancel); return cancel; }
	}
}

namespace Visio
{
	using Microsoft.Office.Interop;
	public enum VisOpenSaveArgs { visSaveAsWS = 1 }
	public delegate void EApplication_WindowActivatedEventHandler(Window Window);
	public delegate void EApplication_BeforeDocumentCloseEventHandler(Document doc);
	public delegate void EApplication_DocumentOpenedEventHandler(Document doc);
	public class Window { }
	public class Document : FileDocument
	{
		internal Document(HostApplication host, string file) : base(host, file) { }
		public new short ReadOnly { get { return (short)(base.ReadOnly ? 1 : 0); } }
		public string Title = "", Subject = "", Creator = "", Description = "", Keywords = "", Manager = "", Company = "", Category = "";
		public void SaveAsEx(string FileName, short SaveFlags) { SaveTo(FileName, true); }
		public new void Close() { ((Application)host).Closing(this); base.Close(); }
	}
	public class Page
	{
		internal Application app;
		public void Import(string FileName) { app.ActiveDocument.Append("[imported " + FileName + "]"); }
		public void InsertFromFile(string FileName, short Flags) { app.ActiveDocument.Append("[object " + FileName + "]"); }
		/// <summary>
		/// Writes the active document's text whatever the extension, while Visio renders the page
		/// in the format the extension names.
		/// </summary>
		public void Export(string FileName) { System.IO.File.WriteAllText(FileDocument.Full(FileName), app.ActiveDocument.Text); }
	}
	public class Documents : DocumentList<Document>
	{
		public Document Open(string FileName) { return app.Open(new Document(app, FileDocument.Full(FileName))); }
	}
	public class Application : HostApplication
	{
		public string Name = "Microsoft Visio";
		public string ProductName = "Microsoft Visio";
		public Documents Documents;
		public Application() { Documents = new Documents { app = this }; }
		public Document ActiveDocument { get { return (Document)Active; } }
		public Page ActivePage { get { return new Page { app = this }; } }
		public event EApplication_WindowActivatedEventHandler WindowActivated;
		public event EApplication_BeforeDocumentCloseEventHandler BeforeDocumentClose;
		public event EApplication_DocumentOpenedEventHandler DocumentOpened;
		internal override void Opened(FileDocument doc) { if (DocumentOpened != null) DocumentOpened((Document)doc); }
		internal override void Activated(FileDocument doc, bool on) { if (on && WindowActivated != null) WindowActivated(new Window()); }
		internal void Closing(Document doc) { if (BeforeDocumentClose != null) BeforeDocumentClose(doc); }
	}
}

namespace MSProject
{
	using Microsoft.Office.Interop;
	public enum PjFileFormat { pjMPP = 0, pjMPT = 1, pjCSV = 6, pjTXT = 7, pjXLS = 8 }
	public enum PjPoolOpen { pjPromptPool = 0, pjPoolReadOnly = 1, pjPoolReadWrite = 2, pjPoolAndSharers = 3, pjDoNotOpenPool = 4 }
	public enum PjSaveType { pjDoNotSave = 0, pjSave = 1, pjPromptSave = 2 }
	public delegate void _EProjectApp2_WindowActivateEventHandler(Window activatedWindow);
	public delegate void _EProjectApp2_WindowDeactivateEventHandler(Window deactivatedWindow);
	public delegate void _EProjectApp2_ProjectBeforeSaveEventHandler(Project pj, ref bool Cancel);
	public delegate void _EProjectApp2_NewProjectEventHandler(Project pj);
	public delegate void _EProjectApp2_ProjectOpenEventHandler(Project pj);
	public class Window { }
	public class _IProjectDoc : FileDocument
	{
		internal _IProjectDoc(HostApplication host, string file) : base(host, file) { }
		public void SaveAs(string Name, PjFileFormat Format, params object[] rest) { SaveTo(Name, true); }
		public string FileFormat;
	}
	public class Project : _IProjectDoc { internal Project(HostApplication host, string file) : base(host, file) { } }
	public class Projects : DocumentList<Project> { }
	public class _MSProject : HostApplication
	{
		public string Name = "Microsoft Project";
		public int RecentFilesMaximum = 9;
		public Projects Projects;
		public _MSProject() { Projects = new Projects { app = this }; }
		public Project ActiveProject { get { return (Project)Active; } }
		public bool FileOpen(object Name, object ReadOnly, params object[] rest) { app().Open(new Project(this, FileDocument.Full(Name))); return true; }
		public bool FileSave() { ActiveProject.Save(); return true; }
		/// <summary>
		/// pjPromptSave closes without asking and without saving, like pjDoNotSave, where Project
		/// asks the user first.
		/// </summary>
		public bool FileClose(PjSaveType Save, object NoAuto) { if (Save == PjSaveType.pjSave && !ActiveProject.Saved) ActiveProject.Save(); ActiveProject.Close(); return true; }
		/// <summary>Inserts the other project's file into the active one.</summary>
		public bool ConsolidateProjects(object Filenames, object NewWindow, object AttachToSource, object PoolResources, object HideSubtasks, PjPoolOpen openPool, object Password, object WriteReserved) { ActiveProject.Append(System.IO.File.ReadAllText(FileDocument.Full(Filenames))); return true; }
		HostApplication app() { return this; }
		public event _EProjectApp2_WindowActivateEventHandler WindowActivate;
		public event _EProjectApp2_WindowDeactivateEventHandler WindowDeactivate;
		public event _EProjectApp2_ProjectBeforeSaveEventHandler ProjectBeforeSave;
		public event _EProjectApp2_ProjectOpenEventHandler ProjectOpen;
		internal override void Opened(FileDocument doc) { if (ProjectOpen != null) ProjectOpen((Project)doc); }
		internal override void Activated(FileDocument doc, bool on)
		{
			if (on && WindowActivate != null) WindowActivate(new Window());
			if (!on && WindowDeactivate != null) WindowDeactivate(new Window());
		}
		internal override bool BeforeSave(FileDocument doc, bool saveAsUI) { bool cancel = false; if (ProjectBeforeSave != null) ProjectBeforeSave((Project)doc, ref cancel); return cancel; }
	}
	public class Application : _MSProject { }
}
