/*
 * A wizard page that collects database connection settings for one of two backends, SQL Server or
 * Oracle, picked through comboBoxDB, and shows only that backend's group box. The Server,
 * Database, Username and Password properties read from whichever group is active. When the step is
 * validated, MakeConnectionString opens a test connection and the resulting OLE DB string is kept
 * in connectionString. The ConnectionString property builds an untested string if nothing is
 * stored yet, and UpgradeMode can preload the string from the registry or from a config file. The
 * SQL server drop-down is refilled each time it opens, from an ODBC browse plus the local
 * registry.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Data.SqlClient;
using System.Windows.Forms;
using System.Security;
using System.Security.Principal;
using System.Runtime.InteropServices;
using System.Text;
using Microsoft.Win32;
namespace FileSepherSetup.Wizard
{
	public class StepDb : BaseStep 
	{
		private Label labelDescription;
		private Label labelDB;
		private ComboBox comboBoxDB;
		private GroupBox groupBoxSQL;
		private Label labelSQLServer;
		private ComboBox comboBoxSQLServer;
		private Label labelSQLDatabase;
		private TextBox textBoxSQLDatabase;
		private Label labelSQLAuthentication;
		private Label labelSQLUserName;
		private TextBox textBoxSQLUsername;
		private Label labelSQLPassword;
		private TextBox textBoxSQLPassword;
		private GroupBox groupBoxOra;
		private Label labelOraServer;
		private TextBox textBoxOraServer;
		private Label labelOraUser;
		private TextBox textBoxOraUser;
		private Label labelOraUserPassword;
		private TextBox textBoxOraUserPassword;
		private CheckBox checkBoxOraCreate;
		private Label labelOraDba;
		private Label labelOraDbaUser;
		private TextBox textBoxOraDbaUser;
		private Label labelOraDbaPassword;
		private TextBox textBoxOraDbaPassword;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Set by validation or UpgradeMode. While it is null or empty, ConnectionString builds an
		/// untested string from the current fields.
		/// </summary>
		private string connectionString = null;
		/// <summary>
		/// Makes the first-display work in StepDb_ShowStep run only once.
		/// </summary>
		private bool PageShowed = false;

		public StepDb()
		{
			// This call is required by the Windows Form Designer.
			InitializeComponent();
			StepTitle				= RC.StepDb.Title;
			Description.Text		= RC.StepDb.Description;	
			labelDB.Text			= RC.StepDb.DatabaseServer;
			comboBoxDB.Items.Add(RC.StepDb.MsSql);
			comboBoxDB.Items.Add(RC.StepDb.Oracle);
			// Item order matters, because IsSQL treats index 0 as SQL Server. Setting the index
			// raises comboBoxDB_SelectedIndexChanged, which shows the SQL group, and textChanged
			// skips its update while Wizard is null.
			comboBoxDB.SelectedIndex = 0;
			groupBoxSQL.Text			= RC.StepDb.SQLConfiguration;
			groupBoxOra.Text			= RC.StepDb.OracleConfiguration;
			labelSQLServer.Text			= RC.StepDb.SQLServer;
			labelSQLDatabase.Text		= RC.StepDb.SQLDatabase;
			labelSQLAuthentication.Text	= RC.StepDb.SQLAuthentication;
			labelSQLUserName.Text		= RC.StepDb.SQLUserName;
			labelSQLPassword.Text		= RC.StepDb.SQLPassword;
			labelOraServer.Text			= RC.StepDb.OraServer;
			labelOraUser.Text			= RC.StepDb.OraUser;
			labelOraUserPassword.Text	= RC.StepDb.OraUserPassword;
			checkBoxOraCreate.Text		= RC.StepDb.OraCreateUser;
			labelOraDba.Text			= RC.StepDb.OraDba;
			labelOraDbaUser.Text		= RC.StepDb.OraDbaUser;
			labelOraDbaPassword.Text	= RC.StepDb.OraDbaPassword;			
			textBoxOraUser.MaxLength	= 30;
			textBoxSQLDatabase.MaxLength= 128;
			// This is a default server in the form MACHINE\instance. StepDb_ShowStep clears it on
			// first display.
			comboBoxSQLServer.Text		= System.Environment.MachineName + @"\" + RC.Globals.InstanceName;
			// Database, Username
			textBoxSQLDatabase.Text =
			textBoxOraUser.Text			= "FS_" + System.Environment.MachineName;
			// Password
			textBoxSQLPassword.Text = RC.Globals.LansaRel;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.textBoxSQLPassword = new System.Windows.Forms.TextBox();
			this.textBoxSQLUsername = new System.Windows.Forms.TextBox();
			this.labelSQLAuthentication = new System.Windows.Forms.Label();
			this.labelSQLUserName = new System.Windows.Forms.Label();
			this.labelSQLPassword = new System.Windows.Forms.Label();
			this.labelSQLServer = new System.Windows.Forms.Label();
			this.comboBoxSQLServer = new System.Windows.Forms.ComboBox();
			this.labelDescription = new System.Windows.Forms.Label();
			this.labelSQLDatabase = new System.Windows.Forms.Label();
			this.textBoxSQLDatabase = new System.Windows.Forms.TextBox();
			this.groupBoxSQL = new System.Windows.Forms.GroupBox();
			this.labelDB = new System.Windows.Forms.Label();
			this.comboBoxDB = new System.Windows.Forms.ComboBox();
			this.groupBoxOra = new System.Windows.Forms.GroupBox();
			this.checkBoxOraCreate = new System.Windows.Forms.CheckBox();
			this.labelOraUserPassword = new System.Windows.Forms.Label();
			this.textBoxOraUserPassword = new System.Windows.Forms.TextBox();
			this.labelOraDbaUser = new System.Windows.Forms.Label();
			this.labelOraDba = new System.Windows.Forms.Label();
			this.textBoxOraDbaUser = new System.Windows.Forms.TextBox();
			this.labelOraDbaPassword = new System.Windows.Forms.Label();
			this.textBoxOraDbaPassword = new System.Windows.Forms.TextBox();
			this.labelOraServer = new System.Windows.Forms.Label();
			this.textBoxOraServer = new System.Windows.Forms.TextBox();
			this.labelOraUser = new System.Windows.Forms.Label();
			this.textBoxOraUser = new System.Windows.Forms.TextBox();
			this.groupBoxSQL.SuspendLayout();
			this.groupBoxOra.SuspendLayout();
			this.SuspendLayout();
			// 
			// Description
			// 
			this.Description.Location = new System.Drawing.Point(24, 8);
			this.Description.Name = "Description";
			this.Description.Size = new System.Drawing.Size(440, 16);
			// 
			// textBoxSQLPassword
			// 
			this.textBoxSQLPassword.AcceptsReturn = true;
			this.textBoxSQLPassword.Location = new System.Drawing.Point(132, 160);
			this.textBoxSQLPassword.Name = "textBoxSQLPassword";
			this.textBoxSQLPassword.PasswordChar = '*';
			this.textBoxSQLPassword.Size = new System.Drawing.Size(160, 20);
			this.textBoxSQLPassword.TabIndex = 8;
			this.textBoxSQLPassword.Text = "";
			// 
			// textBoxSQLUsername
			// 
			this.textBoxSQLUsername.Location = new System.Drawing.Point(132, 136);
			this.textBoxSQLUsername.Name = "textBoxSQLUsername";
			this.textBoxSQLUsername.Size = new System.Drawing.Size(160, 20);
			this.textBoxSQLUsername.TabIndex = 6;
			this.textBoxSQLUsername.Text = "sa";
		
			this.textBoxSQLUsername.TextChanged += new System.EventHandler(this.textChanged);
			// 
			// labelSQLAuthentication
			// 
			this.labelSQLAuthentication.Location = new System.Drawing.Point(8, 112);
			this.labelSQLAuthentication.Name = "labelSQLAuthentication";
			this.labelSQLAuthentication.Size = new System.Drawing.Size(410, 16);
			this.labelSQLAuthentication.TabIndex = 4;
			this.labelSQLAuthentication.Text = "labelSQLAuthentication";
			// 
			// labelSQLUserName
			// 
			this.labelSQLUserName.Location = new System.Drawing.Point(40, 136);
			this.labelSQLUserName.Name = "labelSQLUserName";
			this.labelSQLUserName.Size = new System.Drawing.Size(80, 16);
			this.labelSQLUserName.TabIndex = 5;
			this.labelSQLUserName.Text = "labelSQLUserName";
			// 
			// labelSQLPassword
			// 
			this.labelSQLPassword.Location = new System.Drawing.Point(40, 160);
			this.labelSQLPassword.Name = "labelSQLPassword";
			this.labelSQLPassword.Size = new System.Drawing.Size(80, 16);
			this.labelSQLPassword.TabIndex = 7;
			this.labelSQLPassword.Text = "labelSQLPassword";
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
			// labelDescription
			// 
			this.labelDescription.Location = new System.Drawing.Point(24, 8);
			this.labelDescription.Name = "labelDescription";
			this.labelDescription.Size = new System.Drawing.Size(424, 16);
			this.labelDescription.TabIndex = 0;
			this.labelDescription.Text = "labelDescription";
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
			// groupBoxSQL
			// 
			this.groupBoxSQL.Controls.Add(this.labelSQLUserName);
			this.groupBoxSQL.Controls.Add(this.labelSQLAuthentication);
			this.groupBoxSQL.Controls.Add(this.textBoxSQLUsername);
			this.groupBoxSQL.Controls.Add(this.labelSQLPassword);
			this.groupBoxSQL.Controls.Add(this.textBoxSQLPassword);
			this.groupBoxSQL.Controls.Add(this.labelSQLServer);
			this.groupBoxSQL.Controls.Add(this.comboBoxSQLServer);
			this.groupBoxSQL.Controls.Add(this.labelSQLDatabase);
			this.groupBoxSQL.Controls.Add(this.textBoxSQLDatabase);
			this.groupBoxSQL.Location = new System.Drawing.Point(24, 56);
			this.groupBoxSQL.Name = "groupBoxSQL";
			this.groupBoxSQL.Size = new System.Drawing.Size(424, 192);
			this.groupBoxSQL.TabIndex = 3;
			this.groupBoxSQL.TabStop = false;
			this.groupBoxSQL.Text = "groupBoxSQL";
		
			// 
			// labelDB
			// 
			this.labelDB.Location = new System.Drawing.Point(24, 32);
			this.labelDB.Name = "labelDB";
			this.labelDB.Size = new System.Drawing.Size(128, 16);
			this.labelDB.TabIndex = 1;
			this.labelDB.Text = "labelDB";
			// 
			// comboBoxDB
			// 
			this.comboBoxDB.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxDB.Location = new System.Drawing.Point(188, 32);
			this.comboBoxDB.Name = "comboBoxDB";
			this.comboBoxDB.Size = new System.Drawing.Size(96, 21);
			this.comboBoxDB.TabIndex = 2;
			this.comboBoxDB.SelectedIndexChanged += new System.EventHandler(this.comboBoxDB_SelectedIndexChanged);
			// 
			// groupBoxOra
			// 
			this.groupBoxOra.Controls.Add(this.checkBoxOraCreate);
			this.groupBoxOra.Controls.Add(this.labelOraUserPassword);
			this.groupBoxOra.Controls.Add(this.textBoxOraUserPassword);
			this.groupBoxOra.Controls.Add(this.labelOraDbaUser);
			this.groupBoxOra.Controls.Add(this.labelOraDba);
			this.groupBoxOra.Controls.Add(this.textBoxOraDbaUser);
			this.groupBoxOra.Controls.Add(this.labelOraDbaPassword);
			this.groupBoxOra.Controls.Add(this.textBoxOraDbaPassword);
			this.groupBoxOra.Controls.Add(this.labelOraServer);
			this.groupBoxOra.Controls.Add(this.textBoxOraServer);
			this.groupBoxOra.Controls.Add(this.labelOraUser);
			this.groupBoxOra.Controls.Add(this.textBoxOraUser);
			this.groupBoxOra.Location = new System.Drawing.Point(24, 56);
			this.groupBoxOra.Name = "groupBoxOra";
			this.groupBoxOra.Size = new System.Drawing.Size(424, 192);
			this.groupBoxOra.TabIndex = 3;
			this.groupBoxOra.TabStop = false;
			this.groupBoxOra.Text = "groupBoxOra";
			// 
			// checkBoxOraCreate
			// 
			this.checkBoxOraCreate.Checked = true;
			this.checkBoxOraCreate.CheckState = System.Windows.Forms.CheckState.Checked;
			this.checkBoxOraCreate.Location = new System.Drawing.Point(8, 88);
			this.checkBoxOraCreate.Name = "checkBoxOraCreate";
			this.checkBoxOraCreate.Size = new System.Drawing.Size(300, 16);
			this.checkBoxOraCreate.TabIndex = 6;
			this.checkBoxOraCreate.Text = "checkBoxOraCreate";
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
			this.textBoxOraUserPassword.Text = "";
			// 
			// labelOraDbaUser
			// 
			this.labelOraDbaUser.Location = new System.Drawing.Point(40, 136);
			this.labelOraDbaUser.Name = "labelOraDbaUser";
			this.labelOraDbaUser.Size = new System.Drawing.Size(80, 16);
			this.labelOraDbaUser.TabIndex = 8;
			this.labelOraDbaUser.Text = "labelOraDbaUser";
			// 
			// labelOraDba
			// 
			this.labelOraDba.Location = new System.Drawing.Point(8, 112);
			this.labelOraDba.Name = "labelOraDba";
			this.labelOraDba.Size = new System.Drawing.Size(410, 16);
			this.labelOraDba.TabIndex = 7;
			this.labelOraDba.Text = "labelOraDba";
			// 
			// textBoxOraDbaUser
			// 
			this.textBoxOraDbaUser.Location = new System.Drawing.Point(132, 136);
			this.textBoxOraDbaUser.Name = "textBoxOraDbaUser";
			this.textBoxOraDbaUser.Size = new System.Drawing.Size(160, 20);
			this.textBoxOraDbaUser.TabIndex = 9;
			this.textBoxOraDbaUser.Text = "";
		
			this.textBoxOraDbaUser.TextChanged += new System.EventHandler(this.textChanged);
			// 
			// labelOraDbaPassword
			// 
			this.labelOraDbaPassword.Location = new System.Drawing.Point(40, 160);
			this.labelOraDbaPassword.Name = "labelOraDbaPassword";
			this.labelOraDbaPassword.Size = new System.Drawing.Size(80, 16);
			this.labelOraDbaPassword.TabIndex = 10;
			this.labelOraDbaPassword.Text = "labelOraDbaPassword";
			// 
			// textBoxOraDbaPassword
			// 
			this.textBoxOraDbaPassword.AcceptsReturn = true;
			this.textBoxOraDbaPassword.Location = new System.Drawing.Point(132, 160);
			this.textBoxOraDbaPassword.Name = "textBoxOraDbaPassword";
			this.textBoxOraDbaPassword.PasswordChar = '*';
			this.textBoxOraDbaPassword.Size = new System.Drawing.Size(160, 20);
			this.textBoxOraDbaPassword.TabIndex = 11;
			this.textBoxOraDbaPassword.Text = "";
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
			// StepDb
			// 
			this.Controls.Add(this.comboBoxDB);
			this.Controls.Add(this.labelDB);
			this.Controls.Add(this.labelDescription);
			this.Controls.Add(this.groupBoxSQL);
			this.Controls.Add(this.groupBoxOra);
			this.Name = "StepDb";
			this.NextStep = "Step5";
			this.PreviousStep = "Step4";
			this.ValidateStep += new System.ComponentModel.CancelEventHandler(this.StepDb_ValidateStep);
			this.ShowStep += new System.EventHandler(this.StepDb_ShowStep);
			this.Controls.SetChildIndex(this.groupBoxOra, 0);
			this.Controls.SetChildIndex(this.groupBoxSQL, 0);
			this.Controls.SetChildIndex(this.labelDescription, 0);
			this.Controls.SetChildIndex(this.labelDB, 0);
			this.Controls.SetChildIndex(this.comboBoxDB, 0);
			this.Controls.SetChildIndex(this.Description, 0);
			this.groupBoxSQL.ResumeLayout(false);
			this.groupBoxOra.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
		/// <summary>
		/// Runs before the wizard leaves the page, and setting e.Cancel keeps the user here. For
		/// SQL Server, the database name is checked for forbidden characters first. Then a live
		/// connection test runs for either backend.
		/// </summary>
		private void StepDb_ValidateStep(object sender, System.ComponentModel.CancelEventArgs e)
		{
			if (IsSQL) 
			{
				// invalid character in database name check
				// /\:*?"<>|
				if (this.Database.IndexOfAny(RC.Consts.invalidFileChars.ToCharArray()) != -1)
				{
					// The message lists the disallowed characters so the user can see which ones
					// to remove.
					MessageBox.Show(RC.StepDb.InvalidCharInDatabaseName + "\r\n\r\n" + RC.Consts.invalidFileChars, RC.Globals.LansaRel, MessageBoxButtons.OK, MessageBoxIcon.Error);
					textBoxSQLDatabase.Focus();
					e.Cancel = true;
					return;
				}
			}
			Cursor.Current = Cursors.WaitCursor;
			try
			{
				// "MSDAORA" is the marker that makes MakeConnectionString use Oracle. If Open
				// throws, the assignment never happens, so connectionString keeps any earlier
				// value.
				connectionString = MakeConnectionString(this.Server, this.IsSQL ? this.Database : "MSDAORA", this.Username, this.Password, true);
				if (!IsSQL) 
				{
					// In Oracle mode, the connection uses the DBA account, and the user-name and
					// password fields are passed on as the account to use or create.
					connectionString += ";NewUsername=" + Database + ";NewPassword=" + textBoxOraUserPassword.Text;
					if (this.checkBoxOraCreate.Checked)
						connectionString += ";CreateUser=true";
				}
			}
			catch (Exception exc)
			{
				e.Cancel = true;
				MessageBox.Show(RC.StepDb.ConnectionFail + "\r\n\r\n" + exc.Message, RC.Globals.LansaRel, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		/// <summary>
		/// Enables Next only when server, database (the user name for Oracle) and username are all
		/// non-blank after trimming. The password may be empty.
		/// </summary>
		private void textChanged(object sender, System.EventArgs e)
		{
			if (this.Wizard != null) 
			{
				this.Wizard.NextEnabled = this.Server.Length != 0 && this.Database.Length != 0 && this.Username.Length != 0;
			}
		}
		/// <summary>
		/// The list is rebuilt on every open, and because the combo box is Sorted, entries from
		/// both sources end up interleaved alphabetically. EnumSQLServers may return null, so its
		/// result is checked before it is added.
		/// </summary>
		private void comboBoxSQLServer_DropDown(object sender, System.EventArgs e)
		{
			try
			{
				Cursor.Current = Cursors.WaitCursor;
				comboBoxSQLServer.Items.Clear();
				string[] servers = EnumSQLServers();
				if (servers != null)
					comboBoxSQLServer.Items.AddRange(servers);
				comboBoxSQLServer.Items.AddRange(EnumMSDEInstances());
				Cursor.Current = Cursors.Default;
			}
			catch (System.Exception exception)
			{
				MessageBox.Show(exception.Message, RC.Globals.LansaRel, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}
		/// <summary>
		/// On first display only, this clears the server and password that the constructor
		/// prefilled. If Step5 reports it need not show, Next is rerouted to Step7, and Step7's
		/// Previous is pointed back here. PageShowed keeps this rerouting from running again.
		/// </summary>
		private void StepDb_ShowStep(object sender, System.EventArgs e)
		{
			if (!this.PageShowed) 
			{
				this.comboBoxSQLServer.Text   = "";
				this.textBoxSQLPassword.Text = "";
				Step5 step5 = (Step5) Wizard.GetStep("Step5");
				if (!step5.PageMustShow) 
				{
					Step7 step7 = Wizard.GetStep("Step7") as Step7;
					this.NextStep = "Step7";
					step7.PreviousStep = "StepDb";
				}
				this.PageShowed = true;
			}
		}

		private void comboBoxDB_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			this.groupBoxSQL.Visible = IsSQL;
			this.groupBoxOra.Visible = !this.groupBoxSQL.Visible;
			// The properties now read the other group's boxes, so the Next button state is
			// re-evaluated.
			this.textChanged(this, e);
		}

		#region SQLDMO
		// ODBC constants/UPI declarations used for SQL server detection.
		const short SQL_HANDLE_ENV = 1;
		const short SQL_HANDLE_DBC = 2;
		const int SQL_ATTR_ODBC_VERSION = 200;
		const int SQL_OV_ODBC3 = 3;
		const short SQL_SUCCESS = 0;
		/// <summary>
		/// SQLBrowseConnect returns this code when it needs more attributes, and its output string
		/// then lists the choices, including the servers.
		/// </summary>
		const short SQL_NEED_DATA = 99;
		const short DEFAULT_RESULT_SIZE = 1024;
		const string SQL_DRIVER_STR = "DRIVER=SQL SERVER";
		[DllImport("odbc32.dll")]
		static extern short SQLAllocHandle(short hType,IntPtr inputHandle, out IntPtr outputHandle);
		[DllImport("odbc32.dll")]
		static extern short SQLSetEnvAttr(IntPtr henv, int attribute, IntPtr valuePtr, int strLength);
		[DllImport("odbc32.dll")]
		static extern short SQLFreeHandle(short hType, IntPtr handle);
		[DllImport("odbc32.dll", CharSet=CharSet.Ansi)]
		static extern short SQLBrowseConnect(IntPtr hconn, StringBuilder inString, short inStringLength, StringBuilder outString, short outStringLength, out short outLengthNeeded);
		#endregion

		#region Public Properties
		public bool IsSQL 
		{
			get 
			{
				return comboBoxDB.SelectedIndex == 0;
			}
		}
		public string Server 
		{
			get 
			{
				return IsSQL ? this.comboBoxSQLServer.Text.Trim() : this.textBoxOraServer.Text.Trim();
			}
		}
		/// <summary>
		/// In Oracle mode this is the name of the Oracle user to use or create, not a database.
		/// </summary>
		public string Database 
		{
			get 
			{
				return IsSQL ? this.textBoxSQLDatabase.Text.Trim() : this.textBoxOraUser.Text.Trim();
			}
		}
		/// <summary>
		/// In Oracle mode this is the DBA account that runs the test connection.
		/// </summary>
		public string Username 
		{
			get 
			{
				return IsSQL ? this.textBoxSQLUsername.Text.Trim(): this.textBoxOraDbaUser.Text.Trim();
			}
		}
		public string Password 
		{
			get 
			{
				// Unlike the other fields, the password is not trimmed, so leading and trailing
				// spaces are kept.
				return IsSQL ? this.textBoxSQLPassword.Text : this.textBoxOraDbaPassword.Text;
			}
		}
		/// <summary>
		/// A lazily built string is never tested against the server.
		/// </summary>
		public string ConnectionString 
		{
			get 
			{
				if (this.connectionString == null || this.connectionString.Length == 0)
					this.connectionString = MakeConnectionString(this.Server, this.IsSQL ? this.Database : "MSDAORA", this.Username, this.Password, false);
				return this.connectionString;
			}
		}
		#endregion

		#region Private Methods
		/// <summary>
		/// Example: server "HOST\INST", database "FS_HOST", user "sa", password "pw" is tested with
		/// "Data Source=HOST\INST;User ID=sa;Password=pw;". It then returns "Provider=SQLOLEDB;Data
		/// Source=HOST\INST;User ID=sa;Password=pw;Initial Catalog=FS_HOST;". The test string names
		/// no database, so the test checks only the server and the credentials.
		/// </summary>
		private string MakeConnectionString(string server, string database, string username, string password, bool test)
		{
			string s;
			bool IsOracle = (database == "MSDAORA");
			s = string.Format("Data Source={0};User ID={1};Password={2};", server, username, password);
			if (test) 
			{
				IDbConnection conn;
				if (IsOracle) 
				{
					conn = new System.Data.OracleClient.OracleConnection(s);
				}
				else 
				{
					conn = new SqlConnection(s);
				}
				// A failed Open throws to the caller. StepDb_ValidateStep turns that into a
				// cancelled step with the driver's message.
				conn.Open();
				conn.Close();
			}
			// The provider and the catalog are added only after the test, since the test uses the
			// native client connection classes rather than OLE DB.
			s = string.Format("Provider={0};{1}", IsOracle ? "ORAOLEDB.ORACLE.1" : "SQLOLEDB", s);
			if (!IsOracle) 
			{
				s += string.Format("Initial Catalog={0};", database);
			}
			return s;
		}
		/// <summary>
		/// Loads the connection string of an existing install. The registry PID value is used
		/// first. If that value is missing or empty, the code falls back to the first row of the
		/// first table in the XML config file under the install Path.
		/// </summary>
		public void UpgradeMode()
		{
			string pidConnectionString = "";
			string installPath = "";
			RegistryKey RegKey = Registry.LocalMachine.OpenSubKey("SOFTWARE\\TORTEZA\\LansaRel\\InstallRoot");
			if(RegKey != null)
			{
				object val = RegKey.GetValue("PID");
				if (val != null)
				{ 
					pidConnectionString = val.ToString();
				}
				else
				{
					LansaRelLog.Log("value was not set.");
				}

				object val2 = RegKey.GetValue("Path");
				if (val2  != null)
				{
					installPath = val2.ToString();
				}
				RegKey.Close();
			}
			else
			{
				LansaRelLog.Log("Registery key can not found!");
			}
			// A non-empty registry value wins, and the config file is not read.
			if (pidConnectionString.Length != 0)
			{
				connectionString = pidConnectionString;
				return;
			}
			try 
			{
				System.Data.DataSet cfgds = new System.Data.DataSet();
				// If the key or Path is missing, installPath stays empty and this reads from the
				// root-relative "\Config". Any read failure leaves connectionString unchanged.
				cfgds.ReadXml(installPath + "\\Config\\Instance.config");
				connectionString = cfgds.Tables[0].Rows[0]["ConnectionString"].ToString();
			}
			catch
			{
			}
		}

		/// <summary>
		/// Uses ODBC API to enumerate SQL servers available on network.
		/// </summary>
		/// <returns>Collection of available SQL servers.</returns>
		private string[] EnumSQLServers() 
		{
			// Returns null when any ODBC call fails or no list is found. Example output
			// "SERVER:Server={SRV1,SRV2};UID:..." gives start just after "{" and a length of 9,
			// producing ["SRV1","SRV2"].
			string[] servers = null;
			string result = string.Empty;
			IntPtr henv = System.IntPtr.Zero;
			IntPtr hconn = System.IntPtr.Zero;
			StringBuilder inString = new StringBuilder(SQL_DRIVER_STR);
			StringBuilder outString = new StringBuilder(DEFAULT_RESULT_SIZE);
			short inStringLength = (short) inString.Length;
			short outLengthNeeded = 0;
			try
			{
				if (SQLAllocHandle(SQL_HANDLE_ENV, henv, out henv) == SQL_SUCCESS && 
					SQLSetEnvAttr(henv, SQL_ATTR_ODBC_VERSION, (System.IntPtr)SQL_OV_ODBC3, 0) == SQL_SUCCESS && 
					SQLAllocHandle(SQL_HANDLE_DBC, henv, out hconn) == SQL_SUCCESS && 
					SQL_NEED_DATA == SQLBrowseConnect(hconn, inString, inStringLength, outString, DEFAULT_RESULT_SIZE, out outLengthNeeded))
				{
					// If the 1024-character buffer was too small, the buffer is enlarged to the
					// reported size and the browse runs again.
					if (DEFAULT_RESULT_SIZE < outLengthNeeded)
					{
						outString.Capacity = outLengthNeeded;
						if (SQL_NEED_DATA != SQLBrowseConnect(hconn, inString, inStringLength, outString, outLengthNeeded, out outLengthNeeded))
						{
							throw new ApplicationException("Unabled to aquire SQL Servers from ODBC driver.");
						}
					}
					result = outString.ToString();
					int start = result.IndexOf("{") + 1;
					int end = result.IndexOf("}") - start;
					// start > 0 means a "{" was found, because IndexOf returns -1 and adding 1
					// gives 0. end > 0 needs a "}" after it with at least one character between
					// them.
					if (start > 0 && end > 0)
						result =result.Substring(start, end);
					else
						result = string.Empty;
				}
			}
			catch
			{
				result = string.Empty;
			}
			finally
			{
				// The connection handle is freed before the environment it was allocated from.
				if (hconn != System.IntPtr.Zero)
					SQLFreeHandle(SQL_HANDLE_DBC, hconn);
				if (henv != System.IntPtr.Zero)
					SQLFreeHandle(SQL_HANDLE_ENV, henv);
			}
			if(result.Length > 0)
			{
				servers = result.Split(',');
			}
			return servers;
		}
		/// <summary>
		/// Example: instances A and B on machine HOST build "HOST\A\nHOST\B\n", which gives
		/// ["HOST\A","HOST\B"]. With no instances, or on any exception, the result is a single
		/// empty string.
		/// </summary>
		public string[] EnumMSDEInstances()
		{
			string buf = "";
			try 
			{
				RegistryKey rk = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\Microsoft SQL Server");
				if(rk != null) 
				{
					Object o = rk.GetValue("InstalledInstances");
					if (o != null)
					{ 
						for(int i = 0; i < ((Array)o).Length; i++)
						{
							buf += System.Environment.MachineName + @"\" + ((Array)o).GetValue(i) + "\n";
						}
					}
					rk.Close();
				}
			}
			catch{}
			return buf.Trim('\n').Split('\n');
		}
		#endregion
	}
}
