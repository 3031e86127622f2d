/*
 * Shows the stored versions of one document in a sortable list and lets the user mark versions to
 * delete or restore, applying the marks to the document only when OK is pressed. The constructor
 * loads the document by id, sets localized texts and per-column sort formats, then calls FillData.
 * FillData pulls the versions into AllVersions and renders them through UpdateVersionsTabPage,
 * filtered by the All/Major/Minor combo box. Remove, Restore, the Delete key and the context menu
 * all lead to DoAction. DoAction moves the selected versions out of AllVersions and the list into
 * RemovedVersions or RestoredVersions, which buttonOk_Click then applies, restores first.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using LansaRel.Core;
using LansaRel.Win32.User;

namespace LansaRel.Admin.User_Interface
{
	/// <summary>
	/// Summary description for VersionsProp.
	/// </summary>
	public class VersionsProp : System.Windows.Forms.Form
	{
		private Controls.SortedListView listViewVersions;
		private System.Windows.Forms.ColumnHeader chVersion;
		private System.Windows.Forms.ColumnHeader chDate;
		private System.Windows.Forms.ColumnHeader chUser;
		private System.Windows.Forms.ColumnHeader chComment;
		private System.Windows.Forms.Button buttonOk;
		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.TabControl tabControl;
		private System.Windows.Forms.TabPage tabPageVersion;
		private System.Windows.Forms.Button buttonRemove;
		private System.Windows.Forms.Button buttonRestore;
		private System.Windows.Forms.ContextMenu contextMenuVersions;
		private System.Windows.Forms.ComboBox comboBoxType;
		private System.ComponentModel.IContainer components;
    private Document document;
    /// <summary>
    /// Version objects still listed; DoAction takes entries out, and an empty list at OK time makes
    /// the dialog return Yes instead of OK.
    /// </summary>
    private ArrayList AllVersions;
    /// <summary>
    /// DocumentVersion values marked for deletion, consumed front to back by buttonOk_Click.
    /// </summary>
    private ArrayList RemovedVersions;
		/// <summary>
		/// DocumentVersion values marked for restore, applied before the deletions when OK is
		/// pressed.
		/// </summary>
		private ArrayList RestoredVersions;

		public VersionsProp(int docId) : base()
		{
			InitializeComponent();

      // Load Data
      this.document = GlobalDefinitions.peerInfo.Peer.Documents.Get( docId );
      this.AllVersions      = new ArrayList();
      this.RemovedVersions  = new ArrayList();
      this.RestoredVersions = new ArrayList();
      	
			//
			// Set resource tabellari per multilingua
			//
			this.Text							= document.Name + ' ' + RC.Version_PropertiesDialog.Title;
      tabPageVersion.Text       = RC.Version_PropertiesDialog.Versions;
      chVersion.Text            = RC.Version_PropertiesDialog.Version;
      chDate.Text               = RC.Version_PropertiesDialog.Date;
      chUser.Text               = RC.Version_PropertiesDialog.User;
      chComment.Text            = RC.Version_PropertiesDialog.Comment;
      buttonRemove.Text         = RC.Labels.Delete;
      buttonRestore.Text        = RC.Labels.Restore;
			buttonOk.Text							= RC.Labels.OK;
			buttonCancel.Text					= RC.Labels.Cancel;

			// setto comparer i vari tipi di sorting
      Controls.SortedListViewFormatType[] formats = { LansaRel.Controls.SortedListViewFormatType.String, LansaRel.Controls.SortedListViewFormatType.Numeric, 
			                                            LansaRel.Controls.SortedListViewFormatType.String, LansaRel.Controls.SortedListViewFormatType.String };

			// One sort format per column index in the designer's column order (version, date,
			// user, comment); the loop bound matches the four entries in formats.
			for( int i = 0; i < 4; i++ )
        listViewVersions.AddColumnFormat( i, formats[i]);
			
			// inizializzo il comboBox
			comboBoxType.Items.Add( RC.Version_PropertiesDialog.All );
			comboBoxType.Items.Add( RC.Version_PropertiesDialog.Major );
			comboBoxType.Items.Add( RC.Version_PropertiesDialog.Minor );
			// Setting the index raises SelectedIndexChanged at once, which rebuilds the list while
			// AllVersions is still empty; FillData then fills it.
			comboBoxType.SelectedIndex = 0;

			// Both action buttons stay disabled until a row is selected.
			buttonRestore.Enabled = buttonRemove.Enabled = false;

      FillData();
		}
			
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}



		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.contextMenuVersions = new System.Windows.Forms.ContextMenu();
			this.buttonOk = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.tabControl = new System.Windows.Forms.TabControl();
			this.tabPageVersion = new System.Windows.Forms.TabPage();
			this.listViewVersions = new LansaRel.Controls.SortedListView( this.components );
			this.chVersion = new System.Windows.Forms.ColumnHeader();
			this.chDate = new System.Windows.Forms.ColumnHeader();
			this.chUser = new System.Windows.Forms.ColumnHeader();
			this.chComment = new System.Windows.Forms.ColumnHeader();
			this.buttonRestore = new System.Windows.Forms.Button();
			this.comboBoxType = new System.Windows.Forms.ComboBox();
			this.buttonRemove = new System.Windows.Forms.Button();
			this.tabControl.SuspendLayout();
			this.tabPageVersion.SuspendLayout();
			this.SuspendLayout();
			// 
			// buttonOk
			// 
			this.buttonOk.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOk.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonOk.Location = new System.Drawing.Point(192, 389);
			this.buttonOk.Name = "buttonOk";
			this.buttonOk.TabIndex = 1;
			this.buttonOk.Text = "Ok";
			this.buttonOk.Click += new System.EventHandler(this.buttonOk_Click);
			// 
			// buttonCancel
			// 
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonCancel.Location = new System.Drawing.Point(281, 389);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.TabIndex = 2;
			this.buttonCancel.Text = "Cancel";
			// 
			// tabControl
			// 
			this.tabControl.Controls.AddRange(new System.Windows.Forms.Control[] {
																						   this.tabPageVersion});
			this.tabControl.Location = new System.Drawing.Point(4, 8);
			this.tabControl.Name = "tabControl";
			this.tabControl.SelectedIndex = 0;
			this.tabControl.Size = new System.Drawing.Size(352, 375);
			this.tabControl.TabIndex = 0;
			// 
			// tabPageVersion
			// 
			this.tabPageVersion.Controls.AddRange(new System.Windows.Forms.Control[] {
																						   this.listViewVersions,
																						   this.buttonRestore,
																						   this.comboBoxType,
																						   this.buttonRemove});
			this.tabPageVersion.Location = new System.Drawing.Point(4, 22);
			this.tabPageVersion.Name = "tabPageVersion";
			this.tabPageVersion.Size = new System.Drawing.Size(344, 349);
			this.tabPageVersion.TabIndex = 0;
			this.tabPageVersion.Text = "tabPage1";
			// 
			// listViewVersions
			// 
			this.listViewVersions.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
																								this.chVersion,
																								this.chDate,
																								this.chUser,
																								this.chComment});
			this.listViewVersions.Comparer = null;
			this.listViewVersions.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.listViewVersions.FullRowSelect = true;
			this.listViewVersions.GridLines = true;
			this.listViewVersions.HeaderContextMenu = null;
			this.listViewVersions.HideSelection = false;
			this.listViewVersions.Location = new System.Drawing.Point(8, 32);
			this.listViewVersions.Name = "listViewVersions";
			this.listViewVersions.Size = new System.Drawing.Size(324, 278);
			this.listViewVersions.SortCol = 1;
			this.listViewVersions.SortOrder = System.Windows.Forms.SortOrder.Descending;
			this.listViewVersions.TabIndex = 1;
			this.listViewVersions.View = System.Windows.Forms.View.Details;
			this.listViewVersions.KeyDown += new System.Windows.Forms.KeyEventHandler(this.listViewVersions_KeyDown);
			this.listViewVersions.SelectedIndexChanged += new System.EventHandler(this.listViewVersions_SelectedIndexChanged);
			this.listViewVersions.MouseUp += new System.Windows.Forms.MouseEventHandler(this.listViewVersions_MouseUp);
			this.listViewVersions.KeyUp += new System.Windows.Forms.KeyEventHandler(this.listViewVersions_KeyUp);
			// 
			// chVersion
			// 
			this.chVersion.Text = "Version";
			this.chVersion.Width = 40;
			// 
			// chDate
			// 
			this.chDate.Text = "Date";
			this.chDate.Width = 125;
			// 
			// chUser
			// 
			this.chUser.Text = "User";
			this.chUser.Width = 75;
			// 
			// chComment
			// 
			this.chComment.Text = "Comment";
			this.chComment.Width = 80;
			// 
			// buttonRestore
			// 
			this.buttonRestore.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonRestore.Location = new System.Drawing.Point(257, 318);
			this.buttonRestore.Name = "buttonRestore";
			this.buttonRestore.TabIndex = 3;
			this.buttonRestore.Text = "Restore";
			this.buttonRestore.Click += new System.EventHandler(this.buttonRestore_Click);
			// 
			// comboBoxType
			// 
			this.comboBoxType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxType.Location = new System.Drawing.Point(8, 8);
			this.comboBoxType.Name = "comboBoxType";
			this.comboBoxType.Size = new System.Drawing.Size(92, 21);
			this.comboBoxType.TabIndex = 0;
			this.comboBoxType.SelectedIndexChanged += new System.EventHandler(this.comboBoxType_SelectedIndexChanged);
			// 
			// buttonRemove
			// 
			this.buttonRemove.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonRemove.Location = new System.Drawing.Point(8, 318);
			this.buttonRemove.Name = "buttonRemove";
			this.buttonRemove.TabIndex = 2;
			this.buttonRemove.Text = "Remove";
			this.buttonRemove.Click += new System.EventHandler(this.buttonRemove_Click);
			// 
			// VersionsProp
			// 
			this.AcceptButton = this.buttonOk;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(362, 418);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.tabControl,
																		  this.buttonCancel,
																		  this.buttonOk});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.HelpButton = true;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "VersionsProp";
			this.ShowInTaskbar = false;
			this.Text = "VersionsProp";
			this.tabControl.ResumeLayout(false);
			this.tabPageVersion.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Loads the document's versions into AllVersions and renders the rows. It gets the native
		/// header control with LVM_GETHEADER and sends it WM_SETFONT with redraw on, so the header
		/// uses the same 8.25 pt font as the rows instead of the list's 9.75 pt font.
		/// </summary>
		public void FillData()
		{
			Cursor.Current = Cursors.WaitCursor;
			listViewVersions.BeginUpdate();

			// Version
			this.AllVersions = document.EnumVersions( eVersions.Noraml ).GetArrayList();

			// Ottengo hwndHeader
			IntPtr hwndHeader	= API.SendMessage( listViewVersions.Handle, Constants.LVM_GETHEADER, IntPtr.Zero, IntPtr.Zero );

			// Fonta il nuovo font
			API.SendMessage( hwndHeader, Constants.WM_SETFONT, new Font("Microsoft Sans Serif",8.25f).ToHfont(), (IntPtr)1 );	

			// Versions
			UpdateVersionsTabPage();
			comboBoxType.SelectedIndexChanged += new EventHandler(this.comboBoxType_SelectedIndexChanged);
     
			// Applica
			listViewVersions.EndUpdate();
			Cursor.Current										= Cursors.Default;

			// Setto input
			if( listViewVersions.Items.Count > 0 )
			{
				// Focus and selection go to the first inserted row before SortList runs, so after
				// sorting that row need not be at the top.
				listViewVersions.Items[0].Focused			= true;
				listViewVersions.Items[0].Selected		= true;
			}

			// Order
			listViewVersions.SortList();
			// Focusing the list lets Delete and the Apps key act on the selected row right away.
			listViewVersions.Focus();
		}

		#region Delete & Restore
		private void buttonRemove_Click(object sender, EventArgs e)
		{
			// Uses the plural message with the selection count when several rows are selected,
			// otherwise the text of the one selected row, which is its trimmed version string.
			string prompt =
				listViewVersions.SelectedItems.Count		> 1 ? 
				string.Format( RC.Messages.DeleteVersionsConfirm, listViewVersions.SelectedItems.Count ) : 
				string.Format( RC.Messages.DeleteVersionConfirm,  listViewVersions.SelectedItems[0].Text );
			
			// Only a Yes answer marks the rows; the document itself is not touched until OK.
			if( MessageBox.Show( prompt, RC.MainLayout.LansaRel, MessageBoxButtons.YesNo, MessageBoxIcon.Warning ) == DialogResult.Yes )
				DoAction( eAction.Remove );
		}
		private void buttonRestore_Click(object sender, EventArgs e)
		{
			// Restore queues the selection without asking for confirmation, unlike Remove.
			DoAction( eAction.Restore );
		}
		#endregion

		#region List Of versions
		private void comboBoxType_SelectedIndexChanged(object sender, EventArgs e)
		{
			UpdateVersionsTabPage();
		}
		#endregion

		#region Apply
		private void buttonOk_Click(object sender, EventArgs e)
		{
			try
			{
				// Each entry is dropped only after its call returns. If one throws, it and the
				// later ones stay queued, so a second OK resumes from the failed entry.
				while( RestoredVersions.Count > 0 )
				{
          document.Restore( RestoredVersions[0].ToString() );
					RestoredVersions.RemoveAt( 0 );
				}

        while( RemovedVersions.Count > 0 )
				{
					document.Collaps( RemovedVersions[0].ToString(), true );
					RemovedVersions.RemoveAt( 0 );
				}

        // When every version has been marked, Yes replaces the OK the button already set, telling
        // the caller that no versions remain listed.
        if( AllVersions.Count == 0 )
				  this.DialogResult = DialogResult.Yes;
			}
			catch( Exception e1 )
			{
        MessageBox.Show( e1.Message, RC.MainLayout.LansaRel, MessageBoxButtons.OK, MessageBoxIcon.Error );
				// None overrides the button's OK so the dialog stays open after the error.
				this.DialogResult = DialogResult.None;
			}
		}
		#endregion

		/// <summary>
		/// Rebuilds the rows from AllVersions. The combo's selected index is compared with the
		/// integer values of VersionType.All, Major and Minor: All keeps every version, Major keeps
		/// IsMajor ones, Minor keeps the rest. Each row carries its Version in Tag, which DoAction
		/// reads back.
		/// </summary>
		private void UpdateVersionsTabPage()
		{
			// begin
			listViewVersions.BeginUpdate();

      // FILTRO
			bool majorVersion  = ( comboBoxType.SelectedIndex == (int) VersionType.All || comboBoxType.SelectedIndex == (int) VersionType.Major );
			bool minorVersion  = ( comboBoxType.SelectedIndex == (int) VersionType.All || comboBoxType.SelectedIndex == (int) VersionType.Minor );

			// la lista
			listViewVersions.Items.Clear();
      foreach( object t in this.AllVersions  )
			{
				// Version
				Core.Version version = t as Core.Version;

				// Filtro
				if( ( version.IsMajor && majorVersion ) || ( !version.IsMajor && minorVersion ) )
				{
					// Column 0 holds the trimmed version string, then the date in general format
					// ("G": short date plus long time in the current culture), the user and the
					// comment.
					ListViewItem item = listViewVersions.Items.Add( Core.Version.Trim( version.DocumentVersion ) ) ;
					item.SubItems.Add( version.Date.ToString("G") );
					item.SubItems.Add( version.ActorName );
					item.SubItems.Add( version.Comment );	
					item.Tag			= version;

					// Imposto il font un po' piu' piccolo
					item.Font	= new Font("Microsoft Sans Serif",8.25f);
				}
			}

			// aggiorno i bottoni
			UpdateVersionButtonsState();
		
			// end
			listViewVersions.EndUpdate();

			// Ordino ***************************************
			listViewVersions.SortList();
		}
		/// <summary>
		/// Both buttons share one state: enabled whenever at least one row is selected.
		/// </summary>
		private void UpdateVersionButtonsState()
		{
			buttonRemove.Enabled = buttonRestore.Enabled = ( listViewVersions.SelectedItems.Count >	0 );
		}
		#region Context Menu
		private void OnContextMenuVersion( System.Object sender, System.EventArgs e ) 
		{
			// Chooses the action by the clicked item's text: the Delete label means Remove and any
			// other item means Restore, both acting on the whole selection.
			DoAction( ( sender as MenuItem ).Text == RC.Labels.Delete ? eAction.Remove : eAction.Restore );
		}
		#endregion

		#region Handle Sel change
		private void listViewVersions_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			UpdateVersionButtonsState();
		}
		#endregion

		#region Handle Keyboard Msg
		private void listViewVersions_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			// Acts only while Remove is enabled and goes through the same confirmation prompt as
			// the button.
			if( e.KeyData == Keys.Delete && buttonRemove.Enabled )
				buttonRemove.PerformClick();
		}
		#endregion

		#region Context Menu
		/// <summary>
		/// Rebuilds the menu on every mouse-up and shows it only for the right button, at the
		/// cursor position.
		/// </summary>
		private void listViewVersions_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// Items
			contextMenuVersions.MenuItems.Clear();

			// Onclik
			if( e.Button == MouseButtons.Right )
			{
				contextMenuVersions.MenuItems.Add( RC.Labels.Delete,  new System.EventHandler(this.OnContextMenuVersion ) );
				contextMenuVersions.MenuItems.Add( RC.Labels.Restore, new System.EventHandler(this.OnContextMenuVersion ) );
				contextMenuVersions.Show(listViewVersions, new Point( e.X , e.Y ) );
			}
		}
		#endregion

		#region Handle Keyboard Msg
		private void listViewVersions_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			// Pulisco sempre
			contextMenuVersions.MenuItems.Clear();

			// Verifico Key
			if( e.KeyData == Keys.Apps && listViewVersions.FocusedItem != null )
			{
				// Aggiungo items
				contextMenuVersions.MenuItems.Add( RC.Labels.Delete,  new System.EventHandler(this.OnContextMenuVersion ) );
				// The Apps key has no mouse position, so the menu opens 10 pixels inside the
				// focused row's rectangle.
				contextMenuVersions.MenuItems.Add( RC.Labels.Restore, new System.EventHandler(this.OnContextMenuVersion ) );

				// Calcolo posizione
				Rectangle rect	= listViewVersions.GetItemRect( listViewVersions.FocusedItem.Index);

				// Apro Context Menu
				contextMenuVersions.Show(listViewVersions, new Point( rect.X + 10 , rect.Y + 10 ) );
			}		
		}
		#endregion

		#region Do Action
		/// <summary>
		/// Queues each selected row's DocumentVersion as a restore or a removal, and drops its
		/// Version from AllVersions and its row from the list.
		/// </summary>
		private void DoAction( eAction action )
		{
			// Lista
			int index  = 0;
			foreach( ListViewItem item in listViewVersions.SelectedItems )
			{
				// Read Version
				Core.Version version = item.Tag as Core.Version;

				// Memorizzo
				if( action == eAction.Restore )
					RestoredVersions.Add( version.DocumentVersion );
				else
					RemovedVersions.Add( version.DocumentVersion );

				// Rimuovo
				AllVersions.Remove( version );
				// After the loop this index picks the row to select, or the one before it when the
				// last row was removed. With 5 rows, removing index 4 leaves 4 and selects index
				// 3; removing index 2 selects the new index 2, formerly index 3.
				index = item.Index;
				item.Remove();
			}

			// Select First Item
			if( listViewVersions.SelectedItems.Count == 0 && listViewVersions.Items.Count > 0 )
				listViewVersions.Items[listViewVersions.Items.Count > index ? index : index -1 ].Selected = true;
		}
		#endregion
	}
}
