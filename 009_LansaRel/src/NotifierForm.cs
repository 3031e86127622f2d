/*
 * A borderless, topmost popup that grows upward from a fixed bottom point, stays for a while, then
 * shrinks back down and closes itself. One WinForms timer drives a state machine: becoming visible
 * sets the appearing state, and each tick grows the form until it is as tall as the background
 * bitmap. It then switches to visible, with slower ticks counting down TimeToStay, and finally to
 * disappearing, where it shrinks until its height is zero. The bitmaps and texts must be set
 * before the form loads, because Load builds the close-button images, background and labels from
 * them. Other windows can read the ID, state and vertical centre through WM_COMMAND messages.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace LansaRel
{
	/// <summary>
	/// Description résumée de NotifierForm.
	/// </summary>
	public class NotifierForm : System.Windows.Forms.Form
	{
        /// <summary>
        /// Static, so one lock is shared by every notifier instance; only the BackGroundBitmap
        /// setter takes it.
        /// </summary>
        static object setBmpLock = new object();
		private System.ComponentModel.Container components;
		public enum NotifierStates
		{
			hidden,
			appearing,
			visible,
			disappearing
		}

		public enum NotifierMsg
		{	// Custom message
			/// <summary>
			/// These are the WM_COMMAND wParam codes that WndProc answers; the two that follow are
			/// 0x1001 and 0x1002.
			/// </summary>
			GetID = 0x1000,
			GetState,
			GetYCenter
		}


		//timer
		private System.Windows.Forms.Timer timer;

		//close
		private System.Windows.Forms.ImageList imageListClose;


		//backgroundimagehandle
		int backBmpHeight;
		Point location;

		public delegate void TitleClick(int NotifierID);
		public event TitleClick OnTitleClick;

		/// <summary>
		/// The comparisons are strict, so a cursor lying exactly on an edge counts as outside the
		/// form.
		/// </summary>
		private bool IsMouseOverNotifier
		{
			get
			{
				bool _MouseIsOverNotifier =
					((Cursor.Position.X > this.Left) &&
					(Cursor.Position.X < this.Right) &&
					(Cursor.Position.Y > this.Top) &&
					(Cursor.Position.Y < this.Bottom));
				
				return _MouseIsOverNotifier;
			}
		}

		#region Properties
		//image for close button
		private Bitmap closeBitmap;
		public Bitmap CloseBitmap
		{
			get{return closeBitmap;}
			set
			{
				// The bitmap is copied through a temporary GDI handle, which is deleted once the
				// new Bitmap exists; a null value throws here.
				IntPtr hBmp = value.GetHbitmap();
				this.closeBitmap = Bitmap.FromHbitmap(hBmp);
				Win32.Gdi.API.DeleteObject(hBmp);
			}
		}

		//background image
		private Bitmap backGroundBitmap;
		public Bitmap BackGroundBitmap
		{
			get{return backGroundBitmap;}
			set
			{
                lock(setBmpLock)
                {
                    IntPtr hBmp = value.GetHbitmap();
                    this.backGroundBitmap = Bitmap.FromHbitmap(hBmp);
                    Win32.Gdi.API.DeleteObject(hBmp);
                    // This height is the target height for the appear animation and the dividend
                    // for the step size of both animations.
                    this.backBmpHeight	  = this.backGroundBitmap.Height;
                }
			}
		}


		//Title
		private string title;
		public string Title 
		{
			get{return title;}
			set{title =value;}
		}

		//Content
		private string content;
		public string Content 
		{
			get{return content;}
			set{content = value;}
		}

		/// <summary>
		/// Load replaces this with a range covering the whole title when it is empty.
		/// </summary>
		private LinkArea titleLinkArea;
		public LinkArea TitleLinkArea
		{
			get{return titleLinkArea;}
			set{titleLinkArea = value;}
		}

		private int notifierID;
		public int NotifierID
		{
			get{return notifierID;}
		}

		private int showhideInterval;
		public int ShowHideInterval
		{
			get{return showhideInterval;}
			set{showhideInterval = value;}
		}

		private int displayInterval;
		public int DisplayInterval
		{
			get{return displayInterval;}
			set{displayInterval = value;}
		}

		private NotifierStates notifierState;
		public NotifierStates NotifierState
		{
			get{return notifierState;}
		}


		//timer values
		int remainTimeToShow;
		/// <summary>
		/// Used as the divisor for the animation step: a 70 px bitmap with the default of 20 moves
		/// 70/20 = 3 px per tick. Zero throws on the first animation tick.
		/// </summary>
		private int timeToShow;
		public int TimeToShow
		{
			get{return timeToShow;}
			set{timeToShow=value;}
		}

		/// <summary>
		/// Counts display-interval ticks, not milliseconds; see the countdown in timer_Tick.
		/// </summary>
		private int timeToStay;
		public int TimeToStay
		{
			get{return timeToStay;}
			set{timeToStay=value;}
		}

		private int timeToHide;
		public int TimeToHide
		{
			get{return timeToHide;}
			set{timeToHide=value;}
		}

		private System.Windows.Forms.PictureBox pictureBoxClose;
		private bool remainOnMouseOver;
		public bool RemainOnMouseOver
		{
			get{return remainOnMouseOver;}
			set{remainOnMouseOver=value;}
		}
		#endregion


		private System.Windows.Forms.LinkLabel linkLabelTitle;
		private System.Windows.Forms.Label labelContent;

		/// <summary>
		/// Computed once in the constructor from the height set by InitializeComponent; it does not
		/// follow the animation.
		/// </summary>
		int yCenter;
		public int YCenter
		{
			get{return yCenter;}
		}

		/// <summary>
		/// Any exception thrown during setup is caught and ignored.
		/// </summary>
		public NotifierForm(int notifierID,Point location)
		{
			//
			// Requis pour la prise en charge du Concepteur Windows Forms
			//
			try
			{
				this.notifierID=notifierID;
				this.location = location;

				InitializeComponent();


				// Transparent labels let the background bitmap show through behind the text.
				labelContent.BackColor = linkLabelTitle.BackColor = Color.Transparent;
				this.remainOnMouseOver = true;

				//init value
				this.timeToHide			= 20;
				this.timeToStay			= 20;
				this.timeToShow			= 20;
				// Timer intervals in milliseconds: the first is for animation ticks and the second
				// for the countdown while visible.
				this.showhideInterval	= 50;
				this.displayInterval	= 200;

				this.Top	= location.Y;
				this.Left	= location.X;

				this.yCenter = Top - Height / 2;

				//change
				this.notifierState  = NotifierStates.hidden;

				// The timer stays stopped until VisibleChanged starts it.
				this.timer = new Timer();
				this.timer.Tick +=new EventHandler(timer_Tick);
				this.timer.Stop();
			}
			catch
			{
			}
		}

		/// <summary>
		/// Nettoyage des ressources utilisées.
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

		#region Code généré par le Concepteur Windows Form
		/// <summary>
		/// Méthode requise pour la prise en charge du concepteur - ne modifiez pas
		/// le contenu de cette méthode avec l'éditeur de code.
		/// </summary>
		private void InitializeComponent()
		{
            this.linkLabelTitle = new System.Windows.Forms.LinkLabel();
            this.pictureBoxClose = new System.Windows.Forms.PictureBox();
            this.labelContent = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // linkLabelTitle
            // 
            this.linkLabelTitle.ActiveLinkColor = System.Drawing.Color.FromArgb(((int)(((byte)(44)))), ((int)(((byte)(61)))), ((int)(((byte)(123)))));
            this.linkLabelTitle.CausesValidation = false;
            this.linkLabelTitle.FlatStyle = System.Windows.Forms.FlatStyle.System;
            this.linkLabelTitle.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.linkLabelTitle.LinkArea = new System.Windows.Forms.LinkArea(0, 10);
            this.linkLabelTitle.LinkColor = System.Drawing.Color.FromArgb(((int)(((byte)(44)))), ((int)(((byte)(61)))), ((int)(((byte)(123)))));
            this.linkLabelTitle.Location = new System.Drawing.Point(8, 30);
            this.linkLabelTitle.Name = "linkLabelTitle";
            this.linkLabelTitle.Size = new System.Drawing.Size(220, 18);
            this.linkLabelTitle.TabIndex = 1;
            this.linkLabelTitle.TabStop = true;
            this.linkLabelTitle.Text = "Filename.doc";
            this.linkLabelTitle.VisitedLinkColor = System.Drawing.Color.FromArgb(((int)(((byte)(44)))), ((int)(((byte)(61)))), ((int)(((byte)(123)))));
            this.linkLabelTitle.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.linkLabelTitle_LinkClicked);
            // 
            // pictureBoxClose
            // 
            this.pictureBoxClose.Cursor = System.Windows.Forms.Cursors.Hand;
            this.pictureBoxClose.Location = new System.Drawing.Point(206, 6);
            this.pictureBoxClose.Name = "pictureBoxClose";
            this.pictureBoxClose.Size = new System.Drawing.Size(14, 14);
            this.pictureBoxClose.TabIndex = 3;
            this.pictureBoxClose.TabStop = false;
            this.pictureBoxClose.MouseEnter += new System.EventHandler(this.pictureBoxClose_MouseEnter);
            this.pictureBoxClose.MouseUp += new System.Windows.Forms.MouseEventHandler(this.pictureBoxClose_MouseUp);
            this.pictureBoxClose.MouseLeave += new System.EventHandler(this.pictureBoxClose_MouseLeave);
            this.pictureBoxClose.MouseDown += new System.Windows.Forms.MouseEventHandler(this.pictureBoxClose_MouseDown);
            // 
            // labelContent
            // 
            this.labelContent.Font = new System.Drawing.Font("Arial", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.labelContent.Location = new System.Drawing.Point(8, 50);
            this.labelContent.Name = "labelContent";
            this.labelContent.Size = new System.Drawing.Size(220, 18);
            this.labelContent.TabIndex = 4;
            this.labelContent.Text = "01234567890123456788901234567890123";
            // 
            // NotifierForm
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(227, 70);
            this.ControlBox = false;
            this.Controls.Add(this.labelContent);
            this.Controls.Add(this.pictureBoxClose);
            this.Controls.Add(this.linkLabelTitle);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "NotifierForm";
            this.ShowInTaskbar = false;
            this.Text = "NotifierForm";
            this.TopMost = true;
            this.Load += new System.EventHandler(this.NotifierForm_Load);
            this.VisibleChanged += new System.EventHandler(this.NotifierForm_VisibleChanged);
            this.MouseEnter += new System.EventHandler(this.NotifierForm_MouseEnter);
            this.ResumeLayout(false);

        }
		#endregion

		protected override CreateParams CreateParams
		{
			get
			{
				// A fresh CreateParams replaces the base defaults entirely: WS_POPUP gives a
				// window with no caption or border, and the extended bits make it a topmost tool
				// window.
				CreateParams cp = new CreateParams();
				// Mono's X11 driver sets the window name from the caption and refuses a null one.
				cp.Caption = "";

				// turn off border and title bar
				cp.X = 0;
				cp.Y = 0;
				cp.Height = 0;
				cp.Width = 0;
				cp.Style = unchecked((int)0x80000000); // WS_POPUP

				// Turn on WS_EX_TOOLWINDOW style bit
				cp.ExStyle = 0x00000080 | 0x00000008;  //WS_EX_TOOLWINDOW WS_EX_TOPMOST
				return cp;
			}

		}

		private void timer_Tick(object sender, EventArgs e)
		{
			//the form is appearing
			if (notifierState == NotifierStates.appearing)
			{
				// The step is capped by the height still missing. With a 70 px bitmap and
				// TimeToShow 20, the form grows 3 px per tick; at height 68 the step becomes
				// min(3, 2) = 2, and at 70 it becomes 0, which ends the animation.
				int animStep = Math.Min(backBmpHeight / this.TimeToShow, backBmpHeight - this.Height);
				//is the animation is over ?
				if (animStep == 0)
				{
					notifierState = NotifierStates.visible;
					this.remainTimeToShow = this.TimeToStay;
					timer.Stop();
					timer.Interval = this.displayInterval;
					timer.Start();
				}
				else
				{
					//should never be here
					if (this.Height == 0)
					{
						this.Enabled = false;
						this.Enabled = true;
					}

					// Raising Top by the same amount the height grows keeps the bottom edge fixed
					// at location.Y.
					this.Top	-= animStep;
					this.Height += animStep;
				}
			}
			else
			{				
				if (notifierState == NotifierStates.visible)
				{
					// The post-decrement compares before subtracting, so with TimeToStay 20 the
					// switch happens on the 21st tick, about 4.2 s at 200 ms.
					if (this.remainTimeToShow-- == 0)
					{
						notifierState = NotifierStates.disappearing;
						timer.Stop();
						timer.Interval = this.showhideInterval;
						timer.Start();
					}
				}
				else if (notifierState == NotifierStates.disappearing)
				{						
					// While the cursor stays over the form and RemainOnMouseOver is set, each tick
					// does nothing, which pauses the hide.
					if ( !this.IsMouseOverNotifier || !this.remainOnMouseOver)
					{
						// The shrink is capped at the current height; when the height reaches 0,
						// the step becomes 0 and the form closes.
						int animStep = Math.Min(backBmpHeight / this.TimeToShow, this.Height);
						if (animStep==0)
						{
							timer.Stop();
							this.Close();
						}
						else
						{
							this.Top += animStep;
							this.Height -= animStep;
						}
					}
				}
			}
		}

		/// <summary>
		/// Only stores the strings; Load copies them into the labels, so calls made after loading
		/// do not change what is shown.
		/// </summary>
		public void SetTexts(string title, string content)
		{
			this.title = title;
			this.content = content;
		}

		/// <summary>
		/// When visible, the countdown restarts. When disappearing, the form switches back to
		/// appearing and grows again from its current height. Hidden and appearing states are left
		/// alone.
		/// </summary>
		private void ReShow()
		{
			if (this.notifierState == NotifierStates.visible)
			{
				this.remainTimeToShow = this.timeToStay;
			}
			else if (this.notifierState == NotifierStates.disappearing)
			{
				this.timer.Stop();
				this.notifierState = NotifierStates.appearing;
				this.timer.Interval = this.showhideInterval;
				this.timer.Start();
			}
		}

		private void pictureBoxClose_MouseEnter(object sender, System.EventArgs e)
		{
			// The close strip holds three frames: 0 normal, 1 hover, 2 pressed. The image list
			// exists only after Load.
			pictureBoxClose.Image = imageListClose.Images[1];
		}

		private void pictureBoxClose_MouseLeave(object sender, System.EventArgs e)
		{
			pictureBoxClose.Image = imageListClose.Images[0];
		}

		private void pictureBoxClose_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			pictureBoxClose.Image = imageListClose.Images[2];
		}

		private void pictureBoxClose_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			this.Close();
		}

		/// <summary>
		/// The subscriber runs under a wait cursor, and the form closes once it returns.
		/// </summary>
		private void linkLabelTitle_LinkClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			this.Cursor = Cursors.WaitCursor;
			if (OnTitleClick != null)
			{
				OnTitleClick(this.NotifierID);
			}
			//after the call
			this.Close();
		}


		private void NotifierForm_MouseEnter(object sender, System.EventArgs e)
		{
			if (this.remainOnMouseOver)
			{
				ReShow();
			}
		}

		#region External messages
		/// <summary>
		/// For the three custom codes, the reply is written as a 32-bit integer to the address in
		/// LParam, and the message is not passed to the base class.
		/// </summary>
		protected override void WndProc(ref Message m)
		{
			if (m.Msg == 0x0111) // WM_COMMAND
			{
				if (m.WParam.ToInt32() == (int)NotifierMsg.GetID)
				{
					Marshal.WriteInt32(m.LParam, this.NotifierID);
				}
				else if (m.WParam.ToInt32() == (int)NotifierMsg.GetYCenter)
				{
					Marshal.WriteInt32(m.LParam, this.YCenter);
				}
				else if (m.WParam.ToInt32() == (int)NotifierMsg.GetState)
				{
					Marshal.WriteInt32(m.LParam, (int)this.NotifierState);
				}
				else
				//Pass on the message to the parent
				{
					base.WndProc(ref m);
				}
			}
			else
			//Pass on the message to the parent
			{
				base.WndProc(ref m);
			}
		}
		#endregion

		private void NotifierForm_Load(object sender, System.EventArgs e)
		{
			this.SuspendLayout();
			this.imageListClose = new ImageList();
			// The strip is split into three equal frames; for example, a 42×14 bitmap yields three
			// 14×14 images, matching the picture box size.
			this.imageListClose.ImageSize = new Size(closeBitmap.Width / 3, closeBitmap.Height);
			this.imageListClose.Images.AddStrip(this.closeBitmap);
			this.pictureBoxClose.Image = this.imageListClose.Images[0];

			this.BackgroundImage = this.BackGroundBitmap;
			// The form starts collapsed to zero height and as wide as the background; the appear
			// animation grows it from there.
			this.Height = 0;
			this.Width = this.BackgroundImage.Width;

			this.linkLabelTitle.Text = this.title;
			if(titleLinkArea.IsEmpty)
			{
				// A null title throws here.
				titleLinkArea = new LinkArea(0,title.Length);
			}
			this.linkLabelTitle.LinkArea = new LinkArea(0,title.Length);
			this.labelContent.Text = this.content;
			this.ResumeLayout();	
		}

		private void NotifierForm_VisibleChanged(object sender, System.EventArgs e)
		{
			if (this.Visible)
			{
				// Each time the form becomes visible, its position is reset and the appear
				// animation restarts at show/hide speed.
				this.Top	= location.Y;
				this.Left	= location.X;
				notifierState = NotifierStates.appearing;
				timer.Interval = showhideInterval;
				timer.Start();
			}
		}
	}
}
