/*
 * Shows a multi-frame image whose frame advances on repaint. SetImage loads a bitmap from a file
 * or stream, sizes the control to it and registers it with ImageAnimator, whose frame-change
 * callback only invalidates the control. OnPaint then steps the frame counter while animation is
 * on, selects that frame and draws the clipped area with one corner pixel's color swapped for
 * BackColor. PlayAnimate and StopAnimate only set the flag that OnPaint reads.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;

namespace LansaRel.Controls
{
	public class AnimatedPictureBox :PictureBox
	{
		private Bitmap animatedImage;
		private int CurFrame=0;
		private int MaxFrame=0;
		private bool currentlyAnimating = false;
		
		public void SetImage (string filename)
		{
			animatedImage = new Bitmap(filename);
			// Frame count along the time dimension; a still image gives 1, so the counter in
			// OnPaint goes to 1, wraps, and stays at frame 0.
			MaxFrame = animatedImage.GetFrameCount(FrameDimension.Time);
			CurFrame = 0;
			Width = animatedImage.Width;
			Height = animatedImage.Height;
			ImageAnimator.Animate (animatedImage, new EventHandler (OnFrameChanged));
		}

		public void SetImage (System.IO.Stream stream)
		{
			animatedImage = new Bitmap(stream);
			MaxFrame = animatedImage.GetFrameCount(FrameDimension.Time);
			CurFrame = 0;
			Width = animatedImage.Width;
			Height = animatedImage.Height;
			ImageAnimator.Animate (animatedImage, new EventHandler (OnFrameChanged));
		}

		public void PlayAnimate() 
		{
			if (animatedImage != null && !currentlyAnimating)
			{
				currentlyAnimating = true;
			}
		}

		public void StopAnimate() 
		{
			currentlyAnimating=false;
		}

        void OnFrameChanged(object o, EventArgs e)
		{
			Invalidate();
		}


		protected override void OnPaint(PaintEventArgs e) 
		{
			base.OnPaint(e);					// call the base class's OnPaint method

			if (animatedImage != null)
			{
				if (currentlyAnimating)
				{
					// Every paint while the flag is set advances one frame, whatever caused the
					// paint; with 4 frames the counter runs 1, 2, 3, 0, so the first animated
					// paint after SetImage shows frame 1.
					CurFrame++;
					if (CurFrame == MaxFrame){
						CurFrame=0;
					}
				}
				animatedImage.SelectActiveFrame(FrameDimension.Time, CurFrame);	// Set the correct frame
				// Remap the background color of the image to the BackColor of the control
				ColorMap[] map = new ColorMap[1];
				map[0] = new ColorMap();
				map[0].OldColor = animatedImage.GetPixel(1, animatedImage.Height - 1);
				map[0].NewColor =	BackColor;

				ImageAttributes attr = new ImageAttributes();
				attr.SetRemapTable(map);

				IntPtr hBmp = animatedImage.GetHbitmap();
				using (Image img=System.Drawing.Image.FromHbitmap(hBmp)){
				e.Graphics.DrawImage(img, e.ClipRectangle, e.ClipRectangle.Left, e.ClipRectangle.Top, e.ClipRectangle.Width, e.ClipRectangle.Height, GraphicsUnit.Pixel, attr);
					LansaRel.Win32.Gdi.API.DeleteObject(hBmp);

				
				}
			}
		}
	}
}
