/*
 * Sets up an open-document dialog on CommonDialog, passing false and null to the base constructor
 * and setting the title; MultiSelect only reads and writes its backing field.
 */
namespace LansaRel.ComDlg32
{
	using System.Security.Permissions;
	using System.Windows.Forms;

	using LansaRel;
	using LansaRel.Win32;

	public class OpenDocumentDialog : CommonDialog
	{
		//========================// PUBLIC //========================//
		public bool MultiSelect
		{
			get
			{	
				return multiSelect;	
			}
			set
			{	
				multiSelect = value; 
			}
		}

		//========================// CONSTRUCTOR //========================//
		public OpenDocumentDialog()
			: base(false,null)
		{ 
			Title = RC.Labels.OpenDlgTitle;
		}
	}
}
