/*
 * Autocompletes a one-line path of conditions in a rich text box. Parts are split by '/' or '\',
 * each is a property label optionally followed by '=' or '.' and a value, and apostrophes quote
 * text that contains separators. pathItems holds one Item per part, kept in step with the text by
 * position helpers that skip quoted spans. textBox_KeyDown records each keystroke in lastAction
 * before the text changes, and textBox_TextChanged then applies it to pathItems and refills the
 * property or value list from the peer's schemas and document searches. Attach must run before
 * Initialize, and AcceptPath validates or repairs the path before raising OnSuccess.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using System.Resources;
using LansaRel.Win32.User;
using LansaRel.Rdf;
using LansaRel.Util;
using LansaRel.Controls;
using LansaRel.Core;
using static LansaRel.Core.Schema;
using Windows = System.Windows;

namespace LansaRel.Explorer
{
	internal class ViewbyBarAutoComplete
	{
		/// <summary>
		/// Kinds of edit that textBox_KeyDown records before a key reaches the text, so
		/// textBox_TextChanged knows afterwards how to update pathItems. Invalid makes TextChanged
		/// rebuild the text from pathItems instead of editing them.
		/// </summary>
		internal enum eEditAction
		{
            None,
            AddChar,
			DeleteChar,
            AddBackSlash,
            DeleteBackSlash,
			AddDot,
			DeleteDot,
			DeleteSelection,
			ReplaceSelection,
            Invalid
		}
		/// <summary>
		/// The pending edit shared by the key and text-change handlers. FromItem and ToItem are
		/// indices into pathItems. InValue says the caret is after the part's '=' or '.', which
		/// also picks curListBox. SecondaryAction is read only for ReplaceSelection.
		/// </summary>
		internal class EditAction
		{
			/// <summary>
			/// Zero is eEditAction.None, its first member.
			/// </summary>
			internal eEditAction Action = 0;
			internal int FromItem;
			internal int ToItem;
			internal bool InValue;
			internal eEditAction SecondaryAction = 0;
            /// <summary>
            /// Latches set by DoAddorDelete when a typed or deleted character produced no list
            /// match. While the same action repeats, DoAddorDelete returns at once instead of
            /// querying again. textBox_KeyDown clears each latch as soon as a different action is
            /// recorded.
            /// </summary>
            internal bool NoAddResult;
            internal bool NoDeleteResult;
			internal EditAction()
			{
				Action = eEditAction.None;
				FromItem = ToItem = 0;
				InValue = false;
			}
			internal void Set(eEditAction action, int fromItem, int toItem, bool inValue)
			{
				Set(action, fromItem, toItem, inValue, eEditAction.None);
			}
			internal void Set(eEditAction action, int fromItem, int toItem, bool inValue, eEditAction secondaryAction)
			{
				Action = action;
				FromItem = fromItem;
				ToItem = toItem;
				InValue = inValue;
				SecondaryAction = secondaryAction;
			}
			/// <summary>
			/// Clears the position and both actions but leaves the NoAddResult and NoDeleteResult
			/// latches as they are.
			/// </summary>
			internal void Reset()
			{
				Action = eEditAction.None;
				SecondaryAction = eEditAction.None;
				FromItem = ToItem = 0;
				InValue = false;
			}
		}
		/// <summary>
		/// One part of the path. Text is the property label, Display is the label with the schema
		/// label in parentheses, and SchemaIdx and PropIdx index ePeer.Schemas and that schema's
		/// Properties, with -1 meaning unresolved. Invalid marks a label not yet matched to a
		/// property, and InvalidValue a value not yet confirmed. Inverse marks a part whose value
		/// was chosen first, so its property is picked from the value list afterwards.
		/// </summary>
		internal class Item
		{
			private string text;
			private string display;
			private int propIdx;
			private int schemaIdx;
			private string propValue;
			private bool invalid;
			private bool invalidValue;
			private bool check;
			private bool inverse;
			internal object Tag;
			internal string Text
			{
				get { return text; }
				set { text = RemoveUnVisibleChars(value); }
			}
			internal string Display
			{
				get { return display; }
				set { display = RemoveUnVisibleChars(value); }
			}
			internal int PropIdx
			{
				get { return propIdx; }
				set { propIdx = value; }
			}
			internal int SchemaIdx
			{
				get { return schemaIdx; }
				set { schemaIdx = value; }
			}
			/// <summary>
			/// Wraps a value that contains any separator in apostrophes so it reads back as one
			/// part. For example, a/b becomes 'a/b', and an already quoted value is left alone. An
			/// empty value has no separators, so value[0] is never read on it.
			/// </summary>
			internal string PropValue
			{
				get { return propValue; }
                set
                {
					propValue = value;
					if ( value.IndexOfAny(propertySeparators) != -1 || 
						 value.IndexOfAny(valueSeparators) != -1 )
					{
						if ( value[0] != partSeparatorChar ) propValue = partSeparatorChar + propValue;
						if ( value[value.Length - 1] != partSeparatorChar ) propValue += partSeparatorChar;
					}
				}
			}
			internal bool Invalid
			{
				get { return invalid; }
				set { invalid = value; }
			}
			internal bool InvalidValue
			{
				get { return invalidValue; }
				set { invalidValue = value; }
			}
			internal bool Checked
			{
				get { return check; }
			}
			internal bool Inverse
			{
				get { return inverse; }
				set { inverse = value; }
			}
			/// <summary>
			/// A blank placeholder: both flags invalid and not inverse.
			/// </summary>
			internal Item()
			{
				text = display = propValue = "";
				schemaIdx = propIdx = -1;
				check = Inverse = false;
				invalid = invalidValue = true;
			}
			/// <summary>
			/// Builds a value-only entry, as produced by GetPropValues. It has no schema or
			/// property, both flags set, and Inverse true, so choosing it where a label belongs
			/// turns the part into an inverse part in DoSelectItemFromList.
			/// </summary>
			internal Item(string text, string display)
			{
				Text = text;
				Display = display;
				propValue = "";
				schemaIdx = propIdx = -1;
				check = false;
				invalid = invalidValue = true;
				Inverse = true;
			}
			/// <summary>
			/// Builds a resolved entry. Text and Display go through their setters, so line breaks
			/// and tabs are stripped, and PropValue goes through its setter, so separator-bearing
			/// values are quoted. Both validity flags start false.
			/// </summary>
			internal Item(string text, string display, int schemaIdx, int propIdx, string propValue, bool check)
			{
				Text = text;
				Display = display;
				PropValue = propValue;
				this.schemaIdx = schemaIdx;
				this.propIdx = propIdx;
				this.check = check;
				invalid = invalidValue = false;
			}
			/// <summary>
			/// Strips carriage returns, line feeds and tabs so every label stays on the single line
			/// of the text box.
			/// </summary>
			private string RemoveUnVisibleChars(string str)
			{
				str = str.Replace("\r", "");
				str = str.Replace("\n", "");
				str = str.Replace("\t", "");
				return str;
			}
            public override string ToString()
            {
                return display;
            }
            /// <summary>
            /// Passing false gives the bare label that is written into the path text. Passing true
            /// gives Display, which the list box draws.
            /// </summary>
            internal string ToString(bool full)
            {
                if (!full) return Text;
                return display;
            }
			/// <summary>
			/// Case-insensitive comparison of labels through ToLower. A null item or null label
			/// leaves its string null, and the exception is swallowed, so two such items compare
			/// equal and one such item never equals a labelled one.
			/// </summary>
			public static bool operator == (Item item1, Item item2)
			{
				string t1 = null;
				string t2 = null;

				try{ t1 = item1.text.ToLower(); }catch{}
				try{ t2 = item2.text.ToLower(); }catch{}
				
				return t1 == t2;
			}
			public static bool operator != (Item item1, Item item2)
			{
				string t1 = null;
				string t2 = null;

				try{ t1 = item1.text.ToLower(); }catch{}
				try{ t2 = item2.text.ToLower(); }catch{}
				
				return t1 != t2;
			}
			/// <summary>
			/// Case-insensitive label comparison. A null argument or a non-Item throws inside the
			/// try and yields false.
			/// </summary>
			public override bool Equals(object o)
			{
				try
				{
					if ( string.Compare(((Item)o).text, text, true) == 0 )
						return true;
				}
				catch{}

				return false;
			}

			/// <summary>
			/// Every Item hashes to the same constant, so items whose labels differ only in case,
			/// which Equals treats as equal, also hash alike.
			/// </summary>
			public override int GetHashCode() 
			{
				return 0;
			}
		}
		/// <summary>
		/// Single-line rich text box with URL detection and scroll bars turned off.
		/// </summary>
		internal class AutoCompleteTextBox:RichTextBox
		{
			public AutoCompleteTextBox()
			{
				DetectUrls = this.Multiline = false;
				ScrollBars = RichTextBoxScrollBars.None;
			}
			/// <summary>
			/// Backspace is reported as not an input key, and every other key keeps the base
			/// behaviour.
			/// </summary>
			protected override bool IsInputKey(Keys keyData)
			{
				if (keyData == Keys.Back)
					return false;
				return base.IsInputKey (keyData);
			}
            /// <summary>
            /// Left and right button presses are forwarded to the parent window. The right press is
            /// then withheld from the base RichTextBox, while every other message, the left press
            /// included, is processed normally.
            /// </summary>
            protected override void WndProc(ref Message m)
            {
                if (m.Msg == (int)WM.LBUTTONDOWN ||
                    m.Msg == (int)WM.RBUTTONDOWN)
                {
                    Win32.User.API.SendMessage(this.Parent.Handle, m.Msg, m.WParam.ToInt32(), m.LParam.ToInt32());
                }
                if (m.Msg != (int)WM.RBUTTONDOWN)
                {
                    base.WndProc(ref m);
                }
            }
		}
		internal class AutoCompleteListBox:ListBox
		{
			internal AutoCompleteListBox()
			{
				DrawMode = DrawMode.OwnerDrawFixed;
			}
			/// <summary>
			/// Draws each entry's Display text. The selected row uses the highlight colours.
			/// Otherwise, entries tied to a schema (SchemaIdx not -1) are drawn in blue and plain
			/// values or the empty entry in the normal window text colour. Drawing exceptions are
			/// swallowed so one bad entry cannot stop the list painting.
			/// </summary>
			protected override void OnDrawItem(DrawItemEventArgs e)
			{
				try
				{
                    e.DrawBackground();
					e.DrawFocusRectangle();	
				
					if ( e.Index >= 0 )
					{
						Item item = (Item)Items[e.Index];
						string text = item.ToString(true);
						if ( (e.State & DrawItemState.Selected) == DrawItemState.Selected )
						{
							e.Graphics.FillRectangle(new SolidBrush(SystemColors.Highlight), e.Bounds);
							e.Graphics.DrawString(text, e.Font, new SolidBrush(SystemColors.HighlightText), e.Bounds);
						}
						else
						{
							e.Graphics.FillRectangle(new SolidBrush(SystemColors.Window), e.Bounds);
							e.Graphics.DrawString(text, e.Font, 
								item.SchemaIdx == -1 ? 
									new SolidBrush(SystemColors.WindowText) : 
									new SolidBrush(Color.Blue), 
									e.Bounds);
						}
					}
					e.DrawFocusRectangle();	
				}
				catch{}
				base.OnDrawItem (e);
			}
		}

		internal delegate void onSuccess();
		/// <summary>
		/// Raised by AcceptPath once the path checks out or was repaired. Lists are hidden and
		/// handling is disabled for the duration of the call.
		/// </summary>
		internal event onSuccess OnSuccess = null;
		
		/// <summary>
		/// Set when Shift+Down opens the property list and cleared whenever the current list hides.
		/// </summary>
		private bool showAllProperties = false;
		private AutoCompleteListBox listBoxProperty;
		private AutoCompleteListBox listBoxValue;
		private AutoCompleteTextBox textBox;
		private ViewbyControl parent;
		/// <summary>
		/// Written by textBox_KeyDown and consumed by textBox_TextChanged, so the key handler
		/// always runs first for each edit.
		/// </summary>
		private EditAction lastAction = new EditAction();
		/// <summary>
		/// The list boxes are added to the window only the first time their visibility changes, in
		/// listBox_VisibleChanged.
		/// </summary>
		private bool firstShow = true;
		private EPeer ePeer;
		private FolderInfo folderInfo;
		/// <summary>
		/// Caches value lists from GetPropValues in all mode. The key is the base query string, '@'
		/// and the first filter character; the value is an ArrayList of Items.
		/// </summary>
		private Hashtable cachedValues;
		/// <summary>
		/// Caches the document-type IDs found by a GetSchemaProperties query, keyed by the query
		/// string.
		/// </summary>
		private Hashtable cachedSchemas;
		/// <summary>
		/// Text of the edited part when a list appeared. If the list is hidden by any means other
		/// than SafeHideListBox, listBox_VisibleChanged writes this text back, so Escape undoes
		/// previewed choices.
		/// </summary>
		private string textBeforeListShown = null;
		private bool sorted = false;
		/// <summary>
		/// While false, every text and list handler ignores its event. The viewbyPath setter clears
		/// it around its own writes and leaves it true afterwards.
		/// </summary>
		private bool enabled = false;
		public static char[] valueSeparators = new char[]{'=', '.'};
		public static char[] propertySeparators = new char[]{'/', '\\'};
		public static char searchSeparatorChar = ' ';
		public static char partSeparatorChar = '\'';
		/// <summary>
		/// Keys that still reach the text box when pressed with Control, Shift or Alt; any other
		/// key combined with a modifier is marked handled.
		/// </summary>
		private ArrayList validSysKeys = new ArrayList();
		const int minListWidth = 180;
		/// <summary>
		/// Maximum list height counted in rows, not pixels.
		/// </summary>
		const int maxListHeight = 12;
		/// <summary>
		/// One Item per separator-delimited part, in text order. GetItemAt and GetItemPos map
		/// between these indices and character positions.
		/// </summary>
		private ArrayList pathItems = new ArrayList();
		/// <summary>
		/// Initialize must run before anything reads folderInfo, such as InShredder and
		/// InTemplates.
		/// </summary>
		internal ViewbyBarAutoComplete()
		{
			validSysKeys.AddRange(new Keys[]{Keys.Left, Keys.Right, Keys.Home, Keys.End, Keys.F4});
			cachedValues = new Hashtable();
			cachedSchemas = new Hashtable();
		}

		private bool InShredder
		{
			get	{ return folderInfo.RootFlag == FolderFlag.Shredder; }
		}
		private bool InTemplates
		{
			get	{ return folderInfo.RootFlag == FolderFlag.Templates; }
		}
        /// <summary>
        /// Whether the part named by lastAction.FromItem has a recognised value part, so FromItem
        /// must be set before this is read.
        /// </summary>
        private bool hasPropertyValue
        {
            get { return HasPropertyValue(lastAction.FromItem); }
        }
        

        private string viewbyPath
        {
            get
            {
                return textBox.Text;
            }
            // Writes go through here so TextChanged sees enabled false and does not treat the
            // write as a user edit.
            set
            {
                enabled = false;
                textBox.Text = value;
                enabled = true;
            }
        }
        /// <summary>
        /// Chosen by lastAction.InValue, so InValue must be set before any list is filled, shown or
        /// read.
        /// </summary>
        private ListBox curListBox
        {
            get { return lastAction.InValue ? listBoxValue : listBoxProperty; }
        }
        private ListBox otherListBox
        {
            get { return lastAction.InValue ? listBoxProperty : listBoxValue; }
        }
        
		internal bool Sorted
		{
			get { return sorted; }
			set { sorted = value; }
		}
		internal bool Enabled
		{
			get	{ return enabled; }
			set	{ enabled = value; }
		}
		internal bool HasVisibleList
		{
			get { return listBoxProperty.Visible || listBoxValue.Visible; }
		}
		/// <summary>
		/// True when the caret lies past the start of the last part.
		/// </summary>
		internal bool PosInLastItem
		{
			get
			{
				return textBox.SelectionStart > GetItemPos(pathItems.Count - 1);
			}
		}
        public ArrayList PathItems
        {
            get { return pathItems; }
        }
		/// <summary>
		/// Clearing textBeforeListShown before hiding stops listBox_VisibleChanged from restoring
		/// the old text, so a committed choice stays in place.
		/// </summary>
		private void SafeHideListBox()
		{
            textBeforeListShown = null;
			listBoxProperty.Visible = false;
			listBoxValue.Visible = false;
		}
		/// <summary>
		/// Maps a key to the separator character it types. Comma, minus and every unmapped key give
		/// '\0', which matches no separator, so the KeyIs helpers return false for them. The pipe
		/// key yields '\' and the plus key yields '='.
		/// </summary>
		private char CharOfKey(Keys key)
		{
			char result = '\0';
			switch(key)
			{
				case Keys.Oemcomma:
					break;
				case Keys.OemMinus:
					break;
				case Keys.Decimal:
				case Keys.OemPeriod:
					result = '.';
					break;
				case Keys.OemPipe:
					result = '\\';
					break;
				case Keys.Oemplus:
					result = '=';
					break;
				case Keys.Divide:
				case Keys.OemQuestion:
					result = '/';
					break;
			}
			return result;
		}
		private bool KeyIsSeparator(Keys key)
		{
            return CharIsSeparator(CharOfKey(key));
		}
		private bool CharIsSeparator(char c)
		{
			foreach(char separator in propertySeparators)
				if ( separator == c ) return true;
			foreach(char separator in valueSeparators)
				if ( separator == c ) return true;
			return false;
		}
		private bool KeyIsValueSeparator(Keys key)
		{
			return CharIsValueSeparator(CharOfKey(key));
		}
		private bool CharIsValueSeparator(char c)
		{
			foreach(char separator in valueSeparators)
				if ( separator == c ) return true;
			return false;
		}
		private bool KeyIsPropertySeparator(Keys key)
		{
			return CharIsPropertySeparator(CharOfKey(key));
		}
		private bool CharIsPropertySeparator(char c)
		{
			foreach(char separator in propertySeparators)
				if ( separator == c ) return true;
			return false;
		}
        /// <summary>
        /// Rebuilds pathItems and the text from viewbyConditions in reverse, so conditions [C, B,
        /// A] give parts A/B/C. Both caches are cleared because they depend on the peer and folder.
        /// Exceptions are swallowed, and a blank item is added when nothing was built, so pathItems
        /// never ends up empty.
        /// </summary>
        public void Initialize(EPeer ePeer, FolderInfo folderInfo, ArrayList viewbyConditions)
        {
            this.ePeer = ePeer;
            this.folderInfo = folderInfo;
            cachedValues.Clear();
            cachedSchemas.Clear();
            enabled = false;
            try
            {
                
                pathItems.Clear();
                string schema;
                string display;
                string path = "";
                ViewByItem viewby;
                Item item;
                for (int i = viewbyConditions.Count - 1; i >= 0; i--)
                {
                    viewby = (ViewByItem)viewbyConditions[i];
                    schema = display = "";
                    if (viewby.SchemaIdx != -1 && viewby.PropIdx != -1)
                    {
                        // Label and display text are looked up only when both indices are set,
                        // otherwise the part stays blank.
                        schema = ((PropSpec)((ESchema)ePeer.Schemas[viewby.SchemaIdx]).Properties[viewby.PropIdx]).Label;
                        display = schema + " (" + ((ESchema)ePeer.Schemas[viewby.SchemaIdx]).Label + ")";
                    }
                    string value = viewby.PropValue;
                    item = new Item(schema, display, viewby.SchemaIdx, viewby.PropIdx, value, false);
                    // For the file-extension property the stored value names a schema. The part
                    // shows that schema's label, and the raw value is kept in Tag, which
                    // GetPropValues sends in queries instead of the label.
                    if (viewby.SchemaIdx == ePeer.FILESchemaIdx && viewby.PropIdx == ePeer.FILEExtensionIdx)
                    {
                        item.PropValue = viewby.PropValue == "" ? "" : ePeer.GetESchema(viewby.PropValue).Label;
                        item.Tag = viewby.PropValue;
                    }
                    // An empty value is flagged so the path text writes only the label for this
                    // part.
                    if (item.PropValue == "") item.InvalidValue = true;
                    pathItems.Add(item);
                    // Earlier parts end with '/'. With ShowFullPathInViewByBar on and a valid
                    // value, they also carry it, giving for example Author=Smith/.
                    if (i > 0)
                    {
                        
                        path += item.Text + (item.InvalidValue || !Options.Get(eOption.ShowFullPathInViewByBar) ? 
                               propertySeparators[0].ToString() : 
                               valueSeparators[0] + item.PropValue + propertySeparators[0]);
                    }
                    else
                    {
                        // The final part is the editable one. Its label is shown only when
                        // RetrievalBarHideLastItem is off, and any global search string is
                        // appended and stored as its value, with Inverse set.
                        if ( !Options.Get(eOption.RetrievalBarHideLastItem) )
                            path += item.Text;
                        if ( Global.SearchString != "" )
                        {
                            path += Global.SearchString;
                            item.PropValue = Global.SearchString;
                            item.Inverse = true;
                        }
                    }
                }
                // Written directly while enabled is false, so TextChanged ignores it.
                textBox.Text = path;
            }
            catch{}
            if (pathItems.Count == 0) pathItems.Add(new Item("", "", -1, -1, "", false));
            enabled = true;
        }
        /// <summary>
        /// Rebuilds the text from every part except the last, each ending in '/'. Values are
        /// included only when ShowFullPathInViewByBar is on and the value is non-empty.
        /// </summary>
        private void UpdateViewbyPath()
        {
            string path = "";
            for (int i = 0; i < pathItems.Count - 1; i++)
            {
                Item item = (Item)pathItems[i];
                if ( !Options.Get(eOption.ShowFullPathInViewByBar) || item.PropValue == "" )
                    path += item.Text + propertySeparators[0].ToString();
                else path += item.Text + valueSeparators[0] + 
                             item.PropValue + propertySeparators[0];
            }
            viewbyPath = path;
        }
        /// <summary>
        /// The text box's parent must be a ViewbyControl, or the cast throws. The list boxes
        /// created here are not placed on a window until they first change visibility.
        /// </summary>
        internal void Attach(AutoCompleteTextBox textBox)
		{
            this.textBox = textBox;
			parent = (ViewbyControl)textBox.Parent;
            
			listBoxProperty = new AutoCompleteListBox();
			listBoxValue = new AutoCompleteListBox();

			listBoxValue.Visible = listBoxProperty.Visible = false;
			listBoxValue.BorderStyle = listBoxProperty.BorderStyle = BorderStyle.FixedSingle;
            // Sorting is copied once, so changing Sorted after Attach does not affect these lists.
            listBoxValue.Sorted = listBoxProperty.Sorted = sorted;

			listBoxProperty.LostFocus += new EventHandler(listBox_LostFocus);
			listBoxValue.LostFocus += new EventHandler(listBox_LostFocus);
			listBoxProperty.VisibleChanged += new EventHandler(listBox_VisibleChanged);
			listBoxValue.VisibleChanged += new EventHandler(listBox_VisibleChanged);
			listBoxProperty.MouseDown += new MouseEventHandler(listBox_MouseDown);
			listBoxValue.MouseDown += new MouseEventHandler(listBox_MouseDown);
			textBox.TextChanged += new EventHandler(textBox_TextChanged);
			textBox.KeyDown += new KeyEventHandler(textBox_KeyDown);
			textBox.LostFocus += new EventHandler(textBox_LostFocus);
			textBox.MouseDown += new MouseEventHandler(textBox_MouseDown);
		}

		private void listBox_LostFocus(object sender, EventArgs e)
		{
			if ( enabled )
			{
				SafeHideListBox();
				if (!textBox.Focused) textBox.Cursor = Cursors.Default;
			}
		}

        /// <summary>
        /// Lists stay open when focus moves into one of them, so a click can still pick an entry.
        /// Hiding them directly rather than through SafeHideListBox leaves textBeforeListShown set,
        /// so the edited part reverts to the text it had when the list opened.
        /// </summary>
        private void textBox_LostFocus(object sender, EventArgs e)
		{
            if ( enabled )
			{
				if(!listBoxProperty.Focused && !listBoxValue.Focused)
				{
					listBoxProperty.Visible = false;
					listBoxValue.Visible = false;
				}
				textBox.Cursor = Cursors.Default;
			}
		}
		/// <summary>
		/// Scans parts 0 to toItem-1, where -2 means all parts. Every scanned part needs a resolved
		/// label, and every part but the last scanned also needs a confirmed value; the last one's
		/// value is checked only when checkLastValue is set. On failure the outputs span the bad
		/// part from its start to the start of the next part. For example, toItem 2 requires part 0
		/// fully valid but part 1 only to have a resolved label.
		/// </summary>
		private bool CheckPathValidity(int toItem, bool checkLastValue, out int invalidFrom, out int invalidTo)
		{
			invalidFrom = invalidTo = 0;
            if (toItem == -2) toItem = pathItems.Count;
			for(int i = 0; i < toItem; i++)
			{
				Item item = (Item)pathItems[i];
                if (item.Invalid || (item.InvalidValue && (i < toItem - 1 || checkLastValue)))
				{
					invalidFrom = GetItemPos(i);
					invalidTo = GetItemPos(i + 1);
					return false;
				}
			}
			return true;
		}
		/// <summary>
		/// Walks every part, re-resolving labels through CheckPropertyValidity and trying to
		/// confirm values against the value list. On failure it stops at the first bad part and
		/// returns the range to select. Exceptions are swallowed, and the result reflects the last
		/// part examined.
		/// </summary>
		private bool RepairPath(out int invalidFrom, out int invalidTo, bool forAccept)
		{
			bool doesNotExistCalled = false;
			invalidFrom = invalidTo = 0;
			try
			{
				for(int i = 0; i < pathItems.Count; i++)
				{
					Item item = (Item)pathItems[i];
                    CheckPropertyValidity(i);
					doesNotExistCalled = item.Invalid || item.InvalidValue;
					if ( doesNotExistCalled )
					{
						// When accepting, the final part may be free text: its label flag is
						// cleared and everything from the part start to the end becomes its value.
						if ( forAccept && i == pathItems.Count - 1 )
						{
							item.Invalid = doesNotExistCalled = false;
							item.PropValue = viewbyPath.Substring(GetItemPos(i));
						}
						else if ( !item.Invalid )
						{
							ArrayList o = GetViewbyCondition(i);
							try
							{
								// GetValueList refills listBoxValue, which then serves as the
								// lookup table for the part's value.
								GetValueList(o, "");
							}
							catch{}
							if ( listBoxValue.Items.Count > 0 )
							{
								string itemText = item.PropValue;
								// The match is exact and case-insensitive, with quoting
								// apostrophes trimmed off the stored value first.
								int idxValStr = listBoxValue.FindStringExact(itemText.Trim(new char[]{partSeparatorChar}));
								// An empty value counts as confirmed. For a non-final part, or
								// when not accepting, it takes the first value in the list; the
								// final part on accept keeps its empty value.
								if ( idxValStr == -1 && item.PropValue == "" )
								{
									if ( i < pathItems.Count - 1 || !forAccept )
										idxValStr = 0;
									doesNotExistCalled = item.InvalidValue = false;
								}
								if ( idxValStr != -1 )
								{
                                    doesNotExistCalled = item.InvalidValue = false;
                                    item.PropValue = listBoxValue.Items[idxValStr].ToString();
                                    item.Tag = ((Item)listBoxValue.Items[idxValStr]).Tag;
								}
							}
							else if ( forAccept && i == pathItems.Count - 1 && item.PropValue == "" )
								doesNotExistCalled = item.InvalidValue = false;
						}
					}
					// A bad label selects the whole part without its separator. A bad value
					// selects just the value text, and a part with no value part selects the
					// single character where its separator or end sits. For example, in
					// Author=Smyth/Title with part 0's value bad, the part ends at 12 and its '='
					// is at 6, so characters 7 to 12 cover "Smyth".
					if( doesNotExistCalled )
					{
						invalidFrom = GetItemPos(i);
						invalidTo = GetItemPos(i + 1) - 1;
						if ( item.Invalid ) break;
						int valueStartPos = GetItemValuePartPos(i);
						if ( valueStartPos != -1 && valueStartPos < invalidTo )
						{
							invalidFrom = valueStartPos + 1;
							break;
						}
						else
						{
							invalidFrom = invalidTo;
							invalidTo += 1;
							break;
						}
					}
				}
			}
			catch{}
			return !doesNotExistCalled;
		}
		/// <summary>
		/// Returns parts 0 to toItem inclusive, referring to the same Item objects. A toItem of -1
		/// gives an empty list.
		/// </summary>
		private ArrayList GetViewbyCondition(int toItem)
		{
			ArrayList condition = new ArrayList();
			for(int i = 0; i <= toItem; i++)
				condition.Add(pathItems[i]);
			return condition;
		}
        
        /// <summary>
        /// Refreshes the list for the part being typed in, using the edited part's text as a prefix
        /// filter. In a value the condition includes the current part, whose property the values
        /// belong to; in a label it covers only the parts before. Nothing is queried when those
        /// parts are not valid or the same action already found nothing.
        /// </summary>
        private bool DoAddorDelete()
        {
            if ( (lastAction.Action == eEditAction.AddChar && lastAction.NoAddResult) ||
                 (lastAction.Action == eEditAction.DeleteChar && lastAction.NoDeleteResult) )
                return false;
            int invalidFrom = -1, invalidTo;
            int fromItem;
            if ( lastAction.InValue ) fromItem = lastAction.FromItem;
            else fromItem = lastAction.FromItem - 1;
            if ( CheckPathValidity(fromItem + 1, false, out invalidFrom, out invalidTo) )
            {
                ArrayList condition = GetViewbyCondition(fromItem);
                string text = viewbyPath;
                int valueFrom;
                int valueTo;
                GetEffectedPartPos(out valueFrom, out valueTo);
                text = text.Substring(valueFrom, valueTo - valueFrom);
                Item item = (Item)pathItems[lastAction.FromItem];
                curListBox.BeginUpdate();
                if (lastAction.InValue)
                    GetValueList(condition, text);
                else
                {
                    // Editing the last part puts an empty entry at the top so that leaving it
                    // blank can be chosen.
                    GetPropertyList(condition, text, true);
                    if ( lastAction.FromItem == pathItems.Count - 1 )
                    {
                        listBoxProperty.Items.Insert(0, new Item("", "", -1, -1, "", false));
                    }
                }
                curListBox.EndUpdate();
                // Typed text is not a chosen entry yet, so the part is marked unconfirmed until a
                // list entry is picked or RepairPath matches it.
                if (lastAction.InValue)
                {
                    item.InvalidValue = true;
                    item.PropValue = text;
                }
                else
                {
                    item.Invalid = true;
                    if ( text == "" && lastAction.FromItem == pathItems.Count - 1 )
						item.SchemaIdx = item.PropIdx = -1;
                }
                // invalidFrom is reused here to hold the row whose displayed text starts with the
                // typed text.
                if ((invalidFrom = curListBox.FindString(text)) != -1)
                {
                    Point posInText = textBox.GetPositionFromCharIndex(valueFrom);
                    // The list reaches from the part start to the text box's right edge, at least
                    // minListWidth wide, and its left edge is clamped to stay within the box. For
                    // example, Left 10, Right 400 and part at x 350 give Left = max(1, min(360,
                    // 220)) = 220. Its height is min(rows+1, 12) rows, so 3 entries give 4 rows.
                    curListBox.Width = Math.Max(textBox.Width - posInText.X, minListWidth);
                    curListBox.Top = textBox.Bottom;
                    curListBox.Left = Math.Max(1, Math.Min(textBox.Left + posInText.X, textBox.Right - minListWidth));
                    curListBox.Height = Math.Min(curListBox.Items.Count + 1, maxListHeight) * curListBox.ItemHeight;
                    if ( curListBox.Items.Count > 0 ) curListBox.Visible = true;
                    otherListBox.Visible = false;
                    curListBox.SelectedIndex = invalidFrom;
                }
                else
                {
                    SafeHideListBox();
                    if (!lastAction.InValue)
                        item.SchemaIdx = item.PropIdx = -1;
                    if (lastAction.Action == eEditAction.AddChar)
                        lastAction.NoAddResult = true;
                    // Deleting at the end of the text is never latched, so further deletions there
                    // keep querying.
                    if (lastAction.Action == eEditAction.DeleteChar && 
                        textBox.SelectionStart < viewbyPath.Length)
                        lastAction.NoDeleteResult = true;
                }
                return true;
            }
            SafeHideListBox();
            if (lastAction.Action == eEditAction.AddChar) lastAction.NoAddResult = true;
            if (lastAction.Action == eEditAction.DeleteChar) lastAction.NoDeleteResult = true;
            return false;

        }
        /// <summary>
        /// A separator typed inside a value is just part of the value, so the value text is
        /// recomputed up to the next separator or the end and marked unconfirmed. Typed after a
        /// resolved label, it opens the full value list for that property and switches the pending
        /// edit to the value part. It returns false when the label does not resolve.
        /// </summary>
        private bool DoAddDot()
        {
            if (lastAction.InValue)
            {
                int valueFrom = GetItemValuePartPos(lastAction.FromItem) + 1;
                int valueTo = lastAction.FromItem + 1 < pathItems.Count ? GetItemPos(lastAction.FromItem + 1) - 1 : viewbyPath.Length;
                string text = viewbyPath.Substring(valueFrom, valueTo - valueFrom);
                ((Item)pathItems[lastAction.FromItem]).InvalidValue = true;
                ((Item)pathItems[lastAction.FromItem]).PropValue = text;
            }
            else if (CheckPropertyValidity(lastAction.FromItem))
            {
                ArrayList condition = GetViewbyCondition(lastAction.FromItem);
                Item item = (Item)pathItems[lastAction.FromItem];
                GetValueList(condition, "");
                lastAction.InValue = true;
                ShowList(lastAction.FromItem, true);
            }
            else
                return false;
            return true;

        }
        /// <summary>
        /// Inserts a placeholder part with indices -2 after FromItem, or appends it when FromItem
        /// is -1 or past the end. Unless another separator follows, the part that was split is
        /// marked unconfirmed in its label or value, depending on where the caret was. With valid
        /// earlier parts it continues as a label edit of the new part; otherwise it selects
        /// slashPos to point at the problem.
        /// </summary>
        private bool DoAddBackSlash()
        {
			int invalidFrom, invalidTo;

			int slashPos = viewbyPath.Length - 1;
            bool hasValidPath = CheckPathValidity(lastAction.FromItem, true, out invalidFrom, out invalidTo);
            
            Item itInitial = new Item("", "", -2, -2, "", false);
            itInitial.Invalid = itInitial.InvalidValue = true;
            if (lastAction.FromItem == -1 || lastAction.FromItem >= pathItems.Count)
                pathItems.Add(itInitial);
            else
            {
                pathItems.Insert(lastAction.FromItem + 1, itInitial);
                slashPos = GetItemPos(lastAction.FromItem + 1);
                if (viewbyPath.Length <= slashPos + 1 || !CharIsPropertySeparator(viewbyPath[slashPos + 1]))
                {
                    if (lastAction.InValue)
                        ((Item)pathItems[lastAction.FromItem]).InvalidValue = true;
                    else
                        ((Item)pathItems[lastAction.FromItem]).Invalid = true;
                }
                lastAction.FromItem += 1;
            }
            if (hasValidPath)
            {
                lastAction.InValue = false;
                return DoAddorDelete();
            }
            else
                textBox.Select(slashPos, 1);
			return false;
        }
        /// <summary>
        /// FromItem is the part that followed the removed separator. Between two inner parts, the
        /// earlier part's value text is recomputed from the joined text (marked unconfirmed if
        /// changed) and the later item is dropped. At the very start the first item is dropped;
        /// otherwise the FromItem item is.
        /// </summary>
        private void DoDeleteBackSlash()
        {
            int prevItem = lastAction.FromItem;
            if (prevItem > 0 && textBox.SelectionStart > 0 && prevItem < pathItems.Count - 1)
            {
                prevItem--;
                Item item = (Item)pathItems[prevItem];
                string text = "";
                int valueFrom = GetItemPos(prevItem);
                if ( HasPropertyValue(prevItem) )
                    valueFrom = GetItemValuePartPos(prevItem) + 1;
                int valueTo = GetItemPos(prevItem + 1);
                text = viewbyPath.Substring(valueFrom, valueTo - valueFrom - 1);
                if ( string.Compare(item.PropValue, text, true) != 0 )
                {
                    item.InvalidValue = true;
                    item.PropValue = text;
                }
                pathItems.RemoveAt(prevItem + 1);
            }
            else if ( textBox.SelectionStart == 0 )
            {
                pathItems.RemoveAt(0);
            }
            else
                pathItems.RemoveAt(prevItem);
        }
        /// <summary>
        /// After an '=' or '.' is removed from a label, the label text must still equal the stored
        /// label, or the part is marked unresolved. Nothing happens in a value or at the end of the
        /// text.
        /// </summary>
        private void DoDeleteDot()
        {
            if (!lastAction.InValue && textBox.SelectionStart < textBox.Text.Length)
            {
                Item item = (Item)pathItems[lastAction.FromItem];
                int valueFrom;
                int valueTo;
                GetEffectedPartPos(out valueFrom, out valueTo);
                if ( viewbyPath.Substring(valueFrom, valueTo - valueFrom) != item.Text )
                    item.Invalid = true;
            }
        }
		private void DoSelectItemFromList()
		{
            DoSelectItemFromList(false);
		}
        /// <summary>
        /// Replaces the edited part of the text with the chosen entry's label. Apostrophes are
        /// doubled, so O'Brien becomes O''Brien, and the text is wrapped in apostrophes when it
        /// holds a separator, without doubling an opening quote already present. The caret lands
        /// after the inserted text, and the list is hidden without restoring the previous text.
        /// </summary>
        private void DoSelectItemFromList(bool forSearch)
        {
            string text = viewbyPath;
            int from, to;
            GetEffectedPartPos(out from, out to);
            Item itFromList = (Item)curListBox.SelectedItem;
            text = text.Remove(from, to - from);
            string itemText = itFromList.Text.Replace("'", "''");
            if (itemText.IndexOfAny(propertySeparators) != -1 || itemText.IndexOfAny(valueSeparators) != -1)
            {
                if (from <= 0 || viewbyPath[from - 1] != partSeparatorChar)
                    itemText = partSeparatorChar + itemText;
                itemText += partSeparatorChar;
            }
            text = text.Insert(from, itemText);
            viewbyPath = text;
            textBox.SelectionStart = from + itemText.Length;
            SafeHideListBox();
            Item item = (Item)pathItems[lastAction.FromItem];
            // In a value the choice confirms the value, except for an inverse part, where the
            // chosen entry supplies the property itself.
            if (lastAction.InValue)
            {
                item.InvalidValue = false;
                if (item.Inverse)
                {
                    item.Text = itFromList.Text;
                    item.Display = itFromList.Display;
                    item.SchemaIdx = itFromList.SchemaIdx;
                    item.PropIdx = itFromList.PropIdx;
                }
                else
                    item.PropValue = itFromList.Text;
                item.Tag = itFromList.Tag;
            }
            else
            {
                // In a label, choosing a plain value (an inverse entry) stores it as the part's
                // value and clears the label. Otherwise the part takes the property, stays
                // unresolved if the entry has no schema, and waits for a value.
                item.Inverse = itFromList.Inverse;
                item.InvalidValue = true;
                item.PropValue = "";
                item.SchemaIdx = itFromList.SchemaIdx;
                item.PropIdx = itFromList.PropIdx;
                if ( itFromList.Inverse )
                {
                    item.Invalid = false;
                    item.PropValue = itFromList.Text;
                    item.Text = item.Display = "";
                }
                else
                {
                    item.Invalid = itFromList.SchemaIdx == -1;
                    item.Text = itFromList.Text;
                }
            }
            // A property from a business schema needs a file-extension part. When none exists, one
            // is inserted before the current part with that schema's label as its value and its ID
            // in Tag, and the caret and pending indices shift past it.
            if ( item.SchemaIdx != -1 )
            {
                ESchema schema = ((ESchema)ePeer.Schemas[item.SchemaIdx]);
                if ( schema.Type == eSchemaType.Business && GetItemIndex(pathItems, ePeer.FILESchemaIdx, ePeer.FILEExtensionIdx) == -1 )
                {
                    Item itDocType = new Item();
                    itDocType.Text = ((PropSpec)((ESchema)ePeer.Schemas[ePeer.FILESchemaIdx]).Properties[ePeer.FILEExtensionIdx]).Label;
                    itDocType.Display = itDocType.Text + " (" + schema.Label + ")";
                    itDocType.SchemaIdx = ePeer.FILESchemaIdx;
                    itDocType.PropIdx = ePeer.FILEExtensionIdx;
                    itDocType.PropValue = schema.Label;
                    itDocType.Tag = schema.ID;
                    itDocType.Invalid = itDocType.InvalidValue = false;
                    pathItems.Insert(lastAction.FromItem, itDocType);
                    viewbyPath = viewbyPath.Insert(GetItemPos(lastAction.FromItem), itDocType.Text + valueSeparators[0] + itDocType.PropValue + propertySeparators[0]);
                    textBox.SelectionStart = GetItemPos(lastAction.FromItem + 1) + itFromList.Text.Length + (item.Inverse ? item.PropValue.Length + 1 : 0);
                    lastAction.FromItem++;
                    lastAction.ToItem++;
                }
            }
            textBox.Focus();
        }
        /// <summary>
        /// Runs after the text has already changed and dispatches on the edit that textBox_KeyDown
        /// recorded. Exceptions are swallowed, and the cursor is reset afterwards in every case.
        /// </summary>
        private void textBox_TextChanged(object sender, EventArgs e)
        {
            try
            {
                if (enabled)
                {
                    lock (this)
                    {
                        textBox.Cursor = Cursors.WaitCursor;
                        switch (lastAction.Action)
                        {
                            case eEditAction.AddChar:
                            case eEditAction.DeleteChar:
                                DoAddorDelete();
                                break;
                            case eEditAction.AddBackSlash:
                                DoAddBackSlash();
                                break;
                            case eEditAction.AddDot:
                                DoAddDot();
                                break;
                            case eEditAction.DeleteBackSlash:
                                DoDeleteBackSlash();
                                break;
                            case eEditAction.DeleteDot:
                                DoDeleteDot();
                                break;
                            // Removes ToItem-FromItem parts. When the selection starts in a value,
                            // the removal starts after FromItem so the first part keeps its label.
                            // For example, FromItem 1, ToItem 3 in a value removes index 2 twice,
                            // and part 1 absorbs the rest. The surviving part is then compared
                            // with the text left over.
                            case eEditAction.DeleteSelection:
                                {
                                    for (int i = 0; i < lastAction.ToItem - lastAction.FromItem; i++)
                                        pathItems.RemoveAt(lastAction.FromItem + (lastAction.InValue ? 1 : 0));
                                    Item item = (Item)pathItems[lastAction.FromItem];
                                    int valueFrom, valueTo;
                                    GetEffectedPartPos(out valueFrom, out valueTo);
                                    string text = viewbyPath.Substring(valueFrom, valueTo - valueFrom);
                                    if (lastAction.InValue && item.PropValue != text)
                                    {
                                        item.InvalidValue = true;
                                        item.PropValue = text;
                                    }
                                    else if (!lastAction.InValue && item.Text != text)
                                        item.Invalid = true;
                                }
                                break;
                            case eEditAction.ReplaceSelection:
                                {
                                    // Same removal as a deletion, then the surviving part is
                                    // marked unconfirmed, and only a typed '/' or a plain
                                    // character that replaced a separator or text goes on to
                                    // update the list.
                                    for (int i = 0; i < lastAction.ToItem - lastAction.FromItem; i++)
                                        pathItems.RemoveAt(lastAction.FromItem + (lastAction.InValue ? 1 : 0));
                                    Item item = (Item)pathItems[lastAction.FromItem];
                                    if (lastAction.InValue)
                                        item.InvalidValue = true;
                                    else
                                        item.Invalid = true;
                                    switch (lastAction.SecondaryAction)
                                    {
                                        case eEditAction.AddBackSlash:
                                            DoAddBackSlash();
                                            break;
                                        case eEditAction.AddChar:
                                        case eEditAction.DeleteBackSlash:
                                            DoAddorDelete();
                                            break;
                                    }
                                }
                                break;
                            case eEditAction.Invalid:
                                UpdateViewbyPath();
                                break;
                        }
                    }
                }
            }
            catch{}
            textBox.Cursor = Cursors.Default;
        }
        /// <summary>
        /// Places curListBox under the start of the part, or of its value when inValuePart is true,
        /// and shows it if it has entries. hasPropertyValue reads lastAction.FromItem, so callers
        /// set it to itemIndex first.
        /// </summary>
        private void ShowList(int itemIndex, bool inValuePart)
        {
            int sPos = GetItemPos(itemIndex);
            if (inValuePart) sPos = GetItemValuePartPos(itemIndex) + 1;
            string curPath = viewbyPath.Substring(0, sPos);
            int ePos = 0;
            if ( inValuePart || !hasPropertyValue )
                ePos = GetItemPos(itemIndex + 1);
            else ePos = GetItemValuePartPos(itemIndex);
            
            if (ePos == -1) ePos = viewbyPath.Length;
            string itemText = viewbyPath.Substring(sPos, ePos - sPos);
            Point posInText = textBox.GetPositionFromCharIndex(sPos);
            curListBox.Width = Math.Max(textBox.Width - posInText.X, minListWidth);
            curListBox.Top = textBox.Bottom;
            curListBox.Left = Math.Max(1, Math.Min(textBox.Left + posInText.X, textBox.Right - minListWidth));
            curListBox.Height = Math.Min(curListBox.Items.Count + 1, maxListHeight) * curListBox.ItemHeight;
            curListBox.BringToFront();
            otherListBox.Visible = false;
            if ( curListBox.Items.Count > 0 ) curListBox.Visible = true;
        }
		/// <summary>
		/// Runs before the key alters the text and only records what TextChanged must do, except
		/// for commands handled directly here. Exceptions are swallowed.
		/// </summary>
		private void textBox_KeyDown(object sender, KeyEventArgs e)
		{
            try
            {
                if (enabled)
                {
                    lock (this)
                    {
                        lastAction.Action = eEditAction.None;
                        // With Control, Shift, Alt or the Apps key, only copy, paste, cut, Ctrl+A
                        // and the context menu act. Combinations outside validSysKeys are marked
                        // handled. Only Shift with a letter, digit or KeyValue 40 continues below.
                        if (e.Control || e.Shift || e.Alt || e.KeyCode == Keys.Apps)
                        {
							if ( e.Control && (e.KeyCode == Keys.C || e.KeyCode == Keys.Insert) )
							{
								DoCopy();
							}
							else if ( (e.Control && e.KeyCode == Keys.V)  ||
								(e.Shift && e.KeyCode == Keys.Insert) )
							{
								DoPaste();
							}
							else if ( e.Control && e.KeyCode == Keys.X )
							{
								DoCut();
							}
                            else if (!e.Control && !e.Shift && !e.Alt && e.KeyCode == Keys.Apps)
                                parent.DoContextMenu();
                            else if (e.Control && e.KeyCode == Keys.A)
                                textBox.SelectAll();
                            if (!validSysKeys.Contains(e.KeyCode))
                                e.Handled = true;
                            if (!e.Shift || (!char.IsLetterOrDigit((char)e.KeyValue) && e.KeyValue != 40)) 
								return;
                        }
                        if (curListBox.Visible)
                        {
                            // Moving left or right across a separator leaves the part, so the list
                            // closes. Beyond the text ends a '/' is assumed.
                            char charBeforeSelection = (textBox.SelectionStart > 0) ? viewbyPath[textBox.SelectionStart - 1] : propertySeparators[0];
                            char charAfterSelection = (textBox.SelectionStart < viewbyPath.Length - 1) ? viewbyPath[textBox.SelectionStart + 1] : propertySeparators[0];
                            if ((e.KeyCode == Keys.Left && CharIsSeparator(charBeforeSelection)) ||
                                (e.KeyCode == Keys.Right && CharIsSeparator(charAfterSelection)))
                            {
                                SafeHideListBox();
                            }
                        }
                        // Page keys move the selection by as many rows as fit in the list, clamped
                        // to its ends, and preview the entry in the text.
                        if ((e.KeyCode == Keys.Prior || e.KeyCode == Keys.Next) && curListBox.Visible)
                        {
                            int newIndex = curListBox.SelectedIndex;
                            int step = curListBox.Height / curListBox.ItemHeight;
                            if (e.KeyCode == Keys.Prior)
                            {
                                newIndex = Math.Max(0, newIndex - step);
                            }
                            else
                            {
                                newIndex = Math.Min(curListBox.Items.Count - 1, newIndex + step);
                            }
                            if (curListBox.SelectedIndex != newIndex)
                            {
                                curListBox.SelectedIndex = newIndex;
                                FillTextFromList();
                            }
                            e.Handled = true;
                        }
                        else if ((e.KeyCode == Keys.Up) || (e.KeyCode == Keys.Down) || (e.KeyCode == Keys.F4))
                        {
                            ProcessKeyEvent(e);
                            e.Handled = true;
                        }
                        else if (e.KeyCode == Keys.Escape)
                        {
                            if ( listBoxProperty.Visible || listBoxValue.Visible )
                            {
                                listBoxProperty.Visible = listBoxValue.Visible = false;
                                e.Handled = true;
                            }
                        }
                        else if (!curListBox.Visible &&
                                 (int)e.KeyCode == searchSeparatorChar)
                        {
                            int fromItem = GetItemAt(textBox.SelectionStart);
                            if (fromItem == pathItems.Count - 1)
                            {
                                int from = GetItemPos(pathItems.Count - 1);
                                ((Item)pathItems[pathItems.Count - 1]).PropValue = viewbyPath.Substring(from, textBox.SelectionStart - from - 1);
                            }
                        }
                        else if ( e.KeyCode == Keys.Return || textBox.SelectionLength == 0
                                  && (KeyIsValueSeparator(e.KeyCode) && listBoxProperty.Visible
                                    || KeyIsPropertySeparator(e.KeyCode) && (listBoxProperty.Visible || listBoxValue.Visible)) )
                        {
                            if ( curListBox.Visible )
                            {
                                int fromItem = GetItemAt(textBox.SelectionStart);
                                lastAction.FromItem = fromItem;
                                bool inValuePart = PosIsInValuePart(textBox.SelectionStart);
                                lastAction.InValue = inValuePart;
                                DoSelectItemFromList(!inValuePart && 
                                        (e.KeyCode == Keys.Space || 
                                        (e.KeyCode == Keys.Return && ((Item)curListBox.SelectedItem).Inverse)));
                                if ( KeyIsValueSeparator(e.KeyCode) )
                                    lastAction.Action = eEditAction.AddDot;
                                else if ( KeyIsPropertySeparator(e.KeyCode) )
                                {
                                    lastAction.FromItem++;
                                    lastAction.Action = eEditAction.AddBackSlash;
                                }
                            }
                            if ( e.KeyCode == Keys.Return )
                            {
                                AcceptPath();
                                e.Handled = true;
                            }
                        }
                        else
                        {
                            if (e.KeyCode == Keys.Delete || e.KeyCode == Keys.Back)
                            {
                                if (viewbyPath.Length > 0)
                                    DoDeleteText(e.KeyCode);
                            }
                            else if (char.IsLetterOrDigit((char)e.KeyValue) || KeyIsSeparator(e.KeyCode))
                            {
                                int selStart = textBox.SelectionStart;
                                int selEnd = textBox.SelectionStart + textBox.SelectionLength - 1;
                                int fromItem = GetItemAt(selStart);
                                // Typing over a selection is a ReplaceSelection whose secondary
                                // action follows from the typed key and the character at the
                                // selection start. Retyping the separator that starts the
                                // selection moves the start past it, and when that separator is
                                // the whole selection, nothing is recorded.
                                if ( textBox.SelectionLength > 0 )
                                {
                                    SafeHideListBox();
                                    int toItem = GetItemAt(selEnd + 1);
                                    eEditAction secondaryAction = eEditAction.AddChar;
                                    if ( KeyIsPropertySeparator(e.KeyCode) && CharIsPropertySeparator(viewbyPath[selStart]) ||
                                         KeyIsValueSeparator(e.KeyCode) && CharIsValueSeparator(viewbyPath[selStart]) )
                                    {
                                        selStart++;
                                        fromItem = GetItemAt(selStart); 
                                        if (textBox.SelectionLength == 1)
                                        {
                                            lastAction.Action = eEditAction.None;
                                            return;
                                        }
                                        secondaryAction = eEditAction.None;
                                    }
                                    else if ( CharIsPropertySeparator(viewbyPath[selStart]) ) secondaryAction = eEditAction.DeleteBackSlash;
                                    else if ( KeyIsPropertySeparator(e.KeyCode) ) secondaryAction = eEditAction.AddBackSlash;
                                    else if ( CharIsValueSeparator(viewbyPath[selStart]) ) secondaryAction = eEditAction.DeleteDot;
                                    else if ( KeyIsValueSeparator(e.KeyCode) ) secondaryAction = eEditAction.AddDot;
                                    bool inValuePart = PosIsInValuePart(selStart);
                                    lastAction.Set(eEditAction.ReplaceSelection, fromItem, toItem, inValuePart, secondaryAction);
                                }
                                else if (fromItem >= 0 && 
                                        KeyIsValueSeparator(e.KeyCode) && !PosIsInPart(selStart))
                                {
                                    lastAction.Set(eEditAction.AddDot, fromItem, fromItem, PosIsInValuePart(selStart));
                                    SafeHideListBox();
                                }
                                else if (KeyIsPropertySeparator(e.KeyCode) && !PosIsInPart(selStart))
                                {
                                    // At the end of the text the new part is appended, so FromItem
                                    // becomes the item count.
                                    int dotPos = (selStart == viewbyPath.Length ? pathItems.Count : fromItem);
                                    lastAction.Set(eEditAction.AddBackSlash, dotPos, dotPos, PosIsInValuePart(selStart));
                                    SafeHideListBox();
                                }
                                else if (fromItem >= 0)
                                {
                                    lastAction.Set(eEditAction.AddChar, fromItem, fromItem, PosIsInValuePart(selStart));
                                }
                            }
                        }
                        // A different kind of edit clears the no-result latches so that the next
                        // identical action queries again.
                        if (lastAction.Action != eEditAction.AddChar) lastAction.NoAddResult = false;
                        if (lastAction.Action != eEditAction.DeleteChar) lastAction.NoDeleteResult = false;
                    }
                }
            }
            catch{}
		}
		/// <summary>
		/// Backspace without a selection targets the character before the caret. A selection longer
		/// than one character becomes DeleteSelection, and the lists close when it spans parts or
		/// crosses from label into value. One character becomes DeleteDot, DeleteBackSlash or
		/// DeleteChar depending on what it is. For example, in A=x/B, Backspace at 4 targets '/' at
		/// 3 and records DeleteBackSlash for part 1.
		/// </summary>
		private void DoDeleteText(Keys key)
		{
			int selStart = textBox.SelectionStart;
			int selEnd = textBox.SelectionStart + textBox.SelectionLength - 1;
			if ( key == Keys.Back && textBox.SelectionLength == 0 )
				selStart--;
			int fromItem = GetItemAt(selStart);
			if ( fromItem >= 0 && selStart < viewbyPath.Length )
			{
                if (textBox.SelectionLength > 1)
                {
                    int toItem = GetItemAt(selEnd + 1);
                    bool inFromValue = PosIsInValuePart(selStart);
                    // A selection that starts on a value separator and ends just before another is
                    // treated as being inside the value.
                    if (CharIsValueSeparator(viewbyPath[selStart]) && selEnd + 1 < viewbyPath.Length && CharIsValueSeparator(viewbyPath[selEnd + 1]))
                        inFromValue = true;
                    bool inToValue = PosIsInValuePart(textBox.SelectionStart + textBox.SelectionLength);
                    lastAction.Set(eEditAction.DeleteSelection, fromItem, toItem, inFromValue, eEditAction.None);
                    if (fromItem != toItem || inFromValue != inToValue)
                        SafeHideListBox();
                }
                else
                {
                    if (CharIsValueSeparator(viewbyPath[selStart]))
                    {
                        lastAction.Set(eEditAction.DeleteDot, fromItem, fromItem, PosIsInValuePart(selStart));
                        SafeHideListBox();
                    }
                    else if (CharIsPropertySeparator(viewbyPath[selStart]))
                    {
                        lastAction.Set(eEditAction.DeleteBackSlash, fromItem + 1, fromItem + 1, false);
                        SafeHideListBox();
                    }
                    else
                        lastAction.Set(eEditAction.DeleteChar, fromItem, fromItem, PosIsInValuePart(selStart));
                }
            }
		}
        /// <summary>
        /// True when the part holds a value separator before its end and either the part is inverse
        /// or the text before the separator equals its resolved label, ignoring case.
        /// </summary>
        private bool HasPropertyValue(int itemIndex)
        {
            int itemPos = GetItemPos(itemIndex);
            Item item = (Item)pathItems[itemIndex];
            int nextItemPos = GetItemPos(itemIndex + 1);
            int valuePartPos = GetItemValuePartPos(itemIndex);
            if (valuePartPos != -1 && (nextItemPos == -1 || valuePartPos < nextItemPos))
                if (item.Inverse || (item.SchemaIdx != -1 && 
                    string.Compare(item.Text, viewbyPath.Substring(itemPos, valuePartPos - itemPos), true) == 0))
                    return true;
            return false;
        }
		/// <summary>
		/// Counts unquoted '/' and '\' characters before the position. For example, in A/'x/y'/B
		/// position 9 counts 2, because the slash inside the quotes is skipped. If the index is
		/// past the list, a blank item is appended so callers can always index pathItems with the
		/// result.
		/// </summary>
		private int GetItemAt(int position)
		{
			int itemIndex = 0;
            int maxPos = Math.Min(position, viewbyPath.Length);
            bool afterRemark = false;
			for(int i = 0; i < maxPos; i++)
			{
                if (viewbyPath[i] == partSeparatorChar) afterRemark = !afterRemark;
                if (!afterRemark && CharIsPropertySeparator(viewbyPath[i])) itemIndex++;
			}
			if (itemIndex >= pathItems.Count)
				pathItems.Add(new Item("", "", -1, -1, "", false));
			return itemIndex;
		}
        /// <summary>
        /// Returns the character index just after the itemIndex-th unquoted property separator, or
        /// the text length if there are fewer. For example, in A/'x/y'/B, part 2 starts at 8 and
        /// part 0 at 0.
        /// </summary>
        private int GetItemPos(int itemIndex)
        {

            
            int result = 0;
            bool afterRemark = false;
            result = 0;
            for (; result < viewbyPath.Length && itemIndex > 0; result++)
            {
                if (viewbyPath[result] == partSeparatorChar) afterRemark = !afterRemark;
                if (!afterRemark && CharIsPropertySeparator(viewbyPath[result])) itemIndex--;
            }
            return result;
        }
		/// <summary>
		/// Returns the first unquoted '=' or '.' inside the part, or -1 if there is none. Quote
		/// tracking restarts at the part's start. For example, Author=Smith gives 6.
		/// </summary>
		private int GetItemValuePartPos(int itemIdx)
		{
			Item item = (Item)pathItems[itemIdx];
			int from = GetItemPos(itemIdx);
			int to = pathItems.Count > itemIdx + 1 ? GetItemPos(itemIdx + 1) : viewbyPath.Length;
            bool afterRemark = false;
			for (int i = from; i < to; i++)
			{
                if (viewbyPath[i] == partSeparatorChar) afterRemark = !afterRemark;
                if (CharIsValueSeparator(viewbyPath[i]) && !afterRemark)
					return i;
			}
			return -1;
		}
        /// <summary>
        /// Range of the text being edited. A label runs from the part start to its value separator
        /// when it has a recognised value, otherwise to just before the next separator or the end.
        /// A value starts after the separator. For example, in Author=Smith/Title, part 0's value
        /// spans 7 to 12, "Smith".
        /// </summary>
        private void GetEffectedPartPos(out int from, out int to)
        {
            from = GetItemPos(lastAction.FromItem);
            to = 0;
            if (lastAction.InValue)
                from = GetItemValuePartPos(lastAction.FromItem) + 1;
            if ( lastAction.InValue || !hasPropertyValue )
                to = lastAction.FromItem + 1 < pathItems.Count ? GetItemPos(lastAction.FromItem + 1) - 1 : viewbyPath.Length;
            else to = GetItemValuePartPos(lastAction.FromItem);
        }
		/// <summary>
		/// Strictly after the separator: in Author=Smith position 6 is in the label and 7 in the
		/// value.
		/// </summary>
		private bool PosIsInValuePart(int pos)
		{
			int valuePartPos = GetItemValuePartPos(GetItemAt(pos));
			return valuePartPos != -1 && valuePartPos < pos;
		}
        /// <summary>
        /// True when an apostrophe quote opened earlier in the part is still open at pos.
        /// </summary>
        private bool PosIsInPart(int pos)
        {
            int item = GetItemAt(pos);
            int start = GetItemPos(item);
            int end;
            if ( pathItems.Count <= item + 1 ) end = viewbyPath.Length;
            else end = GetItemPos(item + 1);
            bool afterRemark = false;
            for(int i = start; i < pos; i++)
                if (viewbyPath[i] == partSeparatorChar) 
                    afterRemark = !afterRemark;
            return afterRemark;
        }
		/// <summary>
		/// On first use the lists join the grandparent's controls and come to the front so they
		/// float over other controls. Showing a list snapshots the edited part's text. Hiding it
		/// without SafeHideListBox writes the snapshot back into the same span and puts the caret
		/// after it.
		/// </summary>
		private void listBox_VisibleChanged(object sender, EventArgs e)
		{
            try
            {
                if (enabled && firstShow)
                {
                    firstShow = false;
                    parent.Parent.Controls.Add(listBoxProperty);
                    parent.Parent.Controls.Add(listBoxValue);
                    listBoxProperty.BringToFront();
                    listBoxValue.BringToFront();
                }
                if (!curListBox.Visible)
                    showAllProperties = false;
                if (curListBox.Visible)
                {
                    int item = lastAction.FromItem;
                    int start = GetItemPos(lastAction.FromItem);
                    if (lastAction.InValue) start = GetItemValuePartPos(lastAction.FromItem) + 1;
                    if (item == pathItems.Count - 1) textBeforeListShown = viewbyPath.Substring(start);
                    else textBeforeListShown = viewbyPath.Substring(start, GetItemPos(lastAction.FromItem + 1) - start - 1);
                }
                else if ( textBeforeListShown != null )
                {
                    int valueFrom = GetItemPos(lastAction.FromItem);
                    int valueTo = -1;
                    if (lastAction.InValue) valueFrom = GetItemValuePartPos(lastAction.FromItem) + 1;
                    if (lastAction.FromItem < pathItems.Count - 1)
                        valueTo = GetItemPos(lastAction.FromItem + 1) - 1;
                    if (valueTo == -1)
                    {
                        viewbyPath = textBox.Text.Substring(0, valueFrom) + textBeforeListShown;
                        textBox.SelectionStart = viewbyPath.Length;
                    }
                    else
                    {
                        viewbyPath = textBox.Text.Remove(valueFrom, valueTo - valueFrom);
                        viewbyPath = viewbyPath.Insert(valueFrom, textBeforeListShown);
                        textBox.SelectionStart = valueFrom + textBeforeListShown.Length;
                    }
                }
            }
            catch{}
		}
		/// <summary>
		/// Re-resolves an unresolved label by an exact, case-insensitive match against the property
		/// list for the preceding parts, copying label, indices and Tag from the match. The list's
		/// displayed strings are the full label-with-schema texts. An inverse part with no schema
		/// counts as valid. When there is no value separator, the text runs up to the start of the
		/// next part.
		/// </summary>
		private bool CheckPropertyValidity(int itemIndex)
		{
			int itPos = GetItemPos(itemIndex);
			int itemValuePos = GetItemValuePartPos(itemIndex);
            if (itemValuePos == -1) itemValuePos = GetItemPos(itemIndex + 1);
			string itemText = viewbyPath.Substring(itPos, itemValuePos - itPos);
			Item item = (Item)pathItems[itemIndex];
			bool isValid = true;
			if (item.Invalid && item.SchemaIdx == -1 && item.Inverse) item.Invalid = false;
			if (item.Invalid)
			{
				isValid = false;
				ArrayList o = GetViewbyCondition(itemIndex - 1);
				GetPropertyList(o, "", true);
                if (itemIndex == pathItems.Count - 1)
                    listBoxProperty.Items.Insert(0, new Item("", "", -1, -1, "", false));
                int idxPropStr = listBoxProperty.FindStringExact(itemText);
				if (idxPropStr != -1)
				{
					Item wanAndOnly = (Item)listBoxProperty.Items[idxPropStr];
					item.Text = 	wanAndOnly.Text;
					item.SchemaIdx = 	wanAndOnly.SchemaIdx;
					item.PropIdx = 	wanAndOnly.PropIdx;
					item.Invalid = false;
                    item.Tag = wanAndOnly.Tag;
					isValid = true;
				}
			}
			return isValid;
		}
		/// <summary>
		/// Checks every part, including the last value. If that fails, RepairPath runs in accept
		/// mode. On success the lists close with handling disabled, so their text is not restored,
		/// and OnSuccess fires; otherwise the offending text is selected.
		/// </summary>
		public void AcceptPath()
		{
			int invalidFrom, invalidTo;
            bool result = CheckPathValidity(pathItems.Count, true, out invalidFrom, out invalidTo);
            if ( result || RepairPath(out invalidFrom, out invalidTo, true) )
			{
                enabled = false;
                listBoxProperty.Visible = listBoxValue.Visible = false;
                OnSuccess();
                enabled = true;
			}
			else
                textBox.Select(invalidFrom, invalidTo - invalidFrom);
		}
		/// <summary>
		/// A click commits the row under the pointer. FromItem and InValue are recomputed from the
		/// caret first, since other actions may have changed them.
		/// </summary>
		private void listBox_MouseDown(object sender, MouseEventArgs e)
		{
            try
            {
                int itemIdx = curListBox.IndexFromPoint(e.X, e.Y);
                if (itemIdx != -1)
                {
                    curListBox.SelectedIndex = itemIdx;
                    lastAction.FromItem = GetItemAt(textBox.SelectionStart);
                    lastAction.InValue = PosIsInValuePart(textBox.SelectionStart);
                    DoSelectItemFromList();
                }
            }
            catch{}
		}
		/// <summary>
		/// KeyValue 40 with no list open fills and shows the list for the part under the caret,
		/// values in a value part and otherwise properties, all of them when Shift is held, but
		/// only if the earlier parts are valid. KeyValue 38 or 40 with a list open moves the
		/// selection with wrap-around, so from the last of 5 rows it goes to row 0, and previews it
		/// in the text.
		/// </summary>
		internal void ProcessKeyEvent(KeyEventArgs e)
		{
			if(e.KeyValue == 40 && 
				!listBoxProperty.Visible && 
				!listBoxValue.Visible)
			{
				int itemAt = GetItemAt(textBox.SelectionStart);
				lastAction.FromItem = itemAt;
				bool inValuePart = PosIsInValuePart(textBox.SelectionStart);
				lastAction.InValue = inValuePart;
				int invalidFrom;
				int invalidTo;
				int condStart = inValuePart ? itemAt : itemAt - 1;
				bool isValidPath = CheckPathValidity(condStart + 1, false, out invalidFrom, out invalidTo);
				if(isValidPath)
				{
					ArrayList condition = GetViewbyCondition(condStart);
					if (inValuePart) GetValueList(condition, "");
					else
					{
						showAllProperties = e.Shift;
						GetPropertyList(condition, "", e.Shift);
						if ( lastAction.FromItem == pathItems.Count - 1 )
						{
							listBoxProperty.Items.Insert(0, new Item("", "", -1, -1, "", false));
						}
					}
					ShowList(itemAt, inValuePart);
				}
			}
			else if ( e.KeyValue == 38 && curListBox.Visible )
			{
				if ( curListBox.SelectedIndex > 0 ) curListBox.SelectedIndex -= 1;
                else if (curListBox.Items.Count > 0) curListBox.SelectedIndex = curListBox.Items.Count - 1;
                FillTextFromList();
			}
			else if ( e.KeyValue == 40 && curListBox.Visible )
			{
				if (curListBox.SelectedIndex < curListBox.Items.Count - 1) 
					curListBox.SelectedIndex += 1;
				else if (curListBox.Items.Count > 0) curListBox.SelectedIndex = 0;
                FillTextFromList();
			}
		}
		/// <summary>
		/// Index of the first item with both indices equal, or -1.
		/// </summary>
		private int GetItemIndex(ArrayList array, int schemaIdx, int propIdx)
		{
			for( int i = 0; i < array.Count; i++)
			{
				Item item = (Item)array[i];
				if (item.SchemaIdx == schemaIdx && item.PropIdx == propIdx) 
					return i;
			}
			return -1;
		}
        /// <summary>
        /// Tab commits the selected entry when a list is open and reports whether it did.
        /// </summary>
        public bool ProcessTabKey()
        {
            bool result = false;
            try
            {
                if (curListBox.Visible && 
                    curListBox.SelectedIndex != -1)
                {
                    int itemAt = GetItemAt(textBox.SelectionStart);
                    lastAction.FromItem = itemAt;
                    bool inValuePart = PosIsInValuePart(textBox.SelectionStart);
                    lastAction.InValue = inValuePart;
                    DoSelectItemFromList();
                    result = true;
                }
            }
            catch{}
            return result;
        }
		/// <summary>
		/// Properties whose full text starts with the filter come first. When the parent shows
		/// values and a filter is typed, matching values across all properties follow as inverse
		/// entries. Exceptions leave the list as far as it was filled.
		/// </summary>
		private void GetPropertyList(ArrayList conditions, string filter, bool all)
		{
            try
            {
                ArrayList properties = GetSchemaProperties(conditions, filter, all);
                ArrayList values = parent.ShowValues && filter != "" ? GetPropValues(conditions, filter, true) : null;
                listBoxProperty.Items.Clear();
                foreach (object property in properties) listBoxProperty.Items.Add(property);
                if (values != null)
                    foreach (object value in values) listBoxProperty.Items.Add(value);
            }
            catch{}
		}
		/// <summary>
		/// Gathers candidate schemas: the view-by ordered list up to its -1 end, the EDMS schema
		/// for users with an access level when no access-level part exists, and either the schema
		/// named in an existing file-extension part or the file schema. In all mode it also adds
		/// business schemas found as document types in the current results. Each schema then
		/// contributes its view-by ordered properties not already used, filtered by the start of
		/// the full label text, ignoring case.
		/// </summary>
		private ArrayList GetSchemaProperties(ArrayList conditions, string filter, bool all)
		{
			ArrayList result = new ArrayList();
			filter = filter.ToLower();
			EPeer peer = EPeers.GetPeer(folderInfo.PeerIdx);
            int schemaIdx;
			int conditionIdx;
			ArrayList schemaIndices = new ArrayList();
            for (int i = 0; peer.SchemasViewByOrder[i] != -1; i++)
            {
                schemaIndices.Add(peer.SchemasViewByOrder[i]);
            }
			if(peer.Peer.Actor.AccessLevel > 0)
			{
                if ((conditionIdx = GetItemIndex(conditions, peer.EDMSSchemaIdx, peer.EDMSAccessLevelPropIdx)) == -1)
                    schemaIndices.Add(peer.GetESchema("EDMS").Index);
			}
            if ((conditionIdx = GetItemIndex(conditions, peer.FILESchemaIdx, peer.FILEExtensionIdx)) != -1)
            {
                object t = ((Item)conditions[conditionIdx]).Tag;
                if ( t != null )
                {
					string tag = ((Item)conditions[conditionIdx]).Tag.ToString();
                    schemaIndices.Add(peer.GetESchema(tag).Index);
                }
            }
            else
            {
				schemaIndices.Add(peer.FILESchemaIdx);
                if ( all )
                {
                    RDQL query = new RDQL(folderInfo.PeerIdx);
                    query.AddStatement(peer.FILESchemaIdx, peer.FILEExtensionIdx, RDQLStm.Distinct);
                    // Every condition except the last becomes an equality, followed by the
                    // deleted, expiry and template filters for this folder.
                    for (int i = 0; i < conditions.Count - 1; i++)
                    {
                        Item it = (Item)conditions[i];
                        query.AddStatement(it.SchemaIdx, it.PropIdx, it.PropValue, RDQLCond.Equal);
                    }
                    query.AddStatement(peer.EDMSSchemaIdx, peer.EDMSDeletedPropIdx, InShredder ? 1.ToString() : 0.ToString(), RDQLCond.Equal);
					query.AddStatement(peer.EDMSSchemaIdx, peer.EDMSExpiryDatePropIdx, 
						DateTime.Today.ToFileTime().ToString(), RDQLCond.GT);
                    if (InTemplates)
                    {
                        query.AddStatement(peer.EDMSSchemaIdx, peer.EDMSTemplatePropIdx, "1", RDQLCond.Equal);
                    }
                    ArrayList docTypeUris = new ArrayList();
                    // Document types per query string are cached; the second column of each result
                    // row is a document URI whose type is looked up, with duplicates dropped.
                    if (cachedSchemas.Contains(query.Query))
                    {
                        docTypeUris = (ArrayList)cachedSchemas[query.Query];
                    }
                    else
                    {
                        RDF res = peer.Peer.Documents.Search(query.Query, null);
                        foreach (DataRow row in res.DataTable.Rows)
                        {
                            string uri = row[1].ToString();
                            string obj = peer.Peer.DocumentsType.Get(uri);
                            if (obj != null && !docTypeUris.Contains(obj))
                                docTypeUris.Add(obj);
                        }
                        cachedSchemas[query.Query] = docTypeUris;
                    }
                    // Business schemas are offered only when RetrievalBarShowAppOnType is off or
                    // the folder is viewed by document type.
                    if ( !Options.Get(eOption.RetrievalBarShowAppOnType) || folderInfo.IsViewedByDocType )
                    {
                        for (int i = 0; i < peer.Schemas.Count; i++)
                        {
                            if (((ESchema)peer.Schemas[i]).Type == eSchemaType.Business
                                && docTypeUris.Contains(((ESchema)peer.Schemas[i]).ID))
                            {
                                schemaIndices.Add(i);
                            }
                        }
                    }
                }
            }
            foreach (int index in schemaIndices)
            {
                ESchema scm = (ESchema)peer.Schemas[index];
                for (int i = 0; scm.PropertiesViewbyOrder[i] != -1; i++)
                {
                    schemaIdx = scm.PropertiesViewbyOrder[i];
                    PropSpec p = (PropSpec)scm.Properties[schemaIdx];
                    if (GetItemIndex(conditions, index, schemaIdx) == -1)
                    {
                        string shortText = ((PropSpec)((ESchema)peer.Schemas[index]).Properties[schemaIdx]).Label;
                        string fullText = shortText + " (" + ((ESchema)peer.Schemas[index]).Label + ")";
                        if (filter == "" || string.Compare(filter, 0, fullText, 0, filter.Length, true) == 0)
                            result.Add(new Item(shortText, fullText, index, schemaIdx, "", false));
                    }
                }
            }
			return result;
		}
        /// <summary>
        /// Replaces the value list with the values of the last condition that start with the
        /// filter.
        /// </summary>
        private void GetValueList(ArrayList conditions, string filter)
        {
            listBoxValue.Items.Clear();
            listBoxValue.Items.AddRange(GetPropValues(conditions, filter, false).ToArray());
        }
        
		/// <summary>
		/// Builds a query from the conditions, every one in all mode or all but the last otherwise,
		/// then adds the folder filters. queryStr is captured before the target statement and is
		/// the base of the cache key. File-extension parts send their Tag rather than the label,
		/// and access-level labels are turned back into numbers.
		/// </summary>
		private ArrayList GetPropValues(ArrayList conditions, string filter, bool all)
		{
			ArrayList result = new ArrayList();
			filter = filter.ToLower();
			RDQL query = new RDQL(folderInfo.PeerIdx);
			Item prop = null;
			int i = 0;
			for (; i < conditions.Count - (all ? 0 : 1); i++)
			{
				prop = (Item)conditions[i];
				if (prop.SchemaIdx == ePeer.FILESchemaIdx && prop.PropIdx == ePeer.FILEExtensionIdx)
					query.AddStatement(prop.SchemaIdx, prop.PropIdx, prop.Tag.ToString(), RDQLCond.Equal);
				else if (prop.SchemaIdx == ePeer.EDMSSchemaIdx && prop.PropIdx == ePeer.EDMSAccessLevelPropIdx)
					query.AddStatement(prop.SchemaIdx, prop.PropIdx, ePeer.GetAccessLevel(prop.PropValue).ToString(), RDQLCond.Equal);
				else
					query.AddStatement(prop.SchemaIdx, prop.PropIdx, prop.PropValue.Trim(new char[]{partSeparatorChar}), RDQLCond.Equal);
			}
			bool doneWithDocTags = false;
            bool doneWithAccessLevel = false;
            query.AddStatement(ePeer.EDMSSchemaIdx, ePeer.EDMSDeletedPropIdx, InShredder ? 1.ToString() : 0.ToString(), RDQLCond.Equal);
			query.AddStatement(ePeer.EDMSSchemaIdx, ePeer.EDMSExpiryDatePropIdx, 
				DateTime.Today.ToFileTime().ToString(), RDQLCond.GT);
            if (InTemplates)
            {
                query.AddStatement(ePeer.EDMSSchemaIdx, ePeer.EDMSTemplatePropIdx, "1", RDQLCond.Equal);
            }
			string queryStr = query.Query;
			// In all mode, values are drawn from across properties, narrowed with a Like on the
			// filter. Otherwise the last condition is the target: an inverse part lists properties
			// whose last-edited-by value equals its value, a resolved part lists its distinct
			// values, and an unresolved part returns nothing.
			if (all)
			{
                query.AddStatement(ePeer.EDMSSchemaIdx, ePeer.EDMSExpiryDatePropIdx, "9000000000000000000", RDQLCond.NotEqual);
				query.AddStatement(ePeer.EDMSSchemaIdx, ePeer.EDMSVersionCountPropIdx, RDQLStm.Distinct);
				query.AddStatement(ePeer.EDMSSchemaIdx, ePeer.EDMSVersionCountPropIdx, filter + '*', RDQLCond.Like);
			}
			else
			{
				prop = (Item)conditions[conditions.Count - 1];
				doneWithDocTags = prop.SchemaIdx == ePeer.FILESchemaIdx &&
								  prop.PropIdx == ePeer.FILEExtensionIdx;
				doneWithAccessLevel = prop.SchemaIdx == ePeer.EDMSSchemaIdx && 
					                  prop.PropIdx == ePeer.EDMSAccessLevelPropIdx;
                if ( prop.Inverse )
				{
					query.AddStatement(ePeer.EDMSSchemaIdx, ePeer.EDMSLastEditedByPropIdx, RDQLStm.Distinct);
					query.AddStatement(ePeer.EDMSSchemaIdx, ePeer.EDMSLastEditedByPropIdx, prop.PropValue.Trim(new char[]{partSeparatorChar}), RDQLCond.Equal);
				}
				else if (prop.SchemaIdx != -1 && prop.PropIdx != -1)
					query.AddStatement(prop.SchemaIdx, prop.PropIdx, RDQLStm.Distinct);
				else return result;
			}
			ArrayList values = new ArrayList();
            // Only all mode with a filter uses the cache. Typing s queries once and caches under
            // the first letter, and typing sm then filters that cached list by prefix without
            // searching again. Lists are stored only when the filter is exactly one character.
            if (all && filter != "" &&
                cachedValues.Contains(queryStr + '@' + filter[0].ToString()))
            {
                if (filter.Length > 1)
                {
                    values = new ArrayList();
                    foreach (Item it in (ArrayList)cachedValues[queryStr + '@' + filter[0].ToString()])
                        if (string.Compare(filter, 0, it.Text, 0, filter.Length, true) == 0)
                            values.Add(it);
                }
                else
                    values = (ArrayList)cachedValues[queryStr + '@' + filter[0].ToString()];
            }
            else
            {
                RDF res = ePeer.Peer.Documents.Search(query.Query, null); 
                // For inverse parts each result URI is split into a namespace and a resource name,
                // mapped to a schema and property, and listed as a property entry.
                if (!all && prop != null && prop.Inverse)
                {
                    foreach (DataRow row in res.DataTable.Rows)
                    {
                        string uri = row[1].ToString();
                        string nm = Rdf.Util.GetNamespace(uri);
                        string n = Rdf.Util.GetResourceName(uri);
                        ESchema sc = ePeer.GetESchemaByUrn(nm);
                        int sci = sc.Index;
                        int pri = sc.GetPropIdx(n);
                        string sh = ((PropSpec)sc.Properties[pri]).Label;
                        string fu = sh + " (" + sc.Label + ")";
                        Item it = new Item(sh, fu, sci, pri, "", false);
                        values.Add(it);
                    }
                }
                else
                {
                    ArrayList docTags = new ArrayList();
                    foreach (DataRow row in res.DataTable.Rows)
                    {
                        string text = row[1].ToString();
                        string doc = null;
                        // Document-type results are shown by their schema label, once each, with
                        // the type kept in Tag; access levels are shown by label instead of
                        // number.
                        if (doneWithDocTags)
                        {
                            doc = ePeer.Peer.DocumentsType.Get(text);
                            if (doc == null || docTags.Contains(doc)) continue;
                            docTags.Add(doc);
                            text = ePeer.GetESchema(doc).Label;
                        }
                        else if (doneWithAccessLevel)
                            text = ePeer.GetAccessLevel(Convert.ToInt32(text));
                        Item it = new Item(text, text);
                        if (doneWithDocTags)
                            it.Tag = doc;
                        values.Add(it);
                    }
                    if (all && filter.Length == 1)
                        cachedValues[queryStr + '@' + filter] = values;
                }
            }
			foreach (Item v in values)
				if (filter == "" || string.Compare(filter, 0, v.Text, 0, filter.Length, true) == 0)
					result.Add(v);
			return result;
		}
		/// <summary>
		/// The deletion is recorded before cutting, so the resulting text change updates pathItems.
		/// </summary>
		public void DoCut()
		{
			if ( textBox.SelectionLength > 0 )
			{
				DoDeleteText(Keys.Delete);
				textBox.Cut();
			}
		}
		public void DoCopy()
		{
			if ( textBox.SelectedText.Length == 0 ) return;
			textBox.Copy();
		}
        /// <summary>
        /// Splits on any split character outside apostrophe quotes, keeping the quotes in the
        /// pieces. For example, A=x/'b/c' split on '/' gives A=x and 'b/c'. Empty or null text
        /// gives an empty array.
        /// </summary>
        private string[] Split(string text, char[] splitChars, char partSepChar)
        {
            ArrayList al = new ArrayList();
            if (text != null && text != "")
            {
                int s = 0;
                bool afterRemark = false;
                for (int i = 0; i < text.Length; i++)
                {
                    if (text[i] == partSepChar) afterRemark = !afterRemark;
                    if (!afterRemark && Array.IndexOf(splitChars, text[i]) != -1)
                    {
                        al.Add(text.Substring(s, i - s));
                        s = i + 1;
                    }
                }
                al.Add(text.Substring(s));
            }
            string[] arr = new string[al.Count];
            for (int i = 0; i < al.Count; i++) arr[i] = al[i].ToString();
            return arr;
        }
        /// <summary>
        /// The clipboard is reset to its plain text before pasting so only text is inserted. At
        /// most one part at the insertion point is removed, then each pasted part is matched by
        /// label against the schemas and inserted in order.
        /// </summary>
        public void DoPaste()
        {
            if (Clipboard.GetDataObject().GetDataPresent(DataFormats.Text))
            {
                string text = Clipboard.GetDataObject().GetData(DataFormats.Text).ToString();
                Clipboard.SetDataObject(text);
                int fromItem = GetItemAt(textBox.SelectionStart + 1);
                int toItem = GetItemAt(textBox.SelectionStart + textBox.SelectionLength);
                pathItems.RemoveRange(fromItem, (toItem - fromItem + text.Length > 0) ? 1 : 0);
                textBox.Paste();
                string[] children = Split(text, propertySeparators, partSeparatorChar);
                int propIdx, schemaIdx, validSchemaIdx, validPropIdx;
                ESchema pasteSchema = null;
                int iCountInserted = 0;
                foreach (string child in children)
                {
                    if (child == "") continue;
                    string[] pathparts = Split(child, valueSeparators, partSeparatorChar);
                    validSchemaIdx = validPropIdx = schemaIdx = propIdx = -1;
                    foreach (ESchema schema in ePeer.Schemas)
                    {
                        // A pasted file-extension part with a value selects the schema named by
                        // that value, which is tried first for later parts and lets
                        // business-schema properties match. A property with a view-by order ends
                        // the search at once; otherwise the last acceptable match is kept as a
                        // fallback.
                        if ( pasteSchema != null )
                        {
                            propIdx = pasteSchema.GetPropIdxByLabel(pathparts[0]);
                            schemaIdx = pasteSchema.Index;
                        }
                        if ( propIdx == -1 )
                        {
                            propIdx = schema.GetPropIdxByLabel(pathparts[0]);
                            schemaIdx = schema.Index;
                        }
                        if ( propIdx != -1 && pasteSchema == null 
                            && schemaIdx == ePeer.FILESchemaIdx && propIdx == ePeer.FILEExtensionIdx 
                            && pathparts.Length > 1 )
                            pasteSchema = ePeer.GetESchemaByLabel(pathparts[1]);
                        if(schemaIdx != -1 && propIdx != -1)
                        {
                            if(pasteSchema != null || schema.Type != eSchemaType.Business)
                            {
                                if(((PropSpec)((ESchema)ePeer.Schemas[schemaIdx]).Properties[propIdx]).ViewByOrder != -1) break;
                                validSchemaIdx = schemaIdx;
                                validPropIdx = propIdx;
                            }
                        }
                        schemaIdx = propIdx = -1;
                    }
                    // Parts whose label matches nothing are inserted as blank invalid items,
                    // keeping the item count in step with the text.
                    Item it = new Item();
                    if (schemaIdx == -1 && validSchemaIdx != -1)
                    {
                        schemaIdx = validSchemaIdx;
                        propIdx = validPropIdx;
                    }
                    if (schemaIdx != -1 && propIdx != -1)
                    {
                        it.Text = ((PropSpec)((ESchema)ePeer.Schemas[schemaIdx]).Properties[propIdx]).Label;
                        it.Display = it.Text + " (" + ((ESchema)ePeer.Schemas[schemaIdx]).Label + ")";
                        it.Invalid = false;
                        it.SchemaIdx = schemaIdx;
                        it.PropIdx = propIdx;
                        if (schemaIdx == ePeer.FILESchemaIdx && propIdx == ePeer.FILEExtensionIdx)
                        {
                            if (pasteSchema != null)
                            {
                                it.PropValue = pasteSchema.Label;
                                it.Tag = pasteSchema.ID;
                                it.InvalidValue = false;
                            }
                        }
                        else if (pathparts.Length > 1)
                        {
                            it.PropValue = pathparts[1];
                            it.InvalidValue = false;
                        }
                    }
                    pathItems.Insert(fromItem + iCountInserted++, it);
                }
                textBox.SelectionStart = textBox.SelectionStart + text.Length;
            }
        }
        /// <summary>
        /// Previews the selected entry in the edited part without touching pathItems, quoting it
        /// the same way DoSelectItemFromList does. In the last part it replaces everything to the
        /// end. The snapshot in textBeforeListShown still lets Escape undo it.
        /// </summary>
        private void FillTextFromList()
        {
            int valueFrom = GetItemPos(lastAction.FromItem);
            int valueTo = -1;
            if (lastAction.InValue) valueFrom = GetItemValuePartPos(lastAction.FromItem) + 1;
            if (lastAction.FromItem < pathItems.Count - 1)
                valueTo = GetItemPos(lastAction.FromItem + 1) - 1;
            string itemText = ((Item)curListBox.Items[curListBox.SelectedIndex]).Text;
            itemText = itemText.Replace("'", @"''");
            if (itemText.IndexOfAny(propertySeparators) != -1 || itemText.IndexOfAny(valueSeparators) != -1)
            {
                if (valueFrom <= 0 || viewbyPath[valueFrom - 1] != partSeparatorChar)
                    itemText = partSeparatorChar + itemText;
                itemText += partSeparatorChar;
            }
            if (valueTo == -1)
            {
                viewbyPath = textBox.Text.Substring(0, valueFrom) + itemText;
                textBox.SelectionStart = viewbyPath.Length;
            }
            else
            {
                viewbyPath = textBox.Text.Remove(valueFrom, valueTo - valueFrom);
                viewbyPath = viewbyPath.Insert(valueFrom, itemText);
                textBox.SelectionStart = valueFrom + itemText.Length;
            }
        }
		/// <summary>
		/// A click in the text closes the lists through SafeHideListBox, so any previewed text
		/// stays.
		/// </summary>
		private void textBox_MouseDown(object sender, MouseEventArgs e)
		{
            SafeHideListBox();
		}
    }
}
