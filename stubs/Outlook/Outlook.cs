// Stand-in for Outlook's object model (Microsoft.Office.Interop.Outlook), with the members that the
// add-in calls. The message store is a folder on disk: each subfolder is a mail folder and each .eml
// file in it a mail item, parsed and written through MimeKit. EntryIDs are the hex digits of the
// path of the folder or file within the store.
// Explorers and inspectors keep a selection and a current item; Move() into a folder raises that
// folder's Items.ItemAdd, as the arrival of a mail does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using Microsoft.Office.Core;
using MimeKit;

namespace Microsoft.Office.Interop.Outlook
{
	public enum OlItemType { olMailItem = 0, olAppointmentItem = 1, olContactItem = 2, olTaskItem = 3, olJournalItem = 4, olNoteItem = 5, olPostItem = 6 }
	public enum OlAttachmentType { olByValue = 1, olByReference = 4, olEmbeddeditem = 5, olOLE = 6 }
	public enum OlEditorType { olEditorText = 1, olEditorHTML = 2, olEditorRTF = 3, olEditorWord = 4 }
	public enum OlInspectorClose { olSave = 0, olDiscard = 1, olPromptForSave = 2 }
	public enum OlSaveAsType { olTXT = 0, olRTF = 1, olTemplate = 2, olMSG = 3, olDoc = 4, olHTML = 5, olVCard = 6, olVCal = 7, olICal = 8, olMSGUnicode = 9 }
	public enum OlUserPropertyType { olText = 1 }
	public enum OlImportance { olImportanceLow = 0, olImportanceNormal = 1, olImportanceHigh = 2 }
	public enum OlDefaultFolders { olFolderInbox = 6 }

	public delegate void ExplorerEvents_10_ActivateEventHandler();
	public delegate void ExplorerEvents_10_DeactivateEventHandler();
	public delegate void ExplorerEvents_10_SelectionChangeEventHandler();
	public delegate void ExplorerEvents_10_FolderSwitchEventHandler();
	public delegate void ExplorerEvents_10_CloseEventHandler();
	public delegate void InspectorEvents_10_ActivateEventHandler();
	public delegate void InspectorEvents_10_DeactivateEventHandler();
	public delegate void InspectorEvents_10_CloseEventHandler();
	public delegate void ExplorersEvents_NewExplorerEventHandler(Explorer Explorer);
	public delegate void InspectorsEvents_NewInspectorEventHandler(Inspector Inspector);
	public delegate void ItemsEvents_ItemAddEventHandler(object Item);
	public delegate void NameSpaceEvents_OptionsPagesAddEventHandler(PropertyPages Pages, MAPIFolder Folder);

	public interface _Application { NameSpace Session { get; } }
	public interface _NameSpace { MAPIFolder GetFolderFromID(string EntryIDFolder, object EntryIDStore); Folders Folders { get; } }

	public class Application : _Application
	{
		internal Explorer activeExplorer;
		internal Inspector activeInspector;
		private NameSpace session;

		/// <summary>The message store is the folder storeFolder; each subfolder is a mail folder.</summary>
		public Application(string storeFolder)
		{
			session = new NameSpace(this, storeFolder);
			Explorers = new Explorers(this);
			Inspectors = new Inspectors(this);
		}

		public NameSpace Session { get { return session; } }
		public Explorers Explorers { get; private set; }
		public Inspectors Inspectors { get; private set; }

		public Explorer ActiveExplorer() { return activeExplorer; }
		public Inspector ActiveInspector() { return activeInspector; }

		/// <summary>
		/// Type is ignored in this stub. Outlook accepts only "MAPI".
		/// </summary>
		public NameSpace GetNamespace(string Type) { return session; }

		public object CreateItem(OlItemType ItemType)
		{
			// ItemType is ignored, so this always gives a mail item. Outlook creates an item of
			// the type asked for.
			return new MailItem(session, new MimeMessage(), null);
		}
	}

	public class NameSpace : _NameSpace
	{
		internal Application app;
		private MAPIFolder root;

		public event NameSpaceEvents_OptionsPagesAddEventHandler OptionsPagesAdd;

		internal NameSpace(Application app, string storeFolder)
		{
			this.app = app;
			Directory.CreateDirectory(storeFolder);
			root = new MAPIFolder(this, null, Path.GetFullPath(storeFolder));
		}

		public Folders Folders { get { return root.Folders; } }

		public MAPIFolder GetDefaultFolder(OlDefaultFolders FolderType)
		{
			// FolderType is ignored, so this is always the Inbox subfolder, or null if the store
			// has none. Outlook gives the default folder of the type asked for.
			return root.Find(Path.Combine(root.Dir, "Inbox"));
		}

		public MAPIFolder GetFolderFromID(string EntryIDFolder, object EntryIDStore)
		{
			MAPIFolder found = root.Find(PathOf(EntryIDFolder));
			if (found == null)
				throw new ArgumentException("No folder " + EntryIDFolder);
			return found;
		}

		public object GetItemFromID(string EntryIDItem, object EntryIDStore)
		{
			MAPIFolder folder = root.Find(Path.GetDirectoryName(PathOf(EntryIDItem)));
			if (folder != null)
				foreach (object item in folder.Items)
					if (((MailItem)item).EntryID == EntryIDItem)
						return item;
			throw new ArgumentException("No item " + EntryIDItem);
		}

		internal string IdOf(string path)
		{
			string relative = path.Substring(root.Dir.Length).TrimStart(Path.DirectorySeparatorChar);
			return BitConverter.ToString(System.Text.Encoding.UTF8.GetBytes(relative)).Replace("-", "");
		}

		internal string PathOf(string id)
		{
			byte[] bytes = new byte[id.Length / 2];
			for (int i = 0; i < bytes.Length; i++)
				bytes[i] = Convert.ToByte(id.Substring(i * 2, 2), 16);
			return Path.Combine(root.Dir, System.Text.Encoding.UTF8.GetString(bytes));
		}

		/// <summary>Opens a message file (.eml) as an item that belongs to no folder yet.</summary>
		public object OpenSharedItem(string Path)
		{
			return new MailItem(this, MimeMessage.Load(Path), null);
		}

		/// <summary>Shows the properties of a folder: the add-ins add their pages.</summary>
		public PropertyPages ShowFolderProperties(MAPIFolder folder)
		{
			PropertyPages pages = new PropertyPages();
			if (OptionsPagesAdd != null)
				OptionsPagesAdd(pages, folder);
			return pages;
		}
	}

	public class MAPIFolder
	{
		private NameSpace session;
		private MAPIFolder parent;
		private Folders folders;
		private Items items;

		internal MAPIFolder(NameSpace session, MAPIFolder parent, string path)
		{
			this.session = session;
			this.parent = parent;
			Dir = path;
		}

		internal string Dir { get; private set; }
		public string EntryID { get { return session.IdOf(Dir); } }
		public string Name { get { return Path.GetFileName(Dir); } }
		public string FullFolderPath { get { return parent == null ? "" : parent.FullFolderPath + "\\" + Name; } }
		/// <summary>
		/// This is fixed in this stub. Outlook gives the type of item the folder holds by default.
		/// </summary>
		public OlItemType DefaultItemType { get { return OlItemType.olMailItem; } }
		public object Parent { get { return parent; } }
		public NameSpace Session { get { return session; } }

		public Folders Folders
		{
			get
			{
				if (folders == null)
				{
					folders = new Folders();
					foreach (string dir in Directory.GetDirectories(Dir))
						folders.list.Add(new MAPIFolder(session, this, dir));
				}
				return folders;
			}
		}

		public Items Items
		{
			get
			{
				if (items == null)
				{
					items = new Items(session, this);
					string[] files = Directory.GetFiles(Dir, "*.eml");
					Array.Sort(files);
					foreach (string file in files)
						items.list.Add(new MailItem(session, MimeMessage.Load(file), file));
				}
				return items;
			}
		}

		internal MAPIFolder Find(string path)
		{
			if (path == Dir)
				return this;
			if (!path.StartsWith(Dir + Path.DirectorySeparatorChar))
				return null;
			foreach (MAPIFolder f in Folders)
			{
				MAPIFolder found = f.Find(path);
				if (found != null)
					return found;
			}
			return null;
		}
	}

	public class Folders : IEnumerable
	{
		internal List<MAPIFolder> list = new List<MAPIFolder>();
		public int Count { get { return list.Count; } }
		public MAPIFolder this[object index]
		{
			get
			{
				if (index is string)
					return list.Find(f => f.Name == (string)index);
				return list[(int)index - 1];
			}
		}
		public IEnumerator GetEnumerator() { return list.GetEnumerator(); }
	}

	/// <summary>The late-bound default member of a folder's items: Item(index), 1-based.</summary>
	[System.Reflection.DefaultMember("Item")]
	public abstract class _Items
	{
		internal List<object> list = new List<object>();
		public object Item(object Index) { return list[Convert.ToInt32(Index) - 1]; }
	}

	public class Items : _Items, IEnumerable
	{
		private NameSpace session;
		private MAPIFolder folder;

		public event ItemsEvents_ItemAddEventHandler ItemAdd;

		internal Items(NameSpace session, MAPIFolder folder)
		{
			this.session = session;
			this.folder = folder;
		}

		public int Count { get { return list.Count; } }
		public object this[object Index] { get { return Item(Index); } }
		public NameSpace Session { get { return session; } }
		public object Parent { get { return folder; } }
		public IEnumerator GetEnumerator() { return new List<object>(list).GetEnumerator(); }

		internal void Arrive(object item)
		{
			list.Add(item);
			if (ItemAdd != null)
				ItemAdd(item);
		}
	}

	public class PropertyPages
	{
		public ArrayList Pages = new ArrayList();
		public void Add(object Page, string Title) { Pages.Add(Page); }
	}

	public interface PropertyPage
	{
		void GetPageInfo(ref string HelpFile, ref int HelpContext);
		bool Dirty { get; }
		void Apply();
	}

	public class Selection : IEnumerable
	{
		internal List<object> list = new List<object>();
		public int Count { get { return list.Count; } }
		public object this[object Index] { get { return list[Convert.ToInt32(Index) - 1]; } }
		public IEnumerator GetEnumerator() { return list.GetEnumerator(); }
	}

	public interface ExplorerEvents_10_Event
	{
		event ExplorerEvents_10_ActivateEventHandler Activate;
		event ExplorerEvents_10_DeactivateEventHandler Deactivate;
		event ExplorerEvents_10_SelectionChangeEventHandler SelectionChange;
		event ExplorerEvents_10_FolderSwitchEventHandler FolderSwitch;
		event ExplorerEvents_10_CloseEventHandler Close;
	}

	public class Explorer : ExplorerEvents_10_Event
	{
		private Application app;
		private MAPIFolder currentFolder;
		private ExplorerEvents_10_ActivateEventHandler activate;
		private ExplorerEvents_10_DeactivateEventHandler deactivate;
		private ExplorerEvents_10_CloseEventHandler close;
		private ExplorerEvents_10_FolderSwitchEventHandler folderSwitch;

		public event ExplorerEvents_10_SelectionChangeEventHandler SelectionChange;
		event ExplorerEvents_10_ActivateEventHandler ExplorerEvents_10_Event.Activate { add { activate += value; } remove { activate -= value; } }
		event ExplorerEvents_10_DeactivateEventHandler ExplorerEvents_10_Event.Deactivate { add { deactivate += value; } remove { deactivate -= value; } }
		event ExplorerEvents_10_CloseEventHandler ExplorerEvents_10_Event.Close { add { close += value; } remove { close -= value; } }
		event ExplorerEvents_10_FolderSwitchEventHandler ExplorerEvents_10_Event.FolderSwitch { add { folderSwitch += value; } remove { folderSwitch -= value; } }

		internal Explorer(Application app, MAPIFolder folder)
		{
			this.app = app;
			currentFolder = folder;
			CommandBars = new CommandBars();
			Selection = new Selection();
		}

		public CommandBars CommandBars { get; private set; }
		public Selection Selection { get; private set; }
		public NameSpace Session { get { return app.Session; } }

		public MAPIFolder CurrentFolder
		{
			get { return currentFolder; }
			set
			{
				currentFolder = value;
				Selection.list.Clear();
				if (folderSwitch != null)
					folderSwitch();
			}
		}

		public void Activate()
		{
			if (app.activeExplorer == this)
				return;
			if (app.activeExplorer != null && app.activeExplorer.deactivate != null)
				app.activeExplorer.deactivate();
			app.activeExplorer = this;
			if (activate != null)
				activate();
		}

		public void ClearSelection()
		{
			Selection.list.Clear();
			if (SelectionChange != null)
				SelectionChange();
		}

		public void AddToSelection(object Item)
		{
			Selection.list.Add(Item);
			if (SelectionChange != null)
				SelectionChange();
		}

		public void Close()
		{
			app.Explorers.list.Remove(this);
			if (app.activeExplorer == this)
				app.activeExplorer = null;
			if (close != null)
				close();
		}
	}

	public class Explorers : IEnumerable
	{
		private Application app;
		internal List<Explorer> list = new List<Explorer>();

		public event ExplorersEvents_NewExplorerEventHandler NewExplorer;

		internal Explorers(Application app) { this.app = app; }

		public int Count { get { return list.Count; } }
		public Explorer this[object Index] { get { return list[Convert.ToInt32(Index) - 1]; } }

		public Explorer Add(object Folder, object DisplayMode)
		{
			Explorer e = new Explorer(app, (MAPIFolder)Folder);
			list.Add(e);
			if (app.activeExplorer == null)
				app.activeExplorer = e;
			if (NewExplorer != null)
				NewExplorer(e);
			return e;
		}

		public IEnumerator GetEnumerator() { return list.GetEnumerator(); }
	}

	public interface InspectorEvents_10_Event
	{
		event InspectorEvents_10_ActivateEventHandler Activate;
		event InspectorEvents_10_DeactivateEventHandler Deactivate;
		event InspectorEvents_10_CloseEventHandler Close;
	}

	public class Inspector : InspectorEvents_10_Event
	{
		private Application app;
		private InspectorEvents_10_ActivateEventHandler activate;
		private InspectorEvents_10_DeactivateEventHandler deactivate;
		private InspectorEvents_10_CloseEventHandler close;

		event InspectorEvents_10_ActivateEventHandler InspectorEvents_10_Event.Activate { add { activate += value; } remove { activate -= value; } }
		event InspectorEvents_10_DeactivateEventHandler InspectorEvents_10_Event.Deactivate { add { deactivate += value; } remove { deactivate -= value; } }
		event InspectorEvents_10_CloseEventHandler InspectorEvents_10_Event.Close { add { close += value; } remove { close -= value; } }

		internal Inspector(Application app, object item)
		{
			this.app = app;
			CurrentItem = item;
			CommandBars = new CommandBars();
		}

		public object CurrentItem { get; private set; }
		public CommandBars CommandBars { get; private set; }
		/// <summary>
		/// This is fixed in this stub. Outlook reports the editor that the window uses.
		/// </summary>
		public OlEditorType EditorType { get { return OlEditorType.olEditorText; } }

		public void Activate()
		{
			if (app.activeInspector == this)
				return;
			if (app.activeInspector != null && app.activeInspector.deactivate != null)
				app.activeInspector.deactivate();
			app.activeInspector = this;
			if (activate != null)
				activate();
		}

		public void Close(OlInspectorClose SaveMode)
		{
			if (SaveMode == OlInspectorClose.olSave && CurrentItem is MailItem)
				((MailItem)CurrentItem).Save();
			app.Inspectors.list.Remove(this);
			if (app.activeInspector == this)
				app.activeInspector = null;
			if (close != null)
				close();
		}
	}

	public class Inspectors : IEnumerable
	{
		private Application app;
		internal List<Inspector> list = new List<Inspector>();

		public event InspectorsEvents_NewInspectorEventHandler NewInspector;

		internal Inspectors(Application app) { this.app = app; }

		public int Count { get { return list.Count; } }
		public Inspector this[object Index] { get { return list[Convert.ToInt32(Index) - 1]; } }

		/// <summary>Opens a window on the item; the add-ins get NewInspector before it is shown.</summary>
		public Inspector Add(object Item)
		{
			Inspector i = new Inspector(app, Item);
			list.Add(i);
			if (NewInspector != null)
				NewInspector(i);
			i.Activate();
			return i;
		}

		public IEnumerator GetEnumerator() { return list.GetEnumerator(); }
	}

	public class MailItem
	{
		private NameSpace session;
		internal MimeMessage message;
		private Attachments attachments;
		private UserProperties userProperties;

		internal MailItem(NameSpace session, MimeMessage message, string file)
		{
			this.session = session;
			this.message = message;
			this.file = file;
			attachments = new Attachments(this);
			userProperties = new UserProperties(this);
		}

		private string file;
		public string EntryID { get { return file == null ? "" : session.IdOf(file); } }
		public NameSpace Session { get { return session; } }
		public bool Sent { get { return message.Date != DateTimeOffset.MinValue && message.From.Count > 0; } }
		public bool UnRead { get; set; }
		public string Subject { get { return message.Subject ?? ""; } set { message.Subject = value; } }
		public string Body { get { return message.TextBody ?? ""; } }
		public DateTime ReceivedTime { get { return message.Date.LocalDateTime; } }
		public DateTime SentOn { get { return message.Date.LocalDateTime; } }
		public string To { get { return Names(message.To); } }
		public string CC { get { return Names(message.Cc); } }
		public string SenderName { get { return Sender.Name; } }
		public string SenderEmailAddress { get { return Sender.Address; } }
		internal MailboxAddress Sender
		{
			get
			{
				foreach (MailboxAddress m in message.From.Mailboxes)
					return m;
				return new MailboxAddress("", "");
			}
		}
		public OlImportance Importance
		{
			get
			{
				return message.Importance == MessageImportance.High ? OlImportance.olImportanceHigh
					: message.Importance == MessageImportance.Low ? OlImportance.olImportanceLow : OlImportance.olImportanceNormal;
			}
		}
		public Attachments Attachments { get { return attachments; } }
		public UserProperties UserProperties { get { return userProperties; } }
		public Recipients Recipients
		{
			get
			{
				Recipients r = new Recipients();
				foreach (MailboxAddress m in message.To.Mailboxes)
					r.list.Add(new Recipient { Name = string.IsNullOrEmpty(m.Name) ? m.Address : m.Name, Address = m.Address });
				foreach (MailboxAddress m in message.Cc.Mailboxes)
					r.list.Add(new Recipient { Name = string.IsNullOrEmpty(m.Name) ? m.Address : m.Name, Address = m.Address });
				return r;
			}
		}

		private static string Names(InternetAddressList list)
		{
			List<string> names = new List<string>();
			foreach (MailboxAddress m in list.Mailboxes)
				names.Add(string.IsNullOrEmpty(m.Name) ? m.Address : m.Name);
			return string.Join("; ", names);
		}

		/// <summary>Writes the item back to its file; a new item has none and stays in memory.</summary>
		public void Save()
		{
			if (file != null)
				ToMime().WriteTo(file);
		}

		public void SaveAs(string Path, object Type)
		{
			// An omitted Type means olMSG, as in Outlook. This stub writes every type other than
			// text and HTML in internet format, whereas Outlook writes its own message format for
			// olMSG.
			switch (Type == null ? OlSaveAsType.olMSG : (OlSaveAsType)Convert.ToInt32(Type))
			{
				case OlSaveAsType.olTXT:
					File.WriteAllText(Path, "Subject: " + Subject + "\r\n\r\n" + Body);
					break;
				case OlSaveAsType.olHTML:
					File.WriteAllText(Path, message.HtmlBody ?? "<html><body><pre>" + System.Net.WebUtility.HtmlEncode(Body) + "</pre></body></html>");
					break;
				default:
					// The message in internet format (the headers that the e-mail metadata is read from).
					ToMime().WriteTo(Path);
					break;
			}
		}

		/// <summary>The message with its attachments and user properties (X-User-Property-Name headers).</summary>
		internal MimeMessage ToMime()
		{
			foreach (UserProperty p in userProperties.list)
				message.Headers["X-User-Property-" + p.Name] = Convert.ToString(p.Value);
			if (attachments.added.Count > 0)
			{
				BodyBuilder builder = new BodyBuilder();
				builder.TextBody = message.TextBody;
				foreach (MimeEntity a in message.Attachments)
					builder.Attachments.Add(a);
				foreach (string file in attachments.added)
					builder.Attachments.Add(file);
				message.Body = builder.ToMessageBody();
				attachments.added.Clear();
			}
			return message;
		}

		public void Display(object Modal)
		{
			session.app.Inspectors.Add(this);
		}

		public void Close(OlInspectorClose SaveMode)
		{
			foreach (Inspector i in new List<Inspector>(session.app.Inspectors.list))
				if (i.CurrentItem == this)
					i.Close(SaveMode);
		}

		public void Delete()
		{
			if (file == null)
				return;
			MAPIFolder folder = session.GetFolderFromID(session.IdOf(System.IO.Path.GetDirectoryName(file)), null);
			folder.Items.list.Remove(this);
			File.Delete(file);
			file = null;
		}

		/// <summary>Moves the item into a folder: it is written there and the folder's ItemAdd is raised.</summary>
		public object Move(MAPIFolder DestFldr)
		{
			Delete();
			file = System.IO.Path.Combine(DestFldr.Dir, Guid.NewGuid().ToString("N") + ".eml");
			Items items = DestFldr.Items;
			Save();
			items.Arrive(this);
			return this;
		}
	}

	public class TaskItem { }
	public class ContactItem { }
	public class NoteItem { }
	public class TaskRequestItem { }
	public class TaskRequestUpdateItem { }
	public class TaskRequestAcceptItem { }
	public class TaskRequestDeclineItem { }

	public class Attachments : IEnumerable
	{
		private MailItem mail;
		internal List<string> added = new List<string>();

		internal Attachments(MailItem mail) { this.mail = mail; }

		private List<Attachment> All
		{
			get
			{
				List<Attachment> all = new List<Attachment>();
				foreach (MimeEntity e in mail.message.Attachments)
					if (e is MimePart)
						all.Add(new Attachment((MimePart)e, null));
				foreach (string file in added)
					all.Add(new Attachment(null, file));
				return all;
			}
		}

		public int Count { get { return All.Count; } }
		public Attachment this[object Index] { get { return All[Convert.ToInt32(Index) - 1]; } }

		public Attachment Add(object Source, object Type, object Position, object DisplayName)
		{
			// Type, Position and DisplayName are ignored here. In Outlook, DisplayName sets the
			// name shown for the attachment.
			added.Add((string)Source);
			return new Attachment(null, (string)Source);
		}

		public IEnumerator GetEnumerator() { return All.GetEnumerator(); }
	}

	public class Attachment
	{
		private MimePart part;
		private string file;

		internal Attachment(MimePart part, string file)
		{
			this.part = part;
			this.file = file;
		}

		public string FileName { get { return part != null ? part.FileName : System.IO.Path.GetFileName(file); } }
		public string DisplayName { get { return FileName; } }

		public void SaveAsFile(string Path)
		{
			if (part == null)
			{
				File.Copy(file, Path, true);
				return;
			}
			using (FileStream s = File.Create(Path))
				part.Content.DecodeTo(s);
		}
	}

	public class Recipients : IEnumerable
	{
		internal List<Recipient> list = new List<Recipient>();
		public int Count { get { return list.Count; } }
		public IEnumerator GetEnumerator() { return list.GetEnumerator(); }
	}

	public class Recipient
	{
		public string Name { get; set; }
		public string Address { get; set; }
	}

	public class UserProperties : IEnumerable
	{
		private MailItem mail;
		internal List<UserProperty> list = new List<UserProperty>();

		internal UserProperties(MailItem mail) { this.mail = mail; }

		public UserProperty Add(string Name, OlUserPropertyType Type, object AddToFolderFields, object DisplayFormat)
		{
			UserProperty p = Find(Name, null);
			if (p == null)
			{
				p = new UserProperty { Name = Name, Value = mail.message.Headers["X-User-Property-" + Name] };
				list.Add(p);
			}
			return p;
		}

		public UserProperty Find(string Name, object Custom)
		{
			return list.Find(p => p.Name == Name);
		}

		public IEnumerator GetEnumerator() { return list.GetEnumerator(); }
	}

	public class UserProperty
	{
		public string Name { get; set; }
		public object Value { get; set; }
	}
}
