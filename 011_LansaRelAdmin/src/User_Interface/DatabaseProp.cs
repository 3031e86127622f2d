/*
 * Edits a database connection setting for either SQL Server or Oracle, and the type combo box
 * switches between two group boxes. The constructor splits the incoming semicolon-separated string
 * into type, server, database and user fields, then marks the password as unedited. The Server,
 * Database, Username and Password properties read and write whichever group IsSQL selects. Each
 * edit marks its control through Tag and re-checks whether OK can be enabled. OK rebuilds the
 * connection string, stores it through LansaRel.Core.Configuration for the current instance, and
 * exposes the stored value through ConnectionString.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using LansaRel.Core;

using LansaRel.Win32.ODBC;

namespace LansaRel.Admin.User_Interface
{
	/// <summary>
	/// Summary description for DatabaseProp.
	/// </summary>
	public class DatabaseProp : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.Button buttonOK;
		private string connectionString;
		private System.Windows.Forms.ComboBox comboBoxDB;
		private System.Windows.Forms.Label labelDB;
		private System.Windows.Forms.GroupBox groupBoxSQL;
		private System.Windows.Forms.Label labelSQLUserName;
		private System.Windows.Forms.TextBox textBoxSQLUsername;
		private System.Windows.Forms.Label labelSQLPassword;
		private System.Windows.Forms.TextBox textBoxSQLPassword;
		private System.Windows.Forms.Label labelSQLServer;
		private System.Windows.Forms.ComboBox comboBoxSQLServer;
		private System.Windows.Forms.Label labelSQLDatabase;
		private System.Windows.Forms.TextBox textBoxSQLDatabase;
		private System.Windows.Forms.GroupBox groupBoxOra;
		private System.Windows.Forms.Label labelOraUserPassword;
		private System.Windows.Forms.TextBox textBoxOraUserPassword;
		private System.Windows.Forms.Label labelOraServer;
		private System.Windows.Forms.TextBox textBoxOraServer;
		private System.Windows.Forms.Label labelOraUser;
		private System.Windows.Forms.TextBox textBoxOraUser;

		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Server name set at load time for SQL Server. It is added to the server drop-down if
		/// enumeration does not return it.
		/// </summary>
		private string curServer;

		public bool IsSQL
		{
			get{
                // Index 0 is MsSql and 1 is Oracle, matching the order the constructor adds the
                // items.
                return comboBoxDB.SelectedIndex == 0;
			}
		}
		/// <summary>
		/// Every accessor routes by IsSQL, so comboBoxDB must already show the right type before
		/// values are assigned.
		/// </summary>
		public string Server
		{
			get{
				if(IsSQL)
					return comboBoxSQLServer.Text.Trim();
				else
					return textBoxOraServer.Text.Trim();
			}
			set{
				if(IsSQL) curServer = comboBoxSQLServer.Text = value;
				else textBoxOraServer.Text = value;
			}
		}
		/// <summary>
		/// For Oracle, Database and Username both read and write textBoxOraUser.
		/// </summary>
		public string Database
		{
			get{
				if(IsSQL)
					return textBoxSQLDatabase.Text.Trim();
				else
					return textBoxOraUser.Text.Trim();
			}
			set{
				if(IsSQL) textBoxSQLDatabase.Text = value;
				else textBoxOraUser.Text = value;
			}
		}
		public string Username
		{
			get{
				if(IsSQL)
					return textBoxSQLUsername.Text.Trim();
				else
					return textBoxOraUser.Text.Trim();
			}
			set{
				if(IsSQL) textBoxSQLUsername.Text = value;
				else textBoxOraUser.Text = value;
			}
		}
		public string Password
		{
			get{
				// The password is returned untrimmed, unlike the other fields.
				if(IsSQL)
					return textBoxSQLPassword.Text;
				else
					return textBoxOraUserPassword.Text;
			}
			set{
				if(IsSQL) textBoxSQLPassword.Text = value;
				else textBoxOraUserPassword.Text = value;
			}
		}

		internal string ConnectionString
		{
			get
			{
				return this.connectionString;
			}
		}

		/// <summary>
		/// OK-button states kept across database type switches; see
		/// comboBoxDB_SelectedIndexChanged.
		/// </summary>
		private bool[] oks = new bool[2];

		public DatabaseProp( string connectionString )
		{
			this.connectionString = connectionString;

			InitializeComponent();

			Text = RC.DatabasePropertiesDialog.Title;

			// Button
			buttonOK.Text = RC.Labels.OK;
			buttonCancel.Text = RC.Labels.Cancel;

			// labelDB
			labelDB.Text = RC.DatabasePropertiesDialog.DatabaseServer;
			comboBoxDB.Items.Add(eEnums.Get(eDatabaseType.MsSql));
			comboBoxDB.Items.Add(eEnums.Get(eDatabaseType.Oracle));
			comboBoxDB.SelectedIndex = 0;

			// groupBoxSQL
			groupBoxSQL.Text = RC.DatabasePropertiesDialog.SQLConfiguration;
			// groupBoxOra
			groupBoxOra.Text = RC.DatabasePropertiesDialog.OracleConfiguration;
			// labelSQLServer
			labelSQLServer.Text = RC.DatabasePropertiesDialog.SQLServer;
			// labelSQLDatabase
			labelSQLDatabase.Text = RC.DatabasePropertiesDialog.SQLDatabase;
			// labelSQLUserName
			labelSQLUserName.Text = RC.DatabasePropertiesDialog.SQLUserName;
			// labelSQLPassword
			labelSQLPassword.Text = RC.DatabasePropertiesDialog.SQLPassword;

			// labelOraServer
			labelOraServer.Text = RC.DatabasePropertiesDialog.OraServer;
			// labelOraUser
			labelOraUser.Text = RC.DatabasePropertiesDialog.OraUser;
			// labelOraUserPassword
			labelOraUserPassword.Text = RC.DatabasePropertiesDialog.OraUserPassword;

			textBoxOraUser.MaxLength = 30;
			textBoxSQLDatabase.MaxLength = 128;

			// If the string has fewer than four parts, the index error is swallowed. The fields
			// set so far are kept, and the password Tags keep their designer value true.
			try
			{
				// Expects type;server;database;user. For a non-Oracle "type;srv;db;sa" this gives
				// server srv, database db and user sa. For Oracle, index 3 - 1 = 2 feeds the user,
				// and Database then writes that same part into the same Oracle user box.
				string[] constring = this.connectionString.Split(';');
				// Selecting index 1 raises comboBoxDB_SelectedIndexChanged, which shows the Oracle
				// group before the property setters write into it.
				if ( constring[0] == eEnums.Get(eDatabaseType.Oracle) )
				{
					comboBoxDB.SelectedIndex = 1;
				}
				Username = constring[3-comboBoxDB.SelectedIndex];
				Database = constring[2];
				Server = constring[1];
				// A masked placeholder is shown instead of a stored password. Its TextChanged sets
				// Tag to true, so both Tags are cleared afterwards to mark the password as
				// unedited.
				Password = "********";
				textBoxSQLPassword.Tag = null;
				textBoxOraUserPassword.Tag = null;
			}
			catch
			{}

			// Filling the fields raised textChanged and may have enabled OK, so it is disabled
			// again until the user edits something.
			buttonOK.Enabled = false;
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
            this.buttonCancel = new System.Windows.Forms.Button();
            this.buttonOK = new System.Windows.Forms.Button();
            this.comboBoxDB = new System.Windows.Forms.ComboBox();
            this.labelDB = new System.Windows.Forms.Label();
            this.groupBoxSQL = new System.Windows.Forms.GroupBox();
            this.labelSQLUserName = new System.Windows.Forms.Label();
            this.textBoxSQLUsername = new System.Windows.Forms.TextBox();
            this.labelSQLPassword = new System.Windows.Forms.Label();
            this.textBoxSQLPassword = new System.Windows.Forms.TextBox();
            this.labelSQLServer = new System.Windows.Forms.Label();
            this.comboBoxSQLServer = new System.Windows.Forms.ComboBox();
            this.labelSQLDatabase = new System.Windows.Forms.Label();
            this.textBoxSQLDatabase = new System.Windows.Forms.TextBox();
            this.groupBoxOra = new System.Windows.Forms.GroupBox();
            this.labelOraUserPassword = new System.Windows.Forms.Label();
            this.textBoxOraUserPassword = new System.Windows.Forms.TextBox();
            this.labelOraServer = new System.Windows.Forms.Label();
            this.textBoxOraServer = new System.Windows.Forms.TextBox();
            this.labelOraUser = new System.Windows.Forms.Label();
            this.textBoxOraUser = new System.Windows.Forms.TextBox();
            this.groupBoxSQL.SuspendLayout();
            this.groupBoxOra.SuspendLayout();
            this.SuspendLayout();
            // 
            // buttonCancel
            // 
            this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonCancel.Location = new System.Drawing.Point(213, 172);
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.TabIndex = 5;
            this.buttonCancel.Text = "buttonCancel";
            // 
            // buttonOK
            // 
            this.buttonOK.Enabled = false;
            this.buttonOK.Location = new System.Drawing.Point(16, 172);
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.TabIndex = 4;
            this.buttonOK.Text = "buttonOK";
            this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
            // 
            // comboBoxDB
            // 
            this.comboBoxDB.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxDB.Location = new System.Drawing.Point(180, 16);
            this.comboBoxDB.Name = "comboBoxDB";
            this.comboBoxDB.Size = new System.Drawing.Size(96, 21);
            this.comboBoxDB.TabIndex = 1;
            this.comboBoxDB.SelectedIndexChanged += new System.EventHandler(this.comboBoxDB_SelectedIndexChanged);
            // 
            // labelDB
            // 
            this.labelDB.Location = new System.Drawing.Point(16, 16);
            this.labelDB.Name = "labelDB";
            this.labelDB.Size = new System.Drawing.Size(128, 16);
            this.labelDB.TabIndex = 0;
            this.labelDB.Text = "labelDB";
            // 
            // groupBoxSQL
            // 
            this.groupBoxSQL.Controls.Add(this.labelSQLUserName);
            this.groupBoxSQL.Controls.Add(this.textBoxSQLUsername);
            this.groupBoxSQL.Controls.Add(this.labelSQLPassword);
            this.groupBoxSQL.Controls.Add(this.textBoxSQLPassword);
            this.groupBoxSQL.Controls.Add(this.labelSQLServer);
            this.groupBoxSQL.Controls.Add(this.comboBoxSQLServer);
            this.groupBoxSQL.Controls.Add(this.labelSQLDatabase);
            this.groupBoxSQL.Controls.Add(this.textBoxSQLDatabase);
            this.groupBoxSQL.Location = new System.Drawing.Point(16, 40);
            this.groupBoxSQL.Name = "groupBoxSQL";
            this.groupBoxSQL.Size = new System.Drawing.Size(272, 120);
            this.groupBoxSQL.TabIndex = 2;
            this.groupBoxSQL.TabStop = false;
            this.groupBoxSQL.Text = "groupBoxSQL";
            // 
            // labelSQLUserName
            // 
            this.labelSQLUserName.Location = new System.Drawing.Point(8, 64);
            this.labelSQLUserName.Name = "labelSQLUserName";
            this.labelSQLUserName.Size = new System.Drawing.Size(80, 16);
            this.labelSQLUserName.TabIndex = 4;
            this.labelSQLUserName.Text = "labelSQLUserName";
            // 
            // textBoxSQLUsername
            // 
            this.textBoxSQLUsername.Location = new System.Drawing.Point(100, 64);
            this.textBoxSQLUsername.Name = "textBoxSQLUsername";
            this.textBoxSQLUsername.Size = new System.Drawing.Size(160, 20);
            this.textBoxSQLUsername.TabIndex = 5;
            this.textBoxSQLUsername.Text = "";
            this.textBoxSQLUsername.TextChanged += new System.EventHandler(this.textChanged);
            // 
            // labelSQLPassword
            // 
            this.labelSQLPassword.Location = new System.Drawing.Point(8, 88);
            this.labelSQLPassword.Name = "labelSQLPassword";
            this.labelSQLPassword.Size = new System.Drawing.Size(80, 16);
            this.labelSQLPassword.TabIndex = 6;
            this.labelSQLPassword.Text = "labelSQLPassword";
            // 
            // textBoxSQLPassword
            // 
            this.textBoxSQLPassword.AcceptsReturn = true;
            this.textBoxSQLPassword.Location = new System.Drawing.Point(100, 88);
            this.textBoxSQLPassword.Name = "textBoxSQLPassword";
            this.textBoxSQLPassword.PasswordChar = '*';
            this.textBoxSQLPassword.Size = new System.Drawing.Size(160, 20);
            this.textBoxSQLPassword.TabIndex = 7;
            this.textBoxSQLPassword.Tag = true;
            this.textBoxSQLPassword.Text = "";
            this.textBoxSQLPassword.TextChanged += new System.EventHandler(this.textChanged);
            // 
            // labelSQLServer
            // 
            this.labelSQLServer.Location = new System.Drawing.Point(8, 16);
            this.labelSQLServer.Name = "labelSQLServer";
            this.labelSQLServer.Size = new System.Drawing.Size(80, 16);
            this.labelSQLServer.TabIndex = 0;
            this.labelSQLServer.Text = "labelSQLServer";
            // 
            // comboBoxSQLServer
            // 
            this.comboBoxSQLServer.Location = new System.Drawing.Point(100, 16);
            this.comboBoxSQLServer.Name = "comboBoxSQLServer";
            this.comboBoxSQLServer.Size = new System.Drawing.Size(160, 21);
            this.comboBoxSQLServer.Sorted = true;
            this.comboBoxSQLServer.TabIndex = 1;
            this.comboBoxSQLServer.DropDown += new System.EventHandler(this.comboBoxSQLServer_DropDown);
            this.comboBoxSQLServer.TextChanged += new System.EventHandler(this.textChanged);
            // 
            // labelSQLDatabase
            // 
            this.labelSQLDatabase.Location = new System.Drawing.Point(8, 40);
            this.labelSQLDatabase.Name = "labelSQLDatabase";
            this.labelSQLDatabase.Size = new System.Drawing.Size(92, 16);
            this.labelSQLDatabase.TabIndex = 2;
            this.labelSQLDatabase.Text = "labelSQLDatabase";
            // 
            // textBoxSQLDatabase
            // 
            this.textBoxSQLDatabase.Location = new System.Drawing.Point(100, 40);
            this.textBoxSQLDatabase.Name = "textBoxSQLDatabase";
            this.textBoxSQLDatabase.Size = new System.Drawing.Size(160, 20);
            this.textBoxSQLDatabase.TabIndex = 3;
            this.textBoxSQLDatabase.Text = "";
            this.textBoxSQLDatabase.TextChanged += new System.EventHandler(this.textChanged);
            // 
            // groupBoxOra
            // 
            this.groupBoxOra.Controls.Add(this.labelOraUserPassword);
            this.groupBoxOra.Controls.Add(this.textBoxOraUserPassword);
            this.groupBoxOra.Controls.Add(this.labelOraServer);
            this.groupBoxOra.Controls.Add(this.textBoxOraServer);
            this.groupBoxOra.Controls.Add(this.labelOraUser);
            this.groupBoxOra.Controls.Add(this.textBoxOraUser);
            this.groupBoxOra.Location = new System.Drawing.Point(16, 40);
            this.groupBoxOra.Name = "groupBoxOra";
            this.groupBoxOra.Size = new System.Drawing.Size(272, 120);
            this.groupBoxOra.TabIndex = 3;
            this.groupBoxOra.TabStop = false;
            this.groupBoxOra.Text = "groupBoxOra";
            // 
            // labelOraUserPassword
            // 
            this.labelOraUserPassword.Location = new System.Drawing.Point(8, 64);
            this.labelOraUserPassword.Name = "labelOraUserPassword";
            this.labelOraUserPassword.Size = new System.Drawing.Size(80, 16);
            this.labelOraUserPassword.TabIndex = 4;
            this.labelOraUserPassword.Text = "labelOraUserPassword";
            // 
            // textBoxOraUserPassword
            // 
            this.textBoxOraUserPassword.Location = new System.Drawing.Point(100, 64);
            this.textBoxOraUserPassword.Name = "textBoxOraUserPassword";
            this.textBoxOraUserPassword.PasswordChar = '*';
            this.textBoxOraUserPassword.Size = new System.Drawing.Size(160, 20);
            this.textBoxOraUserPassword.TabIndex = 5;
            this.textBoxOraUserPassword.Tag = true;
            this.textBoxOraUserPassword.Text = "";
            this.textBoxOraUserPassword.TextChanged += new System.EventHandler(this.textChanged);
            // 
            // labelOraServer
            // 
            this.labelOraServer.Location = new System.Drawing.Point(8, 16);
            this.labelOraServer.Name = "labelOraServer";
            this.labelOraServer.Size = new System.Drawing.Size(80, 16);
            this.labelOraServer.TabIndex = 0;
            this.labelOraServer.Text = "labelOraServer";
            // 
            // textBoxOraServer
            // 
            this.textBoxOraServer.Location = new System.Drawing.Point(100, 16);
            this.textBoxOraServer.Name = "textBoxOraServer";
            this.textBoxOraServer.Size = new System.Drawing.Size(160, 20);
            this.textBoxOraServer.TabIndex = 1;
            this.textBoxOraServer.Text = "";
            this.textBoxOraServer.TextChanged += new System.EventHandler(this.textChanged);
            // 
            // labelOraUser
            // 
            this.labelOraUser.Location = new System.Drawing.Point(8, 40);
            this.labelOraUser.Name = "labelOraUser";
            this.labelOraUser.Size = new System.Drawing.Size(80, 16);
            this.labelOraUser.TabIndex = 2;
            this.labelOraUser.Text = "labelOraUser";
            // 
            // textBoxOraUser
            // 
            this.textBoxOraUser.Location = new System.Drawing.Point(100, 40);
            this.textBoxOraUser.Name = "textBoxOraUser";
            this.textBoxOraUser.Size = new System.Drawing.Size(160, 20);
            this.textBoxOraUser.TabIndex = 3;
            this.textBoxOraUser.Text = "";
            this.textBoxOraUser.TextChanged += new System.EventHandler(this.textChanged);
            // 
            // DatabaseProp
            // 
            this.AcceptButton = this.buttonOK;
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.CancelButton = this.buttonCancel;
            this.ClientSize = new System.Drawing.Size(306, 208);
            this.Controls.Add(this.comboBoxDB);
            this.Controls.Add(this.labelDB);
            this.Controls.Add(this.buttonOK);
            this.Controls.Add(this.buttonCancel);
            this.Controls.Add(this.groupBoxSQL);
            this.Controls.Add(this.groupBoxOra);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DatabaseProp";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "DatabaseProp";
            this.groupBoxSQL.ResumeLayout(false);
            this.groupBoxOra.ResumeLayout(false);
            this.ResumeLayout(false);

        }
		#endregion

		private void buttonOK_Click(object sender, System.EventArgs e)
		{
			if(MessageBox.Show( RC.Messages.SetDBConnectionConfirm,
				RC.MainLayout.LansaRel,
				MessageBoxButtons.YesNo,
				MessageBoxIcon.Warning,
				MessageBoxDefaultButton.Button2
								) == DialogResult.Yes)
			{
				// Tag is non-null only if the password box was edited, or if loading never reset
				// it. An untouched placeholder is therefore left out of the string.
				bool change =  IsSQL ? (textBoxSQLPassword.Tag != null) : (textBoxOraUserPassword.Tag != null);
				
				// Builds server;database;user, plus ;password when the password was edited, with
				// the literal MSDAORA in the database slot for Oracle. Example: SQL server srv,
				// database db, user sa, password untouched gives "srv;db;sa".
				this.connectionString = Server + ";" + (IsSQL ? Database : "MSDAORA") + ";" + Username + 
					(change ? ";" + Password : "");

				try
				{
					Cursor.Current = Cursors.WaitCursor;
					LansaRel.Core.Configuration conf = new LansaRel.Core.Configuration( GlobalDefinitions.currentInstanceName );
					conf.ConnectionString = connectionString;
					Cursor.Current = Cursors.Default;
					// The value read back from the configuration is kept and returned through
					// ConnectionString, not the string just built.
					connectionString = conf.ConnectionString;
					// buttonOK has no DialogResult of its own, so the dialog closes only on this
					// success path. On errors it stays open.
					DialogResult = DialogResult.OK;
				}
				catch(System.UnauthorizedAccessException)
				{
					MessageBox.Show(RC.Messages.UnableChangeSettings, RC.MainLayout.LansaRel, MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
				catch(Exception exc)
				{
					MessageBox.Show( exc.Message, RC.MainLayout.LansaRel, MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}		
		}

		private void comboBoxSQLServer_DropDown(object sender, System.EventArgs e)
		{
			try
			{
				Cursor.Current = Cursors.WaitCursor;

				// The list is rebuilt on each drop-down from SQL Server and MSDE enumeration, so
				// it shows the servers visible at that moment.
				comboBoxSQLServer.Items.Clear();

				comboBoxSQLServer.Items.AddRange( LansaRel.Win32.ODBC.Helper.EnumSQLServers() );
				comboBoxSQLServer.Items.AddRange( LansaRel.Win32.ODBC.Helper.EnumMSDEInstances() );

				// Adds the load-time server if enumeration missed it, so the current choice stays
				// in the list.
				if(curServer != null && curServer.Length != 0 && !comboBoxSQLServer.Items.Contains(curServer) )
					comboBoxSQLServer.Items.Add( curServer ); 

				Cursor.Current = Cursors.Default;
			}
			catch(Exception exc)
			{
				MessageBox.Show( exc.Message, RC.MainLayout.LansaRel, MessageBoxButtons.OK, MessageBoxIcon.Error ); 
			}
		}

		private void comboBoxDB_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			int i = comboBoxDB.SelectedIndex;
			groupBoxSQL.Visible = (i == 0);
			groupBoxOra.Visible = (i != 0);
			// Each slot holds the OK state of the other type, saved when that slot's type became
			// selected. Example: OK enabled on SQL, switch to Oracle (i=1) stores true in oks[1]
			// and reads oks[0]. Switching back to SQL stores Oracle's state in oks[0] and restores
			// true from oks[1].
			oks[i] = buttonOK.Enabled;
			buttonOK.Enabled = oks[ i == 0 ? 1 : 0];
		}

		private void textChanged(object sender, System.EventArgs e)
		{
			((Control)sender).Tag = true;
			// OK needs a non-empty trimmed server, database and username for the active type. The
			// password may be empty.
			buttonOK.Enabled = Server.Length != 0 && Database.Length != 0 && Username.Length != 0;
		}
	}
}
