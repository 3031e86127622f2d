using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;

namespace LansaRel.Admin.Tests
{
	/// <summary>
	/// Answers the modal windows a job opens, in order: each answer waits for the next open form
	/// it accepts (a dialog of 011, a message box) and acts on it as a user would.
	/// </summary>
	class Dialogs : IDisposable
	{
		readonly Queue<KeyValuePair<string, Action<Form>>> answers = new Queue<KeyValuePair<string, Action<Form>>>();
		readonly HashSet<Form> seen = new HashSet<Form>();
		readonly Timer timer = new Timer { Interval = 200 };
		public readonly List<string> Seen = new List<string>();

		public Dialogs()
		{
			timer.Tick += (s, e) => Poll();
			timer.Start();
		}

		/// <summary>
		/// The next form of this class (011's dialogs are internal, so they are named) gets act.
		/// </summary>
		public Dialogs Then(string typeName, Action<Form> act)
		{
			answers.Enqueue(new KeyValuePair<string, Action<Form>>(typeName, act));
			return this;
		}

		/// <summary>
		/// The next message box (or any form named so) gets this answer.
		/// </summary>
		public Dialogs ThenMessage(DialogResult answer)
		{
			return Then("MessageBoxForm", f => f.DialogResult = answer);
		}

		public int Pending
		{
			get { return answers.Count; }
		}

		void Poll()
		{
			foreach (Form form in new List<Form>(FormsOpen()))
			{
				if (seen.Contains(form) || !form.Visible)
					continue;
				seen.Add(form);
				Seen.Add(form.GetType().Name + ": " + form.Text);
				if (answers.Count > 0 && answers.Peek().Key == form.GetType().Name)
				{
					// Run after this tick, so that a window the answer opens is answered by a
					// later tick.
					Action<Form> act = answers.Dequeue().Value;
					form.BeginInvoke((MethodInvoker)(() => act(form)));
				}
				else if (form.Modal)
					// An unexpected window is closed, so a test never hangs on it.
					form.DialogResult = DialogResult.Cancel;
			}
		}

		/// <summary>A copy of the open forms, taken again when a form of another thread comes or goes meanwhile.</summary>
		static IEnumerable<Form> FormsOpen()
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

		public void Dispose()
		{
			timer.Stop();
			timer.Dispose();
		}

		public static T Field<T>(object owner, string name)
		{
			for (Type t = owner.GetType(); t != null; t = t.BaseType)
			{
				FieldInfo f = t.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
				if (f != null)
					return (T)f.GetValue(owner);
			}
			throw new ArgumentException(owner.GetType().Name + " has no field " + name);
		}

		public static void Click(object owner, string button)
		{
			Field<Button>(owner, button).PerformClick();
		}

		/// <summary>
		/// Types the text as a user does: each character goes to the control that has the focus
		/// when it is typed.
		/// </summary>
		public static void Type(Control window, string text)
		{
			foreach (char c in text)
			{
				Control focused = window;
				while (!focused.Focused)
					focused = focused.Controls.Cast<Control>().First(child => child.ContainsFocus);
				Message m = Message.Create(focused.Handle, 0x0102 /* WM_CHAR */, (IntPtr)c, IntPtr.Zero);
				typeof(Control).GetMethod("WndProc", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(focused, new object[] { m });
			}
		}

		public static void Set(object owner, string property, object value)
		{
			owner.GetType().GetProperty(property, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(owner, value, null);
		}
	}
}
