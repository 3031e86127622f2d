using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

using LansaRel.Core;
using LansaRel.Controls;
using LansaRel.Win32.Shell;

namespace LansaRel.Explorer
{
	/// <summary>
	/// Returns the documents of the open activities (InOutChecker).
	/// </summary>
	public delegate void ReturnOpenedDocumentsEventHandler(ArrayList openDocInfos);

	public partial class ContextMenu
	{
		/// <summary>
		/// Where a context menu was asked for; callers outside the view pass CTXOR_MENU.
		/// </summary>
		public enum ContextOrigin
		{
			CTXOR_MENU,
			CTXOR_VIEW
		}

		/// <summary>
		/// The packed view-by entries behind the view-by commands: command FirstViewBy + i is
		/// entry i (schema index in the high word, property position in the low word).
		/// </summary>
		ArrayList viewbyMenuIDList = new ArrayList();

		public ContextMenu(ShellFolder parent, IntPtr[] pidls, ContextOrigin origin)
			: this(parent, pidls, pidls == null ? 0 : pidls.Length)
		{
		}

		#region Windows Forms menu
		private void OnClick(object sender, EventArgs e)
		{
			CMINVOKECOMMANDINFO ici = new CMINVOKECOMMANDINFO();
			ici.cbSize = (uint)System.Runtime.InteropServices.Marshal.SizeOf(ici);
			ici.hWnd = hWnd;
			ici.verb = ((MenuItemEx)sender).ID;
			InvokeCommand(ref ici);
		}

		private void OnMeasureItem(object sender, MeasureItemEventArgs e)
		{
			MenuItemEx item = (MenuItemEx)sender;
			SizeF size = e.Graphics.MeasureString(item.Text.Replace("&", ""), SystemInformation.MenuFont);
			e.ItemWidth = (int)size.Width + 24;
			e.ItemHeight = Math.Max(SystemInformation.MenuHeight, (int)size.Height + 4);
		}

		private void OnDrawItem(object sender, DrawItemEventArgs e)
		{
			MenuItemEx item = (MenuItemEx)sender;
			bool selected = (e.State & DrawItemState.Selected) != 0;
			e.Graphics.FillRectangle(selected ? SystemBrushes.Highlight : SystemBrushes.Menu, e.Bounds);
			Brush brush = !item.Enabled ? SystemBrushes.GrayText : selected ? SystemBrushes.HighlightText : SystemBrushes.MenuText;
			StringFormat format = new StringFormat();
			format.HotkeyPrefix = System.Drawing.Text.HotkeyPrefix.Show;
			format.LineAlignment = StringAlignment.Center;
			e.Graphics.DrawString(item.Text, SystemInformation.MenuFont, brush,
				new RectangleF(e.Bounds.X + 20, e.Bounds.Y, e.Bounds.Width - 20, e.Bounds.Height), format);
		}

		/// <summary>
		/// Fills a send-to submenu with the actors of its kind the first time it opens, as
		/// Global.InitMenuPopUp does for native menus (the placeholder item stays when there are
		/// none), and the New submenu with what can be made here.
		/// </summary>
		private void OnPopup(object sender, EventArgs e)
		{
			MenuItemEx parent = (MenuItemEx)sender;
			Hashtable actorMap;
			eActorType actorType;
			int baseId;
			switch (parent.ID)
			{
				case MenuItemID.SendToUser:
					actorMap = Global.UserMap; actorType = eActorType.User; baseId = MenuItemID.FirstSendToUser;
					break;
				case MenuItemID.SendToNetworkPeer:
					actorMap = Global.NetworkPeerMap; actorType = eActorType.Peer; baseId = MenuItemID.FirstSendToNetworkPeer;
					break;
				case MenuItemID.SendToMailRecipient:
					actorMap = Global.MailUserMap; actorType = eActorType.Mail; baseId = MenuItemID.FirstSendToMailRecipient;
					break;
				case MenuItemID.SendToMSNUser:
					actorMap = Global.MSNUserMap; actorType = eActorType.MSN; baseId = MenuItemID.FirstSendToMSNUser;
					break;
				case MenuItemID.New:
					// The New submenu gets its folder and file kinds when it opens.
					parent.MenuItems.Clear();
					BuildMenu(parent, GetMenuItemOfNew());
					return;
				default:
					return;
			}
			if (actorMap.Count != 0)
				return;

			Enumerator itr = LansaRel.Core.Actors.Enum(System.Environment.UserDomainName, actorType);
			int i = 0;
			while (itr.MoveNext())
				actorMap[baseId + (i++)] = (string)itr.Current;
			if (actorMap.Count == 0)
				return;

			parent.MenuItems.Clear();
			foreach (int key in actorMap.Keys)
			{
				Actor actor = Peers.LocalPeer.Actors.GetInfo((string)actorMap[key]);
				parent.MenuItems.Add(menuItemsEx.GetMenuItemEx(key, actor.Name, false, false));
			}
		}
		#endregion

		#region Commands
		/// <summary>
		/// Sends the selected documents to the actor of a send-to command (iCmd keys the actor in
		/// the send-to maps), or to every actor with -1, after the user confirmed the comment and
		/// read-only choice.
		/// </summary>
		void DoSendToActor(int iCmd)
		{
			Hashtable map;
			string title;
			if (iCmd >= MenuItemID.FirstSendToMSNUser) { map = Global.MSNUserMap; title = RC.SendDocumentDialog.TitleMSNUser; }
			else if (iCmd >= MenuItemID.FirstSendToMailRecipient) { map = Global.MailUserMap; title = RC.SendDocumentDialog.TitleMailRecipient; }
			else if (iCmd >= MenuItemID.FirstSendToNetworkPeer) { map = Global.NetworkPeerMap; title = RC.SendDocumentDialog.TitleNetworkPeer; }
			else { map = Global.UserMap; title = RC.SendDocumentDialog.TitleUser; }

			string actorID = iCmd == -1 ? "" : (string)map[iCmd];
			if (actorID == null)
				return;

			PIDLDATA first = PIDLManager.GetPIDLData(pidls[0]);
			string to = actorID.Length == 0 ? "" : Peers.LocalPeer.Actors.GetInfo(actorID).Name;
			string comment;
			bool readOnly;
			if (!AskSendOptions(title, string.Format(count > 1 ? RC.SendDocumentDialog.DescriptionNoLogonMultiple : RC.SendDocumentDialog.DescriptionNoLogon,
				first.Name, to), out comment, out readOnly))
				return;

			ProgressDialog prgs = new ProgressDialog(count, 1, fInfo.Name, to, fInfo.RootFlag, -1);
			for (int i = 0; i < count && prgs.IsActive; i++)
			{
				PIDLDATA pd = PIDLManager.GetPIDLData(pidls[i]);
				if (pd.IsFolder)
					continue;
				prgs.Current = pd.Name;
				try
				{
					EPeer ep = EPeers.GetPeer(pd.PeerIdx);
					Document doc = ep.Peer.Documents.Get(pd.DocId);
					// Mail recipients and messenger contacts are reached through their own kind of
					// actor (mail, messenger); users and peers through collaboration.
					if (iCmd >= MenuItemID.FirstSendToMailRecipient)
						ep.Peer.Documents.SendToActor(actorID, new ArrayList { doc }, comment, !readOnly, false);
					else
						doc.CollaborationSendToActor(actorID.Length == 0 ? ep.Peer.Actor.ID : actorID, actorID, comment, readOnly);
					prgs.Inc();
					uRet++;
				}
				catch (Exception e)
				{
					ExceptionWrapper.Show(e, prgs, RC.Exceptions.Send, pd.Name);
					break;
				}
			}
			prgs.End();
			ShellFolder.UPDATE_VIEWS(new int[] { FolderFlag.OutTray }, SHCNE.UPDATEITEM, PIDLManager.GetPIDLData(pidls[0]));
		}

		private bool AskSendOptions(string title, string description, out string comment, out bool readOnly)
		{
			using (Form form = new Form())
			{
				Label label = new Label();
				Label commentLabel = new Label();
				TextBox commentBox = new TextBox();
				CheckBox readOnlyBox = new CheckBox();
				Button ok = new Button();
				Button cancel = new Button();

				form.Text = title;
				form.FormBorderStyle = FormBorderStyle.FixedDialog;
				form.MaximizeBox = form.MinimizeBox = false;
				form.StartPosition = FormStartPosition.CenterScreen;
				form.ClientSize = new Size(380, 200);
				label.SetBounds(12, 12, 356, 32);
				label.Text = description;
				commentLabel.SetBounds(12, 50, 356, 16);
				commentLabel.Text = RC.SendDocumentDialog.Comment;
				commentBox.SetBounds(12, 68, 356, 60);
				commentBox.Multiline = true;
				readOnlyBox.SetBounds(12, 134, 356, 20);
				readOnlyBox.Text = RC.SendDocumentDialog.ReadOnly;
				readOnlyBox.Checked = true;
				ok.SetBounds(212, 166, 75, 24);
				ok.Text = RC.Labels.OK;
				ok.DialogResult = DialogResult.OK;
				cancel.SetBounds(293, 166, 75, 24);
				cancel.Text = RC.Labels.Cancel;
				cancel.DialogResult = DialogResult.Cancel;
				form.Controls.AddRange(new Control[] { label, commentLabel, commentBox, readOnlyBox, ok, cancel });
				form.AcceptButton = ok;
				form.CancelButton = cancel;

				bool accepted = form.ShowDialog() == DialogResult.OK;
				comment = commentBox.Text;
				readOnly = readOnlyBox.Checked;
				return accepted;
			}
		}

		/// <summary>
		/// Copies the selected documents to a folder the user picks.
		/// </summary>
		void DoSendToLocation()
		{
			FolderBrowserDialog dialog = new FolderBrowserDialog();
			if (dialog.ShowDialog() != DialogResult.OK)
				return;

			sendToLocationYesToAll = false;
			ProgressDialog prgs = new ProgressDialog(count, 2, fInfo.Name, new DirectoryInfo(dialog.SelectedPath).Name, fInfo.Flag, -1);
			for (int i = 0; i < count && prgs.IsActive; i++)
			{
				PIDLDATA pd = PIDLManager.GetPIDLData(pidls[i]);
				if (pd.IsFolder)
					continue;
				prgs.Current = pd.Name;
				try
				{
					EnumIDList.FillRealData(sfParent.RootFlag, ref pd);
					if (CopyDocToPath(pd.DocId, pd.PeerIdx, dialog.SelectedPath, false, prgs))
						uRet++;
				}
				catch (Exception e)
				{
					ExceptionWrapper.Show(e, prgs, RC.Exceptions.Send, pd.Name);
					break;
				}
			}
			prgs.End();
		}

		/// <summary>
		/// Cancels the selected sent or received collaborations (deAction CancelSend or
		/// CancelReceive) and takes them out of the views.
		/// </summary>
		void DoCollaborationDeActive(eAction deAction)
		{
			if (!ConfirmMessage(string.Format(RC.Messages.CancelConfirm, "")))
				return;

			for (int i = 0; i < count; i++)
			{
				PIDLDATA pd = PIDLManager.GetPIDLData(pidls[i]);
				if (pd.IsFolder)
					continue;
				try
				{
					int activityId = pd.DocStatus == Status.Send || pd.DocStatus == Status.Received ? pd.DocVersionCount : pd.DocId;
					Activity activity = Peers.LocalPeer.Activities.Get(activityId);
					Peers.LocalPeer.Activities.CollaborationDeActive(activity.CollaborationID, deAction, false);
					ShellFolder.UPDATE_VIEWS(new int[] { sfParent.RootFlag }, SHCNE.DELETE, pd);
					uRet++;
				}
				catch (Exception e)
				{
					ExceptionWrapper.Show(e, null, RC.Exceptions.Remove, pd.Name);
					break;
				}
			}
		}

		/// <summary>
		/// Opens the publishing wizard on the selected documents.
		/// </summary>
		void DoPublish()
		{
			PublishWizard.Wizard wizard = new PublishWizard.Wizard(sfParent, pidls);
			wizard.ShowDialog();
		}

		/// <summary>
		/// Returns the documents of the given open activities, asking as Return does.
		/// </summary>
		internal static void ReturnOpenedDocuments(ArrayList openDocInfos)
		{
			if (openDocInfos == null || openDocInfos.Count == 0)
				return;

			ProgressDialog prgs = new ProgressDialog(openDocInfos.Count, 3, RC.MainLayout.Workspace, RC.MainLayout.DocumentSpace, FolderFlag.Workspace, FolderFlag.DocumentSpace);
			foreach (OpenDocInfo info in openDocInfos)
			{
				if (!prgs.IsActive)
					break;
				prgs.Current = info.OpenAct.DocName;
				if (ReturnDoc(info.Doc, info.OpenAct, prgs, info.Auto, info.ManualReturn, false) == DialogResult.Cancel)
					break;
			}
			prgs.End();
		}
		#endregion
	}
}
