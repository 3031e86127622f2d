using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Specialized;
using System.Diagnostics;

namespace LansaRel.Controls
{
	/// <summary>
	/// A label that shows its text followed by a list of bulleted items.
	/// </summary>
	public class BulletList : System.Windows.Forms.Label
	{
		private StringCollection			items;
		private char						bulletCharacter = '•';

		public BulletList()
		{
			this.items = new StringCollection();
		}

		/// <summary>
		/// Gets the collection strings to display with a bullet character before it
		/// </summary>
		[
		DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
		Browsable(true),
		Category("Appearance"),
		Description("A collection of items to appear with a bullet"),
		Editor("System.Windows.Forms.Design.StringCollectionEditor, System.Design", typeof(System.Drawing.Design.UITypeEditor))
		]
		public virtual StringCollection Items
		{
			get
			{
				return items;
			}
		}

		/// <summary>
		/// Gets/Sets the character that will be displayed before each bulleted item
		/// </summary>
		[
		Browsable(true),
		Description("Gets/Sets the character that will be displayed before each bulleted item"),
		Category("Appearance"),
		DefaultValue('\u2022')
		]
		public virtual char BulletCharacter
		{
			get
			{
				return this.bulletCharacter;
			}
			set
			{
				this.bulletCharacter = value;
			}
		}
		
		protected override void OnPaint(PaintEventArgs e)
		{			
			Graphics gfx = e.Graphics;
			
			PointF pf = new PointF(0.0F, 0.0F);
			
			using (Brush brush = new SolidBrush(this.ForeColor))
			{
				// The base Label paint is not called, so this method draws all of the text,
				// including Text itself.
				StringFormat sf = StringFormat.GenericTypographic;
				// The height of the main text sets where the first bullet goes; each bullet is
				// then placed below the one before.
				SizeF size = gfx.MeasureString(this.Text, Font);// get the height of this text
				gfx.DrawString(Text, Font, brush, pf, sf);

				foreach (string s in this.items)
				{					
					string str = this.BulletCharacter + " " + s;
					
					pf.Y += (float) size.Height;
					// This height is measured without the typographic format used for drawing, so
					// row spacing can differ slightly from the drawn text height.
					size = gfx.MeasureString(str, this.Font);
                    
					Trace.WriteLine(pf.ToString());
					
					gfx.DrawString(str, this.Font, brush, pf, sf);
				}	
			}
		}
	}
}
