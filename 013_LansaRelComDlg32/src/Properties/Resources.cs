namespace LansaRel.ComDlg32.Properties {
    /// <summary>
    ///   The images the dialogs show, embedded in this assembly.
    /// </summary>
    internal class Resources {

        internal Resources() {
        }

        /// <summary>
        ///   The warning image beside the close prompt of the finalize dialog.
        /// </summary>
        internal static System.Drawing.Bitmap Warning {
            get {
                return new System.Drawing.Bitmap(typeof(Resources).Assembly.GetManifestResourceStream("LansaRel.ComDlg32.Resources.Warning.png"));
            }
        }
    }
}
