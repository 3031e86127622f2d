// Stand-in for Office's shared interop (office.dll, Microsoft.Office.Core): the command bars that
// the Outlook add-in adds its menu and toolbar to. Bars and controls are kept in lists; Execute()
// raises a button's Click, as a click on it in the host does. Copies of a button share its Click
// handlers, as buttons of one Tag do in the host.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Microsoft.Office.Core
{
	public enum MsoBarPosition { msoBarLeft = 0, msoBarTop = 1, msoBarRight = 2, msoBarBottom = 3, msoBarFloating = 4, msoBarPopup = 5, msoBarMenuBar = 6 }
	public enum MsoControlType { msoControlButton = 1, msoControlPopup = 10 }
	public enum MsoButtonStyle { msoButtonAutomatic = 0, msoButtonIcon = 1, msoButtonCaption = 2, msoButtonIconAndCaption = 3 }
	public enum MsoBarProtection { msoBarNoProtection = 0, msoBarNoCustomize = 1 }

	public delegate void _CommandBarButtonEvents_ClickEventHandler(CommandBarButton Ctrl, ref bool CancelDefault);

	public class CommandBars : IEnumerable
	{
		private List<CommandBar> bars = new List<CommandBar>();

		public CommandBars()
		{
			bars.Add(new CommandBar(this, "Menu Bar", MsoBarPosition.msoBarTop));
		}

		public CommandBar this[object index]
		{
			get
			{
				foreach (CommandBar bar in bars)
					if (bar.Name == index as string)
						return bar;
				if (index is int && (int)index >= 1 && (int)index <= bars.Count)
					return bars[(int)index - 1];
				throw new ArgumentException("No command bar " + index);
			}
		}

		public int Count { get { return bars.Count; } }

		public CommandBar Add(object Name, object Position, object MenuBar, object Temporary)
		{
			// MenuBar and Temporary are ignored here. In Office, a true MenuBar makes the new bar
			// replace the active menu bar, and a temporary bar is deleted when the host closes.
			CommandBar bar = new CommandBar(this, (string)Name, (MsoBarPosition)Position);
			bars.Add(bar);
			return bar;
		}

		internal void Remove(CommandBar bar) { bars.Remove(bar); }

		public IEnumerator GetEnumerator() { return bars.GetEnumerator(); }
	}

	public class CommandBar
	{
		private CommandBars owner;
		public string Name;
		public CommandBarControls Controls;
		public bool Visible;
		public bool AdaptiveMenu;
		public MsoBarProtection Protection;
		public int RowIndex;
		public int Left;
		public int Top;
		public MsoBarPosition Position;

		internal CommandBar(CommandBars owner, string name, MsoBarPosition position)
		{
			this.owner = owner;
			Name = name;
			Position = position;
			Controls = new CommandBarControls(this);
		}

		public CommandBarControl FindControl(object Type, object Id, object Tag, object Visible, object Recursive)
		{
			// Visible is ignored in this stub, so hidden controls are found too. In Office, a true
			// Visible finds only visible controls.
			return Controls.Find(Type, Id, Tag, Recursive is bool && (bool)Recursive);
		}

		public void Delete()
		{
			if (owner != null)
				owner.Remove(this);
		}
	}

	public class CommandBarControls : IEnumerable
	{
		private CommandBar parent;
		private List<CommandBarControl> controls = new List<CommandBarControl>();

		internal CommandBarControls(CommandBar parent) { this.parent = parent; }

		public int Count { get { return controls.Count; } }

		public CommandBarControl this[object index]
		{
			get
			{
				foreach (CommandBarControl c in controls)
					if (c.Caption == index as string)
						return c;
				if (index is int && (int)index >= 1 && (int)index <= controls.Count)
					return controls[(int)index - 1];
				throw new ArgumentException("No control " + index);
			}
		}

		public CommandBarControl Add(object Type, object Id, object Parameter, object Before, object Temporary)
		{
			CommandBarControl c = (MsoControlType)Type == MsoControlType.msoControlPopup
				? (CommandBarControl)new CommandBarPopup() : new CommandBarButton();
			c.Type = (MsoControlType)Type;
			if (Id is int)
				c.Id = (int)Id;
			Insert(c, Before);
			return c;
		}

		internal void Insert(CommandBarControl c, object before)
		{
			c.Parent = parent;
			c.Owner = this;
			int at = before is int ? Math.Min(Math.Max((int)before - 1, 0), controls.Count) : controls.Count;
			controls.Insert(at, c);
		}

		internal void Remove(CommandBarControl c) { controls.Remove(c); }

		internal int IndexOf(CommandBarControl c) { return controls.IndexOf(c) + 1; }

		internal CommandBarControl Find(object type, object id, object tag, bool recursive)
		{
			foreach (CommandBarControl c in controls)
			{
				if ((!(type is MsoControlType) || c.Type == (MsoControlType)type)
					&& (!(id is int) || c.Id == (int)id)
					&& (!(tag is string) || c.Tag == (string)tag))
					return c;
				if (recursive && c is CommandBarPopup)
				{
					CommandBarControl found = ((CommandBarPopup)c).Controls.Find(type, id, tag, true);
					if (found != null)
						return found;
				}
			}
			return null;
		}

		public IEnumerator GetEnumerator() { return controls.GetEnumerator(); }
	}

	public class CommandBarControl
	{
		internal CommandBarControls Owner;
		public CommandBar Parent;
		public MsoControlType Type;
		public int Id = 1;
		public string Caption;
		public string Tag;
		public bool Enabled = true;
		public bool Visible = true;
		public bool BeginGroup;
		public string OnAction;

		public int Index { get { return Owner.IndexOf(this); } }

		public void Delete(object Temporary)
		{
			Owner.Remove(this);
		}

		public CommandBarControl Copy(object Bar, object Before)
		{
			CommandBarControl copy = (CommandBarControl)MemberwiseClone();
			((CommandBar)Bar).Controls.Insert(copy, Before);
			return copy;
		}
	}

	public class CommandBarPopup : CommandBarControl
	{
		public CommandBar CommandBar;

		public CommandBarPopup()
		{
			CommandBar = new CommandBar(null, null, MsoBarPosition.msoBarPopup);
		}

		public CommandBarControls Controls { get { return CommandBar.Controls; } }
	}

	public class CommandBarButton : CommandBarControl
	{
		private class Handlers { public _CommandBarButtonEvents_ClickEventHandler Click; }
		private Handlers handlers = new Handlers();

		public MsoButtonStyle Style;
		public stdole.IPictureDisp Picture;
		public stdole.IPictureDisp Mask;

		public event _CommandBarButtonEvents_ClickEventHandler Click
		{
			add { handlers.Click += value; }
			remove { handlers.Click -= value; }
		}

		/// <summary>Clicks the button: raises Click unless it is disabled.</summary>
		public void Execute()
		{
			bool cancel = false;
			if (Enabled && handlers.Click != null)
				handlers.Click(this, ref cancel);
		}
	}
}

namespace stdole
{
	// Stand-in for OLE Automation's picture interfaces (stdole.dll), the types of a button's picture.
	public interface IPictureDisp { }
	public class StdPicture : IPictureDisp { }
}

namespace Extensibility
{
	// Stand-in for the add-in interface of Office hosts (Extensibility.dll): the host connects an
	// add-in through IDTExtensibility2.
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
