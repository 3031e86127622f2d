/*
 * Draws a small button with a triangular arrow and raises OnArrowButtonClick from mouse input.
 * Draw paints a themed scrollbar arrow when ScrollbarAppearance is set and a theme handle was
 * opened, or else a control-colored fill, then an optional 3D border and the centered arrow
 * bitmap. By default a left press fires the event at once and a 100 ms timer repeats it while
 * held. With BehaveAsButton it fires once, on release inside the control.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace LansaRel.Controls
{
	/// <summary>
	/// Summary description for ArrowButton.
	/// </summary>
	public class ArrowButton :UserControl
	{
		private System.ComponentModel.Container components = null;

		//Objects
		Bitmap bmpArrow = null;
		public delegate void ArrowButtonClick();
		public event ArrowButtonClick OnArrowButtonClick;

		//Accessible layout properties
		public enum  ArrowType{ Up =0, Down=1, Left=2, Right=3};
		public ArrowType ArrowButtonType;
		public Border3DStyle Border3DStyle;
		public bool DeepOnClick;
		bool mouseDown;
		public bool BehaveAsButton;
		Timer timerArrowEvent;


		public ArrowButton()
		{
			InitializeComponent();
			timerArrowEvent = new System.Windows.Forms.Timer();
			timerArrowEvent.Interval = 100;
			timerArrowEvent.Tick +=new EventHandler(timerArrowEvent_Tick);
			
			//defaults
			ArrowButtonType = ArrowType.Down;
			BorderStyle = BorderStyle.FixedSingle;
			Border3DStyle = Border3DStyle.Flat;
			DeepOnClick = true;

			//XP Appearance
			try{
			// If opening the theme fails, the handle stays zero and Draw uses the plain fill
			// instead.
			hThemeScrollbar = LansaRel.Win32.UxTheme.API.OpenThemeData(Handle, "SCROLLBAR");
			}
			catch{}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if(components != null)
				{
					components.Dispose();
				}  
			}
			base.Dispose(disposing);
		}


		private void InitializeComponent()
		{
			// 
			// ArrowButton
			// 
			this.Name = "ArrowButton";
			this.Size = new System.Drawing.Size(128, 48);
			this.MouseUp += new System.Windows.Forms.MouseEventHandler(ArrowButton_MouseUp);
			this.Paint += new System.Windows.Forms.PaintEventHandler(ArrowButton_Paint);
			this.MouseEnter += new System.EventHandler(ArrowButton_MouseEnter);
			this.MouseLeave += new System.EventHandler(ArrowButton_MouseLeave);
			this.MouseDown += new System.Windows.Forms.MouseEventHandler(ArrowButton_MouseDown);

		}

		#region Draw
		
		Bitmap BmpArrow
		{
			get
			{
				// Built once and cached, so ArrowButtonType is read only on the first access; rows
				// of 7, 5, 3 and 1 pixels form a down-pointing triangle, rotated for the other
				// directions, which makes it 4x7 for Left and Right.
				if (bmpArrow == null)
				{
					int i,j;
					bool[][] data = new bool[][]{ new bool[]{true, true, true, true, true, true, true},
													new bool[]{false, true, true, true, true, true, false},
													new bool[]{false, false, true, true, true, false, false},
													new bool[]{false, false, false, true, false, false, false}
												};
					bmpArrow = new Bitmap(7,4);
					for (j=0;j<4;j++)
						for (i=0;i<7;i++)
							if (data[j][i])
								bmpArrow.SetPixel(i,j, SystemColors.WindowText);
					if (ArrowButtonType == ArrowType.Up)
						bmpArrow.RotateFlip(RotateFlipType.Rotate180FlipNone);
					else if (ArrowButtonType == ArrowType.Left)
						bmpArrow.RotateFlip(RotateFlipType.Rotate90FlipNone);
					else if (ArrowButtonType == ArrowType.Right)
						bmpArrow.RotateFlip(RotateFlipType.Rotate270FlipNone);
				}
				return bmpArrow;
			}
		}

		Border3DStyle PushedBorder3DStyle
		{
			get
			{
				// Pressing swaps the inner and outer variant of the same family; any other style
				// is drawn unchanged.
				switch(Border3DStyle)
				{
					case Border3DStyle.SunkenInner: return Border3DStyle.SunkenOuter;
					case Border3DStyle.SunkenOuter: return Border3DStyle.SunkenInner;
					case Border3DStyle.RaisedInner: return Border3DStyle.RaisedOuter;
					case Border3DStyle.RaisedOuter: return Border3DStyle.RaisedInner;
					default: return Border3DStyle;
				}
			}
		}

		private void ArrowButton_Paint(object sender, PaintEventArgs e)
		{
			// A system repaint always uses the normal state; the pushed and hot looks come only
			// from the mouse handlers drawing directly.
			Draw(e.Graphics, ButtonState.Normal);
		}

		IntPtr hThemeScrollbar = IntPtr.Zero;
		private void Draw(Graphics gr, ButtonState state)
		{
			try
			{
				if (ScrollbarAppearance && hThemeScrollbar != IntPtr.Zero)
				{
					//XP, Vista paint
					IntPtr hdc = gr.GetHdc();
					LansaRel.Win32.Winbase.RECT r = new LansaRel.Win32.Winbase.RECT();
					r.left=r.top=0;
					r.right = Width;
					r.bottom = Height;
					// Part state is four per arrow direction plus 1 normal, 2 hot
					// (ButtonState.Checked stands for hover here) or 3 pushed; for example, Left
					// pushed gives 2*4+3 = 11.
					LansaRel.Win32.UxTheme.API.DrawThemeBackground(hThemeScrollbar, hdc, 
						2,//SBP_ARROWBTN
						(int)ArrowButtonType*4 + (state == (ButtonState.Checked)? 2://HOT
						state == (ButtonState.Pushed) ? 3://PUSHED
						1),//NORMAL
						ref r, ref r);
					gr.ReleaseHdc(hdc);
				}
				else
				{
                    //Old paint
                    gr.FillRectangle(SystemBrushes.Control, ClientRectangle);
				}

				//Border
				if (BorderStyle != BorderStyle.None)
				{
					if (state == ButtonState.Pushed)
						//Pushed
						ControlPaint.DrawBorder3D(gr, ClientRectangle, PushedBorder3DStyle);
					else
						//Normal
						ControlPaint.DrawBorder3D(gr, ClientRectangle, Border3DStyle);
				}
                
				//Arrow
				int X = (Width - BmpArrow.Width)/2;
				// Centering example: a 128x48 control with the 7x4 down arrow gives X = 60 and Y =
				// 22; DeepOnClick shifts the arrow one pixel right and down while pushed.
				int Y = (Height - BmpArrow.Height)/2;
				int newX = DeepOnClick && state == ButtonState.Pushed ? X+1 : X;
				int newY = DeepOnClick && state == ButtonState.Pushed ? Y+1 : Y;
				gr.DrawImage(BmpArrow, newX, newY);
			}
			catch
			{
				//last Win 9x Graphic errors
			}
		}
		#endregion


		#region MouseMessages
		private bool PosInArea(int x, int y)
		{
			// Bounds are half-open: with Width 20, x = 19 is inside and x = 20 is not.
			return ((x>=0)&&(y>=0)&&(x<Width)&&(y<Height));
		}

		private void ArrowButton_MouseDown(object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
				mouseDown = true;
				Draw(CreateGraphics(), ButtonState.Pushed);
				if (!BehaveAsButton)
				{	
					timerArrowEvent.Start();
					if (OnArrowButtonClick != null)
						OnArrowButtonClick();
				}
			}
		}
		
		private void ArrowButton_MouseUp(object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.Left)
			{
				timerArrowEvent.Stop();
				mouseDown = false;
				Draw(CreateGraphics(), ButtonState.Normal);
				// In button mode the event fires only when the left button is released over the
				// control, so dragging off before release cancels the click.
				if (BehaveAsButton && PosInArea(e.X, e.Y))
				if (OnArrowButtonClick != null)
					OnArrowButtonClick();
			}
		}



		private void timerArrowEvent_Tick(object sender, EventArgs e)
		{
			if (mouseDown && Visible && OnArrowButtonClick != null)
				OnArrowButtonClick();
		}

		private void ArrowButton_MouseLeave(object sender, EventArgs e)
		{
			Draw(CreateGraphics(), ButtonState.Normal);
		}

		private void ArrowButton_MouseEnter(object sender, EventArgs e)
		{
			Draw(CreateGraphics(), ButtonState.Checked);
		}
		#endregion

		public bool ScrollbarAppearance; 
	}
}
