/*
 * Represents each document of a publish list as a list row and draws custom group headers for
 * those lists. PubDoc works out its contact string, shell type name and formatted size on first
 * read and then reuses them. MySectionFactory makes the list control build MyGroupSection for
 * group headers. For groups whose column group is named "publishlist", that section reserves an
 * extra strip in Layout. In Paint it draws the recipients' emails in that strip, the bold title,
 * the publish date and a lock for secure lists. Paint relies on the rectangle that Layout stores,
 * so Layout must run first.
 */
using System;
using System.IO;
using System.Drawing;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Drawing.Drawing2D;

using LansaRel.Controls;
using LansaRel.Controls.SuperList;
using LansaRel.Controls.SuperList.Sections;
using LansaRel.Controls.SuperList.WinFormsUtility.Drawing;
using ListControl = LansaRel.Controls.SuperList.ListControl;
using LansaRel.Core;
using LansaRel.Win32;
using LansaRel.Win32.Shell;
using LansaRel.Explorer;
using LansaRel.Events;

namespace LansaRel.Explorer
{
	class PubDoc : IComparable, System.ICloneable
	{
		PublishList pl;
		PublishDocument pd;

		internal string contacts;
		string type;
		string _size;
		public PubDoc(PublishDocument pd, PublishList pl)
		{
			this.pl = pl;
			this.pd = pd;
		}
		public PublishList PublishList { get { return pl; } }
		public PublishDocument PublishDocument { get { return pd; } }
		public string PublishListName { get { return pl.Name; } }
		/// <summary>
		/// Built on first read by joining each external user's email with "; " and trimming the
		/// trailing separator, e.g. a@x and b@y give "a@x; b@y". With no users it becomes an empty
		/// string, which stays cached because it is no longer null.
		/// </summary>
		public string Contacts
		{
			get
			{
				if (contacts == null)
				{
					foreach (ExternalUser ext in pl.ExternalUsers)
						contacts += ext.Email + "; ";
					contacts = (contacts ?? "").Trim(new char[] { ';', ' ' });
				}
				return contacts;
			}
		}

		public long DocID { get { return pd.DID; } }
		public string Name { get { return pd.Name; } }
		public long size { get { return pd.Size; } }
		public DateTime Date { get { return pl.PublishDate; } }
		/// <summary>
		/// Asks the shell for the type name of the extension only; USEFILEATTRIBUTES lets this work
		/// for a file that does not exist locally.
		/// </summary>
		public string Type
		{
			get
			{
				if (type == null)
				{
					SHFILEINFO fi = new SHFILEINFO();
					API.SHGetFileInfo(Path.GetExtension(Name), FILE_ATTRIBUTE.NORMAL, ref fi, Marshal.SizeOf(fi.GetType()), SHGFI.TYPENAME | SHGFI.USEFILEATTRIBUTES);

					type = fi.szTypeName;
				}
				return type;
			}
		}
		/// <summary>
		/// The numeric size comes from the lowercase size property and is formatted into a
		/// 64-character buffer once.
		/// </summary>
		public string Size
		{
			get
			{
				if (_size == null)
				{
					StringBuilder sb = new StringBuilder(64);
					API.StrFormatKBSize(size, sb, 64);
					_size = sb.ToString();
				}
				return _size;
			}
		}
		#region IComparable Members

		/// <summary>
		/// Orders by the document ID and puts this before null; any argument that is not a PubDoc
		/// makes the cast throw.
		/// </summary>
		public int CompareTo(object obj)
		{
			if (obj == null)
				return -1;
			return this.pd.ID - ((PubDoc)obj).pd.ID;
		}

		#endregion

		#region ICloneable Members

		/// <summary>
		/// The copy shares the same document and list but works out its cached strings again.
		/// </summary>
		public object Clone()
		{
			return new PubDoc(pd, pl);
		}

		#endregion
	}
	class MySectionFactory : SectionFactory
	{
		public override LansaRel.Controls.SuperList.Sections.GroupSection CreateGroupSection(ListControl listControl, RowIdentifier ri, LansaRel.Controls.SuperList.Sections.HeaderSection headerSecton, int position, int groupIndentWidth)
		{
			return new MyGroupSection(listControl, ri, headerSecton, position, groupIndentWidth);
		}
	}

	class MyGroupSection : LansaRel.Controls.SuperList.Sections.GroupSection
	{
		Rectangle _rect;

		public MyGroupSection(ListControl listControl, RowIdentifier rowIdentifier, LansaRel.Controls.SuperList.Sections.HeaderSection headerSection, int position, int groupIndentWidth)
			: base(listControl, rowIdentifier, headerSection, position, groupIndentWidth)
		{
		}

		Font AutoPreviewFont
		{
			get
			{
				return new Font(Host.Font, FontStyle.Regular);
			}
		}

		/// <summary>
		/// For publish-list groups, keeps a strip below the base height that starts 15 px past the
		/// indent and ends 20 px before the right edge. The section then grows by the strip height
		/// plus 4 px; a 13 px font gives an 18 px strip and 22 px of extra height.
		/// </summary>
		public override void Layout(LansaRel.Controls.SuperList.Sections.Section.GraphicsSettings gs, Size maximumSize)
		{
			base.Layout(gs, maximumSize);

			if (RowIdentifier.ColumnGroup.Name == "publishlist")
			{
				int height = AutoPreviewFont.Height + 5;
				int x = this.IndentWidth + 15;
				_rect = new Rectangle(x, Size.Height, Size.Width - x - 20, height);

				this.Size = new Size(Size.Width, Size.Height + height + 4);
			}
		}

		public override void Paint(LansaRel.Controls.SuperList.Sections.Section.GraphicsSettings gs, Rectangle clipRect)
		{
			base.Paint(gs, clipRect);

			if (RowIdentifier.ColumnGroup.Name == "publishlist")
			{
				try
				{
					// Any failure here, including an item that is not a PubDoc, is swallowed by
					// the outer catch, leaving only the base paint.
					PubDoc pd = ((PubDoc)Item);

					Rectangle expandGlyphRectangle, titleRectangle;
					base.GetDrawRectangles(out expandGlyphRectangle, out titleRectangle);

					Color textBrush = Host.FocusedSection == this.ListSection && IsSelected ?
						SystemColors.HighlightText : SystemColors.GrayText;

					Rectangle rect = _rect;

					// _rect is relative to the section, so it is moved into host coordinates.
					rect.Offset(this.HostBasedRectangle.Location);

					bool viewed = true;
					// viewed stays true only if every external user has a view date; users who
					// have not viewed are drawn in italics.
					foreach (ExternalUser eu in pd.PublishList.ExternalUsers)
					{
						viewed &= eu.ViewDate != DateTime.MinValue;
						if (rect.Width > 0)
						{
							string text = eu.Email + ";";
							SizeF sf;
							using (Font pf = AutoPreviewFont)
							using (Font f = new Font(pf, eu.ViewDate == DateTime.MinValue ? FontStyle.Italic : FontStyle.Regular))
							{
								GdiPlusEx.DrawString(gs.Graphics, text, f, textBrush, rect, GdiPlusEx.TextSplitting.SingleLineEllipsis, GdiPlusEx.Ampersands.Display);
								sf = gs.Graphics.MeasureString(text, f);
							}

							// Moves the strip start past the measured email, less 7 px of padding,
							// so the next email follows. Once the width runs out, further emails
							// are not drawn but still count toward viewed.
							rect = new Rectangle(rect.X + Convert.ToInt32(sf.Width) - 7, rect.Y, rect.Width - Convert.ToInt32(sf.Width) + 7, rect.Height);
						}
					}

					// An italic title marks a list that some recipient has not yet viewed.
					Font boldFont = new Font(Font, viewed ? FontStyle.Bold : FontStyle.Bold | FontStyle.Italic);
					SizeF size = gs.Graphics.MeasureString(Text, boldFont);

					Rectangle fillRect = new Rectangle(titleRectangle.X, titleRectangle.Y, titleRectangle.Width, Convert.ToInt32(size.Height));
					gs.Graphics.FillRectangle(IsSelected ?
						this.Host.FocusedSection == this.ListSection ? SystemBrushes.Highlight : SystemBrushes.ButtonFace :
						SystemBrushes.Window, fillRect);

					GdiPlusEx.DrawString(gs.Graphics, Text, boldFont,
						 this.Host.FocusedSection == this.ListSection && IsSelected ?
						 SystemColors.HighlightText : SystemColors.WindowText, fillRect,
						 GdiPlusEx.TextSplitting.SingleLineEllipsis, GdiPlusEx.Ampersands.Display);
					boldFont.Dispose();

					// The date and lock are shifted left by the width of a visible vertical
					// scrollbar; if reading it fails, the shift stays 0.
					int vscrollWidth = 0;
					try
					{
						if (((ScrollableSection)Parent).VScrollbar != null && ((ScrollableSection)Parent).VScrollbar.Visible)
							vscrollWidth = ((ScrollableSection)Parent).VScrollbar.Bounds.Width;
					}
					catch { }

					Rectangle rightOutlookRect = new Rectangle(titleRectangle.X, titleRectangle.Y, titleRectangle.Width - 20 - vscrollWidth, titleRectangle.Height);
					GdiPlusEx.DrawString(gs.Graphics, pd.Date.ToShortDateString(), this.Host.Font, textBrush,
						rightOutlookRect,
						GdiPlusEx.Alignment.Right, GdiPlusEx.TextSplitting.MultiLine, GdiPlusEx.Ampersands.Display);

					if (pd.PublishList.IsSecure)
					{
						// The lock icon is read from an embedded resource and drawn 16 px in from
						// the title's right edge.
						using (Stream s = Assembly.GetExecutingAssembly().GetManifestResourceStream("LansaRel.Explorer.Res.Lock.ico"))
						using (Image img = Bitmap.FromStream(s))
							gs.Graphics.DrawImage(img, titleRectangle.Right - 16 - vscrollWidth, titleRectangle.Top);
					}
				}
				catch { }
			}
		}
	}
}
