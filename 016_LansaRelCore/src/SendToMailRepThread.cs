/*
 * Copies the given paths, then on its own thread passes them with the actor name and id to
 * DoSendToMailRep and afterwards deletes each path's whole folder, ignoring failures.
 */
using System;

namespace LansaRel.Core
{
	class SendToMailRepThread
	{
		string actorname;
		string actorgid;
		
		string[] Paths;
		int ArrayCount;

		public SendToMailRepThread(string name, string gid, System.Array paths)
		{
			// A name equal to RC.Messages.MailRecipient is sent as null.
			actorname = name == RC.Messages.MailRecipient ? null : name;
			actorgid = gid;
			Paths = new string[paths.Length];
			paths.CopyTo(Paths,0);
			ArrayCount = paths.Length;
			// The constructor returns before sending or deleting finishes.
			new System.Threading.Thread(new System.Threading.ThreadStart(Send)).Start();
		}

		void Send()
		{
			CyvoNo.Wab o = new CyvoNo.Wab();
			o.DoSendToMailRep(actorname, actorgid, Paths);
			for(int i=0;i<Paths.Length;i++)
			{
				System.IO.FileInfo f = new System.IO.FileInfo(Paths.GetValue(i).ToString());
				if(System.IO.Directory.Exists(f.DirectoryName))
				{
					try{System.IO.Directory.Delete(f.DirectoryName,true);}
					catch{}
				}
			}
		}
	}
}
