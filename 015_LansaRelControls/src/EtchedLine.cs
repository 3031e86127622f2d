using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing.Drawing2D;

namespace LansaRel.Controls
{
	/// <summary>
	/// A horizontal etched separator line.
	/// </summary>
	public class EtchedLine : System.Windows.Forms.Control
	{
		public EtchedLine()
		{
		}

		protected override void OnPaint(PaintEventArgs pe)
		{
			// Draw line to screen.  Here, we are calculating a Point to draw from
			// since this is a line control, it only needs an x-coordinates for width
			// and it always draws from y = 0.
			Graphics g = pe.Graphics;
			
			// Draw gray border as background
			using (Pen penGray = new Pen(Color.FromArgb(128, 128, 128)))
			{
				// The line is drawn from y = 0; the grey line and the white line one pixel lower
				// make the etched look in a control 2 pixels high.
				g.DrawLine(penGray, new Point(0, 0), new Point(this.Width, 0));
			}

			// Draw white line offset by one underneath to make the effect.
			g.DrawLine(Pens.White, new Point(0, 1), new Point(this.Width, 1));
			
			base.OnPaint(pe);
		}

		protected override Size DefaultSize
		{
			get { return new Size(75, 2); }
		}

		/// <summary>
		/// Gets/Sets the width of the line.
		/// </summary>
		[Description("Gets/Sets the width of the line"), Category("Layout"), Browsable(true)]
		public int Width
		{
			get { return this.Size.Width; }
			// Setting the width always resets the height to 2, so the line cannot be made taller
			// this way.
			set { this.Size = new Size(value, 2); }
		}
	}
}
