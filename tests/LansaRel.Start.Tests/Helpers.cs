using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Runtime.Serialization.Formatters;
using System.Threading;
using System.Windows.Forms;
using LansaRel.Controls;
using LansaRel.Core.Tests;
using LansaRel.Explorer;
using Microsoft.Win32;
using File = System.IO.File;

namespace LansaRel.Start.Tests
{
	static class Helpers
	{
		static bool eventsStarted;
		public static LansaRel.Events.EventObject Events;

		/// <summary>
		/// The notification service the peer's EventServer connects to, as fshost hosts it (on
		/// the event port that CoreFixture configures).
		/// </summary>
		public static void StartEvents()
		{
			if (eventsStarted)
				return;
			eventsStarted = true;
			Hashtable props = new Hashtable();
			props["name"] = "Events";
			props["port"] = CoreFixture.EventPort;
			BinaryServerFormatterSinkProvider provider = new BinaryServerFormatterSinkProvider();
			provider.TypeFilterLevel = TypeFilterLevel.Full;
			ChannelServices.RegisterChannel(new TcpChannel(props, new BinaryClientFormatterSinkProvider(), provider), false);
			RemotingServices.Marshal(Events = new LansaRel.Events.EventObject(), "LansaRelEvents");
		}

		/// <summary>
		/// What setup puts in place for the common dialogs (013): the folder types' icons under HKCR
		/// (.edms… -> class -> DefaultIcon, here a blank one, in the tests' own registry) and the
		/// install tree's icons (Ico\); the dialogs start at the root and at their own size.
		/// </summary>
		public static void PrepareDialogs(string root)
		{
			string icon = Path.Combine(Path.GetTempPath(), "lansarel-folder.png");
			using (Bitmap bmp = new Bitmap(32, 32))
				bmp.Save(icon, System.Drawing.Imaging.ImageFormat.Png);
			foreach (string ext in Global.FolderExt.Where(e => e != null))
			{
				Registry.ClassesRoot.CreateSubKey(ext).SetValue("", "LansaRel" + ext);
				Registry.ClassesRoot.CreateSubKey("LansaRel" + ext + @"\DefaultIcon").SetValue("", icon);
			}
			Directory.CreateDirectory(root + "Ico");
			// (once: an open dialog keeps the icons it loaded open)
			foreach (string file in Directory.GetFiles(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../build/Ico")))
				if (!File.Exists(root + "Ico/" + Path.GetFileName(file)))
					File.Copy(file, root + "Ico/" + Path.GetFileName(file));
			Registry.CurrentUser.DeleteSubKeyTree(@"Software\TORTEZA\LansaRel\ComDlg32", false);
			EPeers.InitLocalPeer();
		}

		/// <summary>The user picks the folder in a common dialog's "Look in" tree.</summary>
		public static void LookIn(Form dialog, string folder)
		{
			TreeComboBox combo = (TreeComboBox)DialogField(dialog, "comboBoxLookIn");
			combo.SelectedIndex = combo.Items.Cast<TreeComboBox.Item>().ToList().FindIndex(item => item.Text == folder);
			typeof(ComboBox).GetMethod("OnSelectionChangeCommitted", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(combo, new object[] { EventArgs.Empty });
		}

		public static object DialogField(Form dialog, string name)
		{
			return typeof(LansaRel.ComDlg32.CommonDialog).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(dialog);
		}

		public static string NewFile(string prefix)
		{
			string file = Path.Combine(Path.GetTempPath(), prefix + Guid.NewGuid().ToString("N").Substring(0, 6) + ".txt");
			File.WriteAllText(file, prefix);
			return file;
		}

		public static Form OpenForm(string typeName)
		{
			return Forms().FirstOrDefault(f => f.GetType().Name == typeName);
		}

		/// <summary>
		/// A copy of the open forms. A form of another thread (a progress dialog) that opens or closes
		/// meanwhile breaks the enumeration; the copy is then taken again, so that no exception leaves a
		/// timer's tick (under Mono it would come out of the modal loop the product is in).
		/// </summary>
		public static Form[] Forms()
		{
			while (true)
				try
				{
					return Application.OpenForms.Cast<Form>().ToArray();
				}
				catch (InvalidOperationException)
				{
				}
		}

		/// <summary>
		/// The texts of the open message boxes, after pressing the answer's button in each (Mono's
		/// message box buttons are known by their text).
		/// </summary>
		public static string AnswerBoxes(DialogResult answer)
		{
			string texts = "";
			foreach (Form box in Forms().Where(f => f.GetType().Name == "MessageBoxForm"))
			{
				texts += box.GetType().GetField("msgbox_text", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(box) + "\n";
				Button button = box.Controls.OfType<Button>().FirstOrDefault(b => b.Text == answer.ToString());
				if (button != null)
					button.PerformClick();
				else
					box.Close();
			}
			return texts;
		}

		/// <summary>
		/// Whether an object of the type handles the event (by its private field) of the object.
		/// </summary>
		public static bool Subscribed(object source, string eventField, Type handlerType)
		{
			Delegate handlers = (Delegate)source.GetType().GetField(eventField, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(source);
			return handlers != null && handlers.GetInvocationList().Any(d => handlerType.IsInstanceOfType(d.Target));
		}

		/// <summary>
		/// How many handlers the event (by its private field) of the object has.
		/// </summary>
		public static int Subscribers(object source, string eventField)
		{
			Delegate handlers = (Delegate)source.GetType().GetField(eventField, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(source);
			return handlers == null ? 0 : handlers.GetInvocationList().Length;
		}

		public static bool WaitFor(Func<bool> condition)
		{
			for (int i = 0; i < 200 && !condition(); i++)
				Thread.Sleep(50);
			return condition();
		}
	}
}
