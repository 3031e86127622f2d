/*
 * Shows a modal dialog that collects credentials for a network path, which the caller passes in
 * through NetPath. On OK, the account must first resolve to a SID through LookupAccountName on
 * this machine. It then connects to the share root with WNetAddConnection2 and checks that the
 * target directory can be created or written to. Any failure shows a message box and resets
 * DialogResult so the dialog stays open. The caller reads Success afterwards.
 */
using System;
using System.Drawing;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Management;
using System.Security.Principal;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace FileSepherSetup
{

	public class PathNetworkPassword : System.Windows.Forms.Form
	{
	    #region Native Default internal class NETRESOURCE
		/// <summary>
		/// Sequential layout keeps the field order the native network-resource structure expects.
		/// It is a class, so it is passed by reference, and its strings are marshaled as ANSI to
		/// match the entry points below.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		public class NETRESOURCE
		{
			public int dwScope;
			public int dwType;
			public int dwDisplayType;
			public int dwUsage;		
			public string LocalName;	
			public string RemoteName;
			public string Comment;
			public string Provider;
		}
		[DllImport("mpr.dll",EntryPoint="WNetAddConnection2",CharSet=CharSet.Ansi)]
		public static extern int WNetAddConnection2(NETRESOURCE netResource,string password,string Username,int Flag);
		[DllImport("mpr.dll",EntryPoint="WNetCancelConnection2",CharSet=CharSet.Ansi)]
		public static extern int WNetCancelConnection2(string lpName,int dwFlags,int fForce);
		#endregion
        #region Path
        public string UserName
        {
            get
            {
                int pos = this.TextBoxUserName.Text.IndexOf(@"\");
                if (pos == -1)
                {
                    //检查是否是UPN格式
                    Regex reg = new Regex(UserNameDomainExp);
                    if (!reg.IsMatch(this.TextBoxUserName.Text))
                    {
                        this.TextBoxUserName.Text = System.Environment.UserDomainName + @"\" + this.TextBoxUserName.Text;
                    }
                }
                return this.TextBoxUserName.Text;
            }
            set
            {
                this.TextBoxUserName.Text = value;
            }

        }

        public string Password
        {
            get
            {
                return this.TextBoxPassword.Text;
            }
            set
            {
                this.TextBoxPassword.Text = value;
            }
        }
        #region CREDUI API Code to support Network IP Address Resource Logon
	    [DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Auto)]
        static extern bool LookupAccountName(string ServerName, string AccountName, IntPtr sidPtr, ref int cbSid, System.Text.StringBuilder DomainName, ref int cbDomainName, out int use);
		[DllImport("advapi32.dll", SetLastError = true, CharSet = CharSet.Auto)]
		static extern bool ConvertSidToStringSid(IntPtr psid, ref IntPtr pstr);

        public PathNetworkPassword()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
            this.InitializeText();
		}
        private void InitializeText()
        {
            this.Text = RC.PathNetworkPassword.Title;
            this.labelContact.Text = RC.PathNetworkPassword.ContactAs;
            this.labelDesc1.Text = RC.PathNetworkPassword.Desc1;
            this.labelPassword.Text = RC.PathNetworkPassword.Password;
            this.OkBtn.Text = RC.PathNetworkPassword.OK;
            this.CancelBtn.Text = RC.PathNetworkPassword.Cancel;
        }
        public string NetPath
        {
            set
            {
                this.labelDomain.Text = value;
            }
        }
        /// <summary>
        /// Logon compares the WNetAddConnection2 result only against NERR_Success (0).
        /// </summary>
        public enum NET_API_ERR : uint
        {
            NERR_Success = 0,
            NERR_BASE = 2100,
            NERR_InvalidComputer = 2351,
            NERR_UserNotFound = 2221,
            ERROR_ACCESS_DENIED = 5,
            ERROR_MORE_DATA = 234,
            ERROR_INSUFFICIENT_BUFFER = 122,
            ERROR_PRIVILEGE_NOT_HELD = 1314,
        }
        const string UserNameDomainExp = @"^[a-zA-Z][\w\.-]*[a-zA-Z0-9]*@[a-zA-Z0-9][\w\.-]*[a-zA-Z0-9]*$";
        /// <summary>
        /// Returns true only when GetGlobalID yields a non-empty SID string. Every exception,
        /// including an invalid account, is shown to the user and becomes false, so callers need no
        /// try block.
        /// </summary>
        private bool IsLocalUser(string iusername)
        {
            try
            {
                string uname = this.GetGlobalID(iusername);
                if (uname == "")
                {
                        return false;


				}
				else
					return true;
			}
			catch(Exception ex)
			{
                MessageBox.Show(ex.Message, RC.Globals.LansaRel,MessageBoxButtons.OK,MessageBoxIcon.Error);
				return false;
			}
		}
		#endregion
		#endregion
		#region Code to get RID of user and domain user belongs
		//获取用户SID的相关函数，和验证、连接路径无关
		private string GetGlobalID(string name)
		{
			// dname holds the domain the account must resolve to. For "CORP\bob" it is "CORP". For
			// a UPN it is the text after '@', and the domain comparison below is skipped.
			string dname=System.Environment.UserDomainName;
			bool isUpn = false;
			int pos = name.IndexOf(@"\");
			if(pos == -1)
			{
				//检查name是否是userPrincipalName,全局识别名为以@结尾的格式，域名为@后同等字符串
				Regex reg = new Regex(UserNameDomainExp);
				if(reg.IsMatch(name))
				{
					int pos1 = name.IndexOf("@");
					dname = name.Substring(pos1+1,name.Length -pos1 - 1);
					isUpn = true;
				}
				else
				{
                    dname = System.Environment.UserDomainName + @"\" + name;
				}
			}
			else
			{
				dname = name.Substring(0,pos);
			}
			
			// LookupAccountName is called twice. The first call passes null buffers so that it
			// fills cbSid and cbDomainName with the required sizes, and it is expected to fail.
			// Only one specific error code from that first call is turned into the invalid-account
			// exception.
			int cbSid       = 0;
			int cbDomainName = 0;
			int use;
			bool Ret;
			IntPtr sidBuffer  = IntPtr.Zero;
            IntPtr stringSidPtr = IntPtr.Zero;

			try
			{
                string computer = System.Environment.MachineName;//查看文件所在的且域用户登录的机器
                Ret = LookupAccountName(computer, name, IntPtr.Zero, ref cbSid, null, ref cbDomainName, out use);
                if (!Ret)
				{
					int lastErr = Marshal.GetLastWin32Error();
					if(lastErr == 1332)
					{
                        throw new Exception(RC.PathNetworkPassword.InvalidAccount);
					}
				}
				// The SID buffer is unmanaged memory sized from the first call. It is freed on
				// both the success path and the catch path.
				sidBuffer         = Marshal.AllocHGlobal(cbSid);
                StringBuilder domainName = new StringBuilder(cbDomainName);
                Ret = LookupAccountName(computer, name, sidBuffer, ref cbSid, domainName, ref cbDomainName, out use);
                if (!Ret)
				{
					int lastErr = Marshal.GetLastWin32Error();
					if(lastErr != 0)
					{
                        throw new Exception(RC.PathNetworkPassword.InvalidAccount);
					}
				}
                else
				{
					// The domain comparison ignores case. A name typed as "OTHER\bob" that
					// resolves under domain CORP is rejected even though the account exists.
					if(!isUpn && dname.ToLower() != domainName.ToString().ToLower())
					{
                        throw new Exception(RC.PathNetworkPassword.InvalidAccount);
					}
				}
				byte[] sidData = new byte[cbSid];
				Marshal.Copy(sidBuffer,sidData,0,cbSid);
				// ConvertSidToStringSid returns a pointer to native text in the "S-1-..." form. It
				// is copied into a managed string before the pointer is released.
				Ret = ConvertSidToStringSid(sidBuffer, ref stringSidPtr);
				string sid = Marshal.PtrToStringAuto(stringSidPtr);
                Marshal.FreeHGlobal(sidBuffer);
                Marshal.FreeHGlobal(stringSidPtr);

				return sid;
			}
			catch (Exception e)
			{
				Marshal.FreeHGlobal(sidBuffer);
				Marshal.FreeHGlobal(stringSidPtr);
                // The exception is rewrapped with the same message, so IsLocalUser shows the user
                // the text produced here.
                throw new Exception(e.Message, e);
			}
		}
		#endregion
		#region Windows Form Designer generated code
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
		#region Control
		public System.Windows.Forms.Label labelDomain;
		private System.Windows.Forms.Label labelPassword;
		private System.Windows.Forms.Label labelContact;
		private System.Windows.Forms.Label labelDesc1;
		private System.Windows.Forms.Button CancelBtn;
		private System.Windows.Forms.Button OkBtn;
        
        public System.Windows.Forms.TextBox TextBoxPassword;
        public System.Windows.Forms.TextBox TextBoxUserName;
        #endregion
        /// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
        #region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.labelDomain = new System.Windows.Forms.Label();
			this.labelPassword = new System.Windows.Forms.Label();
			this.labelContact = new System.Windows.Forms.Label();
			this.labelDesc1 = new System.Windows.Forms.Label();
			this.CancelBtn = new System.Windows.Forms.Button();
			this.OkBtn = new System.Windows.Forms.Button();
			this.TextBoxPassword = new System.Windows.Forms.TextBox();
			this.TextBoxUserName = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// labelDomain
			// 
			this.labelDomain.Location = new System.Drawing.Point(48, 33);
			this.labelDomain.Name = "labelDomain";
			this.labelDomain.Size = new System.Drawing.Size(280, 15);
			this.labelDomain.TabIndex = 20;
			this.labelDomain.Text = "labelDomain";
			// 
			// labelPassword
			// 
			this.labelPassword.Location = new System.Drawing.Point(32, 93);
			this.labelPassword.Name = "labelPassword";
			this.labelPassword.Size = new System.Drawing.Size(80, 23);
			this.labelPassword.TabIndex = 18;
			this.labelPassword.Text = "Password:";
			// 
			// labelContact
			// 
			this.labelContact.Location = new System.Drawing.Point(32, 59);
			this.labelContact.Name = "labelContact";
			this.labelContact.Size = new System.Drawing.Size(80, 23);
			this.labelContact.TabIndex = 17;
			this.labelContact.Text = "Contact as:";
			// 
			// labelDesc1
			// 
			this.labelDesc1.Location = new System.Drawing.Point(30, 9);
			this.labelDesc1.Name = "labelDesc1";
			this.labelDesc1.Size = new System.Drawing.Size(290, 23);
			this.labelDesc1.TabIndex = 19;
			this.labelDesc1.Text = "Please enter an account that  have access to:";
			// 
			// CancelBtn
			// 
			this.CancelBtn.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.CancelBtn.Location = new System.Drawing.Point(344, 40);
			this.CancelBtn.Name = "CancelBtn";
			this.CancelBtn.TabIndex = 16;
			this.CancelBtn.Text = "Cancel";
			// 
			// OkBtn
			// 
			this.OkBtn.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.OkBtn.Enabled = false;
			this.OkBtn.Location = new System.Drawing.Point(344, 8);
			this.OkBtn.Name = "OkBtn";
			this.OkBtn.TabIndex = 15;
			this.OkBtn.Text = "OK";
			this.OkBtn.Click += new System.EventHandler(this.OkBtn_Click);
			// 
			// TextBoxPassword
			// 
			this.TextBoxPassword.Location = new System.Drawing.Point(128, 93);
			this.TextBoxPassword.MaxLength = 255;
			this.TextBoxPassword.Name = "TextBoxPassword";
			this.TextBoxPassword.PasswordChar = '*';
			this.TextBoxPassword.Size = new System.Drawing.Size(200, 20);
			this.TextBoxPassword.TabIndex = 14;
			this.TextBoxPassword.Text = "";
			// 
			// TextBoxUserName
			// 
			this.TextBoxUserName.Location = new System.Drawing.Point(128, 59);
			this.TextBoxUserName.MaxLength = 255;
			this.TextBoxUserName.Name = "TextBoxUserName";
			this.TextBoxUserName.Size = new System.Drawing.Size(200, 20);
			this.TextBoxUserName.TabIndex = 13;
			this.TextBoxUserName.Text = "";
			this.TextBoxUserName.TextChanged += new System.EventHandler(this.TextBoxUserName_TextChanged);
			// 
			// PathNetworkPassword
			// 
			this.AcceptButton = this.OkBtn;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.CancelBtn;
			this.ClientSize = new System.Drawing.Size(424, 127);
			this.Controls.Add(this.labelPassword);
			this.Controls.Add(this.labelContact);
			this.Controls.Add(this.TextBoxPassword);
			this.Controls.Add(this.TextBoxUserName);
			this.Controls.Add(this.labelDomain);
			this.Controls.Add(this.labelDesc1);
			this.Controls.Add(this.CancelBtn);
			this.Controls.Add(this.OkBtn);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "PathNetworkPassword";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Enter Network Password";
			this.ResumeLayout(false);

		}
		#endregion
		#endregion
		#region Event Handler
		/// <summary>
		/// OkBtn carries DialogResult.OK and would close the form on its own. Setting DialogResult
		/// to None when nothing succeeded keeps the dialog open so the user can retry. Once
		/// bsuccess is true it is never reset.
		/// </summary>
		private void OkBtn_Click(object sender, System.EventArgs e)
		{
			this.Cursor = Cursors.WaitCursor;
            // The && short-circuits, so Logon runs only after the account resolves. The first
            // UserName read may add the domain prefix, and both calls then see the same name.
            if (this.IsLocalUser(this.UserName) && Logon(this.labelDomain.Text, this.UserName, this.Password))
			{

					this.bsuccess = true;
			}

			this.Cursor = Cursors.Default;
			if(!bsuccess)
			{
				this.DialogResult = DialogResult.None;
			}
		}
        //当且仅当用户名合法后激活OK按钮
        private void TextBoxUserName_TextChanged(object sender, System.EventArgs e)
        {
            // OK is enabled only while the user name has non-whitespace text.
            this.OkBtn.Enabled = this.TextBoxUserName.Text.Trim() != "";
        }
		#endregion
		private bool bsuccess = false;
        public bool Success
        {
            get
            {
                return bsuccess;
            }
        }
		/// <summary>
		/// Derives the share root from the path. For "\\srv\share\app",
		/// GetParent("\\srv\share\app\") returns "\\srv\share\app" itself, and its Root.Name is
		/// "\\srv\share". So ipPath is empty and logPath is "\\srv\share".
		/// </summary>
		private bool Logon(string UNCPath, string UserName, string Password)
		{
			try
			{
                DirectoryInfo dirParentInfo = Directory.GetParent(UNCPath + "\\");
                DirectoryInfo dirInfo = dirParentInfo.Root;
                //查看ip地址为服务器地址并连接
                string ipPath = UNCPath.Substring(0, UNCPath.IndexOf(dirInfo.Name));
                string logPath = ipPath + dirInfo.Name;
                // Drops any existing connection to that root without forcing it, so the new
                // credentials take effect. The result is ignored.
                WNetCancelConnection2(logPath, 1, 0);

				PathNetworkPassword.NETRESOURCE loNetRes = new PathNetworkPassword.NETRESOURCE();
				loNetRes.dwScope		 = 2;//0x00000002 RESOURCE_GLOBALNET
				loNetRes.dwType		 = 1;//0x00000001 RESOURCETYPE_DISK
                loNetRes.dwDisplayType = 3;//0x00000003 RESOURCE_DISPLAYTYPE_SHARE
                loNetRes.dwUsage = 1;//0x00000001 RESOURCEUSAGE_CONNECTABLE
                loNetRes.RemoteName = logPath;
				loNetRes.Provider   = null;

                // A nonzero result is raised as a Win32Exception so that its system message
                // reaches the message box below.
                int ret = WNetAddConnection2(loNetRes, Password, UserName, 0);
                if (ret == (int)NET_API_ERR.NERR_Success)
				{
					//check whether direcotry exists
                    if (!dirParentInfo.Exists)
					{
						//create directory
                        dirParentInfo.Create();
					}
					else
					{
						try
						{
							//检查访问权限
							//create directory
                            dirParentInfo.CreateSubdirectory("$Install");                            
						}
						catch (Exception exce)
						{
							//检查访问权限
							throw new Exception(exce.Message.Replace("$Install",dirParentInfo.FullName));
						}
						try
						{
							//delete directory
                            Directory.Delete(dirParentInfo.FullName + "\\$Install");
						}
						catch
						{
						}
					}
					return true;
				}
                throw new System.ComponentModel.Win32Exception(ret);
				 
			}
			catch (Exception exc)
			{
                // Every failure in connecting, creating or probing ends here: the message is shown
                // and Logon returns false.
                MessageBox.Show(exc.Message, RC.Globals.LansaRel, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
			return false;
		}
	}
}
