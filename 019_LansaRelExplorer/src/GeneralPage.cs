/*
 * Shows and edits the General properties of one document in a properties dialog: icon, type, name,
 * size, location, timestamps, the program it opens with, its document type and its expiry date.
 * The constructor localizes the labels and hides the expiry row when the edition lacks that
 * feature. FillData fills everything once, from shell file info, folder attributes, document
 * properties and the file association, and decides which fields are editable. Edits raise the
 * nameChanged or expiryChanged flags and mark the parent changed. Apply then renames through the
 * shell folder and writes the expiry date, returning false to keep the dialog open on failure.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Text;
using System.Windows.Forms;
using Microsoft.Win32;
using System.IO;
using LansaRel.Util;
using LansaRel.Win32;
using User = LansaRel.Win32.User;
using Shell = LansaRel.Win32.Shell;
using System.Runtime.InteropServices;

namespace LansaRel.Explorer
{
	/// <summary>
	/// Works with the owning PropertiesForm, which supplies the document, the shell folder, its
	/// pidls, permissions and the peer services.
	/// </summary>
	internal class GeneralPage : System.Windows.Forms.UserControl, IPropertyPage
	{
		private System.Windows.Forms.Button buttonDocTypeChange;
		private System.Windows.Forms.TextBox textBoxDocTypeValue;
		private System.Windows.Forms.Label labelDocType;
		private System.Windows.Forms.Button buttonChange;
		private LansaRel.Controls.IconBox iconBoxOpenWith;
		private System.Windows.Forms.TextBox textBoxAccessed;
		private System.Windows.Forms.TextBox textBoxModified;
		private System.Windows.Forms.TextBox textBoxCreated;
		private System.Windows.Forms.TextBox textBoxSize;
		private System.Windows.Forms.TextBox textBoxLocation;
		private System.Windows.Forms.TextBox textBoxTypeOfFile;
		private System.Windows.Forms.GroupBox groupBox3;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.Label labelAccessed;
		private System.Windows.Forms.Label labelModified;
		private System.Windows.Forms.Label labelCreated;
		private System.Windows.Forms.Label labelSize;
		private System.Windows.Forms.Label labelLocation;
		private System.Windows.Forms.Label labelOpensWith;
		private System.Windows.Forms.Label labelTypeOfFile;
		private LansaRel.Controls.IconBox iconBoxFile;
		private System.Windows.Forms.TextBox textBoxFileName;
		private System.Windows.Forms.TextBox textBoxOpensWith;
		private System.Windows.Forms.GroupBox groupBox4;
		private System.Windows.Forms.Label labelExpiry;
		private LansaRel.Controls.ExpiryControl expiryControl;

		private PropertiesForm parent;
		/// <summary>
		/// Makes FillData run only once, however many times the page is shown.
		/// </summary>
		private bool Filled = false;
		/// <summary>
		/// Set by the name box's TextChanged; Apply renames only while it is true.
		/// </summary>
		bool nameChanged;
		/// <summary>
		/// Set by the expiry control's change event; Apply writes the expiry date only while it is
		/// true.
		/// </summary>
		bool expiryChanged = false;

		#region Windows Form Designer generated code
		
		private void InitializeComponent()
		{   
			this.buttonDocTypeChange = new System.Windows.Forms.Button();
			this.textBoxDocTypeValue = new System.Windows.Forms.TextBox();
			this.labelDocType = new System.Windows.Forms.Label();
			this.buttonChange = new System.Windows.Forms.Button();
			this.iconBoxOpenWith = new LansaRel.Controls.IconBox();
			this.textBoxAccessed = new System.Windows.Forms.TextBox();
			this.textBoxModified = new System.Windows.Forms.TextBox();
			this.textBoxCreated = new System.Windows.Forms.TextBox();
			this.textBoxSize = new System.Windows.Forms.TextBox();
			this.textBoxLocation = new System.Windows.Forms.TextBox();
			this.textBoxTypeOfFile = new System.Windows.Forms.TextBox();
			this.groupBox3 = new System.Windows.Forms.GroupBox();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.labelAccessed = new System.Windows.Forms.Label();
			this.labelModified = new System.Windows.Forms.Label();
			this.labelCreated = new System.Windows.Forms.Label();
			this.labelSize = new System.Windows.Forms.Label();
			this.labelLocation = new System.Windows.Forms.Label();
			this.labelOpensWith = new System.Windows.Forms.Label();
			this.labelTypeOfFile = new System.Windows.Forms.Label();
			this.iconBoxFile = new LansaRel.Controls.IconBox();
			this.textBoxFileName = new System.Windows.Forms.TextBox();
			this.textBoxOpensWith = new System.Windows.Forms.TextBox();
			this.groupBox4 = new System.Windows.Forms.GroupBox();
			this.expiryControl = new LansaRel.Controls.ExpiryControl();
			this.labelExpiry = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// buttonDocTypeChange
			// 
			this.buttonDocTypeChange.AccessibleRole = System.Windows.Forms.AccessibleRole.Equation;
			this.buttonDocTypeChange.Enabled = false;
			this.buttonDocTypeChange.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonDocTypeChange.Location = new System.Drawing.Point(257, 178);
			this.buttonDocTypeChange.Name = "buttonDocTypeChange";
			this.buttonDocTypeChange.TabIndex = 14;
			this.buttonDocTypeChange.Text = "Change...";
			this.buttonDocTypeChange.Click += new System.EventHandler(this.buttonDocTypeChange_Click);
			// 
			// textBoxDocTypeValue
			// 
			this.textBoxDocTypeValue.BackColor = System.Drawing.SystemColors.Control;
			this.textBoxDocTypeValue.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.textBoxDocTypeValue.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
			this.textBoxDocTypeValue.Location = new System.Drawing.Point(90, 180);
			this.textBoxDocTypeValue.Name = "textBoxDocTypeValue";
			this.textBoxDocTypeValue.ReadOnly = true;
			this.textBoxDocTypeValue.Size = new System.Drawing.Size(224, 14);
			this.textBoxDocTypeValue.TabIndex = 13;
			this.textBoxDocTypeValue.TabStop = false;
			this.textBoxDocTypeValue.Text = "";
			// 
			// labelDocType
			// 
			this.labelDocType.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.labelDocType.Location = new System.Drawing.Point(8, 179);
			this.labelDocType.Name = "labelDocType";
			this.labelDocType.Size = new System.Drawing.Size(90, 16);
			this.labelDocType.TabIndex = 12;
			this.labelDocType.Text = "labelDocType:";
			// 
			// buttonChange
			// 
			this.buttonChange.AccessibleRole = System.Windows.Forms.AccessibleRole.Equation;
			this.buttonChange.Enabled = false;
			this.buttonChange.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.buttonChange.Location = new System.Drawing.Point(257, 88);
			this.buttonChange.Name = "buttonChange";
			this.buttonChange.TabIndex = 6;
			this.buttonChange.Text = "Change...";
			this.buttonChange.Visible = false;
			this.buttonChange.Click += new System.EventHandler(this.buttonChange_Click);
			// 
			// iconBoxOpenWith
			// 
			this.iconBoxOpenWith.Icon = null;
			this.iconBoxOpenWith.Location = new System.Drawing.Point(90, 90);
			this.iconBoxOpenWith.Name = "iconBoxOpenWith";
			this.iconBoxOpenWith.Size = new System.Drawing.Size(16, 16);
			this.iconBoxOpenWith.TabIndex = 23;
			this.iconBoxOpenWith.TabStop = false;
			// 
			// textBoxAccessed
			// 
			this.textBoxAccessed.BackColor = System.Drawing.SystemColors.Control;
			this.textBoxAccessed.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.textBoxAccessed.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
			this.textBoxAccessed.Location = new System.Drawing.Point(90, 273);
			this.textBoxAccessed.Name = "textBoxAccessed";
			this.textBoxAccessed.ReadOnly = true;
			this.textBoxAccessed.Size = new System.Drawing.Size(240, 14);
			this.textBoxAccessed.TabIndex = 21;
			this.textBoxAccessed.TabStop = false;
			this.textBoxAccessed.Text = "";
			// 
			// textBoxModified
			// 
			this.textBoxModified.BackColor = System.Drawing.SystemColors.Control;
			this.textBoxModified.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.textBoxModified.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
			this.textBoxModified.Location = new System.Drawing.Point(90, 249);
			this.textBoxModified.Name = "textBoxModified";
			this.textBoxModified.ReadOnly = true;
			this.textBoxModified.Size = new System.Drawing.Size(240, 14);
			this.textBoxModified.TabIndex = 19;
			this.textBoxModified.TabStop = false;
			this.textBoxModified.Text = "";
			// 
			// textBoxCreated
			// 
			this.textBoxCreated.BackColor = System.Drawing.SystemColors.Control;
			this.textBoxCreated.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.textBoxCreated.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
			this.textBoxCreated.Location = new System.Drawing.Point(90, 225);
			this.textBoxCreated.Name = "textBoxCreated";
			this.textBoxCreated.ReadOnly = true;
			this.textBoxCreated.Size = new System.Drawing.Size(240, 14);
			this.textBoxCreated.TabIndex = 17;
			this.textBoxCreated.TabStop = false;
			this.textBoxCreated.Text = "";
			// 
			// textBoxSize
			// 
			this.textBoxSize.BackColor = System.Drawing.SystemColors.Control;
			this.textBoxSize.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.textBoxSize.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
			this.textBoxSize.Location = new System.Drawing.Point(88, 156);
			this.textBoxSize.Name = "textBoxSize";
			this.textBoxSize.ReadOnly = true;
			this.textBoxSize.Size = new System.Drawing.Size(240, 14);
			this.textBoxSize.TabIndex = 11;
			this.textBoxSize.TabStop = false;
			this.textBoxSize.Text = "";
			// 
			// textBoxLocation
			// 
			this.textBoxLocation.BackColor = System.Drawing.SystemColors.Control;
			this.textBoxLocation.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.textBoxLocation.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
			this.textBoxLocation.Location = new System.Drawing.Point(90, 132);
			this.textBoxLocation.Name = "textBoxLocation";
			this.textBoxLocation.ReadOnly = true;
			this.textBoxLocation.Size = new System.Drawing.Size(240, 14);
			this.textBoxLocation.TabIndex = 9;
			this.textBoxLocation.TabStop = false;
			this.textBoxLocation.Text = "";
			// 
			// textBoxTypeOfFile
			// 
			this.textBoxTypeOfFile.BackColor = System.Drawing.SystemColors.Control;
			this.textBoxTypeOfFile.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.textBoxTypeOfFile.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
			this.textBoxTypeOfFile.Location = new System.Drawing.Point(90, 66);
			this.textBoxTypeOfFile.Name = "textBoxTypeOfFile";
			this.textBoxTypeOfFile.ReadOnly = true;
			this.textBoxTypeOfFile.Size = new System.Drawing.Size(240, 14);
			this.textBoxTypeOfFile.TabIndex = 3;
			this.textBoxTypeOfFile.TabStop = false;
			this.textBoxTypeOfFile.Text = "";
			// 
			// groupBox3
			// 
			this.groupBox3.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.groupBox3.Location = new System.Drawing.Point(12, 202);
			this.groupBox3.Name = "groupBox3";
			this.groupBox3.Size = new System.Drawing.Size(320, 7);
			this.groupBox3.TabIndex = 15;
			this.groupBox3.TabStop = false;
			// 
			// groupBox1
			// 
			this.groupBox1.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.groupBox1.Location = new System.Drawing.Point(11, 112);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(320, 7);
			this.groupBox1.TabIndex = 7;
			this.groupBox1.TabStop = false;
			// 
			// groupBox2
			// 
			this.groupBox2.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.groupBox2.Location = new System.Drawing.Point(11, 45);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(320, 7);
			this.groupBox2.TabIndex = 1;
			this.groupBox2.TabStop = false;
			// 
			// labelAccessed
			// 
			this.labelAccessed.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.labelAccessed.Location = new System.Drawing.Point(8, 272);
			this.labelAccessed.Name = "labelAccessed";
			this.labelAccessed.Size = new System.Drawing.Size(80, 16);
			this.labelAccessed.TabIndex = 20;
			this.labelAccessed.Text = "labelAccessed:";
			// 
			// labelModified
			// 
			this.labelModified.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.labelModified.Location = new System.Drawing.Point(8, 248);
			this.labelModified.Name = "labelModified";
			this.labelModified.Size = new System.Drawing.Size(80, 16);
			this.labelModified.TabIndex = 18;
			this.labelModified.Text = "labelModified:";
			// 
			// labelCreated
			// 
			this.labelCreated.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.labelCreated.Location = new System.Drawing.Point(8, 224);
			this.labelCreated.Name = "labelCreated";
			this.labelCreated.Size = new System.Drawing.Size(80, 16);
			this.labelCreated.TabIndex = 16;
			this.labelCreated.Text = "labelCreated:";
			// 
			// labelSize
			// 
			this.labelSize.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.labelSize.Location = new System.Drawing.Point(8, 155);
			this.labelSize.Name = "labelSize";
			this.labelSize.Size = new System.Drawing.Size(80, 16);
			this.labelSize.TabIndex = 10;
			this.labelSize.Text = "labelSize:";
			// 
			// labelLocation
			// 
			this.labelLocation.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.labelLocation.Location = new System.Drawing.Point(8, 131);
			this.labelLocation.Name = "labelLocation";
			this.labelLocation.Size = new System.Drawing.Size(80, 16);
			this.labelLocation.TabIndex = 8;
			this.labelLocation.Text = "labelLocation:";
			// 
			// labelOpensWith
			// 
			this.labelOpensWith.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.labelOpensWith.Location = new System.Drawing.Point(8, 89);
			this.labelOpensWith.Name = "labelOpensWith";
			this.labelOpensWith.Size = new System.Drawing.Size(80, 16);
			this.labelOpensWith.TabIndex = 4;
			this.labelOpensWith.Text = "Opens with:";
			// 
			// labelTypeOfFile
			// 
			this.labelTypeOfFile.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.labelTypeOfFile.Location = new System.Drawing.Point(8, 65);
			this.labelTypeOfFile.Name = "labelTypeOfFile";
			this.labelTypeOfFile.Size = new System.Drawing.Size(80, 16);
			this.labelTypeOfFile.TabIndex = 2;
			this.labelTypeOfFile.Text = "Type of file:";
			// 
			// iconBoxFile
			// 
			this.iconBoxFile.Icon = null;
			this.iconBoxFile.Location = new System.Drawing.Point(16, 8);
			this.iconBoxFile.Name = "iconBoxFile";
			this.iconBoxFile.Size = new System.Drawing.Size(32, 32);
			this.iconBoxFile.TabIndex = 22;
			this.iconBoxFile.TabStop = false;
			// 
			// textBoxFileName
			// 
			this.textBoxFileName.AutoSize = false;
			this.textBoxFileName.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((System.Byte)(204)));
			this.textBoxFileName.Location = new System.Drawing.Point(90, 16);
			this.textBoxFileName.Name = "textBoxFileName";
			this.textBoxFileName.Size = new System.Drawing.Size(240, 22);
			this.textBoxFileName.TabIndex = 0;
			this.textBoxFileName.Text = "";
			this.textBoxFileName.TextChanged += new System.EventHandler(this.textBoxFileName_TextChanged);
			// 
			// textBoxOpensWith
			// 
			this.textBoxOpensWith.AutoSize = false;
			this.textBoxOpensWith.BackColor = System.Drawing.SystemColors.Control;
			this.textBoxOpensWith.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.textBoxOpensWith.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
			this.textBoxOpensWith.Location = new System.Drawing.Point(112, 90);
			this.textBoxOpensWith.Name = "textBoxOpensWith";
			this.textBoxOpensWith.ReadOnly = true;
			this.textBoxOpensWith.Size = new System.Drawing.Size(162, 20);
			this.textBoxOpensWith.TabIndex = 5;
			this.textBoxOpensWith.TabStop = false;
			this.textBoxOpensWith.Text = "";
			// 
			// groupBox4
			// 
			this.groupBox4.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.groupBox4.Location = new System.Drawing.Point(12, 296);
			this.groupBox4.Name = "groupBox4";
			this.groupBox4.Size = new System.Drawing.Size(320, 7);
			this.groupBox4.TabIndex = 24;
			this.groupBox4.TabStop = false;
			// 
			// expiryControl
			// 
			this.expiryControl.Changed = false;
			this.expiryControl.Location = new System.Drawing.Point(90, 314);
			this.expiryControl.MonthsToExpire = 6;
			this.expiryControl.MultipleValue = false;
			this.expiryControl.Name = "expiryControl";
			this.expiryControl.ReadOnly = false;
			this.expiryControl.Size = new System.Drawing.Size(120, 20);
			this.expiryControl.TabIndex = 26;
			// 
			// labelExpiry
			// 
			this.labelExpiry.Location = new System.Drawing.Point(8, 315);
			this.labelExpiry.Name = "labelExpiry";
			this.labelExpiry.Size = new System.Drawing.Size(80, 16);
			this.labelExpiry.TabIndex = 25;
			this.labelExpiry.Text = "labelExpiry";
			this.labelExpiry.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// GeneralPage
			// 
			this.Controls.Add(this.labelExpiry);
			this.Controls.Add(this.expiryControl);
			this.Controls.Add(this.groupBox4);
			this.Controls.Add(this.buttonDocTypeChange);
			this.Controls.Add(this.textBoxDocTypeValue);
			this.Controls.Add(this.labelDocType);
			this.Controls.Add(this.buttonChange);
			this.Controls.Add(this.iconBoxOpenWith);
			this.Controls.Add(this.textBoxAccessed);
			this.Controls.Add(this.textBoxModified);
			this.Controls.Add(this.textBoxCreated);
			this.Controls.Add(this.textBoxSize);
			this.Controls.Add(this.textBoxLocation);
			this.Controls.Add(this.textBoxTypeOfFile);
			this.Controls.Add(this.groupBox3);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.labelAccessed);
			this.Controls.Add(this.labelModified);
			this.Controls.Add(this.labelCreated);
			this.Controls.Add(this.labelSize);
			this.Controls.Add(this.labelLocation);
			this.Controls.Add(this.labelOpensWith);
			this.Controls.Add(this.labelTypeOfFile);
			this.Controls.Add(this.iconBoxFile);
			this.Controls.Add(this.textBoxFileName);
			this.Controls.Add(this.textBoxOpensWith);
			this.Name = "GeneralPage";
			this.Size = new System.Drawing.Size(344, 360);
			this.ResumeLayout(false);

		}
		#endregion
		
		/// <summary>
		/// The parent is stored before InitializeComponent so the event handlers wired there can
		/// rely on it.
		/// </summary>
		public GeneralPage(PropertiesForm parent)
		{
			this.parent = parent;
			InitializeComponent();		
			this.labelTypeOfFile.Text = RC.PropertiesDialog.TypeOfFile;
			this.labelOpensWith.Text = RC.PropertiesDialog.OpensWith;
			this.labelLocation.Text = RC.PropertiesDialog.Location;
			this.labelSize.Text = RC.PropertiesDialog.Size;
			this.labelDocType.Text = RC.PropertiesDialog.DocumentType;
			this.buttonDocTypeChange.Text = RC.Labels.Change;

			this.labelCreated.Text = RC.PropertiesDialog.Created;
			this.labelModified.Text = RC.PropertiesDialog.Modified;
			this.labelAccessed.Text = RC.PropertiesDialog.Accessed;

			labelExpiry.Text = RC.Labels.ExpiryDate;

			// In editions without document expiry, the separator, label and control of the expiry
			// row are all hidden.
			if (!Core.Edition.Support(Core.eFeature.ExpireDocument))
			{
				groupBox4.Visible = labelExpiry.Visible =  expiryControl.Visible = false;
			}
		}


		public void FillData() 
		{ 
			if(Filled == true) return;
			Filled = true;
			
			this.iconBoxFile.SetIconFromExtension(parent.Document0.Name);
			Shell.SHFILEINFO info = new Shell.SHFILEINFO();
			// USEFILEATTRIBUTES makes the shell answer from the name and extension alone, so the
			// display name and type name do not depend on a file existing locally.
			Shell.API.SHGetFileInfo( parent.Document0.Name, Shell.FILE_ATTRIBUTE.NORMAL, 
						ref info, Marshal.SizeOf(info.GetType()), 
						Shell.SHGFI.DISPLAYNAME | Shell.SHGFI.ICON | Shell.SHGFI.TYPENAME | Shell.SHGFI.USEFILEATTRIBUTES );
			this.textBoxTypeOfFile.Text = info.szTypeName;

			// rgfAttr is in/out: only CANRENAME is asked for, and it is cleared if the folder
			// cannot rename the item.
			uint rgfAttr = (uint)Shell.SFGAO.CANRENAME;
			parent.sfFolder.GetAttributesOf(1, new IntPtr[]{parent.pidls[0]}, ref rgfAttr);
			// The name stays read-only if any one of these holds: a workspace root, not renamable
			// by the shell, no Modify permission, checked out, or expired.
			if( FolderFlag.IsUnderWorkSpace( parent.fInfo.RootFlag) || (rgfAttr & (uint)Shell.SFGAO.CANRENAME) == 0 || parent.HasPermission(Core.ePermission.Modify) == false ||
				parent.Document0.Status == Core.eDocumentStatus.CheckedOut || parent.Document0.Expired == true )
			{
				textBoxFileName.ReadOnly = true;
				textBoxFileName.TabStop = false;
				textBoxFileName.BorderStyle = BorderStyle.None;
			}
			else
			{
				textBoxFileName.MaxLength = parent.ePeer.GetDocNameMaxLength(parent.Document0.ID, parent.Document0.Name);
			}

			// Setting Text raises TextChanged, which sets nameChanged and ApplyDisabled, so both
			// are reset on the next line to keep the initial fill from counting as an edit.
			this.textBoxFileName.Text = info.szDisplayName;
			parent.ApplyDisabled = nameChanged = false;

			ESchema fileSchema = (ESchema)parent.ePeer.Schemas[parent.ePeer.FILESchemaIdx];
			StringBuilder sizeBuilder = new StringBuilder(64);
			Shell.API.StrFormatByteSize64( parent.Document0.Size, sizeBuilder, 64 );
			// The shell's short size form is followed by the byte count only when the size is
			// above zero, so an empty file shows just the short form.
			this.textBoxSize.Text = sizeBuilder + (parent.Document0.Size > 0 ? " " + Utility.String.ToSizeBytesFormat(parent.Document0.Size) : "");
			this.textBoxLocation.Text = parent.Document0.Peer.Name;

			string strExt = Path.GetExtension(parent.Document0.Name);
			try 
			{
				string type = parent.ePeer.Peer.DocumentsType.Get(strExt);
				// An empty type means no schema is linked to the extension. If the label lookup
				// fails, the field stays blank.
				if(type != "")
				{
					try
					{
						textBoxDocTypeValue.Text = parent.ePeer.GetESchema(type).Label;
					}
					catch {
				
					}
				}
				
				// A file with no extension cannot get a document type, so the button stays
				// disabled whatever the privilege.
				buttonDocTypeChange.Enabled = strExt == "" ? false : parent.ePeer.HasPrivilage(Core.ePrivilege.SchemaManage);

				// The times are stored as FILETIME integers. A failure anywhere in this try block
				// leaves every field after it blank.
				this.textBoxCreated.Text = DateTime.FromFileTime(Convert.ToInt64(parent.Document0.GetPropertyValue( fileSchema.ID, "CreationTime"))).ToString("F");
				this.textBoxModified.Text = DateTime.FromFileTime(Convert.ToInt64(parent.Document0.GetPropertyValue( fileSchema.ID, "LastWriteTime"))).ToString("F");
				this.textBoxAccessed.Text = DateTime.FromFileTime(Convert.ToInt64(parent.Document0.GetPropertyValue( fileSchema.ID, "LastAccessTime"))).ToString("F");
			}
			catch
			{}

			try
			{
				// retreive details about how the file is opened
				uint AssocFlags = (uint)Shell.ASSOCF.NONE;
				uint AssocStrWhat = (uint)Shell.ASSOCSTR.EXECUTABLE;
				uint AssocStrWhatFriendly = (uint)Shell.ASSOCSTR.FRIENDLYAPPNAME;
				// The capacity is passed in characters and overwritten with the length written, so
				// it is reset before the second query.
				UInt32 Pcchout = 127;
				StringBuilder TheBuffer = new StringBuilder(128);
				Shell.API.AssocQueryString( AssocFlags, AssocStrWhat, strExt, null, TheBuffer, ref Pcchout);

				IntPtr[] ppVal = new IntPtr[1];
				IntPtr[] ppWidth = new IntPtr[1];
				// ExtractIconEx fills ppVal with the large icon and ppWidth with the small one.
				// Only the small one is shown, as a new Icon built before both handles are
				// destroyed.
				Shell.API.ExtractIconEx(TheBuffer.ToString(), 0, ppVal, ppWidth, 1);

				Icon icon = Icon.FromHandle(ppWidth[0]);
				this.iconBoxOpenWith.Icon = new Icon(icon, icon.Width, icon.Height);
				User.API.DestroyIcon(ppWidth[0]);
				User.API.DestroyIcon(ppVal[0]);

				// query for friendly name
				Pcchout = 127;
				Shell.API.AssocQueryString( AssocFlags, AssocStrWhatFriendly, strExt, null, TheBuffer, ref Pcchout);
				this.textBoxOpensWith.Text = TheBuffer.ToString();
			}
			catch
			{
				// Any failure in the association lookup, or in loading its icon, leaves the
				// program name empty.
				this.textBoxOpensWith.Text = "";
			}

			try
			{
				expiryControl.NeverExpireText = RC.Labels.NeverExpire;
				expiryControl.MultipleValueText = RC.Labels.MultipleValue;
				expiryControl.Value = parent.Document0.ExpiryDate;

				// The change handler is subscribed only when the date may be edited. Otherwise, or
				// on any error, the control becomes read-only.
				if(!parent.Document0.Expired && parent.ePeer.HasPrivilage(Core.ePrivilege.ChangeExpiryDate) == true)
				{
					expiryControl.OnExpiryDateChanged += new LansaRel.Controls.ExpiryControl.ExpiryDateChanged(expiryControl_OnExpiryChanged);
				}
				else
				{
					expiryControl.ReadOnly = true;
				}
			}
			catch
			{
				expiryControl.ReadOnly = true;
			}


			// Focus goes to the first editable item among the name, the document type button and
			// the expiry date.
			if(textBoxFileName.ReadOnly == false) 
			{
				textBoxFileName.Focus(); 
			}
			else 
			{
				if(buttonDocTypeChange.Enabled == true) 
				{
					buttonDocTypeChange.Focus();
				}
				else
				{
					if(expiryControl.ReadOnly == false)
					{
						expiryControl.Focus();
					}
				}
			}

		}
		

		private void textBoxFileName_TextChanged(object sender, System.EventArgs e)
		{
			parent.ApplyDisabled = true;
			parent.Changed = nameChanged = true;
		}

		/// <summary>
		/// Starts the shell's Open With dialog for the parent's data item through rundll32.
		/// </summary>
		private void buttonChange_Click(object sender, System.EventArgs e)
		{
			// execute rundll32.exe
			Shell.API.ShellExecute(this.Handle, "open", "rundll32.exe", "shell32.dll,OpenAs_RunDLL " + parent.data.Name,"",1);
		}

		private void buttonDocTypeChange_Click(object sender, System.EventArgs e)
		{
			 string fileExtension = Path.GetExtension(parent.data.Name);
			 NewDocumentType form = new NewDocumentType(parent.ePeer, fileExtension);
			 // The label is updated only when the dialog is confirmed.
			 if(form.ShowDialog() == DialogResult.OK)
			 {
				textBoxDocTypeValue.Text = form.AssociatedSchemaLabel;
			 }
		}

		private void expiryControl_OnExpiryChanged()
		{
			parent.ApplyDisabled = true;
			parent.Changed = expiryChanged = true;
		}


		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			// The parent handles dialog keys first, and the base class sees only the keys it
			// declines.
			if(parent.ProcessedCmdKey(keyData) == true) 
				return true;

			return base.ProcessCmdKey (ref msg, keyData);
		}

		#region IPropertyPage Members
		
		public int GetApplyProgressCount()
		{
			return 0;
		}

		public bool Apply()
		{
			// A nonzero result from SetNameOf keeps nameChanged set, refocuses the name and
			// returns before the expiry date is written.
			if(nameChanged == true)
			{
				IntPtr pPidl = IntPtr.Zero;
				if( parent.sfFolder.SetNameOf( this.Handle, parent.pidls[0], textBoxFileName.Text, 0xFFFF, ref pPidl ) != 0 ) 
				{
					textBoxFileName.Focus();
					return false;
				}
				nameChanged = false;
			}
	        
			if(expiryChanged == true)
			{
				try
				{
					parent.Document0.ExpiryDate = expiryControl.Value;
					expiryChanged = false;
				}
				catch(Exception ex)
				{
					// Range and format errors leave expiryChanged set and ask for a valid date.
					// Any other exception is rethrown to the caller.
					if(ex is ArgumentOutOfRangeException || ex is FormatException)
					{
						MessageBox.Show(RC.Messages.EnterValidExpiryDate, RC.MainLayout.LansaRel, MessageBoxButtons.OK, MessageBoxIcon.Error);
						expiryControl.Focus();
					}
					else
					{
						throw;
					}
					return false;
				}
			}

			return true;
		}

		#endregion
	}
}
