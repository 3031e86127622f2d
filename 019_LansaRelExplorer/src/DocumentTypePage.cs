/*
 * Lets a user view and edit the mapping from file extensions to schemas and each schema's driver
 * DLL for one peer. FillData loads one list row per stored extension and caches each schema's
 * driver path in typeDriverMap. Removals and driver changes are held in removedList,
 * changedDriverList and typeDriverMap, and reach the peer's DocumentsType only when Apply runs.
 * Marking the page changed notifies the parent PropertiesForm, or the hosting window through
 * Utility.ApplyChanged when no parent was given. The parent-taking constructor does not call
 * FillData, so the host must call it before the list shows anything.
 */
namespace LansaRel.Explorer
{
	using System;
	using System.Collections;
	using System.Drawing;
	using System.Windows.Forms;
	using System.IO;
	using System.ComponentModel;
	using System.Runtime.InteropServices;

	using LansaRel.Win32;
	using Shell = LansaRel.Win32.Shell;
	using LansaRel.Core;
	using LansaRel.Controls;


	public class DocumentTypePage : System.Windows.Forms.UserControl, IPropertyPage
	{
		#region Parameters
		private System.Windows.Forms.Label labelRegisterdDocType;
		private System.Windows.Forms.ListView listViewDocTypes;
		private System.Windows.Forms.Button buttonNew;
		private System.Windows.Forms.Button buttonRemove;
		private System.Windows.Forms.GroupBox groupBoxDocType;
		private System.Windows.Forms.Button buttonChange;
		private System.Windows.Forms.TextBox textBoxDriver;
		private LansaRel.Controls.IconBox iconBoxDll;
		private System.ComponentModel.Container components = null;
		private Icon dllIcon;

		private EPeer ePeer;
		/// <summary>
		/// Keyed by schema ID (the string stored in each row's Tag), valued with that schema's
		/// driver path.
		/// </summary>
		Hashtable typeDriverMap;

		private System.Windows.Forms.Label labelDriver;
		#endregion  Parameters

		#region Local Variables

		/// <summary>
		/// Holds row text, the extension without its leading dot; Apply adds the dot back before
		/// removing.
		/// </summary>
		private ArrayList removedList;
		/// <summary>
		/// Schema IDs whose driver was changed; a schema changed twice appears twice, and Apply
		/// writes the current map value each time.
		/// </summary>
		private ArrayList changedDriverList;

		PropertiesForm parent;
		/// <summary>
		/// Makes FillData run once, so repeated calls do not add duplicate rows.
		/// </summary>
		private bool Filled = false;
		private bool changed = false;
		#endregion

		#region Local Properties
		/// <summary>
		/// Setting true also flags the parent form or the hosting window; setting false only clears
		/// the local flag.
		/// </summary>
		private bool Changed 
		{
			get  {	return changed;}
			set  
			{ 
				changed = value;
				if(changed)
				{
					if (parent !=null)
					{
						parent.Changed = true;
					}
					else
					{
						Utility.ApplyChanged(this.Handle);
					}
				}
			}
		}
		#endregion

		#region Constructor
		public DocumentTypePage()
		{
			Initialize();

			// Without a parent form, peer 0 is used and the page fills at once; it throws if that
			// peer has no Peer object.
			this.ePeer = EPeers.GetPeer(0);
			if (this.ePeer.Peer == null)
			{
				throw new Exception();
			}
			FillData();
		}
		#endregion

		public DocumentTypePage(PropertiesForm parent)
		{
			this.parent = parent;
			this.ePeer = parent.ePeer;
			Initialize();
		}

		void Initialize()
		{
			InitializeComponent();

			typeDriverMap = new Hashtable();
			removedList = new ArrayList();
			changedDriverList = new ArrayList();
			LansaRel.Win32.User.API.SetWindowLongA(this.Handle.ToInt32(),LansaRel.Win32.User.API.GWL_EXSTYLE, 65536);

			listViewDocTypes.Columns.Add(RC.DocTypeDialog.Extensions, 100, HorizontalAlignment.Left);
			listViewDocTypes.Columns.Add(RC.DocTypeDialog.DocTypes, 200, HorizontalAlignment.Left);
			
			// Attaches the shared small image list so that the system icon indexes given to rows
			// display.
			LansaRel.Win32.User.API.SendMessage(listViewDocTypes.Handle, LansaRel.Win32.User.API.LVM_SETIMAGELIST, 1, LansaRel.Explorer.Global.himlSmall.ToInt32());

			labelRegisterdDocType.Text = RC.DocTypeDialog.RegisterdDoc;
			buttonNew.Text = RC.Labels.New;
			buttonRemove.Text = RC.Labels.Remove;
			buttonChange.Text = RC.Labels.Change;
			// Editing buttons start enabled only for administrators; Remove and Change are
			// re-evaluated on each selection change.
			buttonNew.Enabled = buttonRemove.Enabled = buttonChange.Enabled = this.ePeer.HasPrivilage(LansaRel.Core.ePrivilege.Administrator);
			labelDriver.Text = RC.DocTypeDialog.Driver;
			textBoxDriver.Text = "";

			Shell.SHFILEINFO fi = new Shell.SHFILEINFO();
			// The lookup uses file attributes only, so no file with this name needs to exist. The
			// icon is cloned before its native handle is destroyed, so dllIcon stays usable.
			Shell.API.SHGetFileInfo(".dll", Shell.API.FILE_ATTRIBUTE_NORMAL, ref fi, Marshal.SizeOf(fi.GetType()), Shell.API.SHGFI_SMALLICON | Shell.API.SHGFI_ICON | Shell.API.SHGFI_USEFILEATTRIBUTES);
			dllIcon = (Icon)Icon.FromHandle(fi.hIcon).Clone();
			LansaRel.Win32.User.API.DestroyIcon(fi.hIcon);
		}
		
		#region IPropertyPage
		public void FillData()
		{
			if (!Filled)
			{
				Filled = true;

				Shell.SHFILEINFO fi = new Shell.SHFILEINFO();
				Cursor.Current = Cursors.WaitCursor;

				listViewDocTypes.BeginUpdate();
				// Any exception in the loop body, such as a schema lookup failing, silently skips
				// that extension.
				foreach(string ext in this.ePeer.Peer.DocumentsType.GetExtensions().GetArrayList())
				{
					try
					{
						string associatedSchemaID = this.ePeer.Peer.DocumentsType.Get(ext);
						ESchema es = this.ePeer.GetESchema(associatedSchemaID);
						Shell.API.SHGetFileInfo( ext, Shell.API.FILE_ATTRIBUTE_NORMAL, ref fi, Marshal.SizeOf(fi.GetType()), Shell.API.SHGFI_SMALLICON | Shell.API.SHGFI_SYSICONINDEX | Shell.API.SHGFI_USEFILEATTRIBUTES);
						// The leading dot is dropped, so ".xml" displays as "xml".
						ListViewItem item = new ListViewItem(ext.Remove(0, 1), fi.iIcon);
						item.SubItems.Add(es.Label);
						item.Tag = associatedSchemaID;

						this.typeDriverMap[associatedSchemaID] = this.ePeer.Peer.DocumentsType.GetDriver(associatedSchemaID);

						listViewDocTypes.Items.Add(item);
					}
					catch{}
				}
				listViewDocTypes.EndUpdate();
				
				Cursor.Current = Cursors.Default;

				// Selecting the first row (sorted ascending) raises SelectedIndexChanged, which
				// fills the driver details.
				if (listViewDocTypes.Items.Count > 0)
				{
					listViewDocTypes.Items[0].Selected = true;
				}
				listViewDocTypes.Focus();
			}
		}
		#endregion 

		#region Draw
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing ) {
			if( disposing ) {
				if (components != null) {
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.labelRegisterdDocType = new System.Windows.Forms.Label();
			this.listViewDocTypes = new System.Windows.Forms.ListView();
			this.buttonNew = new System.Windows.Forms.Button();
			this.buttonRemove = new System.Windows.Forms.Button();
			this.groupBoxDocType = new System.Windows.Forms.GroupBox();
			this.labelDriver = new System.Windows.Forms.Label();
			this.iconBoxDll = new LansaRel.Controls.IconBox();
			this.textBoxDriver = new System.Windows.Forms.TextBox();
			this.buttonChange = new System.Windows.Forms.Button();
			this.groupBoxDocType.SuspendLayout();
			this.SuspendLayout();
			// 
			// labelRegisterdDocType
			// 
			this.labelRegisterdDocType.Location = new System.Drawing.Point(8, 12);
			this.labelRegisterdDocType.Name = "labelRegisterdDocType";
			this.labelRegisterdDocType.Size = new System.Drawing.Size(320, 13);
			this.labelRegisterdDocType.TabIndex = 0;
			this.labelRegisterdDocType.Text = "labelRegisterdDocType";
			// 
			// listViewDocTypes
			// 
			this.listViewDocTypes.AutoArrange = false;
			this.listViewDocTypes.FullRowSelect = true;
			this.listViewDocTypes.HideSelection = false;
			this.listViewDocTypes.Location = new System.Drawing.Point(8, 30);
			this.listViewDocTypes.MultiSelect = false;
			this.listViewDocTypes.Name = "listViewDocTypes";
			this.listViewDocTypes.Size = new System.Drawing.Size(325, 136);
			this.listViewDocTypes.Sorting = System.Windows.Forms.SortOrder.Ascending;
			this.listViewDocTypes.TabIndex = 1;
			this.listViewDocTypes.View = System.Windows.Forms.View.Details;
			this.listViewDocTypes.KeyDown += new System.Windows.Forms.KeyEventHandler(this.listViewDocTypes_KeyDown);
			this.listViewDocTypes.SelectedIndexChanged += new System.EventHandler(this.listViewDocTypes_SelectedIndexChanged);
			// 
			// buttonNew
			// 
			this.buttonNew.Enabled = false;
			this.buttonNew.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonNew.Location = new System.Drawing.Point(176, 176);
			this.buttonNew.Name = "buttonNew";
			this.buttonNew.TabIndex = 2;
			this.buttonNew.Text = "New";
			this.buttonNew.Click += new System.EventHandler(this.buttonNew_Click);
			// 
			// buttonRemove
			// 
			this.buttonRemove.Enabled = false;
			this.buttonRemove.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonRemove.Location = new System.Drawing.Point(258, 176);
			this.buttonRemove.Name = "buttonRemove";
			this.buttonRemove.TabIndex = 3;
			this.buttonRemove.Text = "Remove";
			this.buttonRemove.Click += new System.EventHandler(this.buttonRemove_Click);
			// 
			// groupBoxDocType
			// 
			this.groupBoxDocType.Controls.Add(this.labelDriver);
			this.groupBoxDocType.Controls.Add(this.iconBoxDll);
			this.groupBoxDocType.Controls.Add(this.textBoxDriver);
			this.groupBoxDocType.Controls.Add(this.buttonChange);
			this.groupBoxDocType.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.groupBoxDocType.Location = new System.Drawing.Point(8, 222);
			this.groupBoxDocType.Name = "groupBoxDocType";
			this.groupBoxDocType.Size = new System.Drawing.Size(325, 116);
			this.groupBoxDocType.TabIndex = 4;
			this.groupBoxDocType.TabStop = false;
			this.groupBoxDocType.Text = "detail";
			// 
			// labelDriver
			// 
			this.labelDriver.Location = new System.Drawing.Point(8, 21);
			this.labelDriver.Name = "labelDriver";
			this.labelDriver.Size = new System.Drawing.Size(96, 25);
			this.labelDriver.TabIndex = 0;
			this.labelDriver.Text = "driver";
			this.labelDriver.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// iconBoxDll
			// 
			this.iconBoxDll.Location = new System.Drawing.Point(116, 20);
			this.iconBoxDll.Name = "iconBoxDll";
			this.iconBoxDll.Size = new System.Drawing.Size(24, 29);
			this.iconBoxDll.TabIndex = 3;
			this.iconBoxDll.TabStop = false;
			// 
			// textBoxDriver
			// 
			this.textBoxDriver.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.textBoxDriver.Location = new System.Drawing.Point(140, 27);
			this.textBoxDriver.Name = "textBoxDriver";
			this.textBoxDriver.ReadOnly = true;
			this.textBoxDriver.TabIndex = 1;
			this.textBoxDriver.TabStop = false;
			this.textBoxDriver.Text = "";
			// 
			// buttonChange
			// 
			this.buttonChange.Enabled = false;
			this.buttonChange.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonChange.Location = new System.Drawing.Point(240, 21);
			this.buttonChange.Name = "buttonChange";
			this.buttonChange.TabIndex = 2;
			this.buttonChange.Text = "change";
			this.buttonChange.Click += new System.EventHandler(this.buttonChange_Click);
			// 
			// DocumentTypePage
			// 
			this.Controls.Add(this.labelRegisterdDocType);
			this.Controls.Add(this.listViewDocTypes);
			this.Controls.Add(this.buttonNew);
			this.Controls.Add(this.buttonRemove);
			this.Controls.Add(this.groupBoxDocType);
			this.Name = "DocumentTypePage";
			this.Size = new System.Drawing.Size(368, 368);
			this.groupBoxDocType.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		#region Events
		private void buttonNew_Click(object sender, System.EventArgs e)
		{
			ArrayList extList = new ArrayList();

			foreach(ListViewItem item in listViewDocTypes.Items)
			{
				// Row "xml" becomes ".XML", the form in which existing extensions are passed to
				// the dialog.
				extList.Add(

	
					("." + item.Text).ToUpper());
			}

			using(NewDocumentType nd = new NewDocumentType(this.ePeer, extList))
			{
				if (nd.ShowDialog() == DialogResult.OK)
				{
					string newExt = nd.Extension;

					Shell.SHFILEINFO fi = new Shell.SHFILEINFO();
					Shell.API.SHGetFileInfo( newExt, Shell.API.FILE_ATTRIBUTE_NORMAL, ref fi, Marshal.SizeOf(fi.GetType()), Shell.API.SHGFI_SMALLICON | Shell.API.SHGFI_SYSICONINDEX | Shell.API.SHGFI_USEFILEATTRIBUTES);

					ListViewItem item = null;
					// Items added from this dialog have uppercased text, while items read from the
					// store keep their stored case, so the match ignores case.
					// For example, ".xml" gives "XML", compared case-insensitively with the item
					// text.
					string test = newExt.Remove(0, 1).ToUpper();
					for(int i=0; i<listViewDocTypes.Items.Count; i++)
					{
						if (String.Compare(listViewDocTypes.Items[i].Text, test, true) == 0)
						{
							item = listViewDocTypes.Items[i];
							break;
						}
					}
					// An existing row is re-pointed to the chosen schema; otherwise a new
					// uppercased row is added.
					if (item != null)
					{
						if (String.Compare(item.SubItems[1].Text, nd.AssociatedSchemaLabel) != 0)
						{
							item.SubItems[1].Text = nd.AssociatedSchemaLabel;
						}
					}
					else
					{
						item = listViewDocTypes.Items.Add(newExt.Remove(0, 1).ToUpper(), fi.iIcon);
						item.SubItems.Add(nd.AssociatedSchemaLabel);
					}
					item.Tag = nd.AssociatedSchemaID;
					// The driver is read from the store; nothing is added to the pending lists, so
					// Apply writes nothing for this addition.
					typeDriverMap[nd.AssociatedSchemaID] = this.ePeer.Peer.DocumentsType.GetDriver(nd.AssociatedSchemaID);

					// Focus moves to the row only when the list already has focus.
					if (listViewDocTypes.Focused)
					{
						item.Focused = true;
					}
					item.Selected = true;
					listViewDocTypes.EnsureVisible(item.Index);

					RefreshDriver();
				}
			}
		}

		private void listViewDocTypes_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			buttonRemove.Enabled = buttonChange.Enabled = this.ePeer.HasPrivilage(LansaRel.Core.ePrivilege.Administrator) && listViewDocTypes.SelectedItems.Count > 0;
			RefreshDriver();
		}

		/// <summary>
		/// Shows the selected row's extension in the group title and only the driver's file name,
		/// so "C:\drv\x.dll" shows as "x.dll". With no selection or no driver, the text is empty
		/// and the DLL icon is hidden.
		/// </summary>
		private void RefreshDriver()
		{
			int index = -1;
			if (listViewDocTypes.SelectedItems.Count != 0)
			{
				index = listViewDocTypes.SelectedItems[0].Index;
			}

			if (index > -1)
			{
				string dtext = listViewDocTypes.SelectedItems[0].Text;

				groupBoxDocType.Text = String.Format(RC.DocTypeDialog.DocTypeDetail, dtext);
				string path = (string)typeDriverMap[listViewDocTypes.SelectedItems[0].Tag.ToString()];
				textBoxDriver.Text = Path.GetFileName(path);
			}
			else
			{
				groupBoxDocType.Text = String.Format(RC.DocTypeDialog.DocTypeDetail, "");
				textBoxDriver.Text = "";
			}
			
			if (textBoxDriver.Text == "")
			{
				iconBoxDll.Icon = null;
			}
			else
			{
				iconBoxDll.Icon = dllIcon;
			}
		}
		
		private void buttonChange_Click(object sender, System.EventArgs e)
		{
			try
			{
				OpenFileDialog ofDialog = new OpenFileDialog();
				ofDialog.Filter = RC.DocTypeDialog.DriverFiles + "|*.dll";
				// The FileOk handler validates the chosen DLL before the dialog closes.
				ofDialog.FileOk += new System.ComponentModel.CancelEventHandler(ofDialog_FileOk);
				if (ofDialog.ShowDialog() == DialogResult.OK)
				{
					// Assumes a selected row; failures here are reported in the message box below.
					string documentType = listViewDocTypes.SelectedItems[0].Tag.ToString();
					// The comparison ignores case, so choosing the same path in different case
					// records no change.
					if (String.Compare((string)typeDriverMap[documentType], ofDialog.FileName, true) != 0)
					{
						changedDriverList.Add(documentType);
						typeDriverMap[documentType] = ofDialog.FileName;
						Changed = true;
						RefreshDriver();
					}
				}
			}
			catch(System.Exception ex)
			{
				MessageBox.Show(ex.Message, RC.MainLayout.LansaRel, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}
		
		private void listViewDocTypes_KeyDown(object sender, KeyEventArgs e)
		{
			// Delete removes only when the Remove button is enabled, which requires administrator
			// rights and a selection.
			if (e.KeyData == Keys.Delete && buttonRemove.Enabled)
			{
				buttonRemove_Click(this, e);
			}
		}

		private void buttonRemove_Click(object sender, System.EventArgs e)
		{
			if (listViewDocTypes.SelectedItems.Count > 0)
			{
				int index = listViewDocTypes.SelectedItems[0].Index;
				if (MessageBox.Show(
					String.Format(RC.Messages.RemoveDocTypeConfirm, listViewDocTypes.Items[index].Text),
					RC.MainLayout.LansaRel, MessageBoxButtons.YesNo, MessageBoxIcon.Question) == DialogResult.Yes)
				{
					// Only the list row and the pending list change here; the store is updated by
					// Apply.
					removedList.Add(listViewDocTypes.SelectedItems[0].Text);
					listViewDocTypes.Items.RemoveAt(index);
					// Selection moves to the row that took the removed one's place, or to the new
					// last row. For example, removing index 2 of 3 rows selects index 1; removing
					// the only row selects nothing.
					if (index >= listViewDocTypes.Items.Count)
					{
						index--;
					}
					if (index >= 0)
					{
						listViewDocTypes.Items[index].Selected = true;
					}
					Changed = true;
				}
			}
		}

		/// <summary>
		/// Setting Cancel keeps the file dialog open, so an invalid driver cannot be returned.
		/// </summary>
		private void ofDialog_FileOk(object sender, CancelEventArgs e)
		{
			try
			{
				DocumentsType.ValidateDriver(((OpenFileDialog)sender).FileName);
			}
			catch(System.Exception ex)
			{
				MessageBox.Show(ex.Message, RC.MainLayout.LansaRel, MessageBoxButtons.OK, MessageBoxIcon.Error);
				e.Cancel = true;
			}
		}
		#endregion

		#region IPropertyPage
		public int GetApplyProgressCount()
		{
			return 0;
		}
		public bool OnApply()
		{
			return Apply();
		}
		/// <summary>
		/// Removals run before driver changes. Both lists are cleared so a second Apply does not
		/// repeat them. Changed is reset even when nothing was pending, and the result is always
		/// true.
		/// </summary>
		public bool Apply()
		{
			if(Changed == true )
			{
				foreach( string documentType in removedList )
				{
					this.ePeer.Peer.DocumentsType.Remove( "."+documentType );
				}

				foreach( string documentType in changedDriverList )
				{
					this.ePeer.Peer.DocumentsType.SetDriver(documentType, (string)typeDriverMap[documentType]);
				}
				removedList.Clear();
				changedDriverList.Clear();
			}
			Changed = false;
			return true;
		}
		#endregion
	}
}
