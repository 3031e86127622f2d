using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace LansaRel.Controls
{
    /// <summary>
    /// Derived class of lable which supports BackColorGradient.
    /// </summary>
    public class GradientLable : Label
    {
        /// <summary>
        /// Begin takes the menu strip's end colour and End its begin colour.
        /// </summary>
        private Color backColorGradientBegin = System.Windows.Forms.ProfessionalColors.MenuStripGradientEnd;
        private Color backColorGradientEnd = System.Windows.Forms.ProfessionalColors.MenuStripGradientBegin;

        /// <summary>
        /// Gets or sets the gradient begin color.
        /// </summary>
        public Color BackColorGradientBegin
        {
            get
            {
                return backColorGradientBegin;
            }

            set
            {
                backColorGradientBegin = value;
            }
        }

        /// <summary>
        /// Gets or sets the gradient end color.
        /// </summary>
        public Color BackColorGradientEnd
        {
            get
            {
                return backColorGradientEnd;
            }

            // Neither setter repaints. New colours show only after the next size change rebuilds
            // the background.
            set
            {
                backColorGradientEnd = value;
            }
        }

        /// <summary>
        /// Instantiates an instance of GradientLable class.
        /// </summary>
        public GradientLable()
        {
            ResizeRedraw = true; // Invalidate on resize

            // Subscribe to events
            SizeChanged += new EventHandler(TitleStrip_SizeChanged);
        }

        private void TitleStrip_SizeChanged(object sender, EventArgs e)
        {
            // A bitmap cannot have a zero or negative dimension, so a collapsed label keeps its
            // old background.
            if (ClientRectangle.Width <= 0 || ClientRectangle.Height <= 0)
                return;

            // Rebuilt on every size change and set as BackgroundImage, so the gradient always
            // spans the current client area.
            Bitmap bitmap = new Bitmap(ClientRectangle.Width, ClientRectangle.Height);
            Graphics graphics = Graphics.FromImage(bitmap);

            Brush gradientBrush = new LinearGradientBrush(ClientRectangle, BackColorGradientBegin, BackColorGradientEnd, LinearGradientMode.Vertical);
            try
            {
                graphics.FillRectangle(gradientBrush, ClientRectangle);
            }
            finally
            {
                if (gradientBrush != null) gradientBrush.Dispose();
            }
            this.BackgroundImage = bitmap;
        }
    }
}
