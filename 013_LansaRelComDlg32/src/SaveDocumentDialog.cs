/*
 * Save variant of the common dialog: it titles itself with the localized save label and exposes a
 * settable classification and a read-only wipe-metadata flag.
 */
namespace LansaRel.ComDlg32
{
	public class SaveDocumentDialog: CommonDialog
	{
		public SaveDocumentDialog() : base(true, null)
		{
			Title = RC.Labels.SaveDlgTitle;
		}
		
		public SaveDocumentDialog(string fullyQualifiedPath) : base(true, fullyQualifiedPath)
		{
			Title = RC.Labels.SaveDlgTitle;
		}

		public object Classification {
			get { return classification; }
			set { classification = value; }
		}

		public bool WipeMetadata {
			get { return wipeMetadata;}
		}
	}
}
