/*
 * Dialog that maps a file extension to a business schema, either as a new mapping or by changing
 * the schema of a fixed extension. The constructors set captions and call FillComboboxType, which
 * keeps docsType parallel to the combo items so a selected index yields a schema ID. On OK,
 * buttonOk_Click adds a leading dot to the extension, resolves or creates the schema and writes
 * the mapping to ePeer.Peer.DocumentsType. When the user declines an overwrite or schema creation
 * fails, it sets cancelClose so the Closing handler keeps the dialog open. Callers read the
 * outcome through the three properties.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using LansaRel.Core;

namespace LansaRel.Explorer{
	/// <summary>
	/// Dialog that associates a file extension with a document type.
	/// </summary>
	public class NewDocumentType : System.Windows.Forms.Form{
		private System.Windows.Forms.Label labelFileExtension;
		private System.Windows.Forms.TextBox textBoxExtension;
		private System.Windows.Forms.Label labelAssociatedDocType;
		private System.Windows.Forms.ComboBox comboBoxDocType;
		private System.Windows.Forms.Button buttonOk;
		private System.Windows.Forms.Button buttonCancel;
		private System.ComponentModel.Container components;
		/// <summary>
		/// Set by the OK handler to veto the close that DialogResult.OK starts; the Closing handler
		/// clears it after each use.
		/// </summary>
		bool				cancelClose;
		/// <summary>
		/// Schema IDs in the same order as the combo items, so combo index i maps to docsType[i].
		/// </summary>
		System.Collections.ArrayList	docsType;
		string				extension;
		string				associatedSchemaID;
		string				associatedSchemaLabel;
		EPeer				ePeer;
		/// <summary>
		/// Known extensions, checked in upper case; null in the change constructor, which skips the
		/// duplicate check.
		/// </summary>
		System.Collections.ArrayList    curExts;

		public string Extension{get{return extension;}}
		public string AssociatedSchemaID{get{return associatedSchemaID;}}
		public string AssociatedSchemaLabel{get{return associatedSchemaLabel;}}

		public NewDocumentType(EPeer ePeer, System.Collections.ArrayList curExts){
			InitializeComponent();
			Text							= RC.DocTypeDialog.AddDocTypeAssociate;
            labelFileExtension.Text			= RC.DocTypeDialog.FileExtension;
            labelAssociatedDocType.Text		= RC.DocTypeDialog.AssociatedDocType;
            buttonOk.Text                   = RC.Labels.OK;
            buttonCancel.Text               = RC.Labels.Cancel;
			this.curExts = curExts;
			this.ePeer = ePeer;
			FillComboboxType(null);
		}
		
		/// <summary>
		/// Change mode: the extension is shown read-only, and FillComboboxType preselects its
		/// current schema.
		/// </summary>
		public NewDocumentType(EPeer ePeer, string ext){
			InitializeComponent();
			Text							= RC.DocTypeDialog.ChangeDocTypeAssociate;
			labelFileExtension.Text			= RC.DocTypeDialog.FileExtension;
			labelAssociatedDocType.Text		= RC.DocTypeDialog.AssociatedDocType;
			buttonOk.Text					= RC.Labels.OK;
			buttonCancel.Text				= RC.Labels.Cancel;
			curExts = null;
			this.ePeer = ePeer;
			textBoxExtension.Text			= ext;
			textBoxExtension.ReadOnly		= true;
			textBoxExtension.TabStop		= false;
			textBoxExtension.BorderStyle	= System.Windows.Forms.BorderStyle.None;
			FillComboboxType(ext);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing ){
			if( disposing ){
				if(components != null){
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		private void FillComboboxType(string ext){
			// Without ManageSchema the user can only pick a listed schema; otherwise typed text
			// not in the list makes the OK handler create a new schema.
			if(!ePeer.HasPrivilage(ePrivilege.ManageSchema)){
				comboBoxDocType.DropDownStyle = ComboBoxStyle.DropDownList;
			}
			associatedSchemaID = associatedSchemaLabel = null;
			docsType = new ArrayList();
			int i = -1;
			if(ext != null){
				try{
					string tmpstr;
					tmpstr = textBoxExtension.Text;
					// Prepends a dot when the text lacks one, e.g. "txt" becomes ".txt", while
					// ".txt" stays unchanged.
					if( !tmpstr.IndexOf('.').Equals(0) ){
						tmpstr = '.'.ToString() + tmpstr;
					}
					// Lookup exceptions are swallowed, which leaves associatedSchemaID null and
					// nothing preselected.
					associatedSchemaID = ePeer.Peer.DocumentsType.Get(tmpstr);
				}
				catch{}
			}
			foreach( ESchema eSchema in ePeer.Schemas){
				if(eSchema.Type == eSchemaType.Business){
					docsType.Add(eSchema.ID);
					comboBoxDocType.Items.Add(eSchema.Label);
					// IDs match case-insensitively; with no match i stays -1, which clears the
					// selection.
					if(associatedSchemaID != null && string.Compare(associatedSchemaID, eSchema.ID, true) == 0){
						i = comboBoxDocType.Items.Count-1;
					}
				}
			}
			comboBoxDocType.SelectedIndex = i;
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent(){
			this.labelFileExtension = new System.Windows.Forms.Label();
			this.textBoxExtension = new System.Windows.Forms.TextBox();
			this.labelAssociatedDocType = new System.Windows.Forms.Label();
			this.comboBoxDocType = new System.Windows.Forms.ComboBox();
			this.buttonOk = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// labelFileExtension
			// 
			this.labelFileExtension.Location = new System.Drawing.Point(8, 16);
			this.labelFileExtension.Name = "labelFileExtension";
			this.labelFileExtension.Size = new System.Drawing.Size(88, 23);
			this.labelFileExtension.TabIndex = 0;
			this.labelFileExtension.Text = "FileExtension";
			// 
			// textBoxExtension
			// 
			this.textBoxExtension.Location = new System.Drawing.Point(93, 16);
			this.textBoxExtension.MaxLength = 255;
			this.textBoxExtension.Name = "textBoxExtension";
			this.textBoxExtension.Size = new System.Drawing.Size(48, 20);
			this.textBoxExtension.TabIndex = 1;
			this.textBoxExtension.Text = "";
			this.textBoxExtension.TextChanged += new System.EventHandler(this.textBoxExtension_TextChanged);
			// 
			// labelAssociatedDocType
			// 
			this.labelAssociatedDocType.Location = new System.Drawing.Point(8, 48);
			this.labelAssociatedDocType.Name = "labelAssociatedDocType";
			this.labelAssociatedDocType.Size = new System.Drawing.Size(152, 23);
			this.labelAssociatedDocType.TabIndex = 2;
			this.labelAssociatedDocType.Text = "assoc";
			// 
			// comboBoxDocType
			// 
			this.comboBoxDocType.Location = new System.Drawing.Point(162, 48);
			this.comboBoxDocType.MaxLength = 255;
			this.comboBoxDocType.Name = "comboBoxDocType";
			this.comboBoxDocType.Size = new System.Drawing.Size(170, 21);
			this.comboBoxDocType.TabIndex = 3;
			this.comboBoxDocType.TextChanged += new System.EventHandler(this.textBoxExtension_TextChanged);
			this.comboBoxDocType.SelectedIndexChanged += new System.EventHandler(this.textBoxExtension_TextChanged);
			// 
			// buttonOk
			// 
			this.buttonOk.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOk.Enabled = false;
			this.buttonOk.Location = new System.Drawing.Point(162, 80);
			this.buttonOk.Name = "buttonOk";
			this.buttonOk.TabIndex = 4;
			this.buttonOk.Text = "ok";
			this.buttonOk.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonOk.Click += new System.EventHandler(this.buttonOk_Click);
			// 
			// buttonCancel
			// 
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Location = new System.Drawing.Point(257, 80);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.TabIndex = 5;
			this.buttonCancel.Text = "cancel";
			this.buttonCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			// 
			// NewDocumentType
			// 
			this.AcceptButton = this.buttonOk;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(341, 115);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
            this.buttonCancel,
            this.buttonOk,
            this.comboBoxDocType,
            this.labelAssociatedDocType,
            this.textBoxExtension,
            this.labelFileExtension});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "NewDocumentType";
			this.Text = "NewDocumentType";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.NewDocumentType_Closing);
			this.ResumeLayout(false);

		}
		#endregion

		private void NewDocumentType_Closing(object sender, System.ComponentModel.CancelEventArgs e){
			e.Cancel = cancelClose;
			cancelClose = false;
		}

		private void buttonOk_Click(object sender, System.EventArgs e){
			cancelClose = false;
			extension = textBoxExtension.Text;
			if(!extension.IndexOf('.').Equals(0)){
				extension = '.'.ToString() + extension;
			}
			// Re-syncs the index with the typed text; FindStringExact gives -1 for an unlisted
			// label, which leads to schema creation below.
			comboBoxDocType.SelectedIndex = comboBoxDocType.FindStringExact(comboBoxDocType.Text);
			if( curExts!=null && curExts.Contains(extension.ToUpper()) ){
				string schemaid = ePeer.Peer.DocumentsType.Get(extension);
				string schemaname = "";
				if(schemaid!=null){
					schemaname = ePeer.GetESchema(schemaid).Label;
				}
				// The same schema is already mapped, so the handler returns without calling Set.
				if(string.Compare(comboBoxDocType.Text, schemaname) == 0){
					associatedSchemaID		= schemaid;
					associatedSchemaLabel	= comboBoxDocType.Text;
					return;
				}
				else if(MessageBox.Show(
						String.Format(RC.Messages.PromptDuplicatedDocumentType, extension.Remove(0,1), schemaname ),
						RC.MainLayout.LansaRel, 
						MessageBoxButtons.YesNo, 
						MessageBoxIcon.Warning) == DialogResult.No){
					// Answering No keeps the dialog open; Yes falls through and overwrites the
					// mapping.
					cancelClose = true;
					return;
				}
			}
			if( comboBoxDocType.SelectedIndex >= 0 ){
				associatedSchemaID		= docsType[comboBoxDocType.SelectedIndex].ToString();
				associatedSchemaLabel	= comboBoxDocType.Items[comboBoxDocType.SelectedIndex].ToString();
			}
			else{
				try{
					// Creates a business schema named by the typed text, described as the
					// extension plus " File"; on failure the error is shown and the dialog stays
					// open.
					Schema newitem = ePeer.Peer.Schemas.Add(eSchemaType.Business, comboBoxDocType.Text,
						extension+" File", null, -1, -1);
					associatedSchemaID		= newitem.ID;
					associatedSchemaLabel	= comboBoxDocType.Text;
				}
				catch(Exception ex)	{
					MessageBox.Show(ex.Message,RC.MainLayout.LansaRel, MessageBoxButtons.OK, MessageBoxIcon.Stop);
					cancelClose = true;
					return;
				}
			}
			ePeer.Peer.DocumentsType.Set(extension, associatedSchemaID );
		}

		private void textBoxExtension_TextChanged(object sender, System.EventArgs e){
			// Shared by the textbox and combo events: OK is enabled only when both fields are
			// non-blank after trimming.
			buttonOk.Enabled = (textBoxExtension.Text.Trim().Length != 0 && comboBoxDocType.Text.Trim().Length != 0);
		}
	}
}
