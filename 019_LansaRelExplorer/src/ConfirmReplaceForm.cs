/*
 * Shows a modal prompt asking whether an existing file should be overwritten by an incoming file
 * of the same name, with each file's size and modification time. The constructor builds the
 * controls and then swaps their texts for localized strings from RC. The caller then calls Show
 * with the destination and source attributes. Show adapts the button row, fills in the labels and
 * blocks until a button is pressed, returning Yes, No, OK for YesToAll, or Cancel.
 */
using System;
using Environment = System.Environment;
using System.Drawing;
using System.ComponentModel;
using System.Text;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using LansaRel.Core;
using LansaRel.Controls;
using LansaRel.Win32;
using LansaRel.Win32.Shell;
using LansaRel.Win32.User;

namespace LansaRel.Explorer {
	public class ConfirmReplaceForm : Form {
		private IconBox		iconBoxMain;
		private Label		labelAlreadyContain;
		private Label	    labelWouldReplace;
		private Label		labelOld;
		private Label		labelNew;
		private Label		labelWithThis;
		private IconBox     iconBoxOld;
		private IconBox     iconBoxNew;
		private Button		buttonYes;
		private Button		buttonNo;
		private System.ComponentModel.Container components = null;
        private System.Windows.Forms.Button buttonCancel;
        private System.Windows.Forms.Button buttonYesToAll;
		private string		name;
		/// <summary>
		/// When false, Show hides YesToAll and Cancel and makes No the escape button.
		/// </summary>
		private bool		multiple;

		public ConfirmReplaceForm(string name, bool multiple) {
			this.name	  = name;
			this.multiple = multiple;
			// InitializeComponent must run first so the controls exist before Initialize sets
			// their icon and texts.
			InitializeComponent();
			Initialize();
		}

		protected override void Dispose( bool disposing ) {
			if( disposing ) {
				if(components != null)
					components.Dispose();
			}
			base.Dispose( disposing );
		}


		private void InitializeComponent() {
            this.iconBoxMain = new LansaRel.Controls.IconBox();
            this.labelAlreadyContain = new System.Windows.Forms.Label();
            this.labelWouldReplace = new System.Windows.Forms.Label();
            this.labelOld = new System.Windows.Forms.Label();
            this.labelNew = new System.Windows.Forms.Label();
            this.labelWithThis = new System.Windows.Forms.Label();
            this.iconBoxOld = new LansaRel.Controls.IconBox();
            this.iconBoxNew = new LansaRel.Controls.IconBox();
            this.buttonYes = new System.Windows.Forms.Button();
            this.buttonNo = new System.Windows.Forms.Button();
            this.buttonYesToAll = new System.Windows.Forms.Button();
            this.buttonCancel = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // iconBoxMain
            // 
            this.iconBoxMain.Location = new System.Drawing.Point(16, 16);
            this.iconBoxMain.Name = "iconBoxMain";
            this.iconBoxMain.Size = new System.Drawing.Size(40, 40);
            this.iconBoxMain.TabIndex = 0;
            this.iconBoxMain.TabStop = false;
            // 
            // labelAlreadyContain
            // 
            this.labelAlreadyContain.Location = new System.Drawing.Point(65, 15);
            this.labelAlreadyContain.Name = "labelAlreadyContain";
            this.labelAlreadyContain.Size = new System.Drawing.Size(327, 36);
            this.labelAlreadyContain.TabIndex = 0;
            this.labelAlreadyContain.Text = "This folder already contains a file named \'%2\'.";
            // 
            // labelWouldReplace
            // 
            this.labelWouldReplace.Location = new System.Drawing.Point(65, 56);
            this.labelWouldReplace.Name = "labelWouldReplace";
            this.labelWouldReplace.Size = new System.Drawing.Size(319, 24);
            this.labelWouldReplace.TabIndex = 1;
            this.labelWouldReplace.Text = "Would you like to replace the existing file";
            // 
            // labelOld
            // 
            this.labelOld.Location = new System.Drawing.Point(120, 83);
            this.labelOld.Name = "labelOld";
            this.labelOld.Size = new System.Drawing.Size(256, 26);
            this.labelOld.TabIndex = 2;
            this.labelOld.Text = "(unknown date and size)";
            // 
            // labelNew
            // 
            this.labelNew.Location = new System.Drawing.Point(120, 147);
            this.labelNew.Name = "labelNew";
            this.labelNew.Size = new System.Drawing.Size(256, 26);
            this.labelNew.TabIndex = 4;
            this.labelNew.Text = "(unknown date and size)";
            // 
            // labelWithThis
            // 
            this.labelWithThis.Location = new System.Drawing.Point(65, 120);
            this.labelWithThis.Name = "labelWithThis";
            this.labelWithThis.Size = new System.Drawing.Size(112, 16);
            this.labelWithThis.TabIndex = 3;
            this.labelWithThis.Text = "with this one?";
            // 
            // iconBoxOld
            // 
            this.iconBoxOld.Location = new System.Drawing.Point(81, 80);
            this.iconBoxOld.Name = "iconBoxOld";
            this.iconBoxOld.Size = new System.Drawing.Size(32, 30);
            this.iconBoxOld.TabIndex = 6;
            this.iconBoxOld.TabStop = false;
            // 
            // iconBoxNew
            // 
            this.iconBoxNew.Location = new System.Drawing.Point(81, 144);
            this.iconBoxNew.Name = "iconBoxNew";
            this.iconBoxNew.Size = new System.Drawing.Size(32, 30);
            this.iconBoxNew.TabIndex = 7;
            this.iconBoxNew.TabStop = false;
            // 
            // buttonYes
            // 
            this.buttonYes.DialogResult = System.Windows.Forms.DialogResult.Yes;
            this.buttonYes.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.buttonYes.Location = new System.Drawing.Point(74, 192);
            this.buttonYes.Name = "buttonYes";
            this.buttonYes.Size = new System.Drawing.Size(78, 23);
            this.buttonYes.TabIndex = 5;
            this.buttonYes.Text = "Yes";
            // 
            // buttonNo
            // 
            this.buttonNo.DialogResult = System.Windows.Forms.DialogResult.No;
            this.buttonNo.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.buttonNo.Location = new System.Drawing.Point(246, 192);
            this.buttonNo.Name = "buttonNo";
            this.buttonNo.Size = new System.Drawing.Size(78, 23);
            this.buttonNo.TabIndex = 7;
            this.buttonNo.Text = "No";
            // 
            // buttonYesToAll
            // 
            this.buttonYesToAll.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.buttonYesToAll.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.buttonYesToAll.Location = new System.Drawing.Point(160, 192);
            this.buttonYesToAll.Name = "buttonYesToAll";
            this.buttonYesToAll.Size = new System.Drawing.Size(78, 23);
            this.buttonYesToAll.TabIndex = 6;
            this.buttonYesToAll.Text = "YesToAll";
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.buttonCancel.Location = new System.Drawing.Point(331, 192);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.Size = new System.Drawing.Size(78, 23);
            this.buttonCancel.TabIndex = 8;
            this.buttonCancel.Text = "Cancel";
            // 
            // ConfirmReplaceForm
            // 
            this.AcceptButton = this.buttonYes;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(418, 226);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.buttonYesToAll);
            this.Controls.Add(this.buttonNo);
            this.Controls.Add(this.buttonYes);
            this.Controls.Add(this.iconBoxNew);
            this.Controls.Add(this.iconBoxOld);
            this.Controls.Add(this.labelWithThis);
            this.Controls.Add(this.labelNew);
            this.Controls.Add(this.labelOld);
            this.Controls.Add(this.labelWouldReplace);
            this.Controls.Add(this.labelAlreadyContain);
            this.Controls.Add(this.iconBoxMain);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ConfirmReplaceForm";
            this.Text = "ConfirmReplace";
            this.ResumeLayout(false);

		}

		private void Initialize() {
			IntPtr iconHandle = Win32.Shell.API.ExtractIcon(IntPtr.Zero, Environment.SystemDirectory + "\\shell32.dll", 66);
			Icon icon = Icon.FromHandle(iconHandle);
			// The extracted icon is copied into a new Icon so that the native handle can be
			// destroyed on the next line while the box keeps its own image.
			iconBoxMain.Icon = new Icon(icon, icon.Width, icon.Height);
			Win32.User.API.DestroyIcon(iconHandle);

            this.Text				 = RC.ConfirmReplaceDialog.Title;
			labelWouldReplace.Text   = RC.ConfirmReplaceDialog.WouldYouReplace;
			labelWithThis.Text       = RC.ConfirmReplaceDialog.WithThis;
			buttonYes.Text			 = RC.Labels.Yes;
			buttonYesToAll.Text		 = RC.Labels.YesToAll;
			buttonNo.Text            = RC.Labels.No;
            buttonCancel.Text        = RC.Labels.Cancel;
		}

		public DialogResult Show(long destSize, DateTime destModified, long srcSize, DateTime srcModified) {
			// With a single file, Yes moves to No's old slot at 246 and No moves to Cancel's slot
			// at 331, so the two visible buttons stay right-aligned.
			if(!multiple) {
				buttonYes.Left = buttonNo.Left;
				buttonNo.Left  = buttonCancel.Left;
				buttonYesToAll.Visible = buttonCancel.Visible = false;
			}
			CancelButton = (multiple ? buttonCancel : buttonNo);

			// Get display name of file
            SHFILEINFO info = new SHFILEINFO();
			// The shell call fills info.szDisplayName, which is shown in the first label.
			Win32.Shell.API.SHGetFileInfo(name, 128, ref info, Marshal.SizeOf(info.GetType()), 528u);
			labelAlreadyContain.Text = String.Format(RC.ConfirmReplaceDialog.AlreadyContains, info.szDisplayName);

			// Format file attributes
			StringBuilder destSizeStr = new StringBuilder(64);
			StringBuilder srcSizeStr  = new StringBuilder(64);
			Win32.Shell.API.StrFormatByteSize64(destSize, destSizeStr, 64u);
			Win32.Shell.API.StrFormatByteSize64(srcSize,  srcSizeStr , 64u);
			// Each label shows the formatted size, a line break, then the localized modified text
			// with the short date and long time.
			labelOld.Text = String.Format("{0}\r\n{1} {2}", destSizeStr,
				RC.ConfirmReplaceDialog.Modified, destModified.ToString("d") + ", " + destModified.ToString("T"));
			labelNew.Text = String.Format("{0}\r\n{1} {2}", srcSizeStr,
				RC.ConfirmReplaceDialog.Modified, srcModified.ToString("d") + ", " + srcModified.ToString("T"));

			// Both boxes use the same name because source and destination share it, and any
			// exception is swallowed so the dialog still opens.
			try {
				iconBoxNew.SetIconFromExtension(name);
				iconBoxOld.SetIconFromExtension(name);
			} catch {
			}

			return ShowDialog();
		}
	}
}
