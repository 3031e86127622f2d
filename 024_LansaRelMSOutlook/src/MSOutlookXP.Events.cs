using System;
using System.IO;
using System.Collections;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Outlook;

namespace LansaRel.MSOutlook
{
	public partial class MSOutlookXP
	{
		/// <summary>
		/// Hooks the explorer's events and menu buttons. The events of the whole session (new
		/// explorers, folder property pages, mail arriving in the Inbox) are hooked once.
		/// </summary>
		public void RegisterExplorerEvents()
		{
			ExplorerEvents_10_Event events = (ExplorerEvents_10_Event)objExplorer;
			events.Activate += new ExplorerEvents_10_ActivateEventHandler(OnExplorer_Activate);
			events.Deactivate += new ExplorerEvents_10_DeactivateEventHandler(OnExplorer_Deactivate);
			events.SelectionChange += new ExplorerEvents_10_SelectionChangeEventHandler(OnSelectionChange);
			events.FolderSwitch += new ExplorerEvents_10_FolderSwitchEventHandler(objExplorer_FolderSwitch);
			events.Close += new ExplorerEvents_10_CloseEventHandler(OnExplorer_Close);

			SaveBtn.Click += new _CommandBarButtonEvents_ClickEventHandler(OnSaveFS);
			SaveAttBtn.Click += new _CommandBarButtonEvents_ClickEventHandler(OnSaveAttFS);
			OptionsBtn.Click += new _CommandBarButtonEvents_ClickEventHandler(OnOptionFS);
			HelpBtn.Click += new _CommandBarButtonEvents_ClickEventHandler(OnHelp);
			WebBtn.Click += new _CommandBarButtonEvents_ClickEventHandler(OnWeb);

			// RegisterExplorerEvents runs for every explorer, so these flags keep the session-wide
			// handlers from being hooked more than once.
			if (!bExplorerEventAdded)
			{
				bExplorerEventAdded = true;
				// The collections are held in fields so their event sources stay referenced while
				// the handlers are needed.
				Exps = objOutlook.Explorers;
				Exps.NewExplorer += new ExplorersEvents_NewExplorerEventHandler(NewExplorerMethod);
				// This shares its flag with RegisterInspectorEvents, so NewInspector is hooked
				// only once whichever method runs first.
				if (!bInspectorEventAdded)
				{
					bInspectorEventAdded = true;
					Insps = objOutlook.Inspectors;
					Insps.NewInspector += new InspectorsEvents_NewInspectorEventHandler(NewInspectorMethod);
				}
				objNS = objOutlook.GetNamespace("MAPI");
				objNS.OptionsPagesAdd += new NameSpaceEvents_OptionsPagesAddEventHandler(objNS_OptionsPagesAdd);
				items = objNS.GetDefaultFolder(OlDefaultFolders.olFolderInbox).Items;
				items.ItemAdd += new ItemsEvents_ItemAddEventHandler(OnAddingMailToInbox);
			}
			RefreshExplorerMenuItems();
		}

		/// <summary>
		/// Hooks the inspector's events; new inspectors are watched once for the session.
		/// </summary>
		public void RegisterInspectorEvents()
		{
			InspectorEvents_10_Event events = (InspectorEvents_10_Event)objInspector;
			events.Activate += new InspectorEvents_10_ActivateEventHandler(OnInspector_Activate);
			events.Deactivate += new InspectorEvents_10_DeactivateEventHandler(OnInspector_Deactivate);
			events.Close += new InspectorEvents_10_CloseEventHandler(OnInspector_Close);
			if (!bInspectorEventAdded)
			{
				bInspectorEventAdded = true;
				Insps = objOutlook.Inspectors;
				Insps.NewInspector += new InspectorsEvents_NewInspectorEventHandler(NewInspectorMethod);
			}
		}

		public void RegisterInspectorMenuEvents()
		{
			SaveInsBtn.Click += new _CommandBarButtonEvents_ClickEventHandler(OnSaveFSInspector);
			SaveAttInsBtn.Click += new _CommandBarButtonEvents_ClickEventHandler(OnSaveAttFSInspector);
			InsertAttInsBtn.Click += new _CommandBarButtonEvents_ClickEventHandler(OnInsertAttToItem);
			HelpBtnIns.Click += new _CommandBarButtonEvents_ClickEventHandler(OnHelp);
			WebBtnIns.Click += new _CommandBarButtonEvents_ClickEventHandler(OnWeb);
		}

		/// <summary>
		/// True when the item has attachments.
		/// </summary>
		public bool EnableAttBtn(object item)
		{
			try
			{
				// Late binding lets this work for any item type. Items without Attachments throw
				// and count as having none.
				object attachments = item.GetType().InvokeMember("Attachments", BindingFlags.GetProperty, null, item, new object[] {});
				return (int)attachments.GetType().InvokeMember("Count", BindingFlags.GetProperty, null, attachments, new object[] {}) > 0;
			}
			catch
			{
				return false;
			}
		}

		private void OnExplorer_Close()
		{
			MSOutlookXPList.Remove(this);
		}

		private void OnInspector_Close()
		{
			MSOutlookXPList.Remove(this);
			// Unhooking stops the closed inspector from calling back into this instance.
			InspectorEvents_10_Event events = (InspectorEvents_10_Event)objInspector;
			events.Activate -= new InspectorEvents_10_ActivateEventHandler(OnInspector_Activate);
			events.Deactivate -= new InspectorEvents_10_DeactivateEventHandler(OnInspector_Deactivate);
			events.Close -= new InspectorEvents_10_CloseEventHandler(OnInspector_Close);
		}

		/// <summary>
		/// Writes the item (or attachment) number index to a temporary file that the save adds to
		/// the space. A single item takes the name given in the dialog; several keep their own names.
		/// The file type is the one of the chosen filter.
		/// </summary>
		private string cmd_OnBeforeSave(object sender, int index, string name, int FilterIndex)
		{
			try
			{
				string[] filters = ((Command)sender).Filters;
				if (isAttachment)
				{
					// Outlook attachment collections start at 1, while myMails starts at 0.
					string file = RC.TempPath + Global.ConvertSpecCharToRealChar((string)myMails[index]);
					Attachments attachments = (Attachments)myMailStatus.mail.GetType().InvokeMember("Attachments", BindingFlags.GetProperty, null, myMailStatus.mail, new object[] {});
					attachments[index + 1].SaveAsFile(file);
					return file;
				}
				myMailStatus.Init(myMails[index]);
				// Filters read as "Description|*.ext;*.ext2", and the first pattern gives the
				// extension: "Text|*.txt;*.log" gives ".txt". An out-of-range FilterIndex falls
				// back to the first filter.
				string ext = Path.GetExtension(filters[FilterIndex < filters.Length ? FilterIndex : 0].Split('|')[1].Split(';')[0].Trim());
				string path = RC.TempPath + (myMails.Count == 1 ? Path.GetFileNameWithoutExtension(name) : Path.GetFileNameWithoutExtension(myMailStatus.mailName)) + ext;
				// Any extension not listed below is saved as an Outlook message.
				OlSaveAsType type = OlSaveAsType.olMSG;
				switch (ext.ToLower())
				{
					case ".txt": type = OlSaveAsType.olTXT; break;
					case ".oft": type = OlSaveAsType.olTemplate; break;
					case ".htm": type = OlSaveAsType.olHTML; break;
					case ".rtf": type = OlSaveAsType.olRTF; break;
					case ".vcf": type = OlSaveAsType.olVCard; break;
				}
				try
				{
					// A file left by an earlier save is removed first. Errors are ignored, since
					// the file may not be there.
					System.IO.File.Delete(path);
				}
				catch {}
				object mail = myMails[index];
				mail.GetType().InvokeMember("SaveAs", BindingFlags.InvokeMethod, null, mail, new object[] { path, type });
				return path;
			}
			catch (System.Exception e)
			{
				Global.MakeLog(e);
				// A null return tells the command that this item was not written.
				return null;
			}
		}

		/// <summary>
		/// Adds the attachments of an item to a space through the save dialog, after the licence
		/// check; the item is then marked as having its attachments imported.
		/// </summary>
		private void AddAttachToLansaRelXP(object item)
		{
			LansaRel.Explorer.Global.CheckExpiry();
			// This must be set before Save, so that cmd_OnBeforeSave takes the attachment branch.
			isAttachment = true;
			myMailStatus = new MailStatus(1);
			myMailStatus.Init(item);
			if (!myMailStatus.isAttImportable())
				return;
			Attachments attachments = (Attachments)item.GetType().InvokeMember("Attachments", BindingFlags.GetProperty, null, item, new object[] {});
			myMails = new ArrayList();
			for (int i = 1; i <= attachments.Count; i++)
				myMails.Add(attachments[i].FileName);
			if (myMails.Count == 0)
				return;
			Command cmd = new Command();
			cmd.OnBeforeSave += new Command.BeforeSave(cmd_OnBeforeSave);
			cmd.OnAfterSave += new Command.AfterSave(cmd_OnAfterSave);
			cmd.Title = RC.Resources.SaveAs;
			cmd.Count = myMails.Count;
			// The first attachment's name is offered as the default name.
			cmd.Name = Path.GetFileNameWithoutExtension((string)myMails[0]);
			cmd.Filters = new string[] {"All Files|*.*"};
			try
			{
				// An empty result means nothing was saved, and then the item is not marked.
				if (cmd.Save() != "")
				{
					myMailStatus.SetMailProp(2);
					MessageBox.Show(string.Format(RC.Messages.MailsAddedToLansaRel, cmd.Count), RC.MainLayout.LansaRel, MessageBoxButtons.OK, MessageBoxIcon.Information);
				}
			}
			catch
			{
				MessageBox.Show(RC.Messages.FileCannotCopy, RC.MainLayout.LansaRel, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}
	}
}
