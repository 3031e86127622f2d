using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace LansaRel.Setup.Tests
{
	// Shared by the tests: a registry and temp folder of their own (Mono keeps HKLM/HKCR in
	// MONO_REGISTRY_PATH), the msiexec stand-in on PATH, and a timer that answers message boxes.
	static class Harness
	{
		public static readonly string Root = Path.Combine(Path.GetTempPath(), "lansarel-setup-tests-" + Guid.NewGuid().ToString("N"));
		public static readonly string Repo = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../.."));

		static Harness()
		{
			foreach (string old in Directory.GetDirectories(Path.GetTempPath(), "lansarel-setup-tests-*"))
				Directory.Delete(old, true);
			Directory.CreateDirectory(Root + "/registry");
			Environment.SetEnvironmentVariable("MONO_REGISTRY_PATH", Root + "/registry");
			Environment.SetEnvironmentVariable("PATH", Repo + "/stubs/msiexec:" + Environment.GetEnvironmentVariable("PATH"));
		}

		public static void Init() { }

		public static string Dir(string name)
		{
			string path = Path.Combine(Root, name);
			Directory.CreateDirectory(path);
			return path;
		}

		public static object Field(object o, string name)
		{
			for (Type t = o.GetType(); t != null; t = t.BaseType)
			{
				FieldInfo f = t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
				if (f != null)
					return f.GetValue(o);
			}
			throw new MissingFieldException(o.GetType().Name, name);
		}

		// Message boxes (and the custom actions' "assembly in use" box) shown while the timer runs:
		// their texts; the answer (or OK) is pressed, or the box is closed.
		public static readonly List<string> Boxes = new List<string>();

		public static Timer AnswerBoxes(DialogResult answer = DialogResult.Yes)
		{
			Timer timer = new Timer { Interval = 100 };
			timer.Tick += delegate
			{
				// A form of another thread that comes or goes breaks the listing (that tick is skipped).
				Form[] forms;
				try { forms = Application.OpenForms.Cast<Form>().ToArray(); }
				catch (InvalidOperationException) { return; }
				foreach (Form box in forms.Where(f => f.GetType().Name == "MessageBoxForm" || f.GetType().Name == "AssemblyInUse"))
				{
					Boxes.Add(string.Join("|", box.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic)
						.Where(f => f.FieldType == typeof(string)).Select(f => f.GetValue(box))));
					Button button = box.Controls.OfType<Button>().FirstOrDefault(b => b.Text == answer.ToString() || b.DialogResult == DialogResult.OK);
					if (button != null)
						button.PerformClick();
					else
						box.Close();
				}
			};
			timer.Start();
			return timer;
		}
	}
}
