/*
 * Keeps console-wide state for the instance being administered. The peerInfo property hands out
 * one PeerInfo per instance name from PeerCache and creates it on first use. Assigning
 * currentInstanceName therefore switches every caller to that instance's peer, selection list and
 * icon cache. PeerInfo also starts and stops the peer and resolves access-level names, and
 * OnShowHelp opens the help topic for a tree node.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Security;
using LansaRel.Core;
using RC = LansaRel.Admin.RC;
using LansaRel.Win32.Shell;

namespace LansaRel.Admin
{
	internal class GlobalDefinitions
	{
		/// <summary>
		/// Holds per-instance state: the connected peer (null if connecting failed), remembered
		/// date-range filter settings for three log views, the selected result rows (rdataItems),
		/// and a cache mapping file extensions to icon info.
		/// </summary>
		internal class PeerInfo
		{
			public bool DurationCheckedAudit = false;
			public bool GrayClearAudit = false;
			public DateTime FromTimeAudit = System.DateTime.Now;
			public DateTime ToTimeAudit = System.DateTime.Now;

			public bool DurationCheckedCollab = false;
			public bool GrayClearCollab = false;
			public DateTime FromTimeCollab = System.DateTime.Now;
			public DateTime ToTimeCollab = System.DateTime.Now;

			public bool DurationCheckedActLog = false;
			public bool GrayClearActLog = false;
			public DateTime FromTimeActLog = System.DateTime.Now;
			public DateTime ToTimeActLog = System.DateTime.Now;

			public LansaRel.Core.Peer Peer = null;

			public ArrayList rdataItems = new ArrayList();
			public ArrayList rdataItems2 = new ArrayList();

			public Hashtable shImageList = new Hashtable();

			/// <summary>
			/// Registers each extension only once. Its image index is the cache count at that
			/// moment, so extensions get 0, 1, 2 and so on in first-seen order, and numbering
			/// restarts only after the cache is cleared.
			/// </summary>
			public void SetDisplayInfo(LansaRel.Win32.MMC.IImageList ImgListResult, string ext)
			{
				if( !this.shImageList.Contains(ext) )
				{
					int iIndex = this.shImageList.Count;
					SHFILEINFO shInfo = new SHFILEINFO();
					// USEFILEATTRIBUTES lets the shell answer from the extension alone, so no file
					// needs to exist.
					uint uflags = API.SHGFI_ICON | API.SHGFI_SMALLICON | API.SHGFI_USEFILEATTRIBUTES;
					API.SHGetFileInfo(ext, API.FILE_ATTRIBUTE_NORMAL, ref shInfo, Marshal.SizeOf(shInfo), uflags);
					ImgListResult.ImageListSetIcon(shInfo.hIcon, iIndex);
					IntPtr smallIcon = shInfo.hIcon;


					// This second call leaves out SMALLICON, so it returns the large icon plus the
					// type name. The large icon goes into the same index while the small one is
					// kept.
					API.SHGetFileInfo(ext, API.FILE_ATTRIBUTE_NORMAL, ref shInfo, Marshal.SizeOf(shInfo), API.SHGFI_TYPENAME | API.SHGFI_ICON | API.SHGFI_USEFILEATTRIBUTES);
					ImgListResult.ImageListSetIcon(shInfo.hIcon, iIndex | LansaRel.Win32.MMC.ILSIF_LEAVE.SMALL_ICON);
					// If the shell returns no type name, one is built from the extension: for
					// example, .abc gives ABC, a space, then the File label.
					this.shImageList[ext] = new IconsInfo(smallIcon, shInfo.hIcon, iIndex);
					
					((IconsInfo)this.shImageList[ext]).FileTypeNmae = ("" == shInfo.szTypeName) ? (ext.TrimStart('.').ToUpper() + ' ' + RC.Labels.File) : shInfo.szTypeName;
				}
			}//SetDisplayInfo

			/// <summary>
			/// A failed lookup only shows the error, leaving Peer null; Start, Stop and Restart
			/// check for that.
			/// </summary>
			public PeerInfo(string peerName)
			{
				try
				{
					this.Peer = Peers.Get(peerName);
				}
				catch (Exception e)
				{
					MessageBox.Show(e.Message, RC.MainLayout.LansaRel, MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			}

			public void Start()
			{
				// Does nothing without a peer, or when Status already reports it running.
				if((null == this.Peer) || (this.Peer.Status))
					return;
				Cursor.Current = Cursors.WaitCursor;
				try 
				{
					this.Peer.Start();
					MessageBox.Show(RC.Messages.PeerStarted, RC.MainLayout.LansaRel, MessageBoxButtons.OK, MessageBoxIcon.Information);
				}
				catch (Exception e)
				{
					MessageBox.Show(e.Message, RC.MainLayout.LansaRel, MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
				Cursor.Current = Cursors.Default;
			}
			
			public void Stop()
			{
				if((null == this.Peer) || (!this.Peer.Status))
					return;
				Cursor.Current = Cursors.WaitCursor;
				try 
				{
					this.Peer.Stop();
					MessageBox.Show(RC.Messages.PeerStopped, RC.MainLayout.LansaRel, MessageBoxButtons.OK, MessageBoxIcon.Information);
				}
				catch (Exception e)
				{
					MessageBox.Show(e.Message, RC.MainLayout.LansaRel, MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
				Cursor.Current = Cursors.Default;
			}
			
			public void Restart()
			{
				// Runs only on a running peer. If Stop throws, Start is not attempted.
				if((null == this.Peer) || (!this.Peer.Status))
					return;
				Cursor.Current = Cursors.WaitCursor;
				try 
				{
					this.Peer.Stop();
					this.Peer.Start();
					MessageBox.Show(RC.Messages.PeerRestarted, RC.MainLayout.LansaRel, MessageBoxButtons.OK, MessageBoxIcon.Information);
				}
				catch (Exception e)
				{
					MessageBox.Show(e.Message, RC.MainLayout.LansaRel, MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
				Cursor.Current = Cursors.Default;
			}

			/// <summary>
			/// Falls back to the number as text when no level with that ID exists.
			/// </summary>
			public string GetAccessLevel(int accessLevel)
			{
				AccessLevel level = this.Peer.AccessLevels.Get(accessLevel);
				if(null != level)
					return level.Name;
				return accessLevel.ToString();
			}
		}

		internal static Hashtable PeerCache = new Hashtable();
		public static ArrayList PeerNameArray = new ArrayList();
		public static string currentInstanceName = System.Environment.MachineName;
		
		internal static PeerInfo peerInfo
		{
			get
			{
				// A PeerInfo whose connection failed is still cached, so later reads don't retry
				// the connection.
				if (null == PeerCache[currentInstanceName])
				{
					Cursor prevCursor = Cursor.Current;
					Cursor.Current = Cursors.WaitCursor;
					PeerCache[currentInstanceName] = new PeerInfo(currentInstanceName);
					Cursor.Current = prevCursor;
				}
				return (PeerInfo)PeerCache[currentInstanceName];
			}
		}

		/// <summary>
		/// Fills PeerNameArray once, on the first use of the class.
		/// </summary>
		static GlobalDefinitions()
		{
			//Initialization
			ArrayList peers = ApplicationInstances.Enum();
			foreach (string peerName in peers)
				PeerNameArray.Add(peerName);
		}

		internal static void OnShowHelp(NodeFlag flag)
		{
			// Builds a compiled-help path of the form file.chm::/topic. Flags without a case open
			// the general admin topic.
			string helpName = LansaRel.Core.Environment.Path.Help + "LansaRelAdmin.chm::/";
			switch (flag)
			{
				case NodeFlag.Security:
					helpName += "e1_security.htm";
					break;
				case NodeFlag.Users:
					helpName += "e2_users.htm";
					break;
				case NodeFlag.Roles:
					helpName += "e3_roles.htm";
					break;
				case NodeFlag.AccessLevels:
					helpName += "e3a_access_levels.htm";
					break;
				case NodeFlag.Audit:
					helpName += "e4_audit.htm";
					break;
				case NodeFlag.AuditLog:
					helpName += "e43_audit_log_view.htm";
					break;
				case NodeFlag.CollaborationLog:
					helpName += "e45_collaboration_log_view.htm";
					break;
				case NodeFlag.ActivityLog:
					helpName += "e46_activity_log_view.htm";
					break;
				case NodeFlag.EmailLog:
					helpName += "e47_email_log_view.htm";
					break;
				case NodeFlag.Classification:
					helpName += "e7_classification.htm";
					break;
				case NodeFlag.SystemClsf:
					helpName += "e8_system.htm";
					break;
				case NodeFlag.ApplicationClsf:
					helpName += "e9_application.htm";
					break;
				case NodeFlag.BusinessClsf:
					helpName += "e10_business.htm";
					break;
				case NodeFlag.CommonClsf:
					helpName += "e17_common.htm";
					break;
				case NodeFlag.CommonMapping:
					helpName += "e17i_map_common_properties.htm";
					break;
				case NodeFlag.Expiry:
					helpName += "u9_fsadmin_expired.htm";
					break;
				case NodeFlag.Versions:
					helpName += "u8_fsadmin_versions.htm";
					break;
				case NodeFlag.Shredder:
					helpName += "e14_shredder.htm";
					break;
				case NodeFlag.Configuration:
					helpName += "a5_lansarel_services.htm";
					break;
				default:
					helpName += "e_lansarel_admin.htm";
					break;
			}

			LansaRel.Win32.ComCtl.API.HtmlHelp(IntPtr.Zero, helpName, LansaRel.Win32.ComCtl.CommandType.DisplayTopicId, 0);
		}
	}
}
