/*
 * Lets the user pick any number of schemas from a resource list and turns the choice into two
 * strings for later wizard steps. InitiateText fills the list from RC.StepSchema.Schemas and
 * Schemas_Desc. OnNext reads the selection into Summary, one tab-indented line per item, and into
 * Code, a run of " SCHEME_NAME=1" entries.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

namespace FileSepherSetup.Wizard
{
    public class StepSchema : BaseStep
    {
        private ListBox listBoxSchema;
        private Label labelDesc;
        /// <summary>
        /// Both summary and _code stay null until OnNext first runs.
        /// </summary>
        private string summary;

        private string _code;

        public string Summary
        {
            get
            {
                return summary;
            }
        }
        public string Code
        {
            get
            {
                return _code;
            }
        }

        public StepSchema()
        {
            InitializeComponent();
            InitiateText();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitiateText()
        {
            Description.Text = RC.StepSchema.Description;
            StepTitle = RC.StepSchema.Title;
            labelDesc.Text = RC.StepSchema.labelDesc;

            // Items are added in array order, so a list index equals the index into Schemas, which
            // OnNext relies on. Schemas_Desc must be at least as long as Schemas.
            for (int i = 0; i < RC.StepSchema.Schemas.Length; i++)
            {
                string item = string.Format(
                    "{0} ({1})",
                    RC.StepSchema.Schemas[i],
                    RC.StepSchema.Schemas_Desc[i]
                    );
                listBoxSchema.Items.Add(item);
            }
        }

        private IContainer components = null;

        private void InitializeComponent()
        {
            this.listBoxSchema = new System.Windows.Forms.ListBox();
            this.labelDesc = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // Description
            // 
            this.Description.Location = new System.Drawing.Point(16, 8);
            this.Description.Name = "Description";
            this.Description.Size = new System.Drawing.Size(456, 72);
            this.Description.Text = "on";
            // 
            // listBoxSchema
            // 
            this.listBoxSchema.Location = new System.Drawing.Point(40, 96);
            this.listBoxSchema.Name = "listBoxSchema";
            this.listBoxSchema.SelectionMode = System.Windows.Forms.SelectionMode.MultiExtended;
            this.listBoxSchema.Size = new System.Drawing.Size(232, 95);
            this.listBoxSchema.TabIndex = 3;
            // 
            // labelDesc
            // 
            this.labelDesc.Location = new System.Drawing.Point(16, 208);
            this.labelDesc.Name = "labelDesc";
            this.labelDesc.Size = new System.Drawing.Size(456, 56);
            this.labelDesc.TabIndex = 4;
            // 
            // StepSchema
            // 
            this.Controls.Add(this.labelDesc);
            this.Controls.Add(this.listBoxSchema);
            this.Name = "StepSchema";
            this.NextStep = "Step7";
            this.PreviousStep = "Step5";
            this.Controls.SetChildIndex(this.listBoxSchema, 0);
            this.Controls.SetChildIndex(this.labelDesc, 0);
            this.Controls.SetChildIndex(this.Description, 0);
            this.ResumeLayout(false);

        }


        protected override void OnNext()
        {
            StringBuilder sb = new StringBuilder();
            StringBuilder sbcode = new StringBuilder();
            for (int i = 0; i < listBoxSchema.SelectedItems.Count; i++)
            {
                // Maps each selected index back to the raw schema name, so "Mail Archive" becomes
                // " SCHEME_MAIL_ARCHIVE=1". The summary line uses the displayed text with its
                // description.
                string code = RC.StepSchema.Schemas[listBoxSchema.SelectedIndices[i]];
                sb.AppendFormat("\t- {0}\r\n", listBoxSchema.SelectedItems[i]);
                string itemcode = code.Replace(' ', '_').ToUpper();
                sbcode.AppendFormat(" SCHEME_{0}=1", itemcode);
            }
            summary = sb.ToString();
            _code = sbcode.ToString();
            // With nothing selected, the summary shows a None line and Code stays empty.
            if (listBoxSchema.SelectedItems.Count <= 0)
            {
                summary = "\t- None\r\n";
            }
            base.OnNext();
        }
    }
}
