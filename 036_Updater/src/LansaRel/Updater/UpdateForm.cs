using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;

namespace LansaRel.Updater
{
	/// <summary>
	/// The update manager: checks the update source named in Config\LansaRel.Updater.config
	/// (UpdateURL, a folder holding Update.xml: Name, Version, Package) against this version,
	/// downloads the package and installs it with msiexec.
	/// </summary>
	class UpdateForm : Form
	{
		private TabControlEx tabControl = new TabControlEx();
		private TabPage pageCheck = new TabPage(), pageUpdate = new TabPage(), pageFinish = new TabPage();
		private Label labelCheck = new Label(), labelDesc = new Label(), labelDetails = new Label(), labelResult = new Label();
		private Button buttonNext = new Button(), buttonCancel = new Button();
		private ConfigXmlFile manifest;
		private string source, package;

		[STAThread]
		static void Main()
		{
			Application.Run(new UpdateForm());
		}

		public UpdateForm()
		{
			Text = RC.Labels.Title;
			ClientSize = new System.Drawing.Size(420, 200);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			// The pages are steps: their tabs are hidden and the buttons move between them.
			tabControl.SetBounds(0, 0, 420, 160);
			tabControl.Appearance = TabAppearance.FlatButtons;
			tabControl.ItemSize = new System.Drawing.Size(0, 1);
			tabControl.SizeMode = TabSizeMode.Fixed;
			labelCheck.Text = RC.Labels.DescCheck;
			labelCheck.Dock = labelDesc.Dock = labelResult.Dock = DockStyle.Top;
			labelDetails.Dock = DockStyle.Fill;
			labelCheck.Height = labelDesc.Height = 40;
			labelResult.Height = 100;
			pageCheck.Controls.Add(labelCheck);
			pageUpdate.Controls.AddRange(new Control[] { labelDetails, labelDesc });
			pageFinish.Controls.Add(labelResult);
			tabControl.TabPages.AddRange(new TabPage[] { pageCheck, pageUpdate, pageFinish });
			buttonNext.SetBounds(240, 168, 80, 24);
			buttonCancel.SetBounds(330, 168, 80, 24);
			buttonNext.Visible = false;
			buttonCancel.Text = RC.Labels.Cancel;
			buttonNext.Click += new EventHandler(buttonNext_Click);
			buttonCancel.Click += new EventHandler(buttonCancel_Click);
			Controls.AddRange(new Control[] { tabControl, buttonNext, buttonCancel });
			Log.SetLog(RC.InstallPath + "\\Log");
		}

		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);
			Application.DoEvents();
			Check();
		}

		private void Check()
		{
			try
			{
				string url = new ConfigXmlFile(RC.InstallPath + "\\Config\\LansaRel.Updater.config")["UpdateURL"];
				source = Path.Combine(RC.InstallPath, url).TrimEnd('\\', '/') + "\\";
				manifest = new ConfigXmlFile(source + "Update.xml");
				if (new Version(manifest["Version"]) <= GetType().Assembly.GetName().Version)
				{
					Finish(RC.Messages.NoUpdateAvailable);
					return;
				}
				labelDesc.Text = String.Format(RC.Labels.DescDownload, manifest["Name"]);
				labelDetails.Text = RC.Labels.Location + " " + source + manifest["Package"] + "\n" + RC.Labels.Version + " " + manifest["Version"] + "\n" + RC.Labels.Size + " " + new FileInfo(source + manifest["Package"]).Length;
				buttonNext.Text = RC.Labels.Download;
				buttonNext.Visible = true;
				tabControl.SelectedTab = pageUpdate;
			}
			catch (Exception exp)
			{
				Log.Add(exp.ToString());
				Finish(RC.Messages.InvalidUpdateURL);
			}
		}

		private void Download()
		{
			labelDesc.Text = String.Format(RC.Labels.DescDownloading, manifest["Name"], manifest["Version"]);
			Application.DoEvents();
			try
			{
				package = Path.GetTempPath() + manifest["Package"];
				File.Copy(source + manifest["Package"], package, true);
			}
			catch (Exception exp)
			{
				Log.Add(exp.ToString());
				Finish(RC.Messages.DownloadFailed);
				return;
			}
			labelDesc.Text = String.Format(RC.Labels.Desc1Update, manifest["Name"], manifest["Version"]) + "\n" + RC.Labels.Desc2Update;
			buttonNext.Text = RC.Labels.Update;
		}

		private void Install()
		{
			labelDesc.Text = String.Format(RC.Labels.Desc1Updating, manifest["Name"], manifest["Version"]) + "\n" + RC.Labels.Desc2Updating;
			buttonNext.Enabled = buttonCancel.Enabled = false;
			Application.DoEvents();
			try
			{
				Process msi = Process.Start("msiexec", "/i \"" + package + "\" /qb /l*v \"" + RC.TechnicalLogFilePath + "\"");
				msi.WaitForExit();
				// 3010: installed, a restart is needed.
				if (msi.ExitCode != 0 && msi.ExitCode != 3010)
					throw new Exception(msi.ExitCode.ToString());
				Finish(String.Format(RC.Messages.Successfull, manifest["Name"], manifest["Version"]) + (msi.ExitCode == 3010 ? "\n" + RC.Messages.RestartRequired : ""));
			}
			catch (Exception exp)
			{
				Finish(String.Format(RC.Messages.UpdateFailed, exp.Message));
			}
		}

		private void Finish(string result)
		{
			Log.Add(DateTime.Now + " " + result);
			labelResult.Text = result;
			buttonNext.Text = RC.Labels.Finish;
			buttonNext.Visible = buttonNext.Enabled = true;
			buttonCancel.Visible = false;
			tabControl.SelectedTab = pageFinish;
		}

		private void buttonNext_Click(object sender, EventArgs e)
		{
			if (tabControl.SelectedTab == pageFinish)
				Close();
			else if (package == null)
				Download();
			else
				Install();
		}

		private void buttonCancel_Click(object sender, EventArgs e)
		{
			string question = tabControl.SelectedTab == pageCheck ? RC.Messages.CancelCheck : package == null ? RC.Messages.CancelDownload : RC.Messages.CancelUpdate;
			if (MessageBox.Show(question, Text, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
				Close();
		}
	}
}
