using System;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace LansaRel.Record.Viewer {
	/// <summary>
	/// Vertical-only scrolling host that keeps its scroll offset across focus changes.
	/// </summary>
	internal class ScrollableUserControl : UserControl {
		#region Member Variables
		
		private const int WM_NOTIFY = 78;
		private const int WM_VSCROLL = 277;
		private const int NM_SETFOCUS = -7;
		private const int NM_KILLFOCUS = -8;
		
		private int yPos;
		
		#endregion

		// constructor
		public ScrollableUserControl() {
			InitializeComponent();
			
			this.AutoScroll = true;
			this.HScroll = false;
			this.VScroll = true;
		}

		#region Public Methods
		
		/* Sets the underlying window on the child window too small.
		 * Decides to increase the size of the parenting window depending
		 * on its size. So that the scrolling works correctly. :)
		 */
		public void SetControlSize(Control control, int wantedHeight) {
			// Get scroll position before change is made.
			Point oldAutoScrollPosition = this.AutoScrollPosition;
			int scrollValue = oldAutoScrollPosition.Y;
			
			// Total child height, counting wantedHeight instead of the control's current height.
			int totalHeight = 0;
			bool addHeight = true; // if control should be resized later
			foreach (Control con in this.Controls) {
				if (con == control) {
					totalHeight += wantedHeight;
					// Stays true if control is not a child, so resizing still happens.
					addHeight = wantedHeight > con.Height;
				} else {
					totalHeight += con.Height;
				}
			}

			// Enlarge the panel before the child when growing, shrink the child first otherwise.
			// Children of 100 and 150, second wanting 200, give 310.
			if (addHeight) {
				this.Height = totalHeight + 10;
				control.Height = wantedHeight;
			} else {
				if (!this.VerticalScroll.Visible)
					this.VerticalScroll.Value = 0;
				
				control.Height = wantedHeight;
				this.Height = totalHeight + 10;
			}

			// AutoScrollPosition reads negative but is set positive: scrolled 120 pixels reads
			// -120, restored with 120.
			this.AutoScrollPosition = new Point(this.AutoScrollPosition.X, scrollValue * -1);
		}

		#endregion

		#region Public Overrides Methods
		
		protected override void WndProc(ref Message msg) {
			// Sanity check... :)
			if (msg.HWnd != this.Handle) {
				return;
			}
			
			#region Overriden to save auto scroll position
			
			switch (msg.Msg) {
				
				// notification msg
				case WM_NOTIFY :
					Int32 nm = Marshal.ReadInt32(msg.LParam, IntPtr.Size * 2);
					// Focus gained: restore position
					if (nm == NM_SETFOCUS) {
						this.AutoScrollPosition = new Point(0, yPos);
					}
	
					// Focus lost: remember position
					if (nm == NM_KILLFOCUS) {
						// Stored positive so it can be passed straight back to the setter.
						yPos = this.AutoScrollPosition.Y * -1;
					}
					break;
				
				// vertical scroll
				case WM_VSCROLL :
					yPos = this.AutoScrollPosition.Y * -1;
					break;

	        	default :
					break;
			}
			
			#endregion
			
			base.WndProc(ref msg);
		}

		protected override void Dispose(bool disposing) {
			if (disposing && (components != null)) {
				components.Dispose();
			}
			
			base.Dispose(disposing);
		}

		#endregion

		#region Windows Form Designer generated code
		
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.SuspendLayout();
			// 
			// ScrollableUserControl
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.AutoValidate = System.Windows.Forms.AutoValidate.EnablePreventFocusChange;
			this.BackColor = System.Drawing.SystemColors.Window;
			this.Name = "ScrollableUserControl";
			this.Size = new System.Drawing.Size(270, 239);
			this.ResumeLayout(false);
		}

		#endregion
	}
}
