// Stand-in for the Office applications and for Acrobat's plug-in, as the hosts of 023 and 010:
//   OfficeHost word|word2000|excel|powerpoint|visio|project [file]
//     creates the application (stubs/Office/Interop), hands it to the add-in the way Office does
//     (Connect.OnConnection, OnStartupComplete), opens the file, and shows a window with the
//     add-in's LansaRel menu: a button per item (clicking it clicks the item) and, for word, the
//     active document's text, which can be edited and saved (the host's own Save As).
//   OfficeHost acrobat <verb> <path> [<verb> <path>...]   verbs: isin|version|open|save|finalize|close
//     one session of the viewer: calls the bridge's IAcrobat methods in turn, as the plug-in does,
//     and prints the answers; a path "-" is the document the viewer shows: the last path given, or
//     the one the last open or save answered; an open or save that answers nothing (cancelled)
//     ends the session. The session ends as the viewer's does, with its message loop.
using System;
using System.Collections;
using System.Windows.Forms;
using Extensibility;
using Microsoft.Office.Core;

static class OfficeHost
{
	[STAThread]
	static int Main(string[] args)
	{
		if (args.Length > 0 && args[0] == "acrobat")
			return Acrobat(args);

		object app;
		switch (args.Length > 0 ? args[0] : "word")
		{
			case "word2000": app = new Word.Application("9.0"); break;
			case "excel": app = new Excel.Application(); break;
			case "powerpoint": app = new Microsoft.Office.Interop.PowerPoint.Application(); break;
			case "visio": app = new Visio.Application(); break;
			case "project": app = new MSProject.Application(); break;
			default: app = new Microsoft.Office.Interop.Word.Application(); break;
		}
		Array custom = null;
		LansaRel.MSOffice.Connect addin = new LansaRel.MSOffice.Connect();
		addin.OnConnection(app, ext_ConnectMode.ext_cm_Startup, null, ref custom);
		addin.OnStartupComplete(ref custom);
		if (args.Length > 1 && app is Microsoft.Office.Interop.Word.Application)
			((Microsoft.Office.Interop.Word.Application)app).Documents.Open(args[1], false, true);
		else if (args.Length > 1 && app is Word.Application)
			((Word.Application)app).Documents.Open(args[1], false, true);
		else if (args.Length > 1 && app is Excel.Application)
			((Excel.Application)app).Workbooks.Open(args[1], null, null, null, null, null, null, null, null, null, null, null, null);
		else if (args.Length > 1 && app is Microsoft.Office.Interop.PowerPoint.Application)
			((Microsoft.Office.Interop.PowerPoint.Application)app).Presentations.Open(args[1], MsoTriState.msoFalse, MsoTriState.msoFalse, MsoTriState.msoTrue);
		else if (args.Length > 1 && app is Visio.Application)
			((Visio.Application)app).Documents.Open(args[1]);
		else if (args.Length > 1 && app is MSProject.Application)
			((MSProject.Application)app).FileOpen(args[1], false);

		_CommandBars bars = app is Microsoft.Office.Interop.Word.Application ? ((Microsoft.Office.Interop.Word.Application)app).CommandBars
			: app is Word.Application ? ((Word.Application)app).CommandBars : ((Microsoft.Office.Interop.HostApplication)app).CommandBars;
		Form window = new Form { Text = app.GetType().FullName, Width = 700, Height = 500 };
		TextBox text = new TextBox { Multiline = true, Dock = DockStyle.Fill };
		FlowLayoutPanel menu = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true };
		Button save = new Button { Text = "Save As (host)", AutoSize = true };
		Action refresh = () =>
		{
			menu.Controls.Clear();
			CommandBarPopup popup = (CommandBarPopup)bars.FindControl(Type.Missing, Type.Missing, "MenuFS", Type.Missing);
			foreach (CommandBarControl c in popup.Controls)
			{
				if (!c.Visible) continue;
				CommandBarControl item = c;
				Button b = new Button { Text = c.Caption.Replace("&", ""), Enabled = c.Enabled, AutoSize = true, Tag = c };
				b.Click += (s, e) => { Apply(app, text.Text); item.Execute(); Show(app, text); };
				menu.Controls.Add(b);
			}
			if (app is Microsoft.Office.Interop.Word.Application)
				menu.Controls.Add(save);
		};
		save.Click += (s, e) =>
		{
			Microsoft.Office.Interop.Word.Document doc = ((Microsoft.Office.Interop.Word.Application)app).ActiveDocument;
			Apply(app, text.Text);
			object name = doc.FullName, missing = Type.Missing;
			doc.SaveAs(ref name, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing);
		};
		// The add-in enables and disables its items on the host's events (Word's a moment after a
		// close): the buttons follow them; the host's Save As needs an open document.
		Timer follow = new Timer { Interval = 200, Enabled = true };
		follow.Tick += (s, e) =>
		{
			foreach (Control b in menu.Controls) if (b.Tag != null) b.Enabled = ((CommandBarControl)b.Tag).Enabled;
			save.Enabled = app is Microsoft.Office.Interop.Word.Application && ((Microsoft.Office.Interop.Word.Application)app).Documents.Count > 0;
		};
		window.Controls.Add(text);
		window.Controls.Add(menu);
		window.Shown += (s, e) => { refresh(); Show(app, text); };
		window.Activated += (s, e) => { refresh(); Show(app, text); };
		Application.Run(window);
		addin.OnBeginShutdown(ref custom);
		addin.OnDisconnection(ext_DisconnectMode.ext_dm_HostShutdown, ref custom);
		return 0;
	}

	/// <summary>The active document's text (Word) or the active file document's text (the others).</summary>
	static void Show(object app, TextBox text)
	{
		try { text.Text = app is Microsoft.Office.Interop.Word.Application ? ((Microsoft.Office.Interop.Word.Application)app).ActiveDocument.Text : ""; }
		catch (InvalidOperationException) { text.Text = ""; }
	}

	static void Apply(object app, string text)
	{
		if (app is Microsoft.Office.Interop.Word.Application && ((Microsoft.Office.Interop.Word.Application)app).Documents.Count > 0
			&& ((Microsoft.Office.Interop.Word.Application)app).ActiveDocument.Text != text)
			((Microsoft.Office.Interop.Word.Application)app).ActiveDocument.Content.Text = text;
	}

	static int Acrobat(string[] args)
	{
		LansaRel.Acrobat.IAcrobat acrobat = new LansaRel.Acrobat.LansaRelAcrobat();
		int code = 0;
		string path = "";
		EventHandler session = null;
		session = (s, e) =>
		{
			Application.Idle -= session;
			for (int i = 1; i < Math.Max(args.Length, 2) && code == 0; i += 2)
			{
				if (i + 1 < args.Length && args[i + 1] != "-")
					path = args[i + 1];
				switch (i < args.Length ? args[i] : "")
				{
					case "isin": Console.WriteLine(acrobat.IsInLansaRel(path)); break;
					case "version": acrobat.IsInLansaRel(path); Console.WriteLine(acrobat.IsOpenVersion(path)); break;
					case "open": Console.Write(path = acrobat.LansaRelOpen()); path = path.Split('\n')[0]; code = path.Length > 0 ? 0 : 1; break;
					case "save": Console.WriteLine(path = acrobat.LansaRelSave(path, path, "")); code = path.Length > 0 ? 0 : 1; break;
					case "finalize":
						acrobat.RemoveOdi(path);
						bool confirmed = acrobat.LansaRelFinalizeConfirm(path);
						acrobat.LansaRelFinalize(path, !confirmed);
						Console.WriteLine(confirmed);
						break;
					case "close": acrobat.LansaRelClose(path); break;
					default: Console.Error.WriteLine("OfficeHost acrobat isin|version|open|save|finalize|close <path|-> [<verb> <path|->...]"); code = 1; break;
				}
			}
			Application.ExitThread();
		};
		Application.Idle += session;
		Application.Run();
		return code;
	}
}
