using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using LansaRel.ComDlg32;
using LansaRel.Controls;
using LansaRel.Core.Tests;
using LansaRel.Explorer;
using Microsoft.Win32;
using LansaRel.Start.Tests;
using Xunit;
using Timer = System.Windows.Forms.Timer;
using File = System.IO.File;

namespace LansaRel.ComDlg32.Tests
{
	[CollectionDefinition("Core")]
	public class CoreCollection : ICollectionFixture<CoreFixture> { }

	/// <summary>
	/// The common dialogs (013) over the explorer's view of the local document space.
	/// </summary>
	[Collection("Core")]
	public class DialogTests
	{
		public DialogTests(CoreFixture core)
		{
			Helpers.StartEvents();
			RegisterFolderIcons();
			// The install tree's icons (Ico\) beside the fixture's Bin\.
			Directory.CreateDirectory(core.Root + "Ico");
			foreach (string icon in Directory.GetFiles(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../build/Ico")))
				File.Copy(icon, core.Root + "Ico/" + Path.GetFileName(icon), true);
			EPeers.InitLocalPeer();
		}

		/// <summary>
		/// The folder types' icons that the Windows setup registers under HKCR (.edms… -> class ->
		/// DefaultIcon), here in the tests' own registry, with a blank image.
		/// </summary>
		static void RegisterFolderIcons()
		{
			string icon = Path.Combine(Path.GetTempPath(), "lansarel-folder.png");
			using (Bitmap bmp = new Bitmap(32, 32))
				bmp.Save(icon, System.Drawing.Imaging.ImageFormat.Png);
			foreach (string ext in Global.FolderExt.Where(e => e != null))
			{
				Registry.ClassesRoot.CreateSubKey(ext).SetValue("", "LansaRel" + ext);
				Registry.ClassesRoot.CreateSubKey("LansaRel" + ext + @"\DefaultIcon").SetValue("", icon);
			}
		}

		/// <summary>
		/// Shows the dialog on a thread of its own; after two seconds the action runs on the
		/// dialog's thread and the dialog's result is returned.
		/// </summary>
		static DialogResult Show(Form dialog, Action<Form> action)
		{
			DialogResult result = DialogResult.None;
			Thread thread = new Thread(() =>
			{
				Timer timer = new Timer { Interval = 2000 };
				timer.Tick += delegate { timer.Stop(); action(dialog); };
				timer.Start();
				result = dialog.ShowDialog();
			});
			thread.SetApartmentState(ApartmentState.STA);
			thread.Start();
			Assert.True(thread.Join(60000));
			return result;
		}

		static object Field(Form dialog, string name)
		{
			return typeof(LansaRel.ComDlg32.CommonDialog).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(dialog);
		}

		[Fact]
		public void TheSaveDialogOpensOnTheRootOfTheLocalSpace()
		{
			string places = "";
			DialogResult result = Show(new SaveDocumentDialog(), d =>
			{
				PlaceToolBar bar = (PlaceToolBar)Field(d, "placeToolBar");
				for (int i = 0; i < bar.ButtonCount; i++)
					places += bar.GetButtonAt(i).Text + "|";
				((Button)Field(d, "buttonCancel")).PerformClick();
			});
			Assert.Equal(DialogResult.Cancel, result);
			Assert.Contains(LansaRel.Explorer.RC.MainLayout.LansaRel + "|", places);
			Assert.Contains(LansaRel.Explorer.RC.MainLayout.Workspace + "|", places);
		}
	}
}
