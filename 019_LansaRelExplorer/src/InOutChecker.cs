/*
 * Starts up to two background threads from the constructor. Freed documents go to
 * ContextMenu.ReturnOpenedDocuments. Each locked document whose file is still locked is marked
 * CheckedOut and then checked out, while the others are marked Opened. Both lists are used as
 * passed, and the caller keeps no handle to either thread.
 */
using System;
using System.Collections;
using System.Threading;

namespace LansaRel.Explorer 
{
	internal class InOutChecker
	{
		private ArrayList locked;
		private ArrayList freed;

		internal InOutChecker(ArrayList locked, ArrayList freed)
		{
			if(freed.Count > 0)
			{
				this.freed = freed;
				Thread tIn = new Thread(new ThreadStart(CheckIn));
				tIn.Start();
			}
			if(locked.Count > 0)
			{
				this.locked = locked;
				Thread tOut = new Thread(new ThreadStart(CheckOut));
				tOut.Start();
			}
		}

		private void CheckIn()
		{
			ContextMenu.ReturnOpenedDocuments(freed);
		}
		private void CheckOut()
		{
			foreach(OpenDocInfo info in locked)
			{
				if (Global.GetFileStatus(info.LocalPath) == Global.FileStatus.Lock)
				{
					try
					{
						info.Status = OpenDocInfo.OpenDocStatus.CheckedOut;
						if (info.Doc != null)
							info.Doc.CheckOut();
					}
					catch(Exception ex)
					{
						ExceptionWrapper.Show(ex, null, RC.Exceptions.Checkout, info.OpenAct.DocName);
						continue;
					}
				}
				else 
					info.Status = OpenDocInfo.OpenDocStatus.Opened;				
			}
		}
	}
}
