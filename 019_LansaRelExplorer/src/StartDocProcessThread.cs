using System;
using System.Diagnostics;
using System.Threading;

using LansaRel.Core;

namespace LansaRel.Explorer
{
	/// <summary>
	/// Starts the program of a document that DoOpen opened (its local copy is at
	/// OpenDocInfo.GetLocalPath) on a thread of its own, with the chosen open-with program or the
	/// file's associated one, and records it in Global.OpenDocs, whose checker returns the
	/// document once the program lets the file go.
	/// </summary>
	internal class StartDocProcessThread
	{
		private ProgressDialog prgs;
		private Document doc;
		private Activity openAct;
		private IntPtr pidlFQ;
		private OpenWithList.AssociatedProgramInfo api;
		private bool auto;
		private bool isMine;
		private bool readOnly;
		private bool manualReturn;

		public StartDocProcessThread(ProgressDialog prgs, Document doc, Activity openAct, IntPtr pidlFQ,
			OpenWithList.AssociatedProgramInfo api, bool auto, bool isMine, bool readOnly, bool manualReturn)
		{
			this.prgs = prgs;
			this.doc = doc;
			this.openAct = openAct;
			this.pidlFQ = pidlFQ;
			this.api = api;
			this.auto = auto;
			this.isMine = isMine;
			this.readOnly = readOnly;
			this.manualReturn = manualReturn;

			Thread thread = new Thread(new ThreadStart(Run));
			thread.Start();
		}

		private void Run()
		{
			string localPath = OpenDocInfo.GetLocalPath(openAct);
			try
			{
				ProcessStartInfo info;
				if (api != null && api.fileName != null && api.fileName.Length != 0)
					info = new ProcessStartInfo(api.fileName, "\"" + localPath + "\"");
				else
					info = new ProcessStartInfo(localPath);
				info.UseShellExecute = true;

				Process process = Process.Start(info);
				int processId = process == null ? 0 : process.Id;
				string processName = "";
				bool hasMainWindow = false;
				if (process != null)
				{
					try
					{
						process.WaitForInputIdle(10000);
						processName = process.ProcessName;
						hasMainWindow = process.MainWindowHandle != IntPtr.Zero;
					}
					catch
					{
					}
				}

				lock (Global.OpenDocs)
				{
					Global.OpenDocs.Add(new OpenDocInfo(doc, openAct, auto, processId, processName, hasMainWindow, readOnly, manualReturn));
				}
			}
			catch (Exception e)
			{
				ExceptionWrapper.Show(e, null, RC.Exceptions.Open, openAct.DocName);
				if (isMine)
					ContextMenu.UndoOpenedDocument(doc, openAct);
			}
			finally
			{
				PIDLManager.Delete(pidlFQ);
			}
		}
	}
}
