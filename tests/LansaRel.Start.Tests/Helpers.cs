using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Runtime.Serialization.Formatters;
using System.Threading;
using System.Windows.Forms;
using LansaRel.Core.Tests;

namespace LansaRel.Start.Tests
{
	static class Helpers
	{
		static bool eventsStarted;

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
			RemotingServices.Marshal(new LansaRel.Events.EventObject(), "LansaRelEvents");
		}

		public static string NewFile(string prefix)
		{
			string file = Path.Combine(Path.GetTempPath(), prefix + Guid.NewGuid().ToString("N").Substring(0, 6) + ".txt");
			File.WriteAllText(file, prefix);
			return file;
		}

		public static Form OpenForm(string typeName)
		{
			return Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == typeName);
		}

		/// <summary>
		/// The texts of the open message boxes, after pressing the answer's button in each (Mono's
		/// message box buttons are known by their text).
		/// </summary>
		public static string AnswerBoxes(DialogResult answer)
		{
			string texts = "";
			foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToArray())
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

		public static bool WaitFor(Func<bool> condition)
		{
			for (int i = 0; i < 200 && !condition(); i++)
				Thread.Sleep(50);
			return condition();
		}
	}
}
