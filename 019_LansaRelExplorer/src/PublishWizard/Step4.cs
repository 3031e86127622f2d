using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using LansaRel.Controls;
using LansaRel.Core;
using LansaRel.Events;

namespace LansaRel.Explorer.PublishWizard
{
	public class Step4 : PublishBaseStep
	{
		private Label lblDescription;
		private RadioButton radioPublic;
		private RadioButton radioResticted;
		private Label lblPassword;
		private SingleClickDataGridView gviewPassword;
		private DataGridViewImageColumn gchImage;
		private DataGridViewTextBoxColumn gchEmail;
		private DataGridViewComboBoxColumn gchType;
		private DataGridViewTextBoxColumn gchPassword;
		/// <summary>
		/// True while this code writes grid cells, so that gviewPassword_CellValueChanged ignores
		/// those writes; otherwise masking a cell would fire the handler again and store the
		/// asterisks as the password.
		/// </summary>
		private bool internalChange;
		private Container components = null;
		public Step4() {InitializeComponent();
			StepTitle = RC.PublishWizard.Step4.Title;
			lblDescription.Text = RC.PublishWizard.Step4.Description;
			radioPublic.Text = RC.PublishWizard.Step4.PublicAccess;
			radioResticted.Text = RC.PublishWizard.Step4.RestrictedAccess;
			lblPassword.Text = RC.PublishWizard.Step4.ContactPassword;
			gchEmail.HeaderText = RC.PublishWizard.Step4.Username;
			gchType.HeaderText = RC.PublishWizard.Step4.PasswordType;
			gchPassword.HeaderText = RC.PublishWizard.Step4.Password;
			// The combo items are the same resource strings that ShowStep and CellValueChanged
			// compare against and write into column 2, so those values must match these items.
			DataGridViewComboBoxColumn col = (DataGridViewComboBoxColumn)gviewPassword.Columns["gchType"];
			col.Items.Add(RC.PublishWizard.AutoGenereted);
			col.Items.Add(RC.PublishWizard.LastGenereted);
			col.Items.Add(RC.PublishWizard.ManualPassword);
		}

		protected override void Dispose(bool disposing) {if (disposing) {
				if (components != null) {
					components.Dispose();
				}
			}
			
			base.Dispose(disposing);
		}
		private void InitializeComponent() {
			System.Windows.Forms.DataGridViewCellStyle dataGridViewCellStyle1 = new DataGridViewCellStyle();
			this.lblDescription = new Label();
			this.radioPublic = new RadioButton();
			this.radioResticted = new RadioButton();
			this.lblPassword = new Label();
			this.gviewPassword = new SingleClickDataGridView();
			this.gchImage = new DataGridViewImageColumn();
			this.gchEmail = new DataGridViewTextBoxColumn();
			this.gchType = new DataGridViewComboBoxColumn();
			this.gchPassword = new DataGridViewTextBoxColumn();
			((System.ComponentModel.ISupportInitialize)(this.gviewPassword)).BeginInit();
			this.SuspendLayout();
			// 
			// Description
			// 
			this.Description.Tag = "";
			this.Description.Text = "";
			// 
			// lblDescription
			// 
			this.lblDescription.Location = new System.Drawing.Point(24, 8);
			this.lblDescription.Name = "lblDescription";
			this.lblDescription.Size = new System.Drawing.Size(424, 56);
			this.lblDescription.TabIndex = 0;
			this.lblDescription.Text = "labelDescription";
			// 
			// radioPublic
			// 
			this.radioPublic.AutoSize = true;
			this.radioPublic.Checked = true;
			this.radioPublic.Location = new System.Drawing.Point(24, 70);
			this.radioPublic.Name = "radioPublic";
			this.radioPublic.Size = new System.Drawing.Size(54, 17);
			this.radioPublic.TabIndex = 1;
			this.radioPublic.TabStop = true;
			this.radioPublic.Text = "Public";
			this.radioPublic.UseVisualStyleBackColor = true;
			this.radioPublic.CheckedChanged += new System.EventHandler(this.radioPublic_CheckedChanged);
			// 
			// radioResticted
			// 
			this.radioResticted.AutoSize = true;
			this.radioResticted.Location = new System.Drawing.Point(24, 90);
			this.radioResticted.Name = "radioResticted";
			this.radioResticted.Size = new System.Drawing.Size(73, 17);
			this.radioResticted.TabIndex = 2;
			this.radioResticted.Text = "Restricted";
			this.radioResticted.UseVisualStyleBackColor = true;
			this.radioResticted.CheckedChanged += new System.EventHandler(this.radioPublic_CheckedChanged);
			// 
			// lblPassword
			// 
			this.lblPassword.AutoSize = true;
			this.lblPassword.Location = new System.Drawing.Point(40, 114);
			this.lblPassword.Name = "lblPassword";
			this.lblPassword.Size = new System.Drawing.Size(35, 13);
			this.lblPassword.TabIndex = 3;
			this.lblPassword.Text = "label1";
			this.lblPassword.Visible = false;
			// 
			// gviewPassword
			// 
			this.gviewPassword.AllowUserToAddRows = false;
			this.gviewPassword.AllowUserToDeleteRows = false;
			this.gviewPassword.AllowUserToResizeColumns = false;
			this.gviewPassword.AllowUserToResizeRows = false;
			this.gviewPassword.BackgroundColor = System.Drawing.SystemColors.Window;
			this.gviewPassword.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.gviewPassword.CellBorderStyle = System.Windows.Forms.DataGridViewCellBorderStyle.None;
			this.gviewPassword.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.DisableResizing;
			this.gviewPassword.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
																								  this.gchImage,
																								  this.gchEmail,
																								  this.gchType,
																								  this.gchPassword});
			dataGridViewCellStyle1.Alignment = System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
			dataGridViewCellStyle1.BackColor = System.Drawing.SystemColors.Window;
			dataGridViewCellStyle1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			dataGridViewCellStyle1.ForeColor = System.Drawing.SystemColors.ControlText;
			dataGridViewCellStyle1.SelectionBackColor = System.Drawing.SystemColors.Window;
			dataGridViewCellStyle1.SelectionForeColor = System.Drawing.SystemColors.ControlText;
			dataGridViewCellStyle1.WrapMode = System.Windows.Forms.DataGridViewTriState.False;
			this.gviewPassword.DefaultCellStyle = dataGridViewCellStyle1;
			this.gviewPassword.Location = new System.Drawing.Point(40, 131);
			this.gviewPassword.Name = "gviewPassword";
			this.gviewPassword.RowHeadersVisible = false;
			this.gviewPassword.RowTemplate.Height = 20;
			this.gviewPassword.Size = new System.Drawing.Size(408, 103);
			this.gviewPassword.TabIndex = 4;
			this.gviewPassword.Visible = false;
			this.gviewPassword.CellValueChanged += new System.Windows.Forms.DataGridViewCellEventHandler(this.gviewPassword_CellValueChanged);
			this.gviewPassword.EditingControlShowing += new System.Windows.Forms.DataGridViewEditingControlShowingEventHandler(this.gviewPassword_EditingControlShowing);
			// 
			// gchImage
			// 
			this.gchImage.HeaderText = "";
			this.gchImage.Name = "gchImage";
			this.gchImage.ReadOnly = true;
			this.gchImage.Width = 20;
			// 
			// gchEmail
			// 
			this.gchEmail.HeaderText = "Username";
			this.gchEmail.Name = "gchEmail";
			this.gchEmail.ReadOnly = true;
			this.gchEmail.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			this.gchEmail.Width = 140;
			// 
			// gchType
			// 
			this.gchType.HeaderText = "Password Type";
			this.gchType.Name = "gchType";
			this.gchType.Resizable = System.Windows.Forms.DataGridViewTriState.True;
			this.gchType.Width = 115;
			// 
			// gchPassword
			// 
			this.gchPassword.HeaderText = "Password";
			this.gchPassword.Name = "gchPassword";
			this.gchPassword.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
			this.gchPassword.Width = 125;
			// 
			// Step4
			// 
			this.Controls.Add(this.lblPassword);
			this.Controls.Add(this.gviewPassword);
			this.Controls.Add(this.radioResticted);
			this.Controls.Add(this.radioPublic);
			this.Controls.Add(this.lblDescription);
			this.Name = "Step4";
			this.NextStep = "Step5";
			this.PreviousStep = "Step3";
			this.Size = new System.Drawing.Size(472, 232);
			this.StepDescription = "";
			this.ShowStep += new LansaRel.Controls.ShowStepEventHandler(this.Step4_ShowStep);
			this.ValidateStep += new System.ComponentModel.CancelEventHandler(this.Step4_ValidateStep);
			this.Controls.SetChildIndex(this.Description, 0);
			this.Controls.SetChildIndex(this.lblDescription, 0);
			this.Controls.SetChildIndex(this.radioPublic, 0);
			this.Controls.SetChildIndex(this.radioResticted, 0);
			this.Controls.SetChildIndex(this.gviewPassword, 0);
			this.Controls.SetChildIndex(this.lblPassword, 0);
			((System.ComponentModel.ISupportInitialize)(this.gviewPassword)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		private void Step4_ShowStep(object sender, ShowStepEventArgs e) {gviewPassword.Rows.Clear();
			Image img = new Icon(LansaRel.Core.Environment.Path.Icon + "User.ico").ToBitmap();foreach (ExternalUser user in PublishList.ExternalUsers) {string passType, pass;passType = (user.Password == null || user.Password.Length == 0) ? 
				RC.PublishWizard.AutoGenereted :
				(user.Password == "\r") ? 
				RC.PublishWizard.LastGenereted :
				RC.PublishWizard.ManualPassword;
			// A manual password is masked with one asterisk per character; the other types always
			// show eight asterisks.
			pass = (passType==RC.PublishWizard.ManualPassword) ? new string('*', user.Password.Length) : "********";internalChange = true;gviewPassword.Rows.Add(new object[]{img, user.Email, passType, pass});
				gviewPassword.Rows[gviewPassword.Rows.Count-1].Tag = user.ID;
				// Each password cell is read-only but a manual one: a read-only column would keep every
				// cell from editing under Mono, whatever the cell says.
				gviewPassword.Rows[gviewPassword.Rows.Count-1].Cells[3].ReadOnly = passType != RC.PublishWizard.ManualPassword;internalChange = false;
			}radioResticted.Checked = PublishList.IsSecure;
		}

		/// <summary>
		/// Stops leaving the step at the first Manual row whose user has an empty password, and
		/// puts that row's password cell into edit mode.
		/// </summary>
		private void Step4_ValidateStep(object sender, CancelEventArgs e) {foreach (DataGridViewRow row in gviewPassword.Rows) {if ((string)row.Cells[2].Value == RC.PublishWizard.ManualPassword) {string pass = PublishList.ExternalUsers[(int)row.Tag].Password;
					if (pass==null || pass.Length==0) {MessageBox.Show("enter password...");
						gviewPassword.CurrentCell = row.Cells[3];
						gviewPassword.BeginEdit(true);
						e.Cancel = true;
						break;
					}
				}
			}
		}

		/// <summary>
		/// Skips header events (RowIndex -1) and the code's own writes. For column 3, the typed
		/// text becomes the user's password and the cell shows its mask, so "secret" shows as
		/// "******" and null is stored as "". For column 2, Manual clears the password and opens
		/// the cell for typing; any other type locks the cell and stores "\r" or "".
		/// </summary>
		private void gviewPassword_CellValueChanged(object sender, DataGridViewCellEventArgs e) {if (internalChange || e.RowIndex==-1)
				return;DataGridViewRow row = gviewPassword.Rows[e.RowIndex];
			internalChange = true;if (e.ColumnIndex==3) {string tmp;
				tmp = (row.Cells[3].Value==null) ? "" : row.Cells[3].Value.ToString();
				PublishList.ExternalUsers[(int)row.Tag].Password = tmp;row.Cells[3].Value = new string('*', tmp.Length);
			}else if (e.ColumnIndex == 2) {string passType = row.Cells[2].Value.ToString();
				ExternalUser user = PublishList.ExternalUsers[(int)row.Tag];
				if (passType == RC.PublishWizard.ManualPassword) {row.Cells[3].ReadOnly = false;
						row.Cells[3].Value = "enter password";
						user.Password = "";
						gviewPassword.CurrentCell = row.Cells[3];
						gviewPassword.BeginEdit(true);
				}else {row.Cells[3].Value = "********";
						row.Cells[3].ReadOnly = true;
						user.Password = (passType==RC.PublishWizard.LastGenereted) ? 
							"\r" : 
							"";
				}
			}internalChange = false;
		}

		/// <summary>
		/// Both radio buttons use this handler, so it runs for each one on every toggle; grid
		/// visibility and IsSecure follow the restricted button.
		/// </summary>
		private void radioPublic_CheckedChanged(object sender, EventArgs e) {gviewPassword.Visible = this.lblPassword.Visible = this.radioResticted.Checked;
			PublishList.IsSecure = this.radioResticted.Checked;
		}

		/// <summary>
		/// Puts the real password, not the asterisks, into the edit box, and hides it while typing
		/// with PasswordChar.
		/// </summary>
		private void gviewPassword_EditingControlShowing(object sender, DataGridViewEditingControlShowingEventArgs e) {if (gviewPassword.EditingControl is TextBox) {DataGridViewRow row = gviewPassword.CurrentCell.OwningRow;
				TextBox tb = (TextBox)gviewPassword.EditingControl;
				tb.Text = PublishList.ExternalUsers[(int)row.Tag].Password;
				tb.PasswordChar = '*';
			}
		}
	}
}
