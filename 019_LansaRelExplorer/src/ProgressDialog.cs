using System;
using System.Threading;
using System.Windows.Forms;

using LansaRel.Controls;

namespace LansaRel.Explorer
{
	/// <summary>
	/// Progress of a command over count items of steps increments each. The ProgressDialogForm
	/// runs on its own thread, so the command's loop can go on while the form stays responsive;
	/// the loop asks IsActive and stops once the user cancelled or End was called.
	/// </summary>
	public class ProgressDialog
	{
		private ProgressDialogForm form;
		private Thread thread;
		private ManualResetEvent created = new ManualResetEvent(false);

		private int count;
		private int steps;
		private int done;
		private bool active = true;
		private string from = "";
		private string to = "";
		private DateTime startTime = DateTime.Now;

		public ProgressDialog(int count, int steps, string from, string to, int fromFlag, int toFlag)
		{
			this.count = count;
			this.steps = steps;
			this.from = from;
			this.to = to;
			Create(RC.ProgressDialog.Title, fromFlag, toFlag);
		}

		/// <summary>
		/// The count is set later through Count.
		/// </summary>
		public ProgressDialog(string title, int steps, int fromFlag, int toFlag)
		{
			this.count = 1;
			this.steps = steps;
			Create(title, fromFlag, toFlag);
		}

		private void Create(string title, int fromFlag, int toFlag)
		{
			thread = new Thread(new ThreadStart(delegate
			{
				try
				{
					form = new ProgressDialogForm(fromFlag, toFlag);
					form.Text = title;
					form.name.Text = RC.ProgressDialog.PreparingTo;
					form.remaining.Text = "";
					form.Closed += new EventHandler(OnClosed);
					form.HandleCreated += delegate { created.Set(); };
					UpdateFromTo();
					UpdateBar();
					Application.Run(form);
				}
				catch (Exception)
				{
					// Without its form the command still runs; messages then use plain boxes.
					form = null;
				}
				finally
				{
					created.Set();
				}
			}));
			thread.IsBackground = true;
			thread.SetApartmentState(ApartmentState.STA);
			thread.Start();
			created.WaitOne();
		}

		private void OnClosed(object sender, EventArgs e)
		{
			active = false;
		}

		private void Invoke(MethodInvoker method)
		{
			try
			{
				if (form != null && form.IsHandleCreated && !form.IsDisposed)
					form.Invoke(method);
			}
			catch (ObjectDisposedException)
			{
			}
			catch (InvalidOperationException)
			{
			}
		}

		/// <summary>
		/// False once the user cancelled or End was called.
		/// </summary>
		public bool IsActive
		{
			get { return active; }
		}

		public int Count
		{
			get { return count; }
			set
			{
				count = value;
				Invoke(UpdateBar);
			}
		}

		public string From
		{
			get { return from; }
			set
			{
				from = value;
				Invoke(UpdateFromTo);
			}
		}

		public string To
		{
			get { return to; }
			set
			{
				to = value;
				Invoke(UpdateFromTo);
			}
		}

		/// <summary>
		/// Name of the item being worked on.
		/// </summary>
		public string Current
		{
			set
			{
				string name = value;
				Invoke(delegate { form.name.Text = name; });
			}
		}

		/// <summary>
		/// One step done.
		/// </summary>
		public void Inc()
		{
			done++;
			Invoke(UpdateBar);
		}

		private void UpdateFromTo()
		{
			string text = "";
			if (from != null && from.Length != 0)
				text = RC.ProgressDialog.From + " " + from;
			if (to != null && to.Length != 0)
				text += (text.Length != 0 ? " " : "") + RC.ProgressDialog.To + " " + to;
			form.fromTo.Text = text;
		}

		private void UpdateBar()
		{
			int total = Math.Max(1, count * Math.Max(1, steps));
			form.progressBar1.Maximum = total;
			form.progressBar1.Value = Math.Min(total, Math.Max(0, done));

			if (done > 0 && done < total)
			{
				double seconds = (DateTime.Now - startTime).TotalSeconds * (total - done) / done;
				form.remaining.Text = seconds < 60 ?
					string.Format(RC.ProgressDialog.SecondsRemaining, (int)seconds + 1) :
					string.Format(RC.ProgressDialog.MinutesRemaining, (int)(seconds / 60) + 1);
			}
		}

		/// <summary>
		/// Hides the form while the command asks the user something of its own.
		/// </summary>
		public void Stop()
		{
			Invoke(delegate { form.Hide(); });
		}

		public void Start()
		{
			if (active)
				Invoke(delegate { form.Show(); });
		}

		/// <summary>
		/// Closes the form; the command's loop ends with IsActive false.
		/// </summary>
		public void End()
		{
			active = false;
			Invoke(delegate
			{
				form.CancelAble = true;
				form.Close();
			});
		}

		/// <summary>
		/// A message box owned by the progress form, shown on its thread.
		/// </summary>
		public DialogResult MessageBox(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
		{
			return MessageBox(text, caption, buttons, icon, MessageBoxDefaultButton.Button1);
		}

		public DialogResult MessageBox(string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, MessageBoxDefaultButton defaultButton)
		{
			DialogResult result = DialogResult.None;
			if (form == null || !form.IsHandleCreated || form.IsDisposed)
				return System.Windows.Forms.MessageBox.Show(text, caption, buttons, icon, defaultButton);
			Invoke(delegate
			{
				result = System.Windows.Forms.MessageBox.Show(form, text, caption, buttons, icon, defaultButton);
			});
			return result;
		}

		/// <summary>
		/// Asks Yes or No unless the option was turned off by "Don't show this dialog box again",
		/// in which case the answer is Yes.
		/// </summary>
		public DialogResult ConfirmForm(string text, eOption option)
		{
			if (!Options.Get(option))
				return DialogResult.Yes;

			DialogResult result = DialogResult.None;
			MethodInvoker ask = delegate
			{
				using (Form confirm = new Form())
				{
					Label label = new Label();
					CheckBox dontShow = new CheckBox();
					Button yes = new Button();
					Button no = new Button();

					confirm.Text = RC.ConfirmDialog.Title;
					confirm.FormBorderStyle = FormBorderStyle.FixedDialog;
					confirm.MaximizeBox = confirm.MinimizeBox = false;
					confirm.StartPosition = FormStartPosition.CenterParent;
					confirm.ClientSize = new System.Drawing.Size(360, 130);
					label.SetBounds(12, 12, 336, 52);
					label.Text = text;
					dontShow.SetBounds(12, 68, 336, 20);
					dontShow.Text = RC.ConfirmDialog.DontShowNextTime;
					yes.SetBounds(192, 96, 75, 24);
					yes.Text = RC.Labels.Yes;
					yes.DialogResult = DialogResult.Yes;
					no.SetBounds(273, 96, 75, 24);
					no.Text = RC.Labels.No;
					no.DialogResult = DialogResult.No;
					confirm.Controls.AddRange(new Control[] { label, dontShow, yes, no });
					confirm.AcceptButton = yes;
					confirm.CancelButton = no;

					result = form != null && form.IsHandleCreated && !form.IsDisposed ? confirm.ShowDialog(form) : confirm.ShowDialog();
					if (result == DialogResult.Yes && dontShow.Checked)
						Options.Set(option, false);
				}
			};
			if (form != null && form.IsHandleCreated && !form.IsDisposed)
				Invoke(ask);
			else
				ask();
			return result;
		}
	}
}
