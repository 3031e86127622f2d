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
		/// answered and its texts kept (null when Main has not ended within a minute).
		/// </summary>
		static string Run(DialogResult answer, params string[] args)
		{
			string boxes = "";
			Thread thread = new Thread(() =>
			{
				Timer timer = new Timer { Interval = 100 };
				timer.Tick += delegate { boxes += Helpers.AnswerBoxes(answer); };
				timer.Start();
				main.Invoke(null, new object[] { args });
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
		}

		// Passes about one run in two here: the received-document popup races the notifier's event
		// subscription over remoting, and a failed run leaves the notifier's message loop running,
		// which blocks the message boxes of the tests after it. Kept for the open start issue.
		[Fact(Skip = "intermittent: the popup races the event subscription")]
		public void BackgroundStartsOnceAndShowsAReceivedDocument()
		{
			Thread notifier = new Thread(() => main.Invoke(null, new object[] { new[] { "BACKGROUND" } }));
			notifier.SetApartmentState(ApartmentState.STA);
			notifier.Start();
			Peer peer = Peers.LocalPeer;
			Assert.True(Helpers.WaitFor(() => Helpers.Subscribed(peer.EventServer, "CollaborationReceivedEvent", typeof(NotifierManagerForm))));

			Activity activity = new Activity(peer);
			activity.Action = eAction.Receive;
			activity.PeerName = activity.ReciverPeerName = activity.SourcePeerName = peer.Name;
			activity.ActorID = activity.ReciverACRID = peer.Actor.ID;
			activity.ActorName = activity.ReciverActorName = peer.Actor.Name;
			activity.DocName = "received.txt";
			activity.IsActive = true;
			peer.Activities.CollaborationAdd(activity);
			Assert.True(Helpers.WaitFor(() => Helpers.OpenForm("NotifierForm") != null));

			// A second start finds the notifier's mutex taken and exits (under Mono its
			// Application.Exit also closes the first one's forms: one process here).
			Assert.Equal("", Run(DialogResult.OK, "background"));
			Assert.True(notifier.IsAlive);

			// The Alerts page stops the notifier through its named event.
			IntPtr stop = Win32.Kernel.API.CreateEvent(IntPtr.Zero, false, true, "EVENTSTOPNOTIFIER");
			Win32.Kernel.API.SetEvent(stop);
			Win32.Kernel.API.CloseHandle(stop);
			Assert.True(notifier.Join(10000));
		}
	}
}
