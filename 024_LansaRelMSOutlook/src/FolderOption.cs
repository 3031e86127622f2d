using System;
using System.Windows.Forms;

namespace LansaRel.MSOutlook
{
	/// <summary>
	/// The LansaRel page of a folder's properties: the folder's rule, and a button that runs the
	/// rule over the items already in the folder.
	/// </summary>
	public class FolderOption : UserControl, Microsoft.Office.Interop.Outlook.PropertyPage
	{
		private CriteriaControlEx criteria;
		private Button runBtn;

		public FolderOption(string entryID)
		{
			criteria = new CriteriaControlEx();
			criteria.folderID = entryID;
			criteria.Dock = DockStyle.Fill;
			runBtn = new Button();
			runBtn.Text = RC.FolderOption.Run;
			runBtn.Dock = DockStyle.Bottom;
			runBtn.Click += new EventHandler(runBtn_Click);
			Controls.Add(criteria);
			Controls.Add(runBtn);
			Text = RC.FolderOption.Title;
		}

		public CriteriaControlEx Criteria
		{
			get { return criteria; }
		}

		public bool Dirty
		{
			get { return criteria.Changed; }
		}

		public void Apply()
		{
			criteria.ApplyChanges();
			criteria.Changed = false;
		}

		public void GetPageInfo(ref string HelpFile, ref int HelpContext)
		{
		}

		private void runBtn_Click(object sender, EventArgs e)
		{
			criteria.Run();
		}
	}
}
