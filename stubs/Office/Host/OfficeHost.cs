// Stand-in for the Office applications and for Acrobat's plug-in, as the hosts of 023 and 010:
//   OfficeHost word|word2000|excel|powerpoint|visio|project [file]
//     creates the application (stubs/Office/Interop), hands it to the add-in the way Office does
//     (Connect.OnConnection, OnStartupComplete), opens the file, and shows a window with the
//     add-in's LansaRel menu: a button per item (clicking it clicks the item) and the active
//     document's text, which can be edited and saved (the host's own Save As).
//   OfficeHost acrobat isin|version|open|save|finalize|close <path>
//     calls the bridge's IAcrobat method as the plug-in does and prints the answer.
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

		_CommandBars bars = app is Microsoft.Office.Interop.Word.Application ? ((Microsoft.Office.Interop.Word.Application)app).CommandBars
			: app is Word.Application ? ((Word.Application)app).CommandBars : ((Microsoft.Office.Interop.HostApplication)app).CommandBars;
		Form window = new Form { Text = app.GetType().FullName, Width = 700, Height = 500 };
		TextBox text = new TextBox { Multiline = true, Dock = DockStyle.Fill };
		FlowLayoutPanel menu = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 70 };
		Button save = new Button { Text = "Save As (host)", AutoSize = true };
		Action refresh = () =>
		{
			menu.Controls.Clear();
			CommandBarPopup popup = (CommandBarPopup)bars.FindControl(Type.Missing, Type.Missing, "MenuFS", Type.Missing);
			foreach (CommandBarControl c in popup.Controls)
			{
				if (!c.Visible) continue;
				CommandBarControl item = c;
				Button b = new Button { Text = c.Caption.Replace("&", ""), Enabled = c.Enabled, AutoSize = true };
				b.Click += (s, e) => { Apply(app, text.Text); item.Execute(); Show(app, text); };
				menu.Controls.Add(b);
			}
			menu.Controls.Add(save);
		};
		save.Click += (s, e) =>
		{
			Microsoft.Office.Interop.Word.Document doc = ((Microsoft.Office.Interop.Word.Application)app).ActiveDocument;
			Apply(app, text.Text);
			object name = doc.FullName, missing = Type.Missing;
			doc.SaveAs(ref name, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing, ref missing);
		};
		window.Controls.Add(text);
		window.Controls.Add(menu);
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
		string path = args.Length > 2 ? args[2] : "";
		switch (args.Length > 1 ? args[1] : "")
		{
			case "isin": Console.WriteLine(acrobat.IsInLansaRel(path)); break;
			case "version": acrobat.IsInLansaRel(path); Console.WriteLine(acrobat.IsOpenVersion(path)); break;
			case "open": Console.Write(acrobat.LansaRelOpen()); break;
			case "save": Console.WriteLine(acrobat.LansaRelSave(path, path, "")); break;
			case "finalize":
				acrobat.RemoveOdi(path);
				bool confirmed = acrobat.LansaRelFinalizeConfirm(path);
				acrobat.LansaRelFinalize(path, !confirmed);
				Console.WriteLine(confirmed);
				break;
			case "close": acrobat.LansaRelClose(path); break;
			default: Console.Error.WriteLine("OfficeHost acrobat isin|version|open|save|finalize|close <path>"); return 1;
		}
		return 0;
	}
}
