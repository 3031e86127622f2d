/*
 * Files a PDF produced from an Office document into storage on a background thread. It takes it
 * from the machine TEMP\pdf folder, renamed to the name chosen in the export info. The file is
 * added to the selected peer's documents, or to the source document's peer. The outcome is counted
 * on the finalize report dialog, which also owns any error box. The temporary file is removed
 * afterwards.
 */
namespace LansaRel.MSOffice
{
	using System;
	using LansaRel.Core;
	using LansaRel.Win32.Kernel;
	using System.IO;
	using ComDlg32 = LansaRel.ComDlg32;
	using LansaRel.Explorer;
	using System.Threading;
	using System.Windows.Forms;
	using File = System.IO.File;
	using Environment = System.Environment;


	internal class PDFExportHelper
	{
		private string filepath;
		private IntPtr semHandle;
		private Document doc;

		private ComDlg32.FinalizeDocumentDialog.PdfExportInfo pei;
		private ComDlg32.FinalizeReportDialog frd;

		public PDFExportHelper(string filepath, IntPtr semHandle, Document doc, ComDlg32.FinalizeDocumentDialog.PdfExportInfo pei, ComDlg32.FinalizeReportDialog frd)
		{
			this.filepath = filepath;
			this.semHandle = semHandle;
			this.doc = doc;
			this.pei = pei;
			this.frd = frd;

			Thread mythread = new Thread(new ThreadStart(this.Run));
			mythread.Start();
		}

		private void Run() 
		{
			if(semHandle != IntPtr.Zero)
			{
				// Waits up to 120000 ms (two minutes) and then continues, whether the handle was
				// signalled or the wait timed out.
				API.WaitForSingleObject(semHandle, 120000);
			}

			// Uses the machine-level TEMP variable, not the user's.
			string pdfPath = Environment.GetEnvironmentVariable("TEMP", System.EnvironmentVariableTarget.Machine) + @"\pdf\";
			string FileName = Path.GetFileNameWithoutExtension(filepath) + ".pdf";			

			if(File.Exists(pdfPath + FileName)) 
			{
				try 
				{
					if(!FileName.ToLower().Equals(pei.Name.ToLower())) 
					{
						DirectoryInfo di = Directory.CreateDirectory(pdfPath + Guid.NewGuid().ToString());
						// The source path is evaluated before the assignment inside the
						// destination, which points pdfPath at the new folder. For example,
						// report.pdf moves to ...\pdf\<guid>\Final.pdf.
						File.Move(pdfPath + FileName, (pdfPath = di.FullName + @"\") + pei.Name);
					}

					pdfPath += pei.Name;

					// With no folder selected, the PDF goes to the source document's peer.
					Peer p = (pei.SelectedPidl == System.IntPtr.Zero) ? doc.Peer : EPeers.GetPeer(PIDLManager.GetPIDLData(pei.SelectedPidl).PeerIdx).Peer;
					p.Documents.Add(pdfPath, pei.Classification);

					frd.Inc(ComDlg32.FinalizeReportDialog.Status.Success);
				}
				catch (Exception e)
				{
					MessageBox.Show(frd, e.Message, LansaRel.Explorer.RC.MainLayout.LansaRel, MessageBoxButtons.OK, MessageBoxIcon.Error);
					frd.Inc(ComDlg32.FinalizeReportDialog.Status.Fail);
				}
					
				try 
				{
					// Cleanup errors are ignored. When no rename happened, the directory removed
					// is the shared pdf folder, which is kept while other files remain in it.
					File.Delete(pdfPath);
					Directory.Delete(Path.GetDirectoryName(pdfPath));
				}
				catch{}
			}
			else 
			{
				// A missing PDF is counted as a failure with no message shown.
				frd.Inc(ComDlg32.FinalizeReportDialog.Status.Fail);
			}

		}
	}
}
