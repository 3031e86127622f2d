/*
 * Shows a vertical, scrollable column of large image-and-text buttons, built from a WinForms
 * ToolBar hosted inside a UserControl. The inner toolbar is made taller than the control and is
 * scrolled by moving its Top. The arrow buttons and the mouse wheel move it by ScrollStep, and
 * UpdateUI shows each arrow only while buttons lie beyond that edge. Button size follows the
 * control width and is sent to the native toolbar when the control is visible. WndProc handles the
 * toolbar's custom-draw notifications so it can paint each button itself, and clicks are passed on
 * through OnButtonClick.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using LansaRel.Win32.User;
using LansaRel.Controls.Utility;
using NMTBCUSTOMDRAW = LansaRel.Win32.ComCtl.NMTBCUSTOMDRAW;

namespace LansaRel.Controls
{
	public class PlaceToolBar : System.Windows.Forms.UserControl
	{
		private const int WM_NOTIFY = 0x4E;
		private const int NM_CUSTOMDRAW = -12;
		private const int TB_SETBUTTONSIZE = 0x41F;
		private const int TB_SETHOTITEM = 0x448;
		private const int CDDS_PREPAINT = 0x1;
		private const int CDDS_ITEMPREPAINT = 0x10001;
		private const int CDRF_DODEFAULT = 0x0;
		private const int CDRF_SKIPDEFAULT = 0x4;
		private const int CDRF_NOTIFYITEMDRAW = 0x20;
		private const int CDIS_CHECKED = 0x8;
		private const int CDIS_HOT = 0x40;

		private System.Windows.Forms.ToolBar toolBar;
		private ArrowButton scrollButtonDown;
		private ArrowButton scrollButtonUp;
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Read only in the constructor, so changing it later does not resize the arrows.
		/// </summary>
		public int ScrollButtonHeight = 12;
		public int ScrollStep = 16;
		/// <summary>
		/// Static, so all instances share these colours, and each constructor sets them again from
		/// the current highlight colour.
		/// </summary>
		private static Color hotColor;
		private static Color checkColor;
		private static Color selColor;

		private Size buttonSize
		{
			get
			{
				// The height is two-thirds of the inner width plus 5. For example, a Width of 93
				// gives 91 wide and 91*2/3+5 = 65 high.
				return new Size(Width - 2, ((Width - 2) * 2 / 3) + 5);
			}
		}

		public delegate void ButtonClick(object sender, ToolBarButtonClickEventArgs e);
		public event ButtonClick OnButtonClick;

		public Border3DStyle Border3DStyle;

		public Border3DStyle ScrollButtonBorder3DStyle
		{
			get
			{
				return scrollButtonDown.Border3DStyle;
			}
			set
			{
				// Both arrows share one style, and the getter reads it from the down arrow.
				scrollButtonUp.Border3DStyle = scrollButtonDown.Border3DStyle = value;
			}
		}
		
		public ImageList ImageList
		{
			set
			{
				toolBar.ImageList = value;
			}
			get
			{
				return toolBar.ImageList;
			}
		}

		public int ButtonCount
		{
			get
			{
				return toolBar.Buttons.Count;
			}
		}

		public PlaceToolBar()
		{
			InitializeComponent();

			toolBar.Appearance = SystemEnvironment.IsThemeEnabled ? ToolBarAppearance.Normal : ToolBarAppearance.Flat;
			Border3DStyle = Border3DStyle.SunkenOuter;
			ScrollButtonBorder3DStyle = Border3DStyle.Etched;
			scrollButtonDown.ArrowButtonType = ArrowButton.ArrowType.Down;
			scrollButtonUp.ArrowButtonType = ArrowButton.ArrowType.Up;
			scrollButtonDown.Height = scrollButtonUp.Height = ScrollButtonHeight;
			scrollButtonDown.OnArrowButtonClick +=new ArrowButton.ArrowButtonClick(scrollButtonDown_OnArrowButtonClick);
			scrollButtonUp.OnArrowButtonClick += new ArrowButton.ArrowButtonClick(scrollButtonUp_OnArrowButtonClick);
			hotColor = Color.FromArgb(80, SystemColors.Highlight);
			checkColor = Color.FromArgb(32, SystemColors.Highlight);
			selColor = Color.FromArgb(148, SystemColors.Highlight);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.toolBar = new System.Windows.Forms.ToolBar();
			this.scrollButtonDown = new ArrowButton();
			this.scrollButtonUp = new ArrowButton();
			this.SuspendLayout();
			// 
			// toolBar
			// 
			this.toolBar.AutoSize = false;
			this.toolBar.ButtonSize = new System.Drawing.Size(90, 65);
			this.toolBar.Divider = false;
			this.toolBar.Dock = System.Windows.Forms.DockStyle.None;
			this.toolBar.DropDownArrows = true;
			this.toolBar.Location = new System.Drawing.Point(1, 1);
			this.toolBar.Name = "toolBar";
			this.toolBar.ShowToolTips = true;
			this.toolBar.Size = new System.Drawing.Size(92, 138);
			this.toolBar.TabIndex = 0;
			this.toolBar.TabStop = true;
			this.toolBar.GotFocus += new System.EventHandler(this.toolBar_GotFocus);
			this.toolBar.ButtonClick += new System.Windows.Forms.ToolBarButtonClickEventHandler(this.toolBar_ButtonClick);
			this.toolBar.MouseWheel += new System.Windows.Forms.MouseEventHandler(this.ToolBarControl_MouseWheel);
			// 
			// scrollButtonDown
			// 
			this.scrollButtonDown.Location = new System.Drawing.Point(1, 250);
			this.scrollButtonDown.Name = "scrollButtonDown";
			this.scrollButtonDown.Size = new System.Drawing.Size(88, 12);
			this.scrollButtonDown.TabIndex = 0;
			this.scrollButtonDown.TabStop = false;
			// 
			// scrollButtonUp
			// 
			this.scrollButtonUp.Location = new System.Drawing.Point(1, 0);
			this.scrollButtonUp.Name = "scrollButtonUp";
			this.scrollButtonUp.Size = new System.Drawing.Size(88, 12);
			this.scrollButtonUp.TabIndex = 0;
			this.scrollButtonUp.TabStop = false;
			// 
			// PlaceToolBar
			// 
			this.Controls.Add(this.scrollButtonUp);
			this.Controls.Add(this.scrollButtonDown);
			this.Controls.Add(this.toolBar);
			this.Name = "PlaceToolBar";
			this.Size = new System.Drawing.Size(93, 260);
			this.VisibleChanged += new System.EventHandler(this.ToolBarControl_VisibleChanged);
			this.Resize += new System.EventHandler(this.PlaceToolBar_Resize);
			this.Paint += new System.Windows.Forms.PaintEventHandler(this.ToolBarControl_Paint);
			this.MouseWheel += new System.Windows.Forms.MouseEventHandler(this.ToolBarControl_MouseWheel);
			this.ResumeLayout(false);

		}
		#endregion



		public void AddButton(ToolBarButton button)
		{
			toolBar.Buttons.Add(button);
			if (Visible)
			{
				// Packs the height into the high word and the width into the low word for
				// TB_SETBUTTONSIZE. For example, 91x65 becomes 65*65536+91. While the control is
				// hidden nothing is sent, and VisibleChanged applies the size later.
				int LPARAM = buttonSize.Height * 65536 + buttonSize.Width; 
				API.SendMessage(toolBar.Handle, TB_SETBUTTONSIZE, 0, LPARAM);
				// Leaves room for one more button than there is, with 2 pixels between buttons.
				// For example, 3 buttons of height 65 give 4*67 = 268.
				toolBar.Height = (toolBar.Buttons.Count + 1) * (buttonSize.Height + 2);
			}
			
		}

		public ToolBarButton GetButtonAt(int buttonIndex)
		{
			return toolBar.Buttons[buttonIndex];
		}



		private void scrollButtonDown_OnArrowButtonClick()
		{
			if (scrollButtonDown.Visible)
			{
				// There is no lower clamp; UpdateUI hides the down arrow once the toolbar's bottom
				// is inside the control.
				toolBar.Top -= (ScrollStep);
				UpdateUI();
			}
		}

		private void scrollButtonUp_OnArrowButtonClick()
		{
			if (scrollButtonUp.Visible)
			{
				// Clamps Top at 1, the resting position inside the border. For example, -10+16
				// gives 1.
				toolBar.Top = Math.Min(toolBar.Top + ScrollStep, 1);
				UpdateUI();
			}
		}

		private void UpdateUI()
		{
			scrollButtonUp.Visible = (toolBar.Top < 0);
			scrollButtonDown.Visible = (toolBar.Bottom > Height);
		}

		private void ToolBarControl_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
		{
			UpdateUI();		
			// Pins the down arrow to the bottom edge on every paint, so it follows resizing.
			scrollButtonDown.Top = Height - scrollButtonDown.Height;
			ControlPaint.DrawBorder3D(e.Graphics, ClientRectangle, Border3DStyle);
		}

		private void ToolBarControl_VisibleChanged(object sender, System.EventArgs e)
		{
			if (Visible)
			{
				int LPARAM = buttonSize.Height * 65536 + buttonSize.Width;
				API.SendMessage(toolBar.Handle, TB_SETBUTTONSIZE, 0, LPARAM);
				scrollButtonDown.Width = scrollButtonUp.Width = Width - 2;
				toolBar.Width = Width - 2;
				// Unlike AddButton, this sizes the toolbar for exactly the current buttons.
				toolBar.Height = toolBar.Buttons.Count * (buttonSize.Height + 2);
			}
		}

		private void ToolBarControl_MouseWheel(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// A zero delta counts as scrolling down.
			if (e.Delta > 0)
			{
				scrollButtonUp_OnArrowButtonClick();
			}
			else
			{
				scrollButtonDown_OnArrowButtonClick();
			}
		}

		private void toolBar_ButtonClick(object sender, System.Windows.Forms.ToolBarButtonClickEventArgs e)
		{
			if (OnButtonClick != null)
			{
				OnButtonClick(sender, e);
			}
		}

		private void toolBar_GotFocus(object sender, System.EventArgs e)
		{
			// Counts how many whole button heights have scrolled above the top. For example, Top
			// -140 with height 65 gives n = 2, which becomes the hot item. With less than one
			// button scrolled, nothing is sent.
			int n = Math.Abs(toolBar.Top) / buttonSize.Height;
			if (n > 0) API.SendMessage(toolBar.Handle, TB_SETHOTITEM, (IntPtr)n, IntPtr.Zero);
		}

		protected override void WndProc(ref Message m)
		{
			switch (m.Msg)
			{
				case WM_NOTIFY:
					NMHDR nmhdr = (NMHDR)m.GetLParam(typeof(NMHDR));
					// Only custom-draw notifications from the inner toolbar are handled here; all
					// other messages fall through to the base handler.
					if (nmhdr.code == NM_CUSTOMDRAW && nmhdr.hwndFrom == this.toolBar.Handle)
					{
						NMTBCUSTOMDRAW nmcd = (NMTBCUSTOMDRAW)m.GetLParam(typeof(NMTBCUSTOMDRAW));
						Rectangle rcCtrl = new Rectangle(nmcd.nmcd.rc.left, nmcd.nmcd.rc.top, nmcd.nmcd.rc.right - nmcd.nmcd.rc.left, nmcd.nmcd.rc.bottom - nmcd.nmcd.rc.top);
						Rectangle rcText = new Rectangle(nmcd.rcText.left, nmcd.rcText.top, nmcd.rcText.right - nmcd.rcText.left, nmcd.rcText.bottom - nmcd.rcText.top);
						Graphics g = Graphics.FromHdc(nmcd.nmcd.hdc);
						
						switch (nmcd.nmcd.dwDrawStage)
						{
							case CDDS_PREPAINT:
								g.Dispose();
								// Asks the toolbar to send a notification for each item, which
								// leads to the CDDS_ITEMPREPAINT case.
								m.Result = (IntPtr)CDRF_NOTIFYITEMDRAW;
								return;
							// Each button is drawn off-screen into a bitmap the size of its
							// rectangle and then copied to the toolbar's DC in one step.
							case CDDS_ITEMPREPAINT:
								Bitmap bmp = null;
								Graphics gp = null;
								try
								{
									bmp = new Bitmap(rcCtrl.Width, rcCtrl.Height);
									gp = Graphics.FromImage(bmp);
									gp.FillRectangle(SystemBrushes.Control, 0, 0, rcCtrl.Width, rcCtrl.Height);
									// dwItemSpec is used directly as the index into Buttons.
									ToolBarButton btn = toolBar.Buttons[(int)nmcd.nmcd.dwItemSpec];
									Rectangle borderRc = new Rectangle(0, 0, rcCtrl.Width - 1, rcCtrl.Height - 1);
									Rectangle rc = new Rectangle(1, 1, borderRc.Width - 1, borderRc.Height - 1);
									// On XP or later, hot or checked buttons get a white base
									// under the tinted overlay.
									if (SystemEnvironment.OSIsXPOrLater)
									{
										if (((int)nmcd.nmcd.uItemState & CDIS_HOT) > 0 || ((int)nmcd.nmcd.uItemState & CDIS_CHECKED) > 0)
										{
											gp.FillRectangle(Brushes.White, borderRc);
										}
									}
									if (((int)nmcd.nmcd.uItemState & CDIS_HOT) > 0 || ((int)nmcd.nmcd.uItemState & CDIS_CHECKED) > 0)
									{
										gp.DrawRectangle(SystemPens.FromSystemColor(SystemColors.Highlight), borderRc);
									}
									// Hot and checked together gets the strongest tint, hot alone
									// a medium tint, and checked alone a faded control colour
									// under the light tint.
									if (((int)nmcd.nmcd.uItemState & CDIS_HOT) > 0 && ((int)nmcd.nmcd.uItemState & CDIS_CHECKED) > 0)
									{
										gp.FillRectangle(new SolidBrush(selColor), rc);
									}
									else if (((int)nmcd.nmcd.uItemState & CDIS_HOT) > 0)
									{
										gp.FillRectangle(new SolidBrush(hotColor), rc);
									}
									else if (((int)nmcd.nmcd.uItemState & CDIS_CHECKED) > 0)
									{
										gp.FillRectangle(new SolidBrush(Color.FromArgb(112, SystemColors.Control)), rc);
										gp.FillRectangle(new SolidBrush(checkColor), rc);
									}
									// Centres the 32x32 image horizontally 10 pixels from the top.
									// When the state is exactly hot with no other flags, it is
									// nudged 2 pixels up and left; the text is centred at y 45.
									int x = buttonSize.Width / 2 - 16, y = 10;
									if (nmcd.nmcd.uItemState == CDIS_HOT)
									{
										x -= 2;
										y -= 2;
									}
									toolBar.ImageList.Draw(gp, x, y, 32, 32, btn.ImageIndex);
									gp.DrawString(btn.Text, Font, SystemBrushes.ControlText, (buttonSize.Width - gp.MeasureString(btn.Text, Font).Width) / 2, 45);
									g.DrawImage(bmp, rcCtrl);
								}
								catch
								{
								}
								finally
								{
									if (gp != null) gp.Dispose();
									if (bmp != null) bmp.Dispose();
									g.Dispose();
								}
								// Tells the toolbar to draw nothing itself. This is returned even
								// if drawing threw, because the catch swallows the exception.
								m.Result = (IntPtr)CDRF_SKIPDEFAULT;
								return;
							default:
								g.Dispose();
								m.Result = (IntPtr)CDRF_DODEFAULT;
								break;
						}					
						
						// Reached only from the default stage; 0 has the same value as
						// CDRF_DODEFAULT.
						m.Result = (IntPtr)0;
					}
					break;
			}
			// The two handled draw stages return before this line, so the base handler never sees
			// them.
			base.WndProc (ref m);
		}

		private void PlaceToolBar_Resize(object sender, System.EventArgs e)
		{
			// Recomputes arrow visibility and repaints, so the border and the down arrow follow
			// the new size.
			UpdateUI();
			Invalidate();
		}
	}
}
