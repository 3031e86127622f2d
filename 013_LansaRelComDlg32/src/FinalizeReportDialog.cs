/*
 * Shows a progress checklist for finalizing, with optional PDF creation and saving, on its own
 * thread, while the caller reports each step through Inc and End. The constructor starts a thread
 * that shows the form modally over the parent and waits until the form's handle exists. Inc and
 * End marshal themselves onto that thread with Invoke. Cancel only clears IsActive, which the
 * caller is expected to read, and End closes the dialog early if cancelled before step 3.
 */
using System;
using System.Windows.Forms;
using System.Threading;

namespace LansaRel.ComDlg32
{
    public class FinalizeReportDialog : Form
    {
        public enum Status { Success, Fail }
        int step = 0;
        IWin32Window parent;

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Label savePDFlbl;
        private System.Windows.Forms.Label finalizelbl;
        private System.Windows.Forms.Label closeDoclbl;
        private System.Windows.Forms.Label createPDFlbl;
        private System.Windows.Forms.Button CloseBtn;
        private System.Windows.Forms.Button CanclBtn;
        private System.Windows.Forms.ProgressBar progressBar1;

        public bool IsActive { get { return isactive; } }
        bool isactive = true;

        public FinalizeReportDialog(IWin32Window parent,bool exportPdf)
        {
            try
            {
                InitializeComponent();
                InitializeText();
                // The label's Enabled state doubles as the PDF-mode flag that Inc reads to map
                // step numbers onto labels.
                createPDFlbl.Enabled = savePDFlbl.Enabled = exportPdf;
                // Four steps with PDF (create, close, finalize, save); two without (close,
                // finalize).
                progressBar1.Maximum = exportPdf ? 4 : 2;
                this.parent = parent;
                Thread t = new Thread(new ThreadStart(CreateInstance));
                t.Start();
                // Inc and End run on the dialog's thread, so they wait until it has its window.
                while (!IsHandleCreated) { Thread.Sleep(10); }
            }
            catch { } //SUPRESS
        }

        private void InitializeText()
        {
            this.Text = RC.FinalizeReportDialog.Title;
            groupBox1.Text = RC.FinalizeReportDialog.Options;
            // Leading spaces leave room for the check image drawn at each label's top left.
            string space = "       ";
            createPDFlbl.Text = space + RC.FinalizeReportDialog.CreatePDF;
            closeDoclbl.Text = space + RC.FinalizeReportDialog.ClosingDocument;
            finalizelbl.Text = space + RC.FinalizeReportDialog.Finalizing;
            savePDFlbl.Text = space + RC.FinalizeReportDialog.SavingPDF;
            CloseBtn.Text = RC.Labels.Close;
            CanclBtn.Text = RC.Labels.Cancel;
        }

        private void CreateInstance()
        {
            ShowDialog(parent);
        }

        public void End()
        {
            if (InvokeRequired) { Invoke(new MethodInvoker(End)); return; }
            // A cancel seen before step 3 closes the dialog; otherwise it stays open with only
            // Close usable.
            if (!isactive && step < 3) { Close(); }
            CanclBtn.Enabled = false;
            this.CloseBtn.Enabled = true;
            CancelButton = CloseBtn;
            CloseBtn.Select();
            progressBar1.Value = progressBar1.Maximum;
        }

        public void Inc(Status status)
        {
            // Invoke blocks the calling thread until the update has run on the dialog's thread.
            if (InvokeRequired) { Invoke(new Action<Status>(Inc), status); return; }
            try
            {
                // Failed steps still count, but they get no check mark and do not move the
                // progress bar.
                step++;
                if (status == Status.Success)
                {
                    System.IO.Stream resStream = System.Reflection.Assembly.GetExecutingAssembly().
                        GetManifestResourceStream("LansaRel.ComDlg32.Resources.Check.ico");
                    System.Drawing.Image img = System.Drawing.Image.FromStream(resStream);

                    progressBar1.Value = step;
                    // With PDF, steps 1 to 4 mark create, close, finalize and save; without PDF,
                    // step 1 marks close and step 2 marks finalize.
                    switch (step)
                    {
                        case 1:
                            if (createPDFlbl.Enabled) { createPDFlbl.Image = img; }
                            else { closeDoclbl.Image = img; }
                            break;
                        case 2:
                            if (createPDFlbl.Enabled) { closeDoclbl.Image = img; }
                            else { finalizelbl.Image = img; }
                            break;
                        case 3:
                            finalizelbl.Image = img;
                            break;
                        case 4:
                            savePDFlbl.Image = img;
                            break;
                    }
                }
                // Reaching the last step, 2 without PDF or 4 with it, calls End automatically.
                if ((step == 2 && (!createPDFlbl.Enabled)) || step == 4) { this.End(); }
            }
            catch { }//SUPRESS
        }
        #region Events

        private void CloseBtn_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void CanclBtn_Click(object sender, EventArgs e)
        {
            // Only records the request; the dialog stays open, and the caller reads IsActive.
            isactive = false;
        }
        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.progressBar1 = new System.Windows.Forms.ProgressBar();
            this.savePDFlbl = new System.Windows.Forms.Label();
            this.finalizelbl = new System.Windows.Forms.Label();
            this.closeDoclbl = new System.Windows.Forms.Label();
            this.createPDFlbl = new System.Windows.Forms.Label();
            this.CloseBtn = new System.Windows.Forms.Button();
            this.CanclBtn = new System.Windows.Forms.Button();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.progressBar1);
            this.groupBox1.Controls.Add(this.savePDFlbl);
            this.groupBox1.Controls.Add(this.finalizelbl);
            this.groupBox1.Controls.Add(this.closeDoclbl);
            this.groupBox1.Controls.Add(this.createPDFlbl);
            this.groupBox1.Location = new System.Drawing.Point(12, 12);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(354, 204);
            this.groupBox1.TabIndex = 0;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Finalize options";
            // 
            // progressBar1
            // 
            this.progressBar1.Location = new System.Drawing.Point(40, 178);
            this.progressBar1.Name = "progressBar1";
            this.progressBar1.Size = new System.Drawing.Size(291, 10);
            this.progressBar1.TabIndex = 4;
            // 
            // savePDFlbl
            // 
            this.savePDFlbl.AutoSize = true;
            this.savePDFlbl.ImageAlign = System.Drawing.ContentAlignment.TopLeft;
            this.savePDFlbl.Location = new System.Drawing.Point(16, 141);
            this.savePDFlbl.Name = "savePDFlbl";
            this.savePDFlbl.Size = new System.Drawing.Size(132, 13);
            this.savePDFlbl.TabIndex = 3;
            this.savePDFlbl.Text = "Saving the PDF document";
            this.savePDFlbl.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // finalizelbl
            // 
            this.finalizelbl.AutoSize = true;
            this.finalizelbl.ImageAlign = System.Drawing.ContentAlignment.TopLeft;
            this.finalizelbl.Location = new System.Drawing.Point(16, 104);
            this.finalizelbl.Name = "finalizelbl";
            this.finalizelbl.Size = new System.Drawing.Size(50, 13);
            this.finalizelbl.TabIndex = 2;
            this.finalizelbl.Text = "Finalizing";
            this.finalizelbl.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // closeDoclbl
            // 
            this.closeDoclbl.AutoSize = true;
            this.closeDoclbl.ImageAlign = System.Drawing.ContentAlignment.TopLeft;
            this.closeDoclbl.Location = new System.Drawing.Point(16, 67);
            this.closeDoclbl.Name = "closeDoclbl";
            this.closeDoclbl.Size = new System.Drawing.Size(109, 13);
            this.closeDoclbl.TabIndex = 1;
            this.closeDoclbl.Text = "Closing the document";
            this.closeDoclbl.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // createPDFlbl
            // 
            this.createPDFlbl.AutoSize = true;
            this.createPDFlbl.ImageAlign = System.Drawing.ContentAlignment.TopLeft;
            this.createPDFlbl.Location = new System.Drawing.Point(16, 30);
            this.createPDFlbl.Name = "createPDFlbl";
            this.createPDFlbl.Size = new System.Drawing.Size(174, 13);
            this.createPDFlbl.TabIndex = 0;
            this.createPDFlbl.Text = "Create PDF format of the document";
            this.createPDFlbl.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // CloseBtn
            // 
            this.CloseBtn.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.CloseBtn.Enabled = false;
            this.CloseBtn.Location = new System.Drawing.Point(201, 228);
            this.CloseBtn.Name = "CloseBtn";
            this.CloseBtn.Size = new System.Drawing.Size(75, 23);
            this.CloseBtn.TabIndex = 1;
            this.CloseBtn.Text = "Close";
            this.CloseBtn.UseVisualStyleBackColor = true;
            this.CloseBtn.Click += new System.EventHandler(this.CloseBtn_Click);
            // 
            // CanclBtn
            // 
            this.CanclBtn.Location = new System.Drawing.Point(291, 228);
            this.CanclBtn.Name = "CanclBtn";
            this.CanclBtn.Size = new System.Drawing.Size(75, 23);
            this.CanclBtn.TabIndex = 2;
            this.CanclBtn.Text = "Cancel";
            this.CanclBtn.UseVisualStyleBackColor = true;
            this.CanclBtn.Click += new System.EventHandler(this.CanclBtn_Click);
            // 
            // FinalizeReportDialog
            // 
            this.AcceptButton = this.CloseBtn;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(378, 262);
            this.Controls.Add(this.CanclBtn);
            this.Controls.Add(this.CloseBtn);
            this.Controls.Add(this.groupBox1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FinalizeReportDialog";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Finalize Report";
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
