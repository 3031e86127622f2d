// Stand-in for Office's shared interop (Microsoft.Office.Core: CommandBars, file dialog filters,
// document properties), stdole's picture types and Extensibility's IDTExtensibility2, with only the
// members that 023 calls. Command bars hold their controls in lists; a button's Execute raises Click.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Microsoft.Office.Core
{
	public enum MsoControlType { msoControlCustom = 0, msoControlButton = 1, msoControlPopup = 10 }
	public enum MsoTriState { msoFalse = 0, msoTrue = -1 }
	public enum MsoButtonStyle { msoButtonAutomatic = 0, msoButtonIcon = 1, msoButtonCaption = 2, msoButtonIconAndCaption = 3 }
	public enum MsoBarPosition { msoBarLeft = 0, msoBarTop = 1, msoBarRight = 2, msoBarBottom = 3, msoBarFloating = 4, msoBarPopup = 5 }
	public enum MsoButtonState { msoButtonUp = 0, msoButtonDown = -1 }
	public enum MsoFileDialogType { msoFileDialogOpen = 1, msoFileDialogSaveAs = 2 }
	public enum MsoScaleFrom { msoScaleFromTopLeft = 0, msoScaleFromMiddle = 1, msoScaleFromBottomRight = 2 }

	public delegate void _CommandBarButtonEvents_ClickEventHandler(CommandBarButton Ctrl, ref bool CancelDefault);

	public class _CommandBars : IEnumerable
	{
		protected List<CommandBar> bars = new List<CommandBar>();

		public _CommandBars()
		{
			// Only the menu bar exists at first, so a name such as "Standard" throws here, while
			// Office returns its built-in bar.
			bars.Add(new CommandBar(this, "Menu Bar", MsoBarPosition.msoBarTop));
		}

		public int Count { get { return bars.Count; } }
		public CommandBar ActiveMenuBar { get { return bars[0]; } }

		/// <summary>By 1-based position or by name; an unknown name throws, as Office does.</summary>
		public CommandBar this[object index]
		{
			get
			{
				if (index is int)
					return bars[(int)index - 1];
				foreach (CommandBar bar in bars)
					if (bar.Name == (string)index || bar.NameLocal == (string)index)
						return bar;
				throw new ArgumentException("No command bar " + index);
			}
		}

		public CommandBar Add(object Name, object Position, object MenuBar, object Temporary)
		{
			CommandBar bar = new CommandBar(this, Name as string ?? "Custom " + bars.Count, Position is MsoBarPosition ? (MsoBarPosition)Position : MsoBarPosition.msoBarTop);
			bars.Add(bar);
			return bar;
		}

		internal void Remove(CommandBar bar) { bars.Remove(bar); }

		internal IEnumerable<CommandBarControl> AllControls()
		{
			foreach (CommandBar bar in bars.ToArray())
				foreach (CommandBarControl c in bar.Controls.list.ToArray())
					yield return c;
		}

		public CommandBarControl FindControl(object Type, object Id, object Tag, object Visible)
		{
			CommandBarControls found = FindControls(Type, Id, Tag, Visible);
			return found == null ? null : found[1];
		}

		/// <summary>Controls of every bar that match the given type and tag; null when none do.</summary>
		public CommandBarControls FindControls(object Type, object Id, object Tag, object Visible)
		{
			CommandBarControls found = new CommandBarControls(null);
			foreach (CommandBarControl c in AllControls())
				if (c.Matches(Type, Id, Tag, Visible))
					found.list.Add(c);
			return found.Count == 0 ? null : found;
		}

		public IEnumerator GetEnumerator() { return bars.GetEnumerator(); }
	}

	public class CommandBars : _CommandBars { }

	public class CommandBar
	{
		internal _CommandBars owner;
		public CommandBar(_CommandBars owner, string name, MsoBarPosition position)
		{
			this.owner = owner;
			Name = name;
			Position = position;
			Controls = new CommandBarControls(this);
		}
		public string Name;
		/// <summary>Renaming a bar changes both its names.</summary>
		public string NameLocal { get { return Name; } set { Name = value; } }
		public MsoBarPosition Position;
		public bool Visible;
		public bool Enabled = true;
		public int RowIndex, Left, Top;
		public CommandBarControls Controls { get; }

		internal IEnumerable<CommandBarControl> AllControls()
		{
			foreach (CommandBarControl c in Controls.list.ToArray())
			{
				yield return c;
				if (c is CommandBarPopup)
					foreach (CommandBarControl sub in ((CommandBarPopup)c).CommandBar.AllControls())
						yield return sub;
			}
		}

		public CommandBarControl FindControl(object Type, object Id, object Tag, object Visible, object Recursive)
		{
			foreach (CommandBarControl c in Recursive is bool && (bool)Recursive ? AllControls() : Controls.list)
				if (c.Matches(Type, Id, Tag, Visible))
					return c;
			return null;
		}

		/// <summary>Removes the controls added with Temporary set.</summary>
		public void Reset() { Controls.list.RemoveAll(c => c.temporary); }
		/// <summary>
		/// Any bar can be deleted here, the menu bar too, unlike Office, which refuses to delete a
		/// built-in bar.
		/// </summary>
		public void Delete() { owner.Remove(this); }
	}

	public class CommandBarControls : IEnumerable
	{
		internal List<CommandBarControl> list = new List<CommandBarControl>();
		CommandBar parent;
		internal CommandBarControls(CommandBar parent) { this.parent = parent; }

		public int Count { get { return list.Count; } }

		/// <summary>By 1-based position or by caption; an unknown caption throws.</summary>
		public CommandBarControl this[object index]
		{
			get
			{
				if (index is int)
					return list[(int)index - 1];
				// The accelerator '&' of a caption is ignored.
				foreach (CommandBarControl c in list)
					if (c.Caption.Replace("&", "") == ((string)index).Replace("&", ""))
						return c;
				throw new ArgumentException("No control " + index);
			}
		}

		public CommandBarControl Add(object Type = null, object Id = null, object Parameter = null, object Before = null, object Temporary = null)
		{
			// Every type but a popup gives a button, unlike Office, which also makes edit,
			// drop-down and combo box controls.
			CommandBarControl c = Type is MsoControlType && (MsoControlType)Type == MsoControlType.msoControlPopup
				? (CommandBarControl)new CommandBarPopup(parent.owner) : new CommandBarButton();
			c.Parent = parent;
			c.Id = Id is int ? (int)Id : 1;
			if (Parameter is string) c.Parameter = (string)Parameter;
			c.temporary = Temporary is bool && (bool)Temporary;
			if (Before is int && (int)Before >= 1 && (int)Before <= list.Count)
				list.Insert((int)Before - 1, c);
			else
				list.Add(c);
			return c;
		}

		public IEnumerator GetEnumerator() { return list.GetEnumerator(); }
	}

	public class CommandBarControl
	{
		internal bool temporary;
		public CommandBar Parent;
		public int Id;
		public string Caption = "";
		public string Tag = "";
		public string Parameter = "";
		public string TooltipText = "";
		public string OnAction = "";
		public bool Enabled = true;
		public bool Visible = true;
		public bool BeginGroup;
		public virtual MsoControlType Type { get { return MsoControlType.msoControlCustom; } }
		public int Index { get { return Parent.Controls.list.IndexOf(this) + 1; } }

		internal bool Matches(object type, object id, object tag, object visible)
		{
			return (!(type is MsoControlType) || (MsoControlType)type == Type)
				&& (!(id is int) || (int)id == Id)
				&& (!(tag is string) || (string)tag == Tag)
				&& (!(visible is bool) || !(bool)visible || Visible);
		}

		public void Delete(object Temporary) { Parent.Controls.list.Remove(this); }
		public virtual void Execute() { }
		public void accDoDefaultAction(object varChild) { Execute(); }
	}

	public class _CommandBarButton : CommandBarControl { }

	public class CommandBarButton : _CommandBarButton
	{
		public override MsoControlType Type { get { return MsoControlType.msoControlButton; } }
		public MsoButtonStyle Style;
		public MsoButtonState State;
		public int FaceId;
		public string ShortcutText = "";
		public stdole.IPictureDisp Picture;
		public stdole.IPictureDisp Mask;

		public event _CommandBarButtonEvents_ClickEventHandler Click;

		/// <summary>What a user's click does: the handlers run, then (unless one cancels) the
		/// built-in action, which a stand-in button does not have.</summary>
		public override void Execute()
		{
			bool cancel = false;
			if (Click != null)
				Click(this, ref cancel);
		}
	}

	public class CommandBarPopup : CommandBarControl
	{
		public CommandBarPopup(_CommandBars owner) { CommandBar = owner.Add("Popup " + owner.Count, MsoBarPosition.msoBarPopup, null, null); }
		public override MsoControlType Type { get { return MsoControlType.msoControlPopup; } }
		public CommandBar CommandBar;
		public CommandBarControls Controls { get { return CommandBar.Controls; } }
	}

	public class FileDialogFilter
	{
		public FileDialogFilter(string description, string extensions) { Description = description; Extensions = extensions; }
		public string Description;
		public string Extensions;
	}

	public class FileDialogFilters
	{
		List<FileDialogFilter> list = new List<FileDialogFilter>();
		public int Count { get { return list.Count; } }
		public FileDialogFilter Item(int Index) { return list[Index - 1]; }
		/// <summary>
		/// Position is ignored and the filter always goes last, unlike Office, which inserts it at
		/// that position.
		/// </summary>
		public FileDialogFilter Add(string Description, string Extensions, object Position) { FileDialogFilter f = new FileDialogFilter(Description, Extensions); list.Add(f); return f; }
	}

	public class FileDialog
	{
		public FileDialog(MsoFileDialogType type) { DialogType = type; }
		public MsoFileDialogType DialogType;
		public FileDialogFilters Filters = new FileDialogFilters();
		public string InitialFileName = "";
		/// <summary>No one is there to pick a file: the dialog is cancelled (0; -1 would be OK).</summary>
		public int Show() { return 0; }
		/// <summary>
		/// Does nothing, unlike Office, which opens or saves the chosen file.
		/// </summary>
		public void Execute() { }
	}

	public class DocumentProperty
	{
		public DocumentProperty(string name) { Name = name; }
		public string Name { get; set; }
		public object Value { get; set; }
	}

	/// <summary>A document's built-in properties; the Item indexer sets a value by name.</summary>
	public class DocumentProperties : IEnumerable
	{
		List<DocumentProperty> list = new List<DocumentProperty>();
		public DocumentProperties()
		{
			foreach (string name in new string[] { "Title", "Subject", "Author", "Keywords", "Comments", "Company", "Category", "Manager" })
				list.Add(new DocumentProperty(name));
		}
		public object this[object Index]
		{
			// An unknown name gives null here, unlike Office, which throws.
			get { return list.Find(p => p.Name == (string)Index); }
			set { DocumentProperty p = list.Find(q => q.Name == (string)Index); if (p == null) throw new ArgumentException("No property " + Index); p.Value = value; }
		}
		public IEnumerator GetEnumerator() { return list.GetEnumerator(); }
	}
}

namespace stdole
{
	public interface IPictureDisp { }
	public interface StdPicture : IPictureDisp { }
}

namespace Extensibility
{
	public enum ext_ConnectMode { ext_cm_AfterStartup = 0, ext_cm_Startup = 1, ext_cm_External = 2, ext_cm_CommandLine = 3 }
	public enum ext_DisconnectMode { ext_dm_HostShutdown = 0, ext_dm_UserClosed = 1 }

	public interface IDTExtensibility2
	{
		void OnConnection(object Application, ext_ConnectMode ConnectMode, object AddInInst, ref Array custom);
		void OnDisconnection(ext_DisconnectMode RemoveMode, ref Array custom);
		void OnAddInsUpdate(ref Array custom);
		void OnStartupComplete(ref Array custom);
		void OnBeginShutdown(ref Array custom);
	}
}
