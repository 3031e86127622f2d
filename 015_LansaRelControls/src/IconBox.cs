/*
 * A control that paints one icon centred in its client area; SetIconFromExtension fetches the
 * shell's icon for a file extension. The icon is kept in a field and appears on the next Paint,
 * since neither the Icon setter nor SetIconFromExtension invalidates the control.
 */
using System.Drawing;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using LansaRel.Win32.User;
using LansaRel.Win32.Shell;

namespace LansaRel.Controls
{
    /// <summary>
    /// Summary description for IconBox.
    /// </summary>
    public class IconBox : System.Windows.Forms.Control
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null;

        public Icon Icon
        {
            get
            {
                return icon;
            }
            set
            {
                icon = value;
            }
        }

        private Icon icon = null;

        public IconBox()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            // 
            // IconBox
            // 
            this.Location = new System.Drawing.Point(100, 100);
            this.Name = "IconBox";
            this.Size = new System.Drawing.Size(64, 56);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.IconBox_Paint);

        }
        #endregion

        /// <summary>
        /// USEFILEATTRIBUTES with FILE_ATTR.NORMAL lets the shell answer from the extension alone,
        /// so no file by that name needs to exist.
        /// </summary>
        public Icon SetIconFromExtension(string ext, bool smallIcon)
        {
            SHFILEINFO shfi = new SHFILEINFO();
            Win32.Shell.API.SHGetFileInfo(
                ext,
                (uint)FILE_ATTR.NORMAL,
                ref shfi, Marshal.SizeOf(shfi),
                (uint)((uint)SHGFI.ICON
                | (uint)SHGFI.USEFILEATTRIBUTES
                | (uint)(smallIcon ? SHGFI.SMALLICON : SHGFI.LARGEICON)));

            Icon icon1 = Icon.FromHandle(shfi.hIcon);
            // A new Icon is built from the handle wrapper before DestroyIcon releases the handle
            // that SHGetFileInfo returned. That new icon is the one stored and returned.
            icon = new Icon(icon1, icon1.Width, icon1.Height);

            Win32.User.API.DestroyIcon(shfi.hIcon);
            return icon;
        }

        /// <summary>
        /// Defaults to the large icon.
        /// </summary>
        public Icon SetIconFromExtension(string ext)
        {
            return SetIconFromExtension(ext, false);
        }

        private void IconBox_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
        {
            try
            {
                // Centres the icon: for example, a 32×32 icon in the default 64×56 control is
                // drawn at (16, 12). Any drawing exception is swallowed, so painting carries on.
                if (Icon != null)
                    e.Graphics.DrawIcon(Icon, (Width - Icon.Width) / 2, (Height - Icon.Height) / 2);
            }
            catch
            {
            }
        }
    }
}
