using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using LansaRel.Core;
using LansaRel.Core.Tests;
using LansaRel.Explorer;
using Xunit;
using Timer = System.Windows.Forms.Timer;
using File = System.IO.File;

namespace LansaRel.Start.Tests
{
	[CollectionDefinition("Core")]
	public class CoreCollection : ICollectionFixture<CoreFixture> { }

	/// <summary>
	/// LansaRel.exe's arguments, each through LansaRelApp.Main.
	/// </summary>
	[Collection("Core")]
	public class StartTests
	{
		static readonly MethodInfo main = typeof(NotifierForm).Assembly.GetType("LansaRel.LansaRelApp").GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static);
		readonly CoreFixture core;

		public StartTests(CoreFixture core)
		{
			this.core = core;
			Helpers.StartEvents();
		}

		/// <summary>
		/// Runs Main with the arguments on a thread of its own (Main ends with Application.Exit,
		/// which ends every later message loop of its thread); each message box it shows is
		/// answered and its texts kept (null when Main has not ended within a minute). A common
		/// dialog it shows is handed to the action two seconds after it opens (it fills itself).
		/// </summary>
		static string Run(DialogResult answer, params string[] args)
		{
			return Run(answer, null, args);
		}

		static string Run(DialogResult answer, Action<Form> dialog, params string[] args)
		{
			return Run(answer, dialog, () => main.Invoke(null, new object[] { args }));
		}

		static string Run(DialogResult answer, Action<Form> dialog, Action job)
		{
			string boxes = "";
			int shown = 0;
			Thread thread = new Thread(() =>
			{
				Timer timer = new Timer { Interval = 100 };
				timer.Tick += delegate
				{
					boxes += Helpers.AnswerBoxes(answer);
					Form open = Helpers.Forms().OfType<LansaRel.ComDlg32.CommonDialog>().FirstOrDefault();
					if (open != null && ++shown == 20)
						dialog(open);
				};
				timer.Start();
				job();
				timer.Stop();
			});
			thread.SetApartmentState(ApartmentState.STA);
			thread.Start();
			return thread.Join(60000) ? boxes : null;
		}

		[Theory]
		[InlineData("U")]
		[InlineData("O")]
		[InlineData("ADD")]
		public void AMissingSecondArgumentShowsTheErrorBox(string option)
		{
			Assert.Contains(new IndexOutOfRangeException().Message, Run(DialogResult.OK, option));
		}

		[Fact]
		public void AddStoresTheFilesInTheSpaceChosenInTheSaveDialog()
		{
			Helpers.PrepareDialogs(core.Root);
			string first = Helpers.NewFile("add"), second = Helpers.NewFile("add");

			// With no licence installed, the command's expiry check shows its box, then stores.
			Assert.Equal("The licence has expired.\n", Run(DialogResult.OK, d =>
			{
				Helpers.LookIn(d, LansaRel.Explorer.RC.MainLayout.DocumentSpace);
				((Button)Helpers.DialogField(d, "buttonOpen")).PerformClick();
			}, "ADD", first + "|" + second));
			foreach (string file in new[] { first, second })
				Assert.Single(core.Peer.Documents.Search("Select ?A1 From * Where (?X, <File:Name>, ?A1) And ?A1 Like N'" + Path.GetFileName(file)
					+ "' Using File for <http://www.lansarel.com/schemas/File#>", null).Subjects);
		}

		/// <summary>
		/// LansaRel.exe ADD with its save dialog cancelled, in an application domain of its own as
		/// in its own process (019's Global starts its threads there): when Main has returned, no
		/// thread of Global's is left that keeps the process alive.
		/// </summary>
		[Fact]
		public void AddCancelledLeavesNoThreadThatKeepsTheProcessAlive()
		{
			Helpers.PrepareDialogs(core.Root);
			AppDomain domain = AppDomain.CreateDomain("add", null, AppDomain.CurrentDomain.SetupInformation);
			domain.SetData("file", Helpers.NewFile("cancel"));
			domain.DoCallBack(CancelAdd);
			Assert.Equal("", domain.GetData("threads"));
		}

		static void CancelAdd()
		{
			EPeers.InitLocalPeer();
			string boxes = Run(DialogResult.OK, d => ((Button)Helpers.DialogField(d, "buttonCancel")).PerformClick(), "ADD", (string)AppDomain.CurrentDomain.GetData("file"));
			AppDomain.CurrentDomain.SetData("threads", boxes == null ? "Main did not return" : string.Join(" ", typeof(Global).GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic)
				.Where(f => f.FieldType == typeof(Thread) && f.GetValue(null) is Thread t && t.IsAlive && !t.IsBackground).Select(f => f.Name)));
		}

		[Fact]
		public void CommandSavesThroughItsEventsAndChecksOutAndReturns()
		{
			Helpers.PrepareDialogs(core.Root);
			string[] files = { Helpers.NewFile("save"), Helpers.NewFile("save") };
			Command command = new Command { Count = 2 };
			command.OnBeforeSave += (sender, index, name, filterIndex) => files[index];
			List<int> ids = new List<int>();
			command.OnAfterSave += (sender, e) => ids.AddRange(e.DocIds);
			string saved = null;

			Run(DialogResult.OK, d =>
			{
				Helpers.LookIn(d, LansaRel.Explorer.RC.MainLayout.DocumentSpace);
				((Button)Helpers.DialogField(d, "buttonOpen")).PerformClick();
			}, () => saved = command.Save());
			Assert.Equal(string.Join(";", ids), saved);
			Assert.Equal(Path.GetFileName(files[1]), core.Peer.Documents.Get(ids[1]).Name);

			// Return takes the working copy from the workspace (<id>\0\<name>); unchanged, the
			// checkout just ends.
			Command.CheckOutDocument(ids[0]);
			Assert.Equal(eDocumentStatus.CheckedOut, core.Peer.Documents.Get(ids[0]).Status);
			string copy = core.Peer.Documents.Get(ids[0]).GetLocalPath(0);
			Directory.CreateDirectory(Path.GetDirectoryName(copy));
			File.Copy(files[0], copy);
			Command.ReturnDocument(ids[0]);
			Assert.Equal(eDocumentStatus.CheckedIn, core.Peer.Documents.Get(ids[0]).Status);
		}

		[Fact]
		public void UHandsItsArgumentsToMsiExec()
		{
			// The Windows Installer stand-in, found on PATH as the program starts it.
			string stubs = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../stubs/msiexec"));
			System.Environment.SetEnvironmentVariable("PATH", stubs + ":" + System.Environment.GetEnvironmentVariable("PATH"));
			string log = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".log");

			Assert.Equal("", Run(DialogResult.OK, "U", "/x {12345678-1A4B-43AC-92C8-571410996B40} /L " + log));
			Assert.True(Helpers.WaitFor(() => File.Exists(log)));
			Assert.Contains("{12345678-1A4B-43AC-92C8-571410996B40}", File.ReadAllText(log));
		}

		[Fact]
		public void SeatWithNoLicenceListsNoBusySeat()
		{
			Assert.Contains(RC.Messages.NoBusySeat, Run(DialogResult.OK, "SEAT"));
		}

		[Fact]
		public void SeatDeleteWithNoLicenceReleasesNoKey()
		{
			Assert.Contains(RC.Messages.NoKeyReleased, Run(DialogResult.OK, "SEAT", "/delete", "K1"));
			Assert.Contains(RC.Messages.NoKeyReleased, Run(DialogResult.OK, "SEAT", "K1", "K2"));
		}

		[Fact]
		public void OUnpacksAPackageAndRecordsTheActivity()
		{
			Document source = core.Peer.Documents.Add(Helpers.NewFile("package"));
			string package = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".fspkg");
			Packager.Package(source, package, "packed by the tests");

			Assert.Contains(string.Format(RC.Messages.FileAddedToFS, source.Name), Run(DialogResult.Yes, "O", package));
			Assert.Contains("packed by the tests", core.Peer.Activities.Search(eAction.Add, eActivityType.ActiveOnly).Xml);
			using (Stream added = core.Peer.Documents.Get(source.ID + 1).GetVersion().File.Open())
				Assert.Equal("package", new StreamReader(added).ReadToEnd());
		}

		/// <summary>
		/// LansaRel.exe BACKGROUND in an application domain of its own, as in its own process: with
		/// no main form, Mono posts Application.Exit's quit to the domain's first WinForms thread,
		/// which is the notifier's there (in the tests' domain it is another thread).
		/// </summary>
		public class Notifier : MarshalByRefObject
		{
			Thread thread;
			public void Start()
			{
				thread = new Thread(() => main.Invoke(null, new object[] { new[] { "BACKGROUND" } }));
				thread.SetApartmentState(ApartmentState.STA);
				thread.Start();
			}
			public bool Shows(string form) { return Helpers.WaitFor(() => Helpers.OpenForm(form) != null); }
			public bool Join(int milliseconds) { return thread.Join(milliseconds); }
		}

		[Fact]
		public void BackgroundStartsOnceAndShowsAReceivedDocument()
		{
			AppDomain domain = AppDomain.CreateDomain("notifier", null, AppDomain.CurrentDomain.SetupInformation);
			Notifier notifier = (Notifier)domain.CreateInstanceAndUnwrap(typeof(Notifier).Assembly.FullName, typeof(Notifier).FullName);
			// Its peer's EventServer subscribes at the notification service (the tests' own peer
			// may have subscribed already).
			int subscribers = Helpers.Subscribers(Helpers.Events, "CollaborationReceivedHandler");
			notifier.Start();
			Assert.True(Helpers.WaitFor(() => Helpers.Subscribers(Helpers.Events, "CollaborationReceivedHandler") > subscribers));

			Peer peer = Peers.LocalPeer;
			Activity activity = new Activity(peer);
			activity.Action = eAction.Receive;
			activity.PeerName = activity.ReciverPeerName = activity.SourcePeerName = peer.Name;
			activity.ActorID = activity.ReciverACRID = peer.Actor.ID;
			activity.ActorName = activity.ReciverActorName = peer.Actor.Name;
			activity.DocName = "received.txt";
			activity.IsActive = true;
			peer.Activities.CollaborationAdd(activity);
			Assert.True(notifier.Shows("NotifierForm"));

			// A second start finds the notifier's mutex taken and exits without a box. (Mono's named
			// mutexes are per process: a second LansaRel.exe process does not see it.)
			Assert.Equal("", Run(DialogResult.OK, "background"));
			Assert.False(notifier.Join(0));

			// The Alerts page stops the notifier through its named event.
			IntPtr stop = Win32.Kernel.API.CreateEvent(IntPtr.Zero, false, true, "EVENTSTOPNOTIFIER");
			Win32.Kernel.API.SetEvent(stop);
			Win32.Kernel.API.CloseHandle(stop);
			Assert.True(notifier.Join(10000));
		}
	}
}
