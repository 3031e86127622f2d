/*
 * Collects the options for finalizing one or several documents (a comment, whether to remove minor
 * versions, an optional PDF export target and a new expiry date) and hands them back through
 * read-only properties once ShowDialog returns. ShowDialog stores the document and layout flags,
 * then Initialize fills captions, applies privilege and edition checks and collapses hidden rows
 * before the form is shown. The form is skipped, with OK returned, when the edition is Private or
 * the FinalizeConfirm option is off. A PDF target set through Export2PdfInfo before ShowDialog
 * replaces the default one that Initialize builds.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using LansaRel.Controls;
using LansaRel.Rdf;
using LansaRel.Core;
using LansaRel.Explorer;

namespace LansaRel.ComDlg32 {
	public class FinalizeDocumentDialog : System.Windows.Forms.Form {
		private System.Windows.Forms.Label labelDescription;
		private System.Windows.Forms.PictureBox pictureBoxClosePrompt;
		private System.Windows.Forms.Label labelClosePrompt;
		private System.Windows.Forms.GroupBox groupBoxOptions;
		private System.Windows.Forms.Label labelComment;
		private System.Windows.Forms.TextBox textBoxComment;
		private System.Windows.Forms.Button buttonBrowse;
		private System.Windows.Forms.CheckBox checkBoxExpiry;
		private System.Windows.Forms.CheckBox checkBoxExport2Pdf;
		private System.Windows.Forms.CheckBox checkBoxRemoveMinors;
		private ExpiryControl expiryControl;
		private System.Windows.Forms.CheckBox checkBoxDontShow;
		private System.Windows.Forms.Button buttonFinalize;
		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.Panel panel1;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		private Document document;
		private bool multiple;
		/// <summary>
		/// Cleared when expiry validation fails so that FormClosing vetoes the close that the OK
		/// button would start.
		/// </summary>
		private bool canClose = true;
		private bool showClosePrompt;
		private bool showExport2Pdf;
		/// <summary>
		/// Set only by the expiry control's change event; until then ExpiryDate reports no date
		/// even if the box is checked.
		/// </summary>
		private bool expiryChanged;
		/// <summary>
		/// PDF export target; Initialize creates a default one if the caller did not supply one
		/// first.
		/// </summary>
		private PdfExportInfo pei;
		/// <summary>
		/// Designer height of the options group, kept so each Initialize starts its shrinking from
		/// the full size.
		/// </summary>
		private int optionsHeight;

		public class PdfExportInfo {
			public Peer Peer;
			public string Name;
			public RDF Classification;
			public string FSFQPath;
			/// <summary>
			/// Stays IntPtr.Zero until Browse returns OK, which tells the Export2PdfInfo getter
			/// whether to map the classification itself.
			/// </summary>
			public System.IntPtr SelectedPidl;
			public PdfExportInfo( Peer peer, string name, RDF classification, string fSFQPath ) {
				this.Peer = peer;
				this.Name = name;
				this.Classification = classification;
				this.FSFQPath = fSFQPath;
			}
		}

		public FinalizeDocumentDialog() {
			InitializeComponent();
			optionsHeight = groupBoxOptions.Height;
		}

		void Initialize() {
			if( multiple ) {
				expiryControl.MultipleValue = true;
			} else {
				expiryControl.Value = document.ExpiryDate;
			}
			expiryControl.OnExpiryDateChanged += new ExpiryControl.ExpiryDateChanged( expiryControl_OnExpiryDateChanged );
			this.Text = RC.FinalizeDocumentDialog.Title;
			// Long names are cut for the caption: a 40-character name shows as its first 32
			// characters followed by "...".
			string name = ( document.Name.Length > 32 ? document.Name.Substring( 0, 32 ) + "..." : document.Name );
			labelDescription.Text = string.Format( multiple ? RC.FinalizeDocumentDialog.DescriptionMultiple : RC.FinalizeDocumentDialog.Description, name );
			labelClosePrompt.Text = RC.FinalizeDocumentDialog.ClosePrompt;
			groupBoxOptions.Text = RC.FinalizeDocumentDialog.Options;
			labelComment.Text = RC.FinalizeDocumentDialog.Comment;
			textBoxComment.Text = "";
			textBoxComment.MaxLength = LansaRel.Core.Environment.MaxCommentLength;
			checkBoxRemoveMinors.Text = RC.FinalizeDocumentDialog.RemoveMinors;
			checkBoxExport2Pdf.Text = RC.FinalizeDocumentDialog.ExportToPdf;
			buttonBrowse.Text = RC.FinalizeDocumentDialog.Browse;
			checkBoxExpiry.Text = RC.FinalizeDocumentDialog.Expiry;
			checkBoxDontShow.Text = RC.FinalizeDocumentDialog.DontShowNextTime;
			buttonFinalize.Text = RC.Labels.Finalize;
			buttonCancel.Text = RC.Labels.Cancel;
			if( pei == null ) {
				// Default target is the document's own peer and name plus ".pdf", with no
				// classification or path yet.
				pei = new PdfExportInfo( document.Peer, document.Name + ".pdf", null, null );
			}
			//
			checkBoxRemoveMinors.Enabled = HasPrivilage( ePrivilege.CollapsVersions );
			if( !HasPrivilage( ePrivilege.ChangeExpiryDate ) ) {
				expiryControl.Enabled = false;
			}
			//
			groupBoxOptions.Height = optionsHeight;
			if( !showExport2Pdf ) {
				checkBoxExport2Pdf.Visible = buttonBrowse.Visible = false;
				// Moves the expiry row up into the PDF row's place so no gap is left.
				checkBoxExpiry.Top = expiryControl.Top = checkBoxExport2Pdf.Top;
				groupBoxOptions.Height -= checkBoxExport2Pdf.Height;
			}
			// Editions without document expiry hide the expiry row and shrink the group by one
			// more row.
			if( !LansaRel.Core.Edition.Support( eFeature.DocumentExpiryDate ) ) {
				checkBoxExpiry.Visible = expiryControl.Visible = false;
				groupBoxOptions.Height -= checkBoxExport2Pdf.Height;
			}
			if( !showClosePrompt ) {
				pictureBoxClosePrompt.Visible = labelClosePrompt.Visible = false;
				groupBoxOptions.Top = pictureBoxClosePrompt.Top;
			}
			// Re-stacks the button panel under the group box and sizes the form to match, so
			// hidden rows leave no blank space.
			panel1.Top = groupBoxOptions.Bottom;
			this.Height = panel1.Height + panel1.Bottom;
		}

		/// <summary>
		/// Any exception while checking, such as a missing peer or actor, counts as no privilege.
		/// </summary>
		bool HasPrivilage( ePrivilege prvg ) {
			try {
				return document.Peer.Actor.CheckPrivilege( prvg );
			} catch {
			}
			return false;
		}

		/// <summary>
		/// Returns DateTime.MinValue unless the expiry box is checked, the dialog is for a single
		/// document and the user changed the date; reading the control's value may throw, which the
		/// Finalize button uses as validation.
		/// </summary>
		public DateTime ExpiryDate {
			get {
				if( checkBoxExpiry.Checked && expiryControl.MultipleValue == false && expiryChanged ) {
					return expiryControl.Value;
				}
				return DateTime.MinValue;
			}
		}

		public bool DeleteMinors {
			get {
				return checkBoxRemoveMinors.Checked;
			}
		}

		public string Comment {
			get {
				return textBoxComment.Text;
			}
		}

		/// <summary>
		/// Returns null when export is unchecked. If no target was picked through Browse, the
		/// stored classification is replaced by its full mapping for ".pdf"; a failed mapping
		/// leaves it as it was.
		/// </summary>
		public PdfExportInfo Export2PdfInfo {
			get {
				if( checkBoxExport2Pdf.Checked ) {
					if( pei.SelectedPidl == IntPtr.Zero && pei.Classification != null ) {
						try {
							Hashtable tags = null;
							pei.Classification = ClassificationControl.GetFullMappedClassification( ref tags, pei.Classification, ".pdf", pei.Peer );
						} catch {
						}
					}
					return pei;
				}
				return null;
			}
			// Null is ignored, so the existing or default target stays in place.
			set {
				if( value != null ) {
					pei = value;
				}
			}
		}

		public bool Export2PdfEnabled {
			get { return checkBoxExport2Pdf.Enabled; }
			set { checkBoxExport2Pdf.Enabled = value; }
		}

		/// <summary>
		/// Hides Form.ShowDialog and uses the common case: a single document with the close prompt
		/// and the PDF option shown.
		/// </summary>
		public new DialogResult ShowDialog( Document document ) {
			return ShowDialog( document, false, true, true );
		}

		public DialogResult ShowDialog( Document document, bool multiple, bool showClosePrompt, bool showExport2Pdf ) {
			// Private edition returns OK without storing the document or initializing, so the
			// properties keep their designer defaults.
			if( Edition.Get() == eEdition.Private ) {
				return DialogResult.OK;
			}
			this.document = document;
			this.multiple = multiple;
			this.showClosePrompt = showClosePrompt;
			this.showExport2Pdf = showExport2Pdf;
			Initialize();
			if( Options.Get( eOption.FinalizeConfirm ) ) {
				return base.ShowDialog();
			}
			return DialogResult.OK;
		}

		private void buttonFinalize_Click( object sender, System.EventArgs e ) {
			try {
				// Reading ExpiryDate only to see whether it throws; on failure the user is told,
				// focus goes to the date and the close is blocked.
				DateTime dummyCheck = this.ExpiryDate;
			} catch {
				MessageBox.Show( RC.Messages.EnterValidExpiryDate, RC.MainLayout.LansaRel, MessageBoxButtons.OK, MessageBoxIcon.Stop );
				expiryControl.Focus();
				canClose = false;
				return;
			}
			// The confirmation is switched off only on a successful Finalize, not on Cancel.
			if( checkBoxDontShow.Checked ) {
				Options.Set( eOption.FinalizeConfirm, false );
			}
		}

		private void FinalizeDocumentDialog_FormClosing( object sender, System.Windows.Forms.FormClosingEventArgs e ) {
			if( !canClose ) {
				// Cancels this close and re-arms canClose so the next attempt may succeed.
				canClose = e.Cancel = true;
			}
		}

		private void textBoxComment_Enter( object sender, System.EventArgs e ) {
			// Removing the accept button while the multiline comment has focus lets Enter add a
			// new line instead of finalizing.
			this.AcceptButton = null;
		}

		private void textBoxComment_Leave( object sender, System.EventArgs e ) {
			this.AcceptButton = buttonFinalize;
		}

		private void checkBoxExport2Pdf_CheckedChanged( object sender, System.EventArgs e ) {
			buttonBrowse.Enabled = checkBoxExport2Pdf.Checked;
		}

		private void checkBoxExpiry_CheckedChanged( object sender, System.EventArgs e ) {
			// The date stays editable only while the box is checked and the user holds the
			// change-expiry privilege.
			expiryControl.Enabled = checkBoxExpiry.Checked && HasPrivilage( ePrivilege.ChangeExpiryDate );
		}

		private void expiryControl_OnExpiryDateChanged() {
			expiryChanged = true;
		}

		private void buttonBrowse_Click( object sender, System.EventArgs e ) {
			SaveDocumentDialog sdd = new SaveDocumentDialog( pei.FSFQPath );
			sdd.Filters = new string[] { "PDF Files|*.pdf" };
			// For several documents the user picks a folder; for one, a file name is offered.
			if( multiple ) {
				sdd.SelectFolder = true;

			} else {
				sdd.DocumentName = pei.Name;
			}
			sdd.Classification = pei.Classification;
			System.Windows.Forms.Cursor.Current = Cursors.WaitCursor;
			// Only an OK result updates the target; the stored PIDL is the last item of the chosen
			// full PIDL.
			if( sdd.ShowDialog() == DialogResult.OK ) {
				pei.SelectedPidl = PIDLManager.GetLastItem( sdd.FullPidl );
				pei.Name = sdd.DocumentName;
				pei.FSFQPath = sdd.FullyQualifiedPath;
				pei.Classification = (RDF)sdd.Classification;
			}
		}

		
		protected override void Dispose( bool disposing ) {
			if( disposing )	{
				if( components != null ) {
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
		private void InitializeComponent() {
			labelDescription = new System.Windows.Forms.Label();
			pictureBoxClosePrompt = new System.Windows.Forms.PictureBox();
			labelClosePrompt = new System.Windows.Forms.Label();
			groupBoxOptions = new System.Windows.Forms.GroupBox();
			expiryControl = new LansaRel.Controls.ExpiryControl();
			buttonBrowse = new System.Windows.Forms.Button();
			checkBoxExpiry = new System.Windows.Forms.CheckBox();
			checkBoxExport2Pdf = new System.Windows.Forms.CheckBox();
			checkBoxRemoveMinors = new System.Windows.Forms.CheckBox();
			textBoxComment = new System.Windows.Forms.TextBox();
			labelComment = new System.Windows.Forms.Label();
			checkBoxDontShow = new System.Windows.Forms.CheckBox();
			buttonFinalize = new System.Windows.Forms.Button();
			buttonCancel = new System.Windows.Forms.Button();
			panel1 = new System.Windows.Forms.Panel();
			((System.ComponentModel.ISupportInitialize)(pictureBoxClosePrompt)).BeginInit();
			groupBoxOptions.SuspendLayout();
			panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// labelDescription
			// 
			labelDescription.AutoSize = true;
			labelDescription.Location = new System.Drawing.Point( 8, 12 );
			labelDescription.Name = "labelDescription";
			labelDescription.Size = new System.Drawing.Size( 82, 13 );
			labelDescription.TabIndex = 0;
			labelDescription.Text = "labelDescription";
			// 
			// pictureBoxClosePrompt
			// 
			pictureBoxClosePrompt.Image = ((System.Drawing.Image)(LansaRel.ComDlg32.Properties.Resources.Warning));
			pictureBoxClosePrompt.Location = new System.Drawing.Point( 11, 35 );
			pictureBoxClosePrompt.Name = "pictureBoxClosePrompt";
			pictureBoxClosePrompt.Size = new System.Drawing.Size( 32, 32 );
			pictureBoxClosePrompt.TabIndex = 1;
			pictureBoxClosePrompt.TabStop = false;
			// 
			// labelClosePrompt
			// 
			labelClosePrompt.AutoSize = true;
			labelClosePrompt.Location = new System.Drawing.Point( 49, 44 );
			labelClosePrompt.Name = "labelClosePrompt";
			labelClosePrompt.Size = new System.Drawing.Size( 88, 13 );
			labelClosePrompt.TabIndex = 1;
			labelClosePrompt.Text = "labelClosePrompt";
			// 
			// groupBoxOptions
			// 
			groupBoxOptions.Controls.Add( expiryControl );
			groupBoxOptions.Controls.Add( buttonBrowse );
			groupBoxOptions.Controls.Add( checkBoxExpiry );
			groupBoxOptions.Controls.Add( checkBoxExport2Pdf );
			groupBoxOptions.Controls.Add( checkBoxRemoveMinors );
			groupBoxOptions.Controls.Add( textBoxComment );
			groupBoxOptions.Controls.Add( labelComment );
			groupBoxOptions.Location = new System.Drawing.Point( 11, 80 );
			groupBoxOptions.Name = "groupBoxOptions";
			groupBoxOptions.Size = new System.Drawing.Size( 420, 200 );
			groupBoxOptions.TabIndex = 2;
			groupBoxOptions.TabStop = false;
			groupBoxOptions.Text = "groupBoxOptions";
			// 
			// expiryControl
			// 
			expiryControl.Changed = false;
			expiryControl.Enabled = false;
			expiryControl.Location = new System.Drawing.Point( 250, 172 );
			expiryControl.MonthsToExpire = 6;
			expiryControl.MultipleValue = false;
			expiryControl.Name = "expiryControl";
			expiryControl.ReadOnly = false;
			expiryControl.Size = new System.Drawing.Size( 120, 23 );
			expiryControl.TabIndex = 6;
			expiryControl.Value = new System.DateTime( 9999, 12, 31, 23, 59, 59, 999 );
			// 
			// buttonBrowse
			// 
			buttonBrowse.Enabled = false;
			buttonBrowse.Location = new System.Drawing.Point( 250, 144 );
			buttonBrowse.Name = "buttonBrowse";
			buttonBrowse.Size = new System.Drawing.Size( 75, 23 );
			buttonBrowse.TabIndex = 4;
			buttonBrowse.Text = "buttonBrowse";
			buttonBrowse.UseVisualStyleBackColor = true;
			buttonBrowse.Click += new System.EventHandler( buttonBrowse_Click );
			// 
			// checkBoxExpiry
			// 
			checkBoxExpiry.AutoSize = true;
			checkBoxExpiry.Location = new System.Drawing.Point( 11, 172 );
			checkBoxExpiry.Name = "checkBoxExpiry";
			checkBoxExpiry.Size = new System.Drawing.Size( 102, 17 );
			checkBoxExpiry.TabIndex = 5;
			checkBoxExpiry.Text = "checkBoxExpiry";
			checkBoxExpiry.UseVisualStyleBackColor = true;
			checkBoxExpiry.CheckedChanged += new System.EventHandler( checkBoxExpiry_CheckedChanged );
			// 
			// checkBoxExport2Pdf
			// 
			checkBoxExport2Pdf.AutoSize = true;
			checkBoxExport2Pdf.Location = new System.Drawing.Point( 11, 148 );
			checkBoxExport2Pdf.Name = "checkBoxExport2Pdf";
			checkBoxExport2Pdf.Size = new System.Drawing.Size( 126, 17 );
			checkBoxExport2Pdf.TabIndex = 3;
			checkBoxExport2Pdf.Text = "checkBoxExport2Pdf";
			checkBoxExport2Pdf.UseVisualStyleBackColor = true;
			checkBoxExport2Pdf.CheckedChanged += new System.EventHandler( checkBoxExport2Pdf_CheckedChanged );
			// 
			// checkBoxRemoveMinors
			// 
			checkBoxRemoveMinors.AutoSize = true;
			checkBoxRemoveMinors.Location = new System.Drawing.Point( 11, 124 );
			checkBoxRemoveMinors.Name = "checkBoxRemoveMinors";
			checkBoxRemoveMinors.Size = new System.Drawing.Size( 145, 17 );
			checkBoxRemoveMinors.TabIndex = 2;
			checkBoxRemoveMinors.Text = "checkBoxRemoveMinors";
			checkBoxRemoveMinors.UseVisualStyleBackColor = true;
			// 
			// textBoxComment
			// 
			textBoxComment.Location = new System.Drawing.Point( 11, 32 );
			textBoxComment.Multiline = true;
			textBoxComment.Name = "textBoxComment";
			textBoxComment.Size = new System.Drawing.Size( 400, 80 );
			textBoxComment.TabIndex = 1;
			textBoxComment.Enter += new System.EventHandler( textBoxComment_Enter );
			textBoxComment.Leave += new System.EventHandler( textBoxComment_Leave );
			// 
			// labelComment
			// 
			labelComment.AutoSize = true;
			labelComment.Location = new System.Drawing.Point( 8, 16 );
			labelComment.Name = "labelComment";
			labelComment.Size = new System.Drawing.Size( 73, 13 );
			labelComment.TabIndex = 0;
			labelComment.Text = "labelComment";
			// 
			// checkBoxDontShow
			// 
			checkBoxDontShow.AutoSize = true;
			checkBoxDontShow.Location = new System.Drawing.Point( 11, 11 );
			checkBoxDontShow.Name = "checkBoxDontShow";
			checkBoxDontShow.Size = new System.Drawing.Size( 124, 17 );
			checkBoxDontShow.TabIndex = 0;
			checkBoxDontShow.Text = "checkBoxDontShow";
			checkBoxDontShow.UseVisualStyleBackColor = true;
			// 
			// buttonFinalize
			// 
			buttonFinalize.DialogResult = System.Windows.Forms.DialogResult.OK;
			buttonFinalize.Location = new System.Drawing.Point( 261, 8 );
			buttonFinalize.Name = "buttonFinalize";
			buttonFinalize.Size = new System.Drawing.Size( 75, 23 );
			buttonFinalize.TabIndex = 1;
			buttonFinalize.Text = "buttonFinalize";
			buttonFinalize.UseVisualStyleBackColor = true;
			buttonFinalize.Click += new System.EventHandler( buttonFinalize_Click );
			// 
			// buttonCancel
			// 
			buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			buttonCancel.Location = new System.Drawing.Point( 356, 8 );
			buttonCancel.Name = "buttonCancel";
			buttonCancel.Size = new System.Drawing.Size( 75, 23 );
			buttonCancel.TabIndex = 2;
			buttonCancel.Text = "buttonCancel";
			buttonCancel.UseVisualStyleBackColor = true;
			// 
			// panel1
			// 
			panel1.Controls.Add( checkBoxDontShow );
			panel1.Controls.Add( buttonCancel );
			panel1.Controls.Add( buttonFinalize );
			panel1.Location = new System.Drawing.Point( 0, 280 );
			panel1.Name = "panel1";
			panel1.Size = new System.Drawing.Size( 440, 35 );
			panel1.TabIndex = 3;
			// 
			// FinalizeDocumentDialog
			// 
			this.AcceptButton = buttonFinalize;
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
			this.CancelButton = buttonCancel;
			this.ClientSize = new System.Drawing.Size( 444, 318 );
			this.Controls.Add( this.panel1 );
			this.Controls.Add( this.groupBoxOptions );
			this.Controls.Add( this.labelClosePrompt );
			this.Controls.Add( this.pictureBoxClosePrompt );
			this.Controls.Add( this.labelDescription );
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FinalizeDocumentDialog";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "FinalizeDocumentDialog";
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler( this.FinalizeDocumentDialog_FormClosing );
			((System.ComponentModel.ISupportInitialize)(pictureBoxClosePrompt)).EndInit();
			groupBoxOptions.ResumeLayout( false );
			groupBoxOptions.PerformLayout();
			panel1.ResumeLayout( false );
			panel1.PerformLayout();
			this.ResumeLayout( false );
			this.PerformLayout();

		}
		#endregion
	}
}
