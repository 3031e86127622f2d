/*
 * Collects the database settings for a new space, either SQL Server or Oracle, through two
 * overlapping group boxes. The combo box index picks which controls back the Server, Database,
 * Username and Password properties. Every relevant text change re-evaluates whether Next is
 * enabled. On validation, the step checks the SQL database name, builds a connection string from
 * those properties plus Oracle-only options, and stores it in the wizard's ConnectionString; any
 * exception cancels the step.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using LansaRel.Controls;
using LansaRel.Core;
using LansaRel.Win32;

namespace LansaRel.Explorer.SpaceWizard
{
    /// <summary>
    /// Step 3.
    /// </summary>
    public class Step3 : BaseStep
    {
        #region Controls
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
        private System.ComponentModel.Container components = null;
        #endregion
      
        /// <summary>
        /// True when the first combo entry is selected; the constructor adds MsSql first, so index
        /// 0 means SQL Server and index 1 means Oracle.
        /// </summary>
        public bool IsSQL
        {
            get
            {
                return (comboBoxDB.SelectedIndex == 0);
            }
        }
        public string Server
        {
            get
            {
                if (IsSQL == false)
                {
                    return textBoxOraServer.Text.Trim();
				}
                else
                {
                    return comboBoxSQLServer.Text.Trim();
                }
            }
        }
        /// <summary>
        /// For Oracle this returns the Oracle user name box, which the Step3 constructor limits to
        /// 30 characters and Step3_ValidateStep also sends as NewUsername.
        /// </summary>
        public string Database
        {
            get
            {
                if (IsSQL == false)
                {
                    return textBoxOraUser.Text.Trim();
                }
                else
                {
                    return textBoxSQLDatabase.Text.Trim();
                }
            }
        }  
        /// <summary>
        /// For Oracle this is the DBA account used to connect, not the user being created.
        /// </summary>
        public string Username
        {
            get
            {
                if (IsSQL == false)
                {
                    return textBoxOraDbaUser.Text.Trim();
                }
                else
                {
                    return textBoxSQLUsername.Text.Trim();
                }
            }
        }     
        /// <summary>
        /// Unlike the other properties, the password is returned untrimmed, so leading or trailing
        /// spaces are kept.
        /// </summary>
        public string Password
        {
            get
            {
                if (IsSQL == false)
                {
                    return textBoxOraDbaPassword.Text;
                }
                else
                {
                    return textBoxSQLPassword.Text;
                }
            }
        }
        
        public Step3()
        {
            InitializeComponent();

            // Localize
            StepTitle = RC.SpaceWizard.Step3.Title;
            labelDescription.Text = RC.SpaceWizard.Step3.Description;
            labelDB.Text = RC.SpaceWizard.Step3.DatabaseServer;
            
            comboBoxDB.Items.Add(eEnums.Get(Core.eDatabaseType.MsSql));
            comboBoxDB.Items.Add(eEnums.Get(Core.eDatabaseType.Oracle));
            // Setting the index raises comboBoxDB_SelectedIndexChanged, which picks the visible
            // group box; the Wizard null check in textChanged covers this call.
            comboBoxDB.SelectedIndex = 0;

            groupBoxSQL.Text = RC.SpaceWizard.Step3.SQLConfiguration;
            groupBoxOra.Text = RC.SpaceWizard.Step3.OracleConfiguration;

            labelSQLServer.Text = RC.SpaceWizard.Step3.SQLServer;
            labelSQLDatabase.Text = RC.SpaceWizard.Step3.SQLDatabase;
            labelSQLAuthentication.Text = RC.SpaceWizard.Step3.SQLAuthentication;
            labelSQLUserName.Text = RC.SpaceWizard.Step3.SQLUserName;
            labelSQLPassword.Text = RC.SpaceWizard.Step3.SQLPassword;

            labelOraServer.Text = RC.SpaceWizard.Step3.OraServer;
            labelOraUser.Text = RC.SpaceWizard.Step3.OraUser;
            labelOraUserPassword.Text = RC.SpaceWizard.Step3.OraUserPassword;
            checkBoxOraCreate.Text = RC.SpaceWizard.Step3.OraCreateUser;
            labelOraDba.Text = RC.SpaceWizard.Step3.OraDba;
            labelOraDbaUser.Text = RC.SpaceWizard.Step3.OraDbaUser;
            labelOraDbaPassword.Text = RC.SpaceWizard.Step3.OraDbaPassword;

            textBoxOraUser.MaxLength = 30; // "Maximum length of names is 30 bytes."
            textBoxSQLDatabase.MaxLength = 128; // Max 128 Characters.
        }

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

		#region Code generēe par le Concepteur de composants
		/// <summary>
		/// Mķthode requise pour la prise en charge du concepteur - ne modifiez pas
		/// le contenu de cette mķthode avec l'éditeur de code.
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
			this.Description.Name = "Description";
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
			this.labelSQLAuthentication.TabIndex = 0;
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
			// Step3
			// 
			this.Controls.Add(this.comboBoxDB);
			this.Controls.Add(this.labelDB);
			this.Controls.Add(this.labelDescription);
			this.Controls.Add(this.groupBoxSQL);
			this.Controls.Add(this.groupBoxOra);
			this.Name = "Step3";
			this.NextStep = "Step4";
			this.PreviousStep = "Step2";
			this.Size = new System.Drawing.Size(472, 232);
			this.ValidateStep += new System.ComponentModel.CancelEventHandler(this.Step3_ValidateStep);
			this.ShowStep += new LansaRel.Controls.ShowStepEventHandler(this.Step3_ShowStep);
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
		
		#region Step validate
        /// <summary>
        /// Ordering matters: the SQL name check runs before anything is built. Both Database and
        /// the proposed default name are trimmed, so only the listed characters are rejected; for
        /// example "FS_PC1_a/b" fails on '/'.
        /// </summary>
        private void Step3_ValidateStep(object sender, CancelEventArgs e)
        {
            if (IsSQL)
            {
                 if (Database.IndexOfAny("\\/:*?\"<>|".ToCharArray()) != -1)
                 {
                     MessageBox.Show(RC.SpaceWizard.Step3.InvalidCharInDatabaseName + "\r\n\r\n\\/:*?\"<>|", RC.MainLayout.LansaRel, MessageBoxButtons.OK, MessageBoxIcon.Stop);
                     textBoxSQLDatabase.Focus();
                     e.Cancel = true;
                     return;
                 }
            }
            // Default SQL or ORacle
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
            try
            {
                // Test Connection.
				string connectString = Core.Configuration.TestConnectionString(Server, IsSQL ? Database : "MSDAORA", Username, Password);
				
				if (IsSQL == false)
				{
                    // Oracle - Create Database + create User
                    connectString += ";NewUsername=" + Database + ";NewPassword=" + textBoxOraUserPassword.Text;
                    // With the box checked, ";CreateUser=true" is appended. A full Oracle string
                    // therefore ends in "...;NewUsername=X;NewPassword=Y;CreateUser=true".
                    if (checkBoxOraCreate.Checked)
                    {
                        connectString += ";CreateUser=true";
                    }
                }

                // Store the connection string in Wizard
				((Wizard)Wizard).ConnectionString = connectString;
            }
            catch (Exception ex)
            {
                // Cancelling keeps the wizard on this step, and ConnectionString is left as it
                // was.
                e.Cancel = true;
                ExceptionWrapper.Show(ex, null, RC.SpaceWizard.Step3.ConnectionFail);
            }
        }
		#endregion
		#region Handlers
        private void textChanged(object sender, System.EventArgs e)
        {
            if (Wizard != null)
            {
                // The password may be empty, but Server, Database and Username must each be
                // non-empty after trimming; these read the controls of whichever database type is
                // selected.
                Wizard.NextEnabled = (Server.Length != 0 && Database.Length != 0 && Username.Length != 0);
            }
        }

        private void comboBoxSQLServer_DropDown(object sender, EventArgs e)
        {
            try
            {
                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;
                comboBoxSQLServer.Items.Clear();
                // The list is cleared and rebuilt from both enumerations on every drop-down, so
                // repeated opens do not duplicate entries. Sorted merges the two sources
                // alphabetically.
                comboBoxSQLServer.Items.AddRange(Win32.ODBC.Helper.EnumSQLServers());
                comboBoxSQLServer.Items.AddRange(Win32.ODBC.Helper.EnumMSDEInstances());

                System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message, RC.MainLayout.LansaRel, MessageBoxButtons.OK, MessageBoxIcon.Stop);
            }
        }

        private void Step3_ShowStep(object sender, LansaRel.Controls.ShowStepEventArgs e)
        {
            if (e.Direction == BaseWizard.StepDirection.Forward)
            {
                // Both name boxes get the same default, e.g. machine PC1 and space Docs give
                // "FS_PC1_Docs", so switching database type keeps a proposed name. This happens on
                // forward entry only.
                textBoxSQLDatabase.Text = textBoxOraUser.Text = "FS_" + System.Environment.MachineName + "_" + ((Wizard)Wizard).SpaceName;
            }            
        }

        private void comboBoxDB_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            groupBoxSQL.Visible = this.IsSQL;
            // The two group boxes share the same location and size, so exactly one is shown. Next
            // is then recomputed because the backing controls have changed.
            groupBoxOra.Visible = !(groupBoxSQL.Visible);
            textChanged(this, e);
        }
		#endregion
	}
}
