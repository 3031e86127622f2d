/*
 * Shared helpers for the add-in: loading icon images, logging errors and Outlook actions, cleaning
 * names for use as file names, and copying files into LansaRel spaces. AddFileToSpace gets a
 * cached API peer through GetPeer, adds the file with any properties and records the outcome
 * through AddLog; DocumentAdd instead unpacks a package into the local peer and records an Add
 * activity. Both GetPeer and AddLog map the document-space display name to the machine name.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Reflection;
using System.Windows.Forms;
using stdole;

using LansaRel.Core;
using LansaRel.API;
using Log = LansaRel.Core.Log;
using System.Drawing;
using System.Drawing.Imaging;
using System.Collections;

namespace LansaRel.MSOutlook
{
	internal class Global
	{
		public const int PR_INTERNET_MESSAGE_ID = 0x1035001E;
		public static bool ResetMenuEnabled = false;
		public static string sFolderRegPath="Software\\TORTEZA\\LansaRel\\Office\\Outlook\\Folders\\";
		public static ArrayList ItemsClassList = new ArrayList();

		public static bool IsOfficeXp = true;
		public static ToolbarOption ExplorerOption;
		public static ToolbarOption InspectorOption;

		public static Image GetResourceImage(string resourceName)
		{
			return Image.FromFile(LansaRel.Core.Environment.Path.Icon + resourceName);
		}

		/// <summary>
		/// Loads the icon and draws it onto itself through a remap table, replacing each pixel of
		/// iFromColor with iToColor.
		/// </summary>
		public static Image GetResourceImage(string resourceName, Color iFromColor, Color iToColor)
		{
			Image img = Image.FromFile(LansaRel.Core.Environment.Path.Icon + resourceName);
			ColorMap[] cMaps = new ColorMap[1];
			cMaps[0] = new ColorMap();
			cMaps[0].OldColor = iFromColor;
			cMaps[0].NewColor = iToColor;
			ImageAttributes imgAttrs = new ImageAttributes();
			imgAttrs.SetRemapTable(cMaps);
			Graphics g = Graphics.FromImage(img);
			g.DrawImage(img, new Rectangle(0, 0, img.Width, img.Height),
				0, 0, img.Width, img.Height, GraphicsUnit.Pixel, imgAttrs);
			return img;
		}

		private static string asmFileVersion;
		/// <summary>
		/// Read once from the executing assembly's file, then cached.
		/// </summary>
		internal static string AsmFileVersion
		{
			get
			{
				if(asmFileVersion==null)
				{
					asmFileVersion = System.Diagnostics.FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location).FileVersion;
				}
				return asmFileVersion;
			}
		}

		internal static void MakeLog(Exception exp)
		{
			AssemblyName name = Assembly.GetExecutingAssembly().GetName();
			Log.Add(exp, name.Name, AsmFileVersion);
		}

		/// <summary>
		/// Keeps characters 32 to 127 that are not in the invalid set, and every character from 128
		/// up, dropping control characters; "a:b\tc" becomes "abc". An empty result becomes the
		/// untitled-subject resource.
		/// </summary>
		public static string ConvertSpecCharToRealChar(string str)
		{
			string invaildFileNameString="\"&*+,/:<=>?[\\]|";
			string result="";
			for(int i=0;i<str.Length;i++)
			{
				char ch=str[i];
				int asciiCode=Convert.ToInt32(ch);
				if(((asciiCode>=32&&asciiCode<128)&&(invaildFileNameString.IndexOf(ch)<0)||(asciiCode>=128)))
				{
					result+=str[i];
				}
			}

			if(result.Length==0)
			{
				result = RC.Resources.LansaRelUntitledSubject;
			}
			return result;
		}

		public static void DocumentAdd(string actorId, string srcFilePath, string subject, string logDesc)
		{
			string result;
			// Unpacks the file into the local peer; result is kept as the activity comment.
			LansaRel.Core.Document doc = Packager.UnPackage(Peers.LocalPeer, srcFilePath, true, out result);
			// The requesting actor is looked up on the guest peer for this machine.
			LansaRel.Core.Peer upper_peer = Peers.GuestGet(System.Environment.MachineName, actorId);
			LansaRel.Core.Actor requestor = upper_peer.Actors.Get(actorId);

			LansaRel.Core.Activity activity = new LansaRel.Core.Activity(Peers.LocalPeer);
			activity.Action = eAction.Add;
			activity.PeerName = System.Environment.MachineName;
			activity.ActorIP=LansaRel.Core.Peers.LocalPeer.IP;
			activity.ActorID=requestor.ID;
			activity.ActorName=requestor.Name;
			activity.ActTime=DateTime.Now;
			activity.Comment=result;
			activity.DeAction= eAction.ENull;
			activity.DeActTime=DateTime.Now;
			activity.DIDTemp= doc.ID;
			activity.ID=0;
			activity.IsActive=true;
			activity.ReciverACRID=Peers.LocalPeer.Actor.ID;
			activity.ReciverActorName= Peers.LocalPeer.Actor.Name;
			activity.ReciverPeerIP= Peers.LocalPeer.IP;
			activity.ReciverPeerName=System.Environment.MachineName;
			activity.CollaborationID=null;
			activity.DocID=doc.ID;
			activity.DocName=doc.Name;
			activity.DocSize=doc.Size;
			activity.DocVersion=doc.LastVersion;
			activity.SourcePeerIP=doc.Peer.IP;
			activity.SourcePeerName=doc.Peer.Name;
			
			// The activity names the local peer as receiver and the document's own peer as source.
			Peers.LocalPeer.Activities.CollaborationAdd(activity);

			AddLog(doc.Name, RC.Log.AddAttachment, subject, RC.Log.ExtractDocument, 
				System.Environment.MachineName, eType.Success, logDesc );				
		}

		private static Hashtable peersList = new Hashtable();
		public static LansaRel.API.Peer GetPeer(string space, string username, string password)
		{
			// The document-space name, in any case, maps to the machine name; other names have
			// each '~' turned into a backslash.
			space = ((space.ToLower() == RC.MainLayout.DocumentSpace.ToLower()) 
				? System.Environment.MachineName : space.Replace("~","\\"));
			string key = space + "|" + username;
			// Space and user name are lowercased but the password is not, so "Docs", "Bob", "pw"
			// gives the key "docs|bob|pw"; entries are never removed.
			key = key.ToLower() + "|" + password;
			if(!peersList.Contains(key))
				peersList[key] = new LansaRel.API.Peer(space, null, username, password);
			return (LansaRel.API.Peer)peersList[key];
		}

		public static void AddLog(string name, string category, string subject, string module, 
			string space, eType type, string desc)
		{
			string s = "{0},\t{1},\t{2},\t{3},\t{4},\t{5},\t{6},\t{7}";
			// Line breaks become spaces so each entry stays on one line of the log.
			desc = desc.Replace('\r',' ').Replace('\n',' ');
			string username = System.Environment.UserDomainName + @"\" + System.Environment.UserName;
			if(space.ToLower() == RC.MainLayout.DocumentSpace.ToLower())
				space = System.Environment.MachineName;
			string strBuffer = string.Format(s,
				name, category, subject, module, username, space, type.ToString(), desc);
			Log.Add("Outlook.log", RC.Log.InfoHeader, strBuffer);
		}

		public static bool AddFileToSpace(string filePath, string spacename, string username, string password, 
			string props, string subject, string module, string category, string logDescription)
		{
			try
			{
				LansaRel.API.Peer peer = GetPeer(spacename, username, password);
				StatementCollection data = new StatementCollection();
				if(props != null && props != string.Empty)
				{
					// Each line needs at least three colon-separated parts, passed as one
					// statement; later parts are ignored, and a shorter line throws into the catch
					// below, so the file is not added.
					string[] codes = props.Split('\n');
					foreach(string code in codes)
					{
						string[] props2 = code.Split(':');
						data.Add(props2[0], props2[1], props2[2]);
					}
				}
				peer.Documents.Add(filePath, data);
				AddLog(Path.GetFileName(filePath), category, subject, module, spacename, eType.Success, 
					logDescription + "||" + String.Format(RC.Log.ActionDescription, props));
				return true;
			}
			catch(Exception a)
			{
				MakeLog(a);
				// In debug mode a second entry adds the space, the properties one per line and the
				// copy-failure message.
				if(LansaRel.Core.Environment.DebugMode)
					MakeLog(new Exception("[" + spacename+ "]" + (!string.IsNullOrEmpty(props) ? "\r\n" + props.Replace("\n","\r\n") : "")
						+ "\r\n" + string.Format(RC.Messages.AttatchmentCannotCopy , Path.GetFileName(filePath)) 
						+ "\r\n" + a.Message));
				AddLog(Path.GetFileName(filePath), category, subject, module, spacename, eType.Error, 
					RC.Log.ErrorDesc + "|" + a.Message + "||" + logDescription + "||" + String.Format(RC.Log.ActionDescription, props));
			}
			// Reached only after a failure; success returns true inside the try.
			return false;
		}
	}
}
