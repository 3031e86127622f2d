/*
 * Shows the publish lists that the dialog's document belongs to, lets the user see who may view,
 * review or finalize each one, and lets the user stop or republish the selected list. FillData
 * starts the server query on a background thread, and Done brings the result back to the UI thread
 * to fill the list view. Selecting a list fills the grid from each access entry's permission bits.
 * The stop and republish buttons act on the selected list. The list view items and publishLists
 * share indices, so an item's position selects its PublishList, and removals must happen in both.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

using LansaRel.Core;

namespace LansaRel.Explorer
{
	partial class PublishPage : UserControl, IPropertyPage
	{
		private PropertiesForm parent;
		private bool Filled;
		private List<PublishList> publishLists;

		/// <summary>
		/// Returns the first selected index, or -1 when nothing is selected; setting -1 clears the
		/// selection.
		/// </summary>
		public int SelectedPublishListIndex
		{
			get { return listViewPublishList.SelectedIndices.Count > 0 ? listViewPublishList.SelectedIndices[0] : -1;  }
			set {
				if (value == -1) {
					listViewPublishList.SelectedIndices.Clear();
				} else {
					listViewPublishList.Items[value].Selected = true;
				}
			}
		}
		public PublishPage(PropertiesForm parent)
		{
			this.parent = parent;
			InitializeComponent();

			// Columns 2 and 3 are the View and Review image columns; their headers are centered.
			gviewUserAccesses.Columns[2].HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleCenter;
			gviewUserAccesses.Columns[3].HeaderCell.Style.Alignment = DataGridViewContentAlignment.MiddleCenter;

			// Resource strings replace the designer's placeholder texts.
			lblMessage.Text = RC.PropertiesDialog.PublishServerConnecting;
			lblPublishList.Text = RC.PropertiesDialog.PublishList;
			lblUserAccess.Text = RC.PropertiesDialog.PLPermissionComment;
			chName.Text = RC.Labels.Name;
			chPublishedBy.Text = RC.PropertiesDialog.Publisher;
			chDate.Text = RC.PropertiesDialog.PublishDate;
			chEmail.HeaderText = RC.PropertiesDialog.PublishUsername;
			chView.HeaderText = RC.PropertiesDialog.PublishView;
			chFinalize.HeaderText = RC.PropertiesDialog.PublishFinalize;
			chComment.HeaderText = RC.PropertiesDialog.PublishComment;
			btnStopPublish.Text = RC.PropertiesDialog.StopPublish;
			btnRepublish.Text = RC.PropertiesDialog.Republish;
		}
		public void FillData()
		{
			// Filled makes the server query run at most once per page, however often FillData is
			// called.
			if (!Filled) {
				Filled = true;

				try {
					lblMessage.BringToFront();
					MethodInvoker invoker = new MethodInvoker(GetPublishList);
					// The delegate's BeginInvoke runs GetPublishList on a thread-pool thread and
					// calls Done on that thread when it ends.
					invoker.BeginInvoke(new AsyncCallback(Done), null);
				} catch {
					lblMessage.Text = RC.PropertiesDialog.PublishServerConnectingFail;
				}
			}
		}
		private void GetPublishList()
		{
			try {
				// Any failure is swallowed, leaving publishLists null; Done reports that case as a
				// connection failure.
				publishLists = parent.ePeer.Peer.PublishServer.SearchPublishList(parent.Document0.ID);
			} catch {}
		}
		private void Done(IAsyncResult result)
		{
			// Done is first called on the worker thread, so it re-enters itself on the UI thread
			// before touching controls.
			if (InvokeRequired) {
				Invoke(new AsyncCallback(Done), result);
				return;
			}
			if (publishLists == null) {
				lblMessage.Text = RC.PropertiesDialog.PublishServerConnectingFail;
				return;
			} else if (publishLists.Count == 0) {
				lblMessage.Text = RC.PropertiesDialog.PublishListNotFound;
				return;
			} else {
				lblMessage.Visible = false;
			}
			
			ListViewItem item;
			foreach (PublishList li in publishLists) {
				item = new ListViewItem(li.Name);
				item.SubItems.Add(li.Publisher);
				item.SubItems.Add(li.PublishDate.ToString("G"));
				listViewPublishList.Items.Add(item);
			}
			// Selecting index 0 raises SelectedIndexChanged, which fills the grid for the first
			// list.
			SelectedPublishListIndex = 0;
		}
		public int GetApplyProgressCount()
		{
			return 0;
		}
		public bool Apply()
		{
			return true;
		}
		/// <summary>
		/// Bit 0 grants view; review needs bits 0 and 1, and finalize needs bits 0 and 2. For
		/// example, with permission 5 (binary 101), view is true, review is false (5 &amp; 3 = 1),
		/// and finalize is true (5 &amp; 5 = 5).
		/// </summary>
		private void GetPermissionParts(int permission, out bool view, out bool review, out bool finalize)
		{
			view = (permission & (1 << 0)) == (1 << 0);
			review = (permission & ((1 << 0) | (1 << 1))) == ((1 << 0) | (1 << 1));
			finalize = (permission & ((1 << 0) | (1 << 2))) == ((1 << 0) | (1 << 2));
		}

		private void listViewPublishList_SelectedIndexChanged(object sender, EventArgs e)
		{
			// The grid is cleared even when the selection becomes empty, and in that case both
			// buttons are disabled below.
			gviewUserAccesses.Rows.Clear();
			if (SelectedPublishListIndex != -1) {
				Image userImage = new Icon(Core.Environment.Path.Icon + "User.ico").ToBitmap();
				Image check = Image.FromStream(Assembly.GetExecutingAssembly().GetManifestResourceStream("LansaRel.Explorer.Res.Check.gif"));
				Image uncheck = Image.FromStream(Assembly.GetExecutingAssembly().GetManifestResourceStream("LansaRel.Explorer.Res.UnCheck.gif"));

				PublishList pl = publishLists[SelectedPublishListIndex];
				bool view, review, finalize;
				// A secure list shows one row per access entry of its first document, with the
				// username looked up by EUID. Any other list shows a single Everyone row.
				if (pl.IsSecure) {
					foreach (ExternalUserAccess ea in pl.Documents[0].ExternalUserAccesses) {
						GetPermissionParts(ea.Permission, out view, out review, out finalize);
						gviewUserAccesses.Rows.Add(userImage, pl.ExternalUsers[ea.EUID].Email,
						                           view ? check : uncheck, review ? check : uncheck, finalize ? check : uncheck,
						                           ea.Comment);
					}
				} else {
					GetPermissionParts(pl.Documents[0].ExternalUserAccesses.Everyone.Permission, out view, out review, out finalize);
					gviewUserAccesses.Rows.Add(userImage, RC.PublishWizard.Everyone,
					                           view ? check : uncheck, review ? check : uncheck, finalize ? check : uncheck,
					                           pl.Documents[0].ExternalUserAccesses.Everyone.Comment);
				}
			}
			btnRepublish.Enabled = btnStopPublish.Enabled = SelectedPublishListIndex != -1;
		}

		private void btnStopPublish_Click(object sender, EventArgs e)
		{
			PublishList pl = publishLists[SelectedPublishListIndex];
			PublishDocument pd = pl.Documents[0];
			if (MessageBox.Show(string.Format(RC.Messages.StopPublishConfirm, pd.Name),
			                    RC.PropertiesDialog.Publish, MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation) == DialogResult.Yes) {
				try {
					Cursor = Cursors.WaitCursor;
					// The request carries only IDs and the EUIDs of the access entries, without
					// permissions or comments.
					PublishList newPubLst = new PublishList();
					newPubLst.ID = pl.ID;
					newPubLst.IsSecure = pl.IsSecure;
					PublishDocument newPubDoc = new PublishDocument();
					newPubDoc.ID = pd.ID;
					if (newPubLst.IsSecure) {
						foreach (ExternalUserAccess ea in pd.ExternalUserAccesses) {
							newPubDoc.ExternalUserAccesses.Add(new ExternalUserAccess(ea.EUID));
						}
					} else {
						newPubDoc.ExternalUserAccesses.Everyone.EUID = pd.ExternalUserAccesses.Everyone.EUID;
					}
					newPubLst.Documents.Add(newPubDoc);
					parent.ePeer.Peer.PublishServer.StopPublish(newPubLst);

					// The item leaves both collections at once so the indices stay aligned. The
					// selection then stays at the same position, or moves up one if the last item
					// was removed. For example, removing index 2 of 3 selects 1, and removing the
					// only item gives -1, which clears the selection.
					int index = SelectedPublishListIndex;
					listViewPublishList.Items.RemoveAt(index);
					publishLists.RemoveAt(index);
					SelectedPublishListIndex = index < listViewPublishList.Items.Count ? index : index - 1;
				} finally {
					Cursor = Cursors.Default;
				}
			}
		}

		private void btnRepublish_Click(object sender, EventArgs e)
		{
			PublishList pl = publishLists[SelectedPublishListIndex];
			PublishDocument pd = pl.Documents[0];
			if (MessageBox.Show(string.Format(RC.Messages.RepublishConfirm, pd.Name),
			                    RC.PropertiesDialog.Publish, MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation) == DialogResult.Yes) {
				try {
					Cursor = Cursors.WaitCursor;
					// Unlike the stop request, this one also sends the list name and the
					// document's DID.
					PublishList newPubLst = new PublishList();
					newPubLst.ID = pl.ID;
					newPubLst.Name = pl.Name;
					newPubLst.IsSecure = pl.IsSecure;
					PublishDocument newPubDoc = new PublishDocument();
					newPubDoc.ID = pd.ID;
					newPubDoc.DID = pd.DID;
					newPubLst.Documents.Add(newPubDoc);
					parent.ePeer.Peer.PublishServer.Republish(newPubLst);
					// Republish stores the document anew, under a new ID: the lists are read again, as
					// when the page opens; they come in the same order, so the list view still matches.
					GetPublishList();
					
				} finally {
					Cursor = Cursors.Default;
				}
			}
		}
	}
}
