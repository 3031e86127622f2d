/*
 * Lets the user pick, for one Outlook folder, which of three actions apply to it: sending whole
 * messages to message spaces, sending attachments to attachment spaces, and deleting processed
 * items. The embedded criteria editor holds the parameters for each action. State lives in the
 * current user's registry under the folder's key. InitializeFolder reads it into the checked list
 * and the editor, ApplyChanges writes the editor's contents back, and Run carries the actions out
 * at once over the items already in the folder. Action row i stands for criteria Id i, and the
 * check handlers are detached while the control is refilled.
 */
namespace LansaRel.MSOutlook
{
	using System;
	using System.Drawing;
	using System.Collections;
	using System.ComponentModel;
	using System.Windows.Forms;

	using Microsoft.Win32;
	using Microsoft.Office.Interop.Outlook;
	using Outlook = Microsoft.Office.Interop.Outlook;
	using Redemption;
	using LansaRel;	
	using LansaRel.Explorer;
	using LansaRel.Controls;

	public class CriteriaControlEx : UserControl
	{
		private CriteriaControl criteriaControl;
		private CheckedListBox2 actionsListBox;
		private System.Windows.Forms.Panel panelContainer;
		private System.Windows.Forms.Label lblActions;
		private System.Windows.Forms.Label lblCriterias;

		private System.ComponentModel.Container components = null;

		public event EventHandler ValueChanged;

		/// <summary>
		/// Outlook entry ID of the edited folder; it names the folder's registry subkey and is
		/// passed to GetFolderFromID in Run. While it is null, nothing is loaded.
		/// </summary>
		public string folderID;

		bool changed = false;

		/// <summary>
		/// Returns the space list kept in the Tag of the first criteria item with Id 0, or null
		/// when the message action is not checked.
		/// </summary>
		public ArrayList MessageSpaces
		{
			get
			{
				foreach (Criteria.CriteriaItem msc in criteriaControl.Criterias)
				{
					if (msc.Id == 0)
						return (ArrayList) msc.Tag;
				}

				return null;
			}
		}

		public ArrayList AttachmentSpaces
		{
			get
			{
				foreach (Criteria.CriteriaItem msc in criteriaControl.Criterias)
				{
					if (msc.Id == 1)
						return (ArrayList) msc.Tag;
				}

				return null;
			}
		}

		/// <summary>
		/// True when any criteria item with Id 2 exists; that item carries no data of its own.
		/// </summary>
		public bool DeleteOption
		{
			get
			{
				foreach (Criteria.CriteriaItem msc in criteriaControl.Criterias)
				{
					if (msc.Id == 2)
						return true;
				}

				return false;
			}
		}
		
		public bool Changed
		{
			get
			{
				return changed;
			}
			set
			{
				changed = value;

				// Only setting the flag to true raises ValueChanged, so clearing it does not
				// signal listeners.
				if ((ValueChanged != null) && changed)
				{
					ValueChanged(this, new EventArgs());
				}
			}
		}
		
		public bool HasUnAssignedCriteria
		{
			get
			{
				return criteriaControl.HasUnAssignedCriteria;
			}
		}
		
		public bool HasCriteria
		{
			get
			{
				return (criteriaControl.Criterias.Count > 0);
			}
		}

		private void InitiateText()
		{
			this.Text = RC.FolderOption.Title;

			this.lblActions.Text = RC.FolderOption.Actions;
			this.lblCriterias.Text = RC.FolderOption.Description;			
		}
		
		
		public CriteriaControlEx()
		{
			// This call is required by the Windows Form Designer.
			InitializeComponent();

			InitiateText();
		}

		/// <summary>
		/// Rebuilds the control for another folder from what the registry holds for it.
		/// </summary>
		public void InitializeFolder(string folderid)
		{
			folderID = folderid;

			actionsListBox.Items.Clear();
			criteriaControl.Clear();

			// Handlers come off before the rows are rebuilt so SetItemChecked in the private
			// overload cannot fire ItemCheck and add each criteria a second time; the private
			// overload attaches them again at its end.
			actionsListBox.ItemCheck -= new ItemCheckEventHandler(actionsListBox_ItemCheck);
			criteriaControl.Change -= new CriteriaControl.OnChange(criteriaControl_Change);

			InitializeFolder();
		}

		/// <summary>
		/// Like the one-argument overload, but fills from the given lists and flag instead of the
		/// registry.
		/// </summary>
		public void InitializeFolder(string folderid, ArrayList msglist, ArrayList attlist, bool deleteoption)
		{
			folderID = folderid;

			actionsListBox.Items.Clear();
			criteriaControl.Clear();

			actionsListBox.ItemCheck -= new ItemCheckEventHandler(actionsListBox_ItemCheck);
			criteriaControl.Change -= new CriteriaControl.OnChange(criteriaControl_Change);

			InitializeFolder(msglist, attlist, deleteoption);
		}

		/// <summary>
		/// Each subkey of the folder key is one space, and a leading "." marks an attachment space.
		/// For example, subkeys ".A~B" and "C" give attlist ["A\B"] and msglist ["C"] after
		/// GetSpaces and GetSpace.
		/// </summary>
		public void InitializeFolder()
		{
			bool deleteoption = false;

			ArrayList msglist = new ArrayList();
			ArrayList attlist = new ArrayList();

			string[] spaces = GetSpaces();
			if (spaces != null)
			{
				for (int i=0; i<spaces.Length; i++)
				{
					if (spaces[i].StartsWith("."))
						attlist.Add(GetSpace(spaces[i]));
					else
						msglist.Add(GetSpace(spaces[i]));
				}
			}

			// delete option
			RegistryKey rk = Registry.CurrentUser.OpenSubKey(Global.sFolderRegPath+folderID);
			if (rk != null)
			{
				string val = (string) rk.GetValue("");
				rk.Close();

				// The folder key's default value holds the delete option; any value other than
				// "1", or a missing key, leaves it off.
				if (val == "1")
					deleteoption = true;
			}

			InitializeFolder(msglist, attlist, deleteoption);
		}
		
		/// <summary>
		/// Adds one criteria item per non-empty list and one for the delete flag, checking the
		/// matching row; null or empty lists leave their row unchecked. When folderID is null
		/// nothing is added and the handlers are not attached again.
		/// </summary>
		private void InitializeFolder(ArrayList msglist, ArrayList attlist, bool deleteoption)
		{
			if (folderID != null)
			{
				// Row index equals criteria Id (0 message, 1 attachment, 2 delete), which
				// actionsListBox_ItemCheck relies on.
				for(int i=0; i<3; i++)
				{
					actionsListBox.Items.Add(ListItemOf(Criteria.Actions[i]));
				}

				if ((msglist != null) && (msglist.Count > 0))
				{
					criteriaControl.AddCriteria(new Criteria.CriteriaItem(0, msglist));
					actionsListBox.SetItemChecked(0, true);
				}

				if ((attlist != null) && (attlist.Count > 0))
				{
					criteriaControl.AddCriteria(new Criteria.CriteriaItem(1, attlist));
					actionsListBox.SetItemChecked(1, true);
				}

				if (deleteoption)
				{
					criteriaControl.AddCriteria(new Criteria.CriteriaItem(2));
					actionsListBox.SetItemChecked(2, true);
				}

				actionsListBox.ItemCheck += new ItemCheckEventHandler(actionsListBox_ItemCheck);
				criteriaControl.Change += new CriteriaControl.OnChange(criteriaControl_Change);
			}
		}

		private void FolderOption_Load(object sender, System.EventArgs e)
		{
			InitializeFolder();
		}

		/// <summary>
		/// Returns the subkey names of the folder key, or null when folderID is null or the key is
		/// missing.
		/// </summary>
		private string[] GetSpaces()
		{
			if (folderID != null)
			{
				string regpath = Global.sFolderRegPath + folderID;

				RegistryKey rk = Registry.CurrentUser.OpenSubKey(regpath);
				if (rk != null)
				{
					string[] spaces = rk.GetSubKeyNames();					
					rk.Close();

					for (int i=0; i<spaces.Length; i++)
					{
						// Registry key names cannot contain a backslash, so stored names carry "~"
						// in its place; this turns them back.
						spaces[i] = spaces[i].Replace("~", "\\");
					}

					return spaces;
				}
			}

			return null;
		}

		/// <summary>
		/// Builds a SpaceData from the space's subkey: the default value is the property data, with
		/// an optional UserName and an encrypted Password. Read errors are swallowed, leaving the
		/// data empty and the credentials null unless they were read first.
		/// </summary>
		private SpaceData GetSpace(string sSpacename)
		{
			string data = "";
			string username = null;
			string password = null;

			string key = Global.sFolderRegPath + folderID + "\\" + sSpacename.Replace("\\", "~");
			try
			{
				RegistryKey rk = Registry.CurrentUser.OpenSubKey(key);
				if (rk != null) 
				{
					data = rk.GetValue("").ToString();

					try 
					{
						username = (string) rk.GetValue("UserName");
						password = CryptoString.Decrypt((string) rk.GetValue("Password"));
					}
					catch {}

					rk.Close();
				}
			}
			catch {}

			// The "." only marks the space kind in the registry, so the returned name has it
			// removed.
			if (sSpacename.StartsWith("."))
				sSpacename = sSpacename.Substring(1, sSpacename.Length-1);

			
			return new SpaceData(sSpacename, data, username, password);
		}		

		/// <summary>
		/// Normalises both paths and requires path to lie strictly below folder, comparing
		/// case-insensitively. The trailing separator keeps "C:\Temp2\x" from matching "C:\Temp",
		/// and the length check rejects the folder itself. Any failure to resolve a path gives
		/// false, so names with ".." segments that lead out of the folder are refused.
		/// </summary>
		private static bool IsInsideFolder(string path, string folder)
		{
			try
			{
				string full = System.IO.Path.GetFullPath(path);
				string root = System.IO.Path.GetFullPath(folder);
				if (!root.EndsWith("\\"))
					root += "\\";
				return full.StartsWith(root, StringComparison.OrdinalIgnoreCase) && (full.Length > root.Length);
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// Replaces the "{0}" placeholder with the default value and passes that value's start and
		/// length to the list item. For "move to {0}" with default "x", the item shows "move to x"
		/// with position 8 and length 1. Text without a placeholder gives a plain item.
		/// </summary>
		private CheckedListBox2.Item ListItemOf(Criteria.CriteriaItem criteriaItem)
		{
			int pos = criteriaItem.Text.IndexOf("{0}");

			if (pos != -1)
			{
				return new LansaRel.Controls.CheckedListBox2.Item(criteriaItem.Text.Replace("{0}", criteriaItem.DefaultValue), pos, criteriaItem.DefaultValue.Length);
			}
			
			return new LansaRel.Controls.CheckedListBox2.Item(criteriaItem.Text);
		}

		/// <summary>
		/// Writes the editor's criteria to the registry by first clearing the folder's stored state
		/// and then writing it again from scratch.
		/// </summary>
		public void ApplyChanges()
		{
			if (criteriaControl.HasUnAssignedCriteria)
			{
				MessageBox.Show(RC.FolderOption.UnAssignedCriteria, RC.MainLayout.LansaRel, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				// The exception stops the save and carries the warning text up to the caller.
				throw new System.Exception(RC.FolderOption.UnAssignedCriteria);
			}

			RegistryKey rk = Registry.CurrentUser.OpenSubKey(Global.sFolderRegPath + "\\" + folderID, true);
			if (rk != null)
			{
				// Resetting the delete flag and removing every space subkey first means unchecked
				// actions leave nothing behind; case 2 below sets the flag back to "1".
				rk.SetValue("", "0");
				
				string[] spaces = rk.GetSubKeyNames();
				rk.Close();

				for (int i=0; i<spaces.Length; i++)
				{
					try
					{
						Registry.CurrentUser.DeleteSubKeyTree(Global.sFolderRegPath + "\\" + folderID + "\\" + spaces[i]);
					}
					catch {}
				}
			}

			foreach(Criteria.CriteriaItem msc in criteriaControl.Criterias)
			{
				switch(msc.Id)
				{
					case 0: // message space
					case 1: // attachment space
						ArrayList spaces = (ArrayList) msc.Tag;
						if (spaces != null)
						{
							for (int i=0; i<spaces.Count; i++)
							{
								SpaceData space = (SpaceData) spaces[i];
								
								string name = space.Name;

								// Attachment spaces get a "." prefix and backslashes become "~",
								// matching what GetSpaces and GetSpace read back.
								RegistryKey rk2 = Registry.CurrentUser.CreateSubKey(Global.sFolderRegPath + "\\" + folderID + "\\" + ((msc.Id == 1)?".":"") + name.Replace("\\", "~"));
								if (rk2 != null)
								{
									rk2.SetValue("", space.PropData);

									if (space.User != null)
									{
										rk2.SetValue("UserName", space.User);
										// Credentials are written only when a user name is set,
										// and the password is stored encrypted.
										rk2.SetValue("Password", CryptoString.Encrypt(space.Password));
									}

									rk2.Close();
								}
							}
						}

						break;

					case 2: // delete option
						RegistryKey rkFolder = Registry.CurrentUser.CreateSubKey(Global.sFolderRegPath + "\\" + folderID);
						if (rkFolder != null)
						{
							rkFolder.SetValue("", "1");
							rkFolder.Close();
						}

						break;
				}
			}
		}

		/// <summary>
		/// Applies the checked actions at once to the items already in the folder, with a progress
		/// dialog and a final count.
		/// </summary>
		public void Run()
		{
			if (criteriaControl.HasUnAssignedCriteria)
			{
				MessageBox.Show(RC.FolderOption.UnAssignedCriteria, RC.MainLayout.LansaRel, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}

			// Counts successful uploads, not items: one mail sent to two message spaces, with
			// three attachments sent to one attachment space, adds 5.
			int addedMsgs = 0;

			bool deleteopt = false;

			ArrayList msglist = null;
			ArrayList attlist = null;

			foreach(Criteria.CriteriaItem msc in criteriaControl.Criterias)
			{
				switch(msc.Id)
				{
					case 0: // message space
						msglist = (ArrayList) msc.Tag;
						break;

					case 1: // attachment space
						attlist = (ArrayList) msc.Tag;
						break;

					case 2: // delete option
						deleteopt = true;
						break;
				}
			}
			
			// Without a message or an attachment list the method ends here, so the delete option
			// is never applied on its own.
			if ((msglist != null) || (attlist != null))
			{
				string foldername = "";
				object items = null;

				if (Global.IsOfficeXp)
				{
					Microsoft.Office.Interop.Outlook.MAPIFolder olFolder = ((Microsoft.Office.Interop.Outlook._NameSpace) ((Microsoft.Office.Interop.Outlook._Application) Connect.applicationObject).Session).GetFolderFromID(folderID, System.Reflection.Missing.Value);
					items = olFolder.Items;
					foldername = olFolder.Name;
				}
				else
				{
					Outlook.MAPIFolder olFolder = ((Outlook._NameSpace) ((Outlook._Application) Connect.applicationObject).Session).GetFolderFromID(folderID, System.Reflection.Missing.Value);
					items = olFolder.Items;
					foldername = olFolder.Name;
				}

				// The folder's Items collection is used only through late binding, so the same
				// loop serves both branches.
				int count = (int) items.GetType().InvokeMember("Count", System.Reflection.BindingFlags.GetProperty, null, items, null);
				
				ProgressDialog dialog = new ProgressDialog(count, 1, foldername, "", -1, 2);
				
				// Items are walked from the last index down to 1 because deleting an item
				// renumbers those after it. The run ends early once the dialog is no longer
				// active.
				for (int mailitemi=count; (mailitemi>=1) && dialog.IsActive; mailitemi--)
				{
					bool ismail = false;

					// An empty member name makes InvokeMember call the collection's default
					// member; otherwise the Item method is called. Both take the 1-based index.
					object item = items.GetType().InvokeMember(Global.IsOfficeXp ? "" : "Item", System.Reflection.BindingFlags.InvokeMethod, null, items, new object[]{mailitemi});

					// Only these item kinds are processed; others, such as appointments, are
					// skipped.
					if (Global.IsOfficeXp)
						ismail = ((item is Microsoft.Office.Interop.Outlook.MailItem) || (item is Microsoft.Office.Interop.Outlook.TaskItem) || (item is Microsoft.Office.Interop.Outlook.ContactItem) || (item is Microsoft.Office.Interop.Outlook.NoteItem) || (item is Microsoft.Office.Interop.Outlook.TaskRequestItem) || (item is Microsoft.Office.Interop.Outlook.TaskRequestUpdateItem) || (item is Microsoft.Office.Interop.Outlook.TaskRequestAcceptItem) || (item is Microsoft.Office.Interop.Outlook.TaskRequestDeclineItem));
					else
						ismail = ((item is Outlook.MailItem) || (item is Outlook.TaskItem) || (item is Outlook.ContactItem) || (item is Outlook.NoteItem) || (item is Outlook.TaskRequestItem) || (item is Outlook.TaskRequestUpdateItem) || (item is Outlook.TaskRequestAcceptItem) || (item is Outlook.TaskRequestDeclineItem));

					if (ismail)
					{
						SafeMailItem safeMail = new SafeMailItem();
						safeMail.Item = item;
						string subject = (string) item.GetType().InvokeMember("Subject", System.Reflection.BindingFlags.GetProperty, null, item, null);
						dialog.Current = subject;

						string mailtimestring = "";
						try
						{
							mailtimestring = ((DateTime) item.GetType().InvokeMember("ReceivedTime", System.Reflection.BindingFlags.GetProperty, null, item, null)).ToString();
						}
						catch {}
						string messageId = (string) safeMail.get_Fields(Global.PR_INTERNET_MESSAGE_ID);
						string description = String.Format(RC.Log.MessageDescription, new object[]{subject, safeMail.SenderEmailAddress, safeMail.To, mailtimestring, foldername, messageId});

						bool spacesuccess = true;
						int mailstatus = 0;
						string filepath = "";
						
						if (msglist != null)
						{
							for(int j=0; j<msglist.Count; j++)
							{
								SpaceData space = (SpaceData) msglist[j];

								// The .msg file is saved once per item, on the first message
								// space, and reused for the rest. A subject that resolves outside
								// the temp folder gets no file and marks the item as failed.
								if (filepath.Length == 0)
								{
									filepath = System.IO.Path.GetTempPath() + Global.ConvertSpecCharToRealChar(subject) + ".msg";
									
									if (IsInsideFolder(filepath, System.IO.Path.GetTempPath()))
									{
										try
										{
											System.IO.File.Delete(filepath);
										}
										catch {}

										try
										{
											safeMail.SaveAs(filepath, OlSaveAsType.olMSG);
										}
										catch { spacesuccess = false; }
									}
									else
									{
										filepath = "";
										spacesuccess = false;
									}
								}

								if ((filepath.Length>0) && System.IO.File.Exists(filepath))
								{							
									string name = space.Name;
									// Anything from RC.connectas onward is cut from the space name
									// before it is shown and passed on.
									int loc=name.IndexOf(RC.connectas);
									if (loc!=-1) name=name.Substring(0,loc);
									dialog.To = name;

									bool result = Global.AddFileToSpace(filepath, name, space.User, space.Password, space.PropData, subject, RC.Log.ModuleRule, RC.Log.AddMessage, description);

									if (result)
									{
										addedMsgs++;
										// Bit 1 of mailstatus records that the message reached a
										// space; bit 2 below records an attachment.
										mailstatus |= 1;
									}
						
									spacesuccess &= result;
								}
							}
						}

						string tempfolder = "";

						if (attlist != null)
						{
							// An item without attachments counts as failed only when there is no
							// message list, which keeps it from being deleted.
							if (((IAttachments)safeMail.Attachments).Count == 0)
							{
								if (msglist == null)
									spacesuccess = false;
							}
							else
							{
								for(int j=0; j<attlist.Count; j++)
								{
									SpaceData space = (SpaceData) attlist[j];

									// Attachments are extracted once per item into a temp
									// subfolder named after the folder ID, and every file found
									// there goes to each attachment space. A failed save marks the
									// item as failed, but the other files are still sent.
									if (tempfolder.Length == 0)
									{
										tempfolder = System.IO.Path.GetTempPath() + folderID ;
										System.IO.Directory.CreateDirectory(tempfolder);
										
										for (int k=1; k <= ((IAttachments)safeMail.Attachments).Count; k++)
										{
											try
											{
												string attpath = tempfolder + "\\" + Global.ConvertSpecCharToRealChar(((IAttachment)((IAttachments)safeMail.Attachments).get__Item(k)).FileName);
												if (IsInsideFolder(attpath, tempfolder))
													((IAttachment)((IAttachments)safeMail.Attachments).get__Item(k)).SaveAsFile(attpath);
											}
											catch { spacesuccess = false; }
										}
									}

									if ((tempfolder.Length>0) && System.IO.Directory.Exists(tempfolder))
									{
										string[] attfiles = System.IO.Directory.GetFiles(tempfolder);
										
										for (int k=0; k<attfiles.Length; k++)
										{								
											string name = space.Name;
											int loc=name.IndexOf(RC.connectas);
											if (loc!=-1) name=name.Substring(0,loc);
											dialog.To = name;

											bool result = Global.AddFileToSpace(attfiles[k], name, space.User, space.Password, space.PropData, subject, RC.Log.ModuleRule, RC.Log.AddAttachment, description);

											if (result)
											{
												addedMsgs++;
												mailstatus |= 2;
											}

											spacesuccess &= result;
										}
									}
								}
							}
						}

						// The status bits are written to the item only when something was added.
						if (mailstatus != 0)
						{
							MailStatus ms = new MailStatus(1);
							ms.Init(item);
							ms.SetMailProp(mailstatus);
						}
						
						// Temp files are removed after each item whatever the outcome, so the next
						// item starts with an empty attachment folder.
						try
						{
							System.IO.File.Delete(filepath);
						}
						catch {}

						try
						{
							System.IO.Directory.Delete(tempfolder, true);
						}
						catch {}

						if (deleteopt)
						{						
							// auto-delete messages from folder if option checked and action is successful
							if (spacesuccess)
							{
								// Deletion happens only when every save and upload for this item
								// succeeded, and both outcomes are logged.
								try
								{
									item.GetType().InvokeMember("Delete", System.Reflection.BindingFlags.InvokeMethod, null, item, null);
									Global.AddLog(System.IO.Path.GetFileName(filepath), RC.Log.DeleteMessage, subject, RC.Log.ModuleRule, RC.Log.NotAvailable, eType.Success, description);
								}
								catch(System.Exception retex)
								{
									Global.AddLog(System.IO.Path.GetFileName(filepath), RC.Log.DeleteMessage, subject, RC.Log.ModuleRule, RC.Log.NotAvailable, eType.Failure, RC.Log.ErrorDesc + "|" + retex.InnerException.Message + "||" + description);
								}
							}
						}						
					}
				}

				dialog.End();
				

				// The summary appears only if at least one upload succeeded.
				if (addedMsgs > 0)
				{
					MessageBox.Show(String.Format(RC.Messages.MailsAddedToLansaRel, addedMsgs), RC.MainLayout.LansaRel, MessageBoxButtons.OK, MessageBoxIcon.Information);
				}
			}
		}
		
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.criteriaControl = new CriteriaControl();
			this.actionsListBox = new CheckedListBox2();
			this.lblCriterias = new System.Windows.Forms.Label();
			this.lblActions = new System.Windows.Forms.Label();
			this.panelContainer = new System.Windows.Forms.Panel();
			this.panelContainer.SuspendLayout();
			this.SuspendLayout();
			// 
			// criteriaControl
			// 
			this.criteriaControl.AutoScroll = true;
			this.criteriaControl.BackColor = System.Drawing.SystemColors.Window;
			this.criteriaControl.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.criteriaControl.Changed = false;
			this.criteriaControl.Dock = System.Windows.Forms.DockStyle.Fill;
			this.criteriaControl.Location = new System.Drawing.Point(0, 0);
			this.criteriaControl.Name = "criteriaControl";
			this.criteriaControl.Size = new System.Drawing.Size(344, 248);
			this.criteriaControl.TabIndex = 0;
			// 
			// actionsListBox
			// 
			this.actionsListBox.Dock = System.Windows.Forms.DockStyle.Top;
			this.actionsListBox.DrawMode = DrawMode.OwnerDrawFixed;
			this.actionsListBox.ItemHeight = 15;
			this.actionsListBox.Location = new System.Drawing.Point(0, 16);
			this.actionsListBox.Name = "actionsListBox";
			this.actionsListBox.Size = new System.Drawing.Size(344, 64);
			this.actionsListBox.TabIndex = 1;
			// 
			// lblCriterias
			// 
			this.lblCriterias.Dock = System.Windows.Forms.DockStyle.Top;
			this.lblCriterias.Location = new System.Drawing.Point(0, 80);
			this.lblCriterias.Name = "lblCriterias";
			this.lblCriterias.Size = new System.Drawing.Size(344, 24);
			this.lblCriterias.TabIndex = 2;
			this.lblCriterias.Text = "Edit the rule description (click an underlined value)";
			this.lblCriterias.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
			// 
			// lblActions
			// 
			this.lblActions.Dock = System.Windows.Forms.DockStyle.Top;
			this.lblActions.Location = new System.Drawing.Point(0, 0);
			this.lblActions.Name = "lblActions";
			this.lblActions.Size = new System.Drawing.Size(344, 16);
			this.lblActions.TabIndex = 0;
			this.lblActions.Text = "Apply the following a&ctions when mail arrives in this folder";
			this.lblActions.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
			// 
			// panelContainer
			// 
			this.panelContainer.Controls.Add(this.criteriaControl);
			this.panelContainer.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panelContainer.Location = new System.Drawing.Point(0, 104);
			this.panelContainer.Name = "panelContainer";
			this.panelContainer.Size = new System.Drawing.Size(344, 248);
			this.panelContainer.TabIndex = 12;
			// 
			// CriteriaControlEx
			// 
			this.AutoScroll = true;
			this.BackColor = System.Drawing.SystemColors.Control;
			this.Controls.Add(this.panelContainer);
			this.Controls.Add(this.lblCriterias);
			this.Controls.Add(this.actionsListBox);
			this.Controls.Add(this.lblActions);
			this.Name = "CriteriaControlEx";
			this.Size = new System.Drawing.Size(344, 352);
			this.Load += new System.EventHandler(this.FolderOption_Load);
			this.panelContainer.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Each paint also refreshes every child control.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint (e);

			for (int i=0; i<this.Controls.Count; i++)
				this.Controls[i].Refresh();
		}

		/// <summary>
		/// e.Index doubles as the criteria Id, because the action rows follow Criteria.Actions
		/// order.
		/// </summary>
		private void actionsListBox_ItemCheck(object sender, ItemCheckEventArgs e)
		{
			// NewValue is the state the row is about to take: checking adds a criteria item with
			// no data for that Id, and unchecking removes it.
			if (e.NewValue == CheckState.Checked)
			{
				criteriaControl.AddCriteria(new Criteria.CriteriaItem(e.Index));
			}
			else
			{
				criteriaControl.RemoveCriteria(new Criteria.CriteriaItem(e.Index));
			}
		}

		/// <summary>
		/// Edits in the criteria editor set the flag directly and raise ValueChanged whenever there
		/// are listeners, without going through the Changed setter.
		/// </summary>
		private void criteriaControl_Change()
		{
			changed = true;

			if (ValueChanged != null)
				ValueChanged(this, new EventArgs());
		}
	}
}
