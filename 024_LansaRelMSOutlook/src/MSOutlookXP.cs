/*
 * Adds a custom popup menu, plus a floating toolbar that holds copies of its save buttons, to each
 * Outlook explorer and inspector window, and handles saving items and attachments into the
 * document store. Start and the two New*Method entry points each build one wrapper per window,
 * create its menu, register its events and keep the wrapper alive in the static MSOutlookXPList.
 * Activate and deactivate handlers show or hide the popup and copy the toolbar's position into
 * Global's option objects, which the next menu creation reads back. Incoming mails with matching
 * attachment extensions are queued by entry ID and handled on a two-second UI timer, which
 * prompts, extracts the attachments and marks the mail. Saves run through a Command object whose
 * after-save callback reads the instance fields that OnSaveAsLansaRelXP fills just before the
 * save.
 */
using System;
using System.IO;
using System.Drawing;
using Microsoft.Win32;
using Microsoft.Office.Core;
using Office = Microsoft.Office.Core;
using Microsoft.Office.Interop.Outlook;
using System.Windows.Forms;
using System.Diagnostics;
using System.Collections;
using System.Reflection;
using LansaRel.Explorer;
using LansaRel.Controls;
using System.Threading;

namespace LansaRel.MSOutlook
{
	public partial class MSOutlookXP
	{
		/// <summary>
		/// Application object cast from Connect.applicationObject in the constructor; the save and
		/// insert handlers use its ActiveInspector rather than objInspector.
		/// </summary>
		private Microsoft.Office.Interop.Outlook.Application objOutlook;
		private Microsoft.Office.Interop.Outlook.Items  items;
		private NameSpace objNS;
		/// <summary>
		/// The constructor sets exactly one of objExplorer and objInspector, depending on the
		/// window it is given.
		/// </summary>
		private Microsoft.Office.Interop.Outlook.Explorer objExplorer;
		private Microsoft.Office.Interop.Outlook.Inspector objInspector;
		public static Explorers Exps;
		public static Inspectors Insps;
		/// <summary>
		/// Filled only by the fallback path of RefreshExplorerMenuItems.
		/// </summary>
		private Selection selection;

		/// <summary>
		/// Popup and buttons for an explorer window; the _FS buttons are the toolbar copies, and
		/// their Enabled state is kept in step with the originals.
		/// </summary>
		public Microsoft.Office.Core.CommandBarPopup cmdbarPopupExp;
		public Microsoft.Office.Core.CommandBarButton OptionsBtn;
		public Microsoft.Office.Core.CommandBarButton SaveBtn;
		public Microsoft.Office.Core.CommandBarButton SaveAttBtn;
		public Microsoft.Office.Core.CommandBarButton HelpBtn;
		public Microsoft.Office.Core.CommandBarButton WebBtn;
		public Microsoft.Office.Core.CommandBarButton SaveBtn_FS;
		public Microsoft.Office.Core.CommandBarButton SaveAttBtn_FS;

		public Microsoft.Office.Core.CommandBarPopup cmdbarPopupIns;
		public Microsoft.Office.Core.CommandBarButton SaveInsBtn;
		public Microsoft.Office.Core.CommandBarButton SaveAttInsBtn;
		public Microsoft.Office.Core.CommandBarButton InsertAttInsBtn;
		public Microsoft.Office.Core.CommandBarButton HelpBtnIns;
		public Microsoft.Office.Core.CommandBarButton WebBtnIns;
		public Microsoft.Office.Core.CommandBarButton SaveInsBtn_FS;
		public Microsoft.Office.Core.CommandBarButton SaveAttInsBtn_FS;
		public Microsoft.Office.Core.CommandBarButton InsertAttInsBtn_FS;

		/// <summary>
		/// Holds every window wrapper that finished setup; the first constructor call creates it,
		/// so it exists by the time Start or the New*Method entry points add to it.
		/// </summary>
		public static ArrayList MSOutlookXPList;
		
		private static bool bExplorerEventAdded, bInspectorEventAdded;

		/// <summary>
		/// Builds a wrapper for the window that is open at startup, trying the active explorer
		/// first and using the active inspector only when there is no explorer.
		/// </summary>
		public static void Start()
		{
			Microsoft.Office.Interop.Outlook.Explorer myExplorer = null;
			try
			{
				// ActiveExplorer may throw when no explorer exists; the empty catch leaves
				// myExplorer null, so control falls to the inspector branch.
				myExplorer = ((Microsoft.Office.Interop.Outlook.Application)Connect.applicationObject).ActiveExplorer();
			}
			catch{}
			if (myExplorer != null)
			{
				try
				{
					// open start explorer
					MSOutlookXP oXP = new MSOutlookXP(myExplorer);
					oXP.CreateExplorerMenu();
					oXP.RegisterExplorerEvents();
					// The wrapper is added only after every setup step succeeds; if any step
					// throws, the empty catch drops it.
					MSOutlookXPList.Add(oXP);
				}
				catch{}
			}
			else
			{
				//if there is no explorer then find inspector
				Inspector myInspector = null;
				try 
				{
					myInspector = ((Microsoft.Office.Interop.Outlook.Application)Connect.applicationObject).ActiveInspector();
				}
				catch{}
				if (myInspector != null)
				{
					try
					{
						// open start inspector
						MSOutlookXP oXP = new MSOutlookXP(myInspector);
						// The inspector path calls OnInspector_Activate directly so the menu shows
						// and the attachment button state is set for a window that is already
						// open.
						oXP.RegisterInspectorEvents();
						oXP.CreateInspectorMenu();
						oXP.RegisterInspectorMenuEvents();
						oXP.OnInspector_Activate();
						MSOutlookXPList.Add(oXP);
					}
					catch{}
				}
			}
		}
		/// <summary>
		/// Entry point for a newly opened explorer window; it activates the window before building
		/// its menu.
		/// </summary>
		public static void NewExplorerMethod( Microsoft.Office.Interop.Outlook.Explorer newExplorer)
		{
			try
			{
				newExplorer.Activate();
				MSOutlookXP oXP = new MSOutlookXP(newExplorer);
				oXP.CreateExplorerMenu();
				oXP.RegisterExplorerEvents();
				MSOutlookXPList.Add(oXP);
			}
			catch(System.Exception ex)
			{
				// Failures are logged and not rethrown, so opening the window is not interrupted.
				Global.MakeLog(ex);
			}
		}
		public static void NewInspectorMethod( Microsoft.Office.Interop.Outlook.Inspector newInspector)
		{
			try
			{
				// Inspectors that use the Word editor get no wrapper and no menu.
				if (newInspector.EditorType!=OlEditorType.olEditorWord)
				{
					MSOutlookXP oXP = new MSOutlookXP(newInspector);
					oXP.RegisterInspectorEvents();
					oXP.CreateInspectorMenu();
					oXP.RegisterInspectorMenuEvents();
					oXP.OnInspector_Activate();
					MSOutlookXPList.Add(oXP);
				}
			}
			catch(System.Exception ex)
			{
				Global.MakeLog(ex);
			}
		}
		/// <summary>
		/// Any object that is not an Explorer is cast to Inspector, so any other type throws
		/// InvalidCastException here.
		/// </summary>
		public MSOutlookXP(object newObj)
		{
			// create a private copy of outlook, explorer and inspector objects
			this.objOutlook  = (Microsoft.Office.Interop.Outlook.Application)Connect.applicationObject;
			if (newObj is Microsoft.Office.Interop.Outlook.Explorer)
				this.objExplorer = (Microsoft.Office.Interop.Outlook.Explorer)newObj;
			else
				this.objInspector = (Microsoft.Office.Interop.Outlook.Inspector)newObj;
			
			// create a MSOutlookXP list static collection
			if(MSOutlookXPList == null)
				MSOutlookXPList = new ArrayList();
		}

		/// <summary>
		/// Builds the explorer popup with five buttons at positions 1 to 5; AddButtonToCommandBar
		/// reuses buttons it already finds by caption or tag, so calling this again does not add
		/// duplicates.
		/// </summary>
		public void CreateExplorerMenu()
		{
			try
			{
				cmdbarPopupExp = AddButtonToExplorerMenuBar("OutlookFSMenuExp", RC.MainLayout.LansaRelMenu);
				SaveBtn = AddButtonToCommandBar (cmdbarPopupExp, RC.MainLayout.AddMailToLansaRel, 1, "OutlookSaveFS", "save.ico");
				SaveAttBtn = AddButtonToCommandBar(cmdbarPopupExp, RC.MainLayout.AddAttachmentToLansaRel, 2, "OutlookSaveAttachmentFS", "SaveAttachment.ico");
                OptionsBtn = AddButtonToCommandBar(cmdbarPopupExp, RC.MainLayout.Options, 3, "OutlookOptionFS", "send.ico");
				// BeginGroup puts a separator above Options, and the same is done above Help
				// below.
				OptionsBtn.BeginGroup = true;
                HelpBtn = AddButtonToCommandBar(cmdbarPopupExp, RC.MainLayout.HelpTopics, 4, "HelpTopicsFS", "");
				HelpBtn.BeginGroup = true;
                WebBtn = AddButtonToCommandBar(cmdbarPopupExp, RC.MainLayout.OnWeb, 5, "OnWebFS", "");
				// Turning off adaptive menus keeps every item visible instead of hiding the rarely
				// used ones.
				cmdbarPopupExp.CommandBar.AdaptiveMenu = false;

				//====================================
				// Start - fs.ensure
				//====================================
				// Code melt together the cooments and icons buttons in one menu bar
				// and the traditional menu bar
				try
				{
					// Add a new CB. It is in it's motherly way temporary.
					Microsoft.Office.Core.CommandBar objNewCB =
						objExplorer.CommandBars.Add("LansaRel",(MsoBarPosition)Global.ExplorerOption.Position,false,true);

					//Copy the button from the explorer menu to this one.
					SaveAttBtn_FS=(Microsoft.Office.Core.CommandBarButton)(SaveAttBtn.Copy(objNewCB,1));
					// Copy inserts each button at position 1, so the copy made later ends up
					// first: SaveBtn_FS sits before SaveAttBtn_FS on the toolbar.
					SaveAttBtn_FS.Style=Microsoft.Office.Core.MsoButtonStyle.msoButtonAutomatic;
					SaveBtn_FS =(Microsoft.Office.Core.CommandBarButton)(SaveBtn.Copy(objNewCB,1));
					SaveBtn_FS.Style=Microsoft.Office.Core.MsoButtonStyle.msoButtonAutomatic;

					// Now make it visible.
					objNewCB.Visible = true; 
					// No-customize protection stops the user from editing the toolbar's contents;
					// it can still be moved, and its position is saved on deactivate.
					objNewCB.Protection=Microsoft.Office.Core.MsoBarProtection.msoBarNoCustomize;					
					// A Left and Top of 0,0 means no position has been saved yet, so the bar stays
					// where its docking Position placed it.
					if ( Global.ExplorerOption.Left!=0 || Global.ExplorerOption.Top!=0)
					{
						objNewCB.RowIndex = Global.ExplorerOption.RowIndex;
						objNewCB.Left = Global.ExplorerOption.Left;
						objNewCB.Top = Global.ExplorerOption.Top;
						}
				}
				catch
				{
				}
				//====================================
				// End - fs.ensure
				//====================================
			}
			catch (System.Exception e)
			{
				Global.MakeLog(e);
				// Toolbar errors are swallowed by the inner catch, so only failures while building
				// the popup menu get here; they are logged and then rethrown with the formatted
				// AddMenu message.
				throw new System.Exception(String.Format(RC.Exceptions.AddMenu, e.Message));
			}
		}
		/// <summary>
		/// Builds the inspector popup and toolbar, then enables or disables the buttons to suit the
		/// item the window shows.
		/// </summary>
		public void CreateInspectorMenu()
		{
			try
			{
				cmdbarPopupIns = AddButtonToInspecotrMenuBar("OutlookFSMenuIns", RC.MainLayout.LansaRelMenu);
				SaveInsBtn = AddButtonToCommandBar (cmdbarPopupIns, RC.MainLayout.AddMailToLansaRel, 1, "OutlookSaveFSIns", "save.ico");
				SaveAttInsBtn = AddButtonToCommandBar( cmdbarPopupIns, RC.MainLayout.AddAttachmentToLansaRel, 2, "OutlookSaveAttachmentFSIns", "SaveAttachment.ico");
				InsertAttInsBtn = AddButtonToCommandBar(cmdbarPopupIns, RC.MainLayout.InsertAttachmentToMail, 3, "InsertAttachmentToMail", "open.ico");
				InsertAttInsBtn.BeginGroup = true;
				HelpBtnIns = AddButtonToCommandBar(cmdbarPopupIns, RC.MainLayout.HelpTopics, 4, "HelpTopicsInsFS", "");
				HelpBtnIns.BeginGroup = true;
				WebBtnIns = AddButtonToCommandBar(cmdbarPopupIns, RC.MainLayout.OnWeb, 5, "OnWebInsFS", "");
				//====================================
				// Start - fs.ensure
				//====================================
				// Code melt together the buttons in one menu bar
				// and the traditional menu bar
				// One addition is that we delete the FS menu bar on each go.
				try
				{
					// Any toolbar left from an earlier run is deleted first, so the Add below
					// always starts with a new bar of that name.
					objInspector.CommandBars["LansaRel"].Delete();
				}
				catch
				{}
				try
				{
					// Add a new CB. It is in it's motherly way temporary.
					Microsoft.Office.Core.CommandBar objNewCB =
						objInspector.CommandBars.Add("LansaRel",(MsoBarPosition)Global.InspectorOption.Position,false,true);

					//Copy the button from the inspector menu to this one.
					InsertAttInsBtn_FS=(Microsoft.Office.Core.CommandBarButton)(InsertAttInsBtn.Copy(objNewCB,1));
					// Because each copy goes to position 1, the final toolbar order is Save,
					// SaveAtt, InsertAtt, the reverse of the order the copies are made.
					InsertAttInsBtn_FS.Style=Microsoft.Office.Core.MsoButtonStyle.msoButtonAutomatic;

					SaveAttInsBtn_FS=(Microsoft.Office.Core.CommandBarButton)(SaveAttInsBtn.Copy(objNewCB,1));
					SaveAttInsBtn_FS.Style=Microsoft.Office.Core.MsoButtonStyle.msoButtonAutomatic;
					SaveInsBtn_FS =(Microsoft.Office.Core.CommandBarButton)(SaveInsBtn.Copy(objNewCB,1));
					SaveInsBtn_FS.Style=Microsoft.Office.Core.MsoButtonStyle.msoButtonAutomatic;
					
					// Now make it visible.
					objNewCB.Visible = true; 
					objNewCB.Protection=Microsoft.Office.Core.MsoBarProtection.msoBarNoCustomize;
					if ( Global.InspectorOption.Left!=0 || Global.InspectorOption.Top!=0)
					{
						objNewCB.RowIndex = Global.InspectorOption.RowIndex;
						objNewCB.Left = Global.InspectorOption.Left;
						objNewCB.Top = Global.InspectorOption.Top;
					}
				}
				catch
				{
				}
				//====================================
				// End - fs.ensure
				//====================================
				if(objInspector.CurrentItem is MailItem || objInspector.CurrentItem is TaskItem || objInspector.CurrentItem is ContactItem)
				{
					if(objInspector.CurrentItem is MailItem)
					{
						string sEntryID = ((MailItem)objInspector.CurrentItem).EntryID;
						bool sent = ((MailItem)objInspector.CurrentItem).Sent;
						// A non-empty EntryID means the mail is already stored; if it is also
						// sent, only the insert-attachment button is disabled.
						if (sEntryID != null && !sEntryID.Equals(String.Empty))
						{
							// it is a received mail
							if (sent)
							{
								// it is a sent mail, disable zip attachmet button
								InsertAttInsBtn.Enabled = false;
								try
								{
									// The toolbar copy may be null if toolbar creation failed
									// above, hence the separate empty catch.
									InsertAttInsBtn_FS.Enabled = false;
								}
								catch
								{
								}
							}
						}
					}
				}
				else
				{
					SaveInsBtn.Enabled = false;
					SaveAttInsBtn.Enabled = false;
					InsertAttInsBtn.Enabled = false;
					try
					{
						// Same guard as above: any of the toolbar copies may be missing.
						SaveInsBtn_FS.Enabled = false;
						SaveAttInsBtn_FS.Enabled = false;
						InsertAttInsBtn_FS.Enabled = false;
					}
					catch
					{
					}
				}
			}
			catch (System.Exception e)
			{
				Global.MakeLog(e);
				// Logged, then rethrown with the formatted AddMenu message, just as in
				// CreateExplorerMenu.
				throw new System.Exception(string.Format(RC.Exceptions.AddMenu, e.Message));
			}
		}
		private void OnOptionFS(Microsoft.Office.Core.CommandBarButton cmb, ref bool CancelDefault)
		{
			// Shown modally, so Outlook waits until the options dialog closes.
			OptionsForm form = new OptionsForm();
			form.ShowDialog();
		}

		private void OnHelp(Microsoft.Office.Core.CommandBarButton btn, ref bool CancelDefault)
		{
			// Opens the help topic for the Outlook integration.
			Utility.ShowHelp("b1e_accessing_outlook.htm");
		}
		private void OnWeb(Microsoft.Office.Core.CommandBarButton btn, ref bool CancelDefault)
		{
			System.Diagnostics.Process.Start("http://www.lansarel.example");
		}
		// event handlers 
		public void OnSelectionChange()
		{
			// Recomputes button state for the current explorer selection.
			RefreshExplorerMenuItems();
		}
		// inspector events
		private void OnInspector_Activate()
		{
			try
			{
				// The menu is built again if it is missing, for example when setup failed before
				// the popup existed.
				if(this.cmdbarPopupIns == null)
				{
					this.CreateInspectorMenu();
					this.RegisterInspectorMenuEvents();
				}
				this.cmdbarPopupIns.Visible = true;
				// Attachment saving follows EnableAttBtn for the current item; if the toolbar copy
				// is null, the next line throws and the empty catch ends the handler.
				this.SaveAttInsBtn.Enabled = this.EnableAttBtn(this.objInspector.CurrentItem);
				this.SaveAttInsBtn_FS.Enabled = SaveAttInsBtn.Enabled;
			}
			catch{}
		}
		private void OnInspector_Deactivate()
		{
			if (this.cmdbarPopupExp != null)
			{
				// Hides the inspector popup while the window is inactive.
				this.cmdbarPopupIns.Visible = false;
			}
			try
			{
				// Update our options. 
				Microsoft.Office.Core.CommandBar objCB = objInspector.CommandBars["LansaRel"];
				if (objCB!=null)
				{
					Global.InspectorOption.RowIndex = objCB.RowIndex;
					Global.InspectorOption.Left = objCB.Left;
					Global.InspectorOption.Top = objCB.Top;
					Global.InspectorOption.Position = (int)objCB.Position;
					// Visibility is stored as 1 or 0.
					Global.InspectorOption.Visible = (objCB.Visible)?1:0;
				}
			}
			catch {}
			// A window with no current item is treated as closing.
			if(objInspector.CurrentItem == null)
				OnInspector_Close();
		}

		// Life of explorer is totally different from inspector.
		// So the explorer activate, deactivate and save functions are different
		private void OnExplorer_Activate()
		{
			if (this.cmdbarPopupExp != null)
			{
				// The explorer popup is shown only if CreateExplorerMenu got as far as creating
				// it.
				this.cmdbarPopupExp.Visible = true;
			}
		}
		private void OnExplorer_Deactivate()
		{
			if (this.cmdbarPopupExp != null)
			{
				this.cmdbarPopupExp.Visible = false;
			}
			try
			{
				// Update our options. 
				Microsoft.Office.Core.CommandBar objCB = objExplorer.CommandBars["LansaRel"];
				if (objCB!=null)
				{
					Global.ExplorerOption.RowIndex = objCB.RowIndex;
					Global.ExplorerOption.Left = objCB.Left;
					Global.ExplorerOption.Top = objCB.Top;
					Global.ExplorerOption.Position = (int)objCB.Position;
					Global.ExplorerOption.Visible = (objCB.Visible)?1:0;
				}
			}
			catch {}
		}

		private void OnSaveFS(Microsoft.Office.Core.CommandBarButton cmb, ref bool CancelDefault)
		{
			// Uses the application's active explorer, not this wrapper's objExplorer, so the
			// selection is whatever window is active when the button is clicked.
			Microsoft.Office.Interop.Outlook.Explorer explorer = ((Microsoft.Office.Interop.Outlook.Application)Connect.applicationObject).ActiveExplorer();
			ArrayList mails = new ArrayList();
            foreach (object item in explorer.Selection)
            {
                // Only these item types are gathered; any other selected item is left out without
                // notice.
                if (item is MailItem || item is TaskItem || item is ContactItem || item is NoteItem 
                    || item is TaskRequestItem || item is TaskRequestAcceptItem 
                    || item is TaskRequestDeclineItem || item is TaskRequestUpdateItem)
                {
                    mails.Add(item);
                }
            }
			// Nothing is saved when none of the selected items is a supported type.
			if (mails.Count > 0)
				OnSaveAsLansaRelXP(mails);
		}

		private bool isAttachment;
		private int myCount;
		private MailStatus myMailStatus;
		private ArrayList myMails;
		/// <summary>
		/// Saves one or more items through a Command dialog; the fields set first are the state
		/// that cmd_OnAfterSave reads for each saved file.
		/// </summary>
		private void OnSaveAsLansaRelXP(ArrayList items)
		{
            LansaRel.Explorer.Global.CheckExpiry();
			// Marks the run as a whole-item save, so cmd_OnAfterSave sets the mail's saved status
			// and logs it as a message instead of an attachment.
			isAttachment = false;
			myCount = 0;
			myMailStatus = new MailStatus(items.Count);
			myMails = items;
			Command cmd = new Command();
			cmd.OnBeforeSave += new Command.BeforeSave(cmd_OnBeforeSave);
			cmd.OnAfterSave += new Command.AfterSave(cmd_OnAfterSave);
			cmd.Title = RC.Resources.SaveAs;
			cmd.Count = items.Count;

			// With one item, the offered file formats depend on its type; a ContactItem, for
			// example, gets five formats ending with vCard.
			if (items.Count == 1)
			{
				// Get the type of email item. Based on this we could proide the file formats
				if(items[0] is MailItem)
					cmd.Filters = new string[] {"Message Format|*.msg","Text Only|*.txt","Outlook Template|*.oft", "HTML|*.htm; *.html"};
				else if (items[0] is ContactItem)
					cmd.Filters = new string[] {"Message Format|*.msg", "Text Only|*.txt", "Outlook Template|*.oft", "Rich Text Format|*.rtf", "vCard Files|*.vcf"};
				else
					cmd.Filters = new string[] {"Message Format|*.msg","Text Only|*.txt","Outlook Template|*.oft", "Rich Text Format|*.rtf"};

				myMailStatus.Init(items[0]);
				// The suggested file name is the item's name with any extension removed.
				cmd.Name = Path.GetFileNameWithoutExtension(myMailStatus.mailName);
				LansaRel.Rdf.RDF classification = new LansaRel.Rdf.RDF();
				foreach (System.Collections.DictionaryEntry entry in myMailStatus.GetProperties())
				{
					// Each non-null property becomes a statement on subject 0 keyed by the schema
					// prefix plus the property name; a DateTime is stored as its Windows file
					// time, the 100-nanosecond ticks since 1601, and every other value through
					// ToString.
					if (entry.Value != null)
						classification.SetStatement(0, ("http://www.lansarel.example/schemas/CurrentFile#" + entry.Key.ToString()), (entry.Value is DateTime)?((DateTime)entry.Value).ToFileTime().ToString() : entry.Value.ToString());
				}
				cmd.Classification = classification;
			}
			else
				cmd.Filters = new string[] {"Message Format|*.msg"};

			try
			{
				// An empty return is taken as a cancelled save, and no message is shown.
				if(cmd.Save() != "")
				{
					if (items.Count == 1)
						MessageBox.Show(string.Format(RC.Messages.MailAddedToLansaRel, cmd.Name), RC.MainLayout.LansaRel, MessageBoxButtons.OK, MessageBoxIcon.Information);
					else
						MessageBox.Show(string.Format(RC.Messages.MailsAddedToLansaRel, cmd.Count), RC.MainLayout.LansaRel, MessageBoxButtons.OK, MessageBoxIcon.Information);
				}
			}
			catch
			{
				// Any exception from the save shows the copy-failure message; it is not logged
				// here.
				MessageBox.Show(RC.Messages.FileCannotCopy, RC.MainLayout.LansaRel, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		public void OnSaveFSInspector(Microsoft.Office.Core.CommandBarButton cmb, ref bool CancelDefault)
		{
			// Reads the active inspector's item, which may be a different window from this
			// wrapper's objInspector.
			object item = objOutlook.ActiveInspector().CurrentItem;
			if (item is MailItem || item is TaskItem || item is ContactItem)
			{
				ArrayList items = new ArrayList();
				items.Add(item);
				OnSaveAsLansaRelXP(items);
			}
		}

		public void OnSaveAttFSInspector(Microsoft.Office.Core.CommandBarButton cmb, ref bool CancelDefault)
		{
			// The inspector is activated before its item is read.
			objOutlook.ActiveInspector().Activate();
			object item = objOutlook.ActiveInspector().CurrentItem;
			if (item is MailItem || item is TaskItem || item is ContactItem)
			{
				AddAttachToLansaRelXP(item);
			}
		}

		public void OnInsertAttToItem(Microsoft.Office.Core.CommandBarButton cmb, ref bool CancelDefault)
		{
			try
			{
				// A wait cursor is shown for the file dialog and the attaching; the cursor is
				// reset at the end on both paths, because the catch does not rethrow.
				Cursor.Current = Cursors.WaitCursor;
				object item = objOutlook.ActiveInspector().CurrentItem;
				if (item is MailItem || item is TaskItem || item is ContactItem)
				{
					// Returns the chosen paths joined by '|', or null or empty when the user
					// cancels.
					string files = Command.GetDocumentFile(RC.Resources.InsertFile);
					if (files != null && files != "")
					{
						string[] arrFiles = files.Split('|');
						Attachments attachments;
						foreach (string file in arrFiles)
						{
							// Attachments is read through late binding, so the same call works for
							// mail, task and contact items without casting to each interop type.
							attachments = (Attachments)item.GetType().InvokeMember("Attachments",BindingFlags.GetProperty, null, item, new object[] {});
							// olByValue embeds a copy of the file, and the attachment's display
							// name is the bare file name.
							attachments.Add(file, OlAttachmentType.olByValue, Missing.Value, Path.GetFileName(file));
						}
					}
				}
			}
			catch(System.Exception e)
			{
				// Any failure, including one part way through a multi-file insert, is shown as a
				// warning; files attached before the failure stay attached.
				MessageBox.Show(e.Message.ToString(), RC.MainLayout.LansaRel, MessageBoxButtons.OK, MessageBoxIcon.Warning);
			}
			Cursor.Current = Cursors.Default;
		}
		private System.Collections.ArrayList RecivedMailsEntryIDs = new System.Collections.ArrayList();
		private System.Windows.Forms.Timer RecivedMailesTimer;

		/// <summary>
		/// Queues an incoming mail for processing if any of its attachments has an .EDMS or .FSDX
		/// extension; the real work is put off to the timer.
		/// </summary>
		public void OnAddingMailToInbox(object mailItem)
		{
			try
			{
				bool m_bInclude = false;
				if(mailItem is MailItem)
				{
					MailItem objEMail =(MailItem) mailItem;
					if (objEMail.Attachments.Count > 0)
					{
						for (int i = 0; i < objEMail.Attachments.Count; i++)
						{
							// Outlook attachment collections are 1-based, hence i+1.
							string strFile = Global.ConvertSpecCharToRealChar( objEMail.Attachments[i+1].FileName);
							FileInfo file = new FileInfo(strFile);
							// Upper-casing makes the extension check case-insensitive, so ".edms"
							// also matches.
							if (file.Extension.ToUpper() == ".EDMS" || file.Extension.ToUpper() == ".FSDX")
							{
								m_bInclude = true;
								break;
							}
						}
						if (m_bInclude)
						{
                            // The timer is created on first use and shared by every later mail
                            // this wrapper queues.
                            if (RecivedMailesTimer == null)
                            {
                                RecivedMailesTimer = new System.Windows.Forms.Timer();
                                RecivedMailesTimer.Interval = 2000;
                                RecivedMailesTimer.Tick += new EventHandler(RecivedMailesTimer_Tick);
                            }
                            // Turning the timer off and on again restarts its 2000 ms interval, so
                            // a burst of arriving mails is handled together two seconds after the
                            // last one arrives.
                            RecivedMailesTimer.Enabled = false;
                            RecivedMailsEntryIDs.Add(objEMail.EntryID);
                            RecivedMailesTimer.Enabled = true;
						}
					}
				}			
			}
			catch(System.Exception ex)
			{
				Global.MakeLog(ex);
			}
		}
		/// <summary>
		/// Drains the queue of entry IDs in arrival order, asking the user about each mail and
		/// extracting its matching attachments into the document store.
		/// </summary>
		private void RecivedMailesTimer_Tick(object osender, EventArgs e)
		{
			// The timer is turned off first, so the modal dialogs below cannot set off another
			// tick while this one runs.
			RecivedMailesTimer.Enabled = false;
            while (RecivedMailsEntryIDs.Count > 0)
            {
                string s = (string)RecivedMailsEntryIDs[0];
                // Entry IDs are removed before processing, so a mail that fails is not retried.
                RecivedMailsEntryIDs.Remove(s);
                MailItem objEMail = null;
                try
                {
                    // The item is looked up again by entry ID through the session; if that fails,
                    // the error is logged and the loop goes on to the next ID.
                    objEMail = (MailItem)objExplorer.Session.GetItemFromID(s, Missing.Value);
                }
                catch (System.Exception ex)
                {
                    Global.MakeLog(ex);
                    continue;
                }
                object strFName, strAddress = null;

                bool m_bInclude = false;
                bool m_bSuccce = true;
                string addError = "";
                try
                {
                    int intAttCount = objEMail.Attachments.Count;
                    if (intAttCount > 0)
                    {
                        string file = "";
                        ArrayList alFiles = new ArrayList();
                        // Maps each matching 1-based attachment index to its file name, so
                        // extraction later reads the same index through the wrapper.
                        Hashtable htFileIndex = new Hashtable();
                        for (int v = 0; v < intAttCount; v++)
                        {
                            file = Global.ConvertSpecCharToRealChar(objEMail.Attachments[v + 1].FileName);
                            FileInfo info = new FileInfo(file);
                            if (info.Extension.ToUpper() == ".EDMS" || info.Extension.ToUpper() == ".FSDX")
                            {
                                alFiles.Add(info.Name);
                                htFileIndex[v + 1] = info.Name;
                            }
                        }
                        if (alFiles.Count > 0)
                        {
                            // m_bInclude is set before the Sender check and the manual-extract
                            // check, so a mail that gets no prompt is still marked below.
                            m_bInclude = true;
                            Redemption.SafeMailItemClass safeMail = new Redemption.SafeMailItemClass();
                            safeMail.Item = objEMail;
                            if (safeMail.Sender != null)
                            {
                                strFName = safeMail.Sender.Name;
                                strAddress = safeMail.Sender.Address;
                                string strMessageId = (string)(safeMail.get_Fields(Global.PR_INTERNET_MESSAGE_ID));
                                string strDocumentDesc = string.Format(RC.Log.MessageDescription, new object[] { objEMail.Subject, safeMail.SenderEmailAddress, safeMail.To, objEMail.ReceivedTime.ToString(), "Inbox", strMessageId });
                                alFiles.Sort();
                                string strMsg = "";
                                // For several files the names lose their extensions and are joined
                                // by ", "; for example the sorted list a.edms, b.fsdx gives "a, b"
                                // once the trailing separator is cut off.
                                if (alFiles.Count > 1)
                                {
                                    foreach (object o in alFiles)
                                    {
                                        strMsg += Path.GetFileNameWithoutExtension(o.ToString()) + ", ";
                                    }
                                    strMsg = string.Format(RC.Messages.AddMailsConfirm, new object[] { strMsg.Substring(0, strMsg.Length - 2), strFName });
                                }
                                else
                                {
                                    strMsg = string.Format(RC.Messages.AddMailConfirm, new object[] { Path.GetFileNameWithoutExtension(alFiles[0].ToString()), strFName });
                                }
                                LansaRel.Explorer.Global.CheckExpiry();
                                // In manual-extract mode there is no prompt and no extraction, but
                                // the mail is still marked as included.
                                if (!Options.Get(eOption.ManualExtract))
                                {
                                    // Declining the prompt clears m_bInclude, so the mail is
                                    // neither marked nor removed.
                                    m_bInclude = ConfirmForm.Display(strMsg) == DialogResult.Yes;
                                    if (m_bInclude)
                                    {
                                        LansaRel.Core.Actors.Enum(null, LansaRel.Core.eActorType.User);
                                        foreach (int k in htFileIndex.Keys)
                                        {
                                            string strFileName = htFileIndex[k].ToString();
                                            string strPath = RC.TempPath + strFileName;
                                            try
                                            {
                                                ((Redemption.IAttachment)((Redemption.IAttachments)safeMail.Attachments).get__Item(k)).SaveAsFile(strPath);
                                                // The actor string is the numeric User actor type
                                                // and the sender address, joined by '|'.
                                                string actor = ((int)LansaRel.Core.eActorType.User).ToString() + "|" + strAddress.ToString();
                                                Global.DocumentAdd(actor, strPath, objEMail.Subject, strDocumentDesc);
                                            }
                                            catch (System.Exception ex)
                                            {
                                                Global.AddLog(Path.GetFileNameWithoutExtension(strPath), RC.Log.AddAttachment,
                                                    objEMail.Subject, RC.Log.ExtractDocument, System.Environment.MachineName, eType.Error,
                                                    RC.Log.ErrorDesc + "|" + ex.Message + "||" + strDocumentDesc);
                                                Global.MakeLog(ex);
                                                addError = ex.Message;
                                                m_bSuccce = false;
                                                // The first failed attachment stops extraction of
                                                // the rest of this mail's attachments.
                                                break;
                                            }
                                            try
                                            {
                                                // Each extracted temp file is deleted once it has
                                                // been added; errors from the delete are ignored.
                                                System.IO.File.Delete(strPath);
                                            }
                                            catch { }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                catch (System.Exception ex)
                {
                    Global.MakeLog(ex);
                    MessageBox.Show(RC.Exceptions.AddNewMailFailed, RC.MainLayout.LansaRel, MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                // A failed extraction shows the error and ends the loop; IDs still queued wait
                // until a later incoming mail turns the timer back on.
                if (!m_bSuccce)
                {
                    MessageBox.Show(addError, RC.MainLayout.LansaRel, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    break;
                }
                else if (m_bInclude)
                {
                    MailStatus mailStatus = new MailStatus(1);
                    mailStatus.Init(objEMail);
                    // The mail is marked when a matching attachment exists, unless the user
                    // declined the prompt.
                    mailStatus.SetMailProp(2);
                    // Removal after extract applies only when extraction was automatic.
                    if (!Options.Get(eOption.ManualExtract))
                    {
                        if (Options.Get(eOption.RemoveAfterExtract))
                        {
                            objEMail.UnRead = false;
                            // The mail is marked read, then displayed and closed without saving
                            // changes before it is deleted; delete errors are ignored.
                            objEMail.Display(objEMail);
                            objEMail.Close(OlInspectorClose.olDiscard);
                            try
                            {
                                objEMail.Delete();
                            }
                            catch{}
                        }
                    }
                }
            }
		}

		/// <summary>
		/// Called after each file the Command saves; it uses the myMailStatus and isAttachment
		/// values set by the save that started it.
		/// </summary>
		private void cmd_OnAfterSave(object sender, Command.SaveEventArgs e)
		{
            try
            {
                // Only a whole-item save that was not cancelled sets the mail's saved status;
                // attachment saves do not.
                if (!e.Cancel && !isAttachment)
                    myMailStatus.SetMailProp(1);
                // Subject and ReceivedTime are read through late binding because the item may be
                // any of several interop types; if either read throws, the empty catch skips the
                // log entry and the delete.
                string strSubject = (string)myMailStatus.mail.GetType().InvokeMember("Subject",
                    BindingFlags.GetProperty, null, myMailStatus.mail, new object[] { });
                string strFolderPath = "";
                DateTime dtReceived;
                string strReceived;
                dtReceived = (DateTime)myMailStatus.mail.GetType().InvokeMember("ReceivedTime",
                    BindingFlags.GetProperty, null, myMailStatus.mail, new object[] { });
                strReceived = dtReceived.ToString();
                try
                {
                    // The folder path comes from the active explorer; with no explorer the path
                    // stays empty.
                    strFolderPath = ((Microsoft.Office.Interop.Outlook.Application)Connect.applicationObject).ActiveExplorer().CurrentFolder.FullFolderPath;
                }
                catch { }
                Redemption.SafeMailItemClass item = new Redemption.SafeMailItemClass();
                item.Item = myMailStatus.mail;
                // The internet message ID is read through the wrapper's field access, using the
                // property tag held in Global.
                string strId = (string)(item.get_Fields(Global.PR_INTERNET_MESSAGE_ID));
                string strDocumentDesc = string.Format(RC.Log.MessageDescription, new object[] { strSubject, item.SenderEmailAddress, 
                    item.To, strReceived, strFolderPath, strId });
                // Cancelled saves are logged as errors, others as informational, and any exception
                // text goes in front of the message description.
                Global.AddLog(Path.GetFileName(e.File), (isAttachment ? RC.Log.AddAttachment : RC.Log.AddMessage),
                    strSubject, RC.Log.ModuleManual, System.Environment.MachineName, (e.Cancel ? eType.Error : eType.Informational),
                    (e.Exception == null ? "" : RC.Log.ErrorDesc + "|" + e.Exception.Message + "||") +
                    strDocumentDesc);
                // The saved file is removed once it is logged.
                System.IO.File.Delete(e.File);
            }
            catch { }
        }

		private void OnSaveAttFS(Microsoft.Office.Core.CommandBarButton cmb, ref bool CancelDefault)
		{
			Microsoft.Office.Interop.Outlook.Explorer explorer = ((Microsoft.Office.Interop.Outlook.Application)Connect.applicationObject).ActiveExplorer();
			// Selection is 1-based, so this is the first selected item; any other selected items
			// are ignored.
			object item = explorer.Selection[1];
			if (item is MailItem || item is TaskItem || item is ContactItem)
			{
				AddAttachToLansaRelXP(item);
			}
		}

		/// <summary>
		/// Sets the explorer buttons' Enabled state, first from the built-in menu commands and, if
		/// that lookup fails, from the selection itself.
		/// </summary>
		public void RefreshExplorerMenuItems()
		{
			try
			{
				Microsoft.Office.Interop.Outlook.Explorer explorer = ((Microsoft.Office.Interop.Outlook.Application)Connect.applicationObject).ActiveExplorer();
				// Both buttons start disabled, so a failure anywhere below leaves them off.
				SaveBtn.Enabled = false;
				SaveAttBtn.Enabled = false;
				try
				{
					if(explorer.CurrentFolder.DefaultItemType == OlItemType.olMailItem || 
						explorer.CurrentFolder.DefaultItemType == OlItemType.olTaskItem ||
						explorer.CurrentFolder.DefaultItemType == OlItemType.olContactItem ||
						explorer.CurrentFolder.DefaultItemType == OlItemType.olNoteItem)
					{
						object Missing = System.Reflection.Missing.Value;
						// Copies the Enabled state of a built-in menu control found by its ID; if
						// FindControl finds nothing, the null access throws and control moves to
						// the selection-based catch below.
						SaveBtn.Enabled = explorer.CommandBars["Menu Bar"].FindControl(Missing, 748, Missing, Missing, true).Enabled;
						// Note folders never enable the attachment button.
						SaveAttBtn.Enabled = (explorer.CurrentFolder.DefaultItemType != OlItemType.olNoteItem && explorer.CommandBars["Menu Bar"].FindControl(Missing, 30126, Missing, Missing, true).Enabled);//Mail attachment
					}
				}
				catch
				{
					selection = explorer.Selection;
					// Fallback by selection size: no selection leaves both buttons off; one
					// supported item enables Save and sets the attachment button from
					// EnableAttBtn; several items enable only Save, and only in a supported folder
					// type.
					switch(selection.Count)
					{
						case 0:
							break;
						case 1:
							if(selection[1] is MailItem || selection[1] is TaskItem || 
								selection[1] is ContactItem || selection[1] is NoteItem)
							{
								SaveBtn.Enabled = true;
								SaveAttBtn.Enabled = EnableAttBtn(selection[1]);
							}
							break;
						default:
							if(explorer.CurrentFolder.DefaultItemType == OlItemType.olMailItem || 
								explorer.CurrentFolder.DefaultItemType == OlItemType.olTaskItem ||
								explorer.CurrentFolder.DefaultItemType == OlItemType.olContactItem ||
								explorer.CurrentFolder.DefaultItemType == OlItemType.olNoteItem)
							{
								SaveBtn.Enabled = true;
							}
							break;
					}
				}
				// The toolbar copies follow the menu buttons; if a copy is null, the outer empty
				// catch ends the method.
				SaveBtn_FS.Enabled = SaveBtn.Enabled;
				SaveAttBtn_FS.Enabled = SaveAttBtn.Enabled;
			}
			catch{}
		}

		private Microsoft.Office.Core.CommandBarPopup AddButtonToExplorerMenuBar (string tag, string caption)
		{
			// adds another tab to the Comandbar on explorer menu 
			// Returns the already present CommandbarPopup if found with the specific caption
            CommandBarPopup cmdbarPopup = null;
            try
            {
                // The caption indexer throws when no such popup exists, and the catch leaves
                // cmdbarPopup null so a new one is created.
                cmdbarPopup = (CommandBarPopup) (objExplorer.CommandBars["Menu Bar"]).Controls[caption]; // check if already present
                try
                {
                    // Reading Controls.Count tests whether the popup found can be used; if the
                    // read throws, the popup is deleted and created again.
                    if ((cmdbarPopup.Controls.Count) > 0) { } // just to check the access to the control - legacy code
                }
                catch
                {
                    cmdbarPopup.Delete(false);
                    cmdbarPopup = null;
                }
            }
            catch { } // do nothing catch block is to return true if control is there
			if(cmdbarPopup == null)
			{
				// not found so create it at Tools + 1
				int pos=0;
				try
				{
					// The popup goes right after Tools; without Tools it goes at the end, so a bar
					// with 7 controls puts it at position 8.
					pos = this.objExplorer.CommandBars["Menu Bar"].Controls["Tools"].Index;
				}
				catch
				{
					pos = this.objExplorer.CommandBars["Menu Bar"].Controls.Count;
				}
				// Temporary is false, so Office keeps the popup between sessions; that is why the
				// lookup by caption above comes first.
				cmdbarPopup = (CommandBarPopup) (this.objExplorer.CommandBars["Menu Bar"]).Controls.Add(
						MsoControlType.msoControlPopup, System.Reflection.Missing.Value, System.Reflection.Missing.Value, (pos + 1), false);
			}
            
            // Initialize properties of the CommandBarPopup control
			cmdbarPopup.Caption = caption;
			cmdbarPopup.Tag = tag;
			cmdbarPopup.Visible = true; 
			cmdbarPopup.Enabled = true;
			// return the popup menu
			return cmdbarPopup;
		}

		private Microsoft.Office.Core.CommandBarPopup AddButtonToInspecotrMenuBar (string tag, string caption)
		{
			// adds another tab to the Comandbar on inspector menu 
			// Returns the already present CommandbarPopup if found with the specific caption
			CommandBarPopup cmdbarPopup = null;
			try
			{
				// Unlike the explorer version, a popup found here is used without testing it, and
				// its Visible and Enabled are not set below.
				cmdbarPopup = (CommandBarPopup) (objInspector.CommandBars["Menu Bar"]).Controls[caption]; // check if already present
			}
			catch { } // do nothing catch block is to return true if control is there
			if(cmdbarPopup == null)
			{
				// not found so create it at Insert + 1
				int pos=0;
				try
				{
					// The popup goes right after the Insert menu, or at the end when the bar has
					// no Insert menu.
					pos = this.objInspector.CommandBars["Menu Bar"].Controls["Insert"].Index;
				}
				catch
				{
					pos = this.objInspector.CommandBars["Menu Bar"].Controls.Count;
				}
				
				cmdbarPopup = (CommandBarPopup) (this.objInspector.CommandBars["Menu Bar"]).Controls.Add(
					MsoControlType.msoControlPopup, System.Reflection.Missing.Value, System.Reflection.Missing.Value, (pos + 1), false);
			}
            // Initialize properties of the CommandBarPopup control
			cmdbarPopup.Caption = caption;
			cmdbarPopup.Tag = tag; 
			// return the popup menu
			return cmdbarPopup;
		}

		private Microsoft.Office.Core.CommandBarButton AddButtonToCommandBar(Microsoft.Office.Core.CommandBarPopup cmdbarPop,
			string caption, object position, string tag, string pictureName)
		{
			//adds a button to the comman bar popup
			CommandBarButton btn = null;
			bool isExist = true;
			try
			{
				// Looks for the button by caption first and then, below, by tag anywhere in the
				// bar, so a button with a changed caption is reused instead of added twice.
				btn = (CommandBarButton)cmdbarPop.Controls[caption]; // check if already present
			}
			catch{} // do nothing
			if(btn == null)
			{
				// check if the control is already present in the commandbar through the tag
				// we need this because during plugin upgrades a button with same functionality is present
				// at a different level (command bar popup) and we don't want the user to 
				// have them repeatedly
				btn = (CommandBarButton)(cmdbarPop.CommandBar.FindControl(MsoControlType.msoControlButton, System.Reflection.Missing.Value, tag, true, false)); 
			}
			try
			{
				if(btn == null)
				{
					// isExist is cleared only for a new button, and the check below uses it to
					// decide whether icons must be set.
					isExist = false;
					btn = (CommandBarButton) cmdbarPop.Controls.Add(Office.MsoControlType.msoControlButton,
						System.Reflection.Missing.Value, System.Reflection.Missing.Value, position, false);
					btn.Tag = tag;
					btn.Style = Microsoft.Office.Core.MsoButtonStyle.msoButtonIconAndCaption;
				}
				btn.Caption = caption;
				if(pictureName != "")
				{
					// Icons are set only on new buttons or when a menu reset is on; the mask name
					// adds "Mask" before the extension, so "save.ico" uses "saveMask.ico".
					if(!isExist || Global.ResetMenuEnabled)
					{
						btn.Picture = ImageConverter.ImageToIpicture(Global.GetResourceImage(pictureName));
						btn.Mask = ImageConverter.ImageToIpicture(Global.GetResourceImage(Path.GetFileNameWithoutExtension(pictureName) + "Mask" + Path.GetExtension(pictureName)));
					}
				}
				//we only want the OnClick action to be called
				btn.OnAction = "!<LansaRel.MSOutlook.MSOutlookXP>";
				btn.Visible = true;
				// Every button that is returned is made visible and enabled here; callers then
				// disable buttons to suit the item.
				btn.Enabled = true;
			}
			catch{} // do nothing
			//finally return the created button to the calling function
			return btn;
		}

		/// <summary>
		/// Adds a folder options page, keyed by the folder's EntryID, for mail, task, contact, post
		/// and note folders only.
		/// </summary>
		private void objNS_OptionsPagesAdd(Microsoft.Office.Interop.Outlook.PropertyPages Pages, Microsoft.Office.Interop.Outlook.MAPIFolder Folder)
		{
			if(Folder.DefaultItemType == OlItemType.olMailItem || Folder.DefaultItemType == OlItemType.olTaskItem ||
				Folder.DefaultItemType == OlItemType.olContactItem || Folder.DefaultItemType == OlItemType.olPostItem ||
				Folder.DefaultItemType == OlItemType.olNoteItem)
			{
				FolderOption myOption = new FolderOption(Folder.EntryID);
				Pages.Add(myOption, RC.FolderOption.Title);
			}
		}

		private void objExplorer_FolderSwitch()
		{
			// Collections are 1-based, so Items[1] is the first item; an empty folder is skipped.
			// The MailStatus is thrown away at once, so only the effects of Init on the first item
			// matter.
			if(this.objExplorer.CurrentFolder.Items.Count > 0)
			{
				MailStatus mailStatus = new MailStatus(1);
				mailStatus.Init(this.objExplorer.CurrentFolder.Items[1]);
			}
		}
	}
}
