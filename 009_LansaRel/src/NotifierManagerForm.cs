using System;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;
using Microsoft.Win32;
using LansaRel.Core;
using LansaRel.Events;

namespace LansaRel
{
	/// <summary>
	/// The hidden form of the notifier ("LansaRel.exe BACKGROUND"). It listens to the local peer's
	/// collaboration events and shows a NotifierForm popup for each document sent or received,
	/// stacked upward from the bottom right corner of the screen. It follows the alert settings
	/// that the Alerts page writes, and ends the process when the Alerts page stops it.
	/// </summary>
	public class NotifierManagerForm : System.Windows.Forms.Form
	{
		// Written by the Alerts page (Explorer AlertsControl), read here with the same defaults.
		private const string regPath = @"Software\TORTEZA\LansaRel\Alerts";
		private bool showAlerts = true;
		private bool showSendAlert = true;
		private bool showReceiveAlert = true;
		private bool stayOnMouseOver = true;
		private int showHideTime = 500;
		private int stayTime = 10000;
		private const int timeToShow = 20;
		private const int timeToStay = 20;

		// Named events the Alerts page signals: stop the notifier, settings changed.
		private IntPtr stopEvent;
		private IntPtr settingChangedEvent;
		private Timer eventTimer;

		private int lastNotifierID = 0;
		// Open popups by id, with the slot (0 = lowest) each one takes in the stack.
		private Hashtable notifierSlots = new Hashtable();

		public NotifierManagerForm()
		{
			this.ShowInTaskbar = false;
			this.Text = "NotifierManagerForm";
			// The handle is made here, so events raised on other threads can be passed to this
			// form's thread before it is ever shown.
			IntPtr handle = this.Handle;
			ReadSettings();

			stopEvent = Win32.Kernel.API.CreateEvent(IntPtr.Zero, false, false, "EVENTSTOPNOTIFIER");
			settingChangedEvent = Win32.Kernel.API.CreateEvent(IntPtr.Zero, false, false, "EVENTALERTSETTINGCHANGED");
			eventTimer = new Timer();
			eventTimer.Interval = 500;
			eventTimer.Tick += new EventHandler(eventTimer_Tick);
			eventTimer.Start();

			Peer peer = Peers.LocalPeer;
			peer.EventServer.CollaborationReceived += new CollaborationReceivedEventHandler(OnCollaborationReceived);
			peer.EventServer.CollaborationSent += new CollaborationSentEventHandler(OnCollaborationSent);
		}

		private void ReadSettings()
		{
			RegistryKey key = Registry.CurrentUser.OpenSubKey(regPath);
			if (key == null) return;
			try { showAlerts = Convert.ToInt32(key.GetValue("ShowAlerts", 1)) != 0; } catch {}
			try { showSendAlert = Convert.ToInt32(key.GetValue("ShowSendAlert", 1)) != 0; } catch {}
			try { showReceiveAlert = Convert.ToInt32(key.GetValue("ShowReceiveAlert", 1)) != 0; } catch {}
			try { stayOnMouseOver = Convert.ToInt32(key.GetValue("StayOnMouseOver", 1)) != 0; } catch {}
			try { showHideTime = Convert.ToInt32(key.GetValue("ShowHideTime", 500)); } catch {}
			try { stayTime = Convert.ToInt32(key.GetValue("StayTime", 10000)); } catch {}
			key.Close();
		}

		/// <summary>
		/// A zero wait tests each event without blocking; both are auto-reset, so one signal is
		/// seen once.
		/// </summary>
		private void eventTimer_Tick(object sender, EventArgs e)
		{
			if (Win32.Kernel.API.WaitForSingleObject(settingChangedEvent, 0) == 0)
				ReadSettings();
			if (Win32.Kernel.API.WaitForSingleObject(stopEvent, 0) == 0)
			{
				eventTimer.Stop();
				Win32.Kernel.API.CloseHandle(stopEvent);
				Win32.Kernel.API.CloseHandle(settingChangedEvent);
				Application.Exit();
			}
		}

		[System.Runtime.Remoting.Messaging.OneWay]
		public void OnCollaborationReceived(object sender, CollaborationReceivedEventArgs e)
		{
			Peer peer = Peers.LocalPeer;
			if (e.ReciverACRID != peer.Actor.ID || !showAlerts || !showReceiveAlert) return;
			Activity act = peer.Activities.Get(e.ActivityId);
			BeginInvoke(new ShowNotifierHandler(ShowNotifier), new object[] { act.DocName, act.ActorName });
		}

		[System.Runtime.Remoting.Messaging.OneWay]
		public void OnCollaborationSent(object sender, CollaborationSentEventArgs e)
		{
			Peer peer = Peers.LocalPeer;
			if (e.ActorID != peer.Actor.ID || e.PeerName != peer.Name || !showAlerts || !showSendAlert) return;
			Activity act = peer.Activities.Get(e.ActivityId);
			BeginInvoke(new ShowNotifierHandler(ShowNotifier), new object[] { act.DocName, act.ReciverActorName });
		}

		private delegate void ShowNotifierHandler(string title, string content);

		/// <summary>
		/// The new popup takes the lowest free slot, so a closed popup's place is used again
		/// before the stack grows upward.
		/// </summary>
		private void ShowNotifier(string title, string content)
		{
			Bitmap background = CreateBackground();
			int slot = 0;
			while (notifierSlots.ContainsValue(slot)) slot++;
			Rectangle area = Screen.PrimaryScreen.WorkingArea;
			Point location = new Point(area.Right - background.Width, area.Bottom - slot * background.Height);

			NotifierForm notifier = new NotifierForm(++lastNotifierID, location);
			notifier.BackGroundBitmap = background;
			notifier.CloseBitmap = CreateCloseStrip();
			notifier.SetTexts(title, content);
			notifier.TimeToShow = timeToShow;
			notifier.TimeToStay = timeToStay;
			notifier.ShowHideInterval = Math.Max(1, showHideTime / timeToShow);
			notifier.DisplayInterval = Math.Max(1, stayTime / timeToStay);
			notifier.RemainOnMouseOver = stayOnMouseOver;
			notifier.OnTitleClick += new NotifierForm.TitleClick(notifier_OnTitleClick);
			notifier.Closed += new EventHandler(notifier_Closed);
			notifierSlots[notifier.NotifierID] = slot;
			notifier.Show();
		}

		private void notifier_Closed(object sender, EventArgs e)
		{
			notifierSlots.Remove(((NotifierForm)sender).NotifierID);
		}

		/// <summary>
		/// The title opens the folder view, as LansaRel.exe does with no argument.
		/// </summary>
		private void notifier_OnTitleClick(int notifierID)
		{
			System.Diagnostics.Process.Start(Core.Environment.Path.Bin + "LansaRel.exe");
		}

		/// <summary>
		/// A plain tooltip-coloured panel with a border, the size of the popup's design.
		/// </summary>
		private static Bitmap CreateBackground()
		{
			Bitmap bmp = new Bitmap(227, 70);
			using (Graphics g = Graphics.FromImage(bmp))
			{
				g.Clear(SystemColors.Info);
				g.DrawRectangle(SystemPens.WindowFrame, 0, 0, bmp.Width - 1, bmp.Height - 1);
			}
			return bmp;
		}

		/// <summary>
		/// Three 14 x 14 close buttons side by side: normal, hover and pressed.
		/// </summary>
		private static Bitmap CreateCloseStrip()
		{
			Bitmap bmp = new Bitmap(42, 14);
			using (Graphics g = Graphics.FromImage(bmp))
			{
				g.Clear(SystemColors.Info);
				Pen[] pens = { SystemPens.GrayText, SystemPens.ControlText, SystemPens.Highlight };
				for (int i = 0; i < 3; i++)
				{
					g.DrawLine(pens[i], i * 14 + 3, 3, i * 14 + 10, 10);
					g.DrawLine(pens[i], i * 14 + 10, 3, i * 14 + 3, 10);
				}
			}
			return bmp;
		}
	}
}
