using System;
using System.Collections;
using System.Windows.Forms;
using System.Runtime.InteropServices;

using LansaRel.Win32;
using LansaRel.Core;
using LansaRel.Win32.MMC;
using LansaRel.Win32.Shell;
using LansaRel;

namespace LansaRel.Admin
{
	/// <summary>
	/// nodes of snapin
	/// </summary>
	public class BaseNode
	{
		/// <summary>
		/// console handle scope item
		/// </summary>
		protected int m_iHScopeItem;
		/// <summary>
		/// Console handle of scope parent
		/// </summary>
		protected int m_iParentHScopeItem;
		/// <summary>
		/// parent of the node
		/// all node must have a parent
		/// except root node
		/// </summary>
		protected BaseNode m_Parent;
		/// <summary>
		/// child of the node
		/// </summary>
		public ArrayList Items = new ArrayList();
		/// <summary>
		/// has child ?
		/// </summary>
		protected bool hasChils;
		/// <summary>
		/// plugin instance
		/// </summary>
		protected ComponentData m_Snapin;
		/// <summary>
		/// node guid
		/// we know nodes by it's guid
		/// </summary>
		protected Guid m_guid;
		/// <summary>
		/// for identify a node
		/// </summary>
		protected NodeFlag m_Flag;
		/// <summary>
		/// name to show in console tree
		/// </summary>
		protected string m_sDisplayName;
		/// <summary>
		/// can show selected child together ?
		/// </summary>
		protected bool multipleSelection;		

		/// <summary>
		/// Cookie returned by the snap-in registry; the console passes it back to identify this
		/// node.
		/// </summary>
		protected int m_iCookie;

		/// <summary>
		/// constuctor of this class
		/// </summary>
		/// <param name="snapin">instance of plugin</param>
		public BaseNode(ComponentData snapin)
		{
			m_Snapin = snapin;

			// register node;
			m_iCookie = snapin.Register(this);
			
			m_iHScopeItem = 0;

			m_iParentHScopeItem = 0;

		}

		/// <summary>
		/// needed for copy node
		/// </summary>
		public int HScopeItem
		{
			get{return m_iHScopeItem;}
			set{m_iHScopeItem = value;}
		}

		/// <summary>
		/// needed for copy node
		/// </summary>
		public int ParentHScopeItem
		{
			get{return m_iParentHScopeItem;}
			set{m_iParentHScopeItem = value;}
		}

		/// <summary>
		/// parent of this node
		/// </summary>
		public BaseNode Parent
		{
			get{return m_Parent;}
			set{m_Parent = value;}
		}

		/// <summary>
		/// node has child ?
		/// </summary>
		public bool HasChils
		{
			get{return hasChils;}
			set{hasChils = value;}
		}
		/// <summary>
		/// plugin instance
		/// </summary>
		public ComponentData Snapin
		{
			get{return m_Snapin;}
		}
		/// <summary>
		/// node guid
		/// </summary>
		public Guid Guid
		{
			get{return m_guid;}
			set{m_guid = value;}
		}
		/// <summary>
		/// identify node
		/// </summary>
		public NodeFlag Flag
		{
			get{return m_Flag;}
			set{m_Flag = value;}
		}
		/// <summary>
		/// name to show in console tree
		/// </summary>
		public string DisplayName
		{
			get{return m_sDisplayName;}
			set{m_sDisplayName = value;}
		}
		/// <summary>
		/// is multiselect enbaled ?
		/// </summary>
		public bool MultipleSelection
		{
			get{return multipleSelection;}
			set{multipleSelection = value;}
		}

		public int Cookie
		{
			get{return m_iCookie;}
			set{m_iCookie = value;}
		}

		/// <summary>
		/// Fills only the fields the console requests in the mask. The display-name memory is
		/// allocated with CoTaskMem for the console.
		/// </summary>
		public virtual void GetDisplayInfo(
			 ref SCOPEDATAITEM sdi
			)
		{
			if ( ( sdi.mask & (uint)SCOPEDATAITEM_MASK.DISPLAYNAME ) > 0 )
				sdi.displayname = Marshal.StringToCoTaskMemUni( m_sDisplayName );

			if ( ( sdi.mask & (uint)SCOPEDATAITEM_MASK.STATE ) > 0 )
			
				// must be set to 0, if expandion icon is not displayed
				sdi.nState = (uint)0;

			if ( ( sdi.mask & (uint)SCOPEDATAITEM_MASK.IMAGE ) > 0 )
				sdi.nImage = (int)Snapin.ImageIndexes[m_Flag];

			// The open-image request writes nImage, not nOpenImage, and always uses 1.
			if ( ( sdi.mask & (uint)SCOPEDATAITEM_MASK.OPENIMAGE ) > 0 ) 
				sdi.nImage = 1;
		}
		
		public virtual void GetDisplayInfo(
			ref RESULTDATAITEM ResultDataItem
			)
		{
			// The display-name bit is tested with the scope mask constant against the result
			// item's mask.
			if ( ( ResultDataItem.mask & (uint)SCOPEDATAITEM_MASK.DISPLAYNAME ) > 0 )
				ResultDataItem.str = Marshal.StringToCoTaskMemUni( m_sDisplayName );


			if ( ( ResultDataItem.mask & (uint)RESULTDATAITEM_FLAGS.RDI_IMAGE ) > 0 )
				ResultDataItem.nImage = (int)Snapin.ImageIndexes[m_Flag];

			if ( ( ResultDataItem.mask & (uint)RESULTDATAITEM_FLAGS.RDI_INDEX ) > 0 )
				ResultDataItem.nIndex = 0;


		}

		/// <summary>
		/// An empty string selects the default list view; multiselect is added only for nodes that
		/// set it.
		/// </summary>
		public virtual String GetResultViewType(ref Int32 pViewOptions)
		{
			pViewOptions = 0;
			
			if (multipleSelection)
				pViewOptions = (Int32)(MMC_VIEW_OPTIONS.PT_MULTISELECT );
			return string.Empty;
		}

		/// <summary>
		/// Expand selected node
		/// </summary>
		/// <param name="Cookie"></param>
		public void OnExpand( int Cookie )
		{

			// The node is looked up by cookie for each check. Peers is not part of the else chain
			// that follows, but it is exclusive of the other flags anyway.
			if ( Snapin.FindNode(Cookie).Flag == NodeFlag.Root )
				InsertLevel0();

			if ( Snapin.FindNode(Cookie).Flag == NodeFlag.DocumentSpace )
				InsertLevel1();

			else if ( Snapin.FindNode(Cookie).Flag == NodeFlag.Security )
				InsertSecurityChilds();

			else if ( Snapin.FindNode(Cookie).Flag == NodeFlag.Audit )
				InsertAuditChilds();

			else if ( Snapin.FindNode(Cookie).Flag == NodeFlag.Classification )
				InsertClassificationChilds();
		}

		/// <summary>
		/// Insert child of peers node
		/// </summary>
		private void InsertLevel0()
		{	
			// One store node is created for each peer name, and each can be expanded into its
			// sections.
			foreach(string peerName in GlobalDefinitions.PeerNameArray)
			{
				BaseNode node = new BaseNode(Snapin);
				node.DisplayName = peerName;
				node.Flag = NodeFlag.DocumentSpace;
				node.HasChils = true;
				node.Insert(this);
			}
		}
		
		/// <summary>
		/// insert document space node childs
		/// </summary>
		private void InsertLevel1()
		{
			// Security, Audit, Expiry and Shredder appear only when the edition supports them.
			// Classification and Versions are always added, and Configuration is hidden only in
			// the Personal edition.
			if (Edition.Support(eFeature.Security))
			{
				#region " Security "

				BaseNode node = new BaseNode(Snapin);
				node.DisplayName = RC.MainLayout.Security;
				node.Flag = NodeFlag.Security;
				node.HasChils = true;
				node.Insert(this);

				#endregion
			}

			if (Edition.Support(eFeature.Audit))
			{
				#region " Audit "

				BaseNode auditNode = new BaseNode(Snapin);
				auditNode.DisplayName = RC.MainLayout.Audit;
				auditNode.Flag = NodeFlag.Audit;
				auditNode.HasChils = true;
				auditNode.Insert(this);

				#endregion
			}

			#region " Classification "

			// Always show this (in any edition)
			BaseNode classificationNode = new BaseNode(Snapin);
            classificationNode.DisplayName = RC.MainLayout.Classification;
			classificationNode.Flag = NodeFlag.Classification;
			classificationNode.HasChils = true;
			classificationNode.Insert(this);
			#endregion

			#region " Expired "

			if (Edition.Support(eFeature.ExpireWarnings))
			{
				BaseNode node = new BaseNode(Snapin);
				node.DisplayName = RC.MainLayout.Expired;
				node.Flag = NodeFlag.Expiry;
				node.MultipleSelection = true;
				node.Insert(this);
			}

			#endregion

			#region " Versions "

			BaseNode versionsNode = new BaseNode(Snapin);
			versionsNode.DisplayName = RC.MainLayout.Versions;
			versionsNode.Flag = NodeFlag.Versions;
			versionsNode.MultipleSelection = true;
			versionsNode.Insert(this);

			#endregion

			#region " Shredder "
			// Shredder Node
			if (Edition.Support(eFeature.Shredder))
			{
				BaseNode shredderNode = new BaseNode(Snapin);
				shredderNode.DisplayName = RC.MainLayout.Shredder;
				shredderNode.Flag = NodeFlag.Shredder;
				shredderNode.MultipleSelection = true;
				shredderNode.Insert(this);
			}
			#endregion

			#region " Show configuration if edition is not Personal "

			if (Edition.Get() != eEdition.Personal)
			{
				BaseNode configNode = new BaseNode(Snapin);
				configNode.DisplayName = RC.MainLayout.Configuration;
				configNode.Flag = NodeFlag.Configuration;
				configNode.Insert(this);
			}

			#endregion
		}

		/// <summary>
		/// insert children of security node
		/// </summary>
		private void InsertSecurityChilds()
		{
			BaseNode childNode = new BaseNode(Snapin);
			childNode.DisplayName = RC.MainLayout.Users;
			childNode.Flag = NodeFlag.Users;
			childNode.MultipleSelection = true;
			childNode.Insert(this);

			childNode = new BaseNode(Snapin);
			childNode.DisplayName = RC.MainLayout.Roles;
			childNode.Flag = NodeFlag.Roles;
			childNode.Insert(this);

			childNode = new BaseNode(Snapin);
			childNode.DisplayName = RC.MainLayout.AccessLevels;
			childNode.Flag = NodeFlag.AccessLevels;
			childNode.MultipleSelection = true;
			childNode.Insert(this);
		}
		/// <summary>
		/// insert children of audit node.
		/// </summary>
		private void InsertAuditChilds()
		{
			BaseNode childNode = new BaseNode(Snapin);
			childNode.DisplayName = RC.MainLayout.AuditLog;
			childNode.Flag = NodeFlag.AuditLog;
			childNode.MultipleSelection = true;
			childNode.Insert(this);

			childNode = new BaseNode(Snapin);
			childNode.DisplayName = RC.MainLayout.CollaborationLog;
			childNode.Flag = NodeFlag.CollaborationLog;
			childNode.MultipleSelection = true;
			childNode.Insert(this);

			childNode = new BaseNode(Snapin);
			childNode.DisplayName = RC.MainLayout.ActivityLog;
			childNode.Flag = NodeFlag.ActivityLog;
			childNode.Insert(this);

			childNode = new BaseNode(Snapin);
			childNode.DisplayName = RC.MainLayout.EmailLog;
			childNode.Flag = NodeFlag.EmailLog;
			childNode.Insert(this);
		}
		/// <summary>
		/// insert children of classification node
		/// </summary>
		private void InsertClassificationChilds()
		{
			BaseNode childNode = new BaseNode(Snapin);
			childNode.DisplayName = RC.MainLayout.System;
			childNode.Flag = NodeFlag.SystemClsf;
			childNode.Insert(this);

			childNode = new BaseNode(Snapin);
			childNode.DisplayName = RC.MainLayout.Application;
			childNode.Flag = NodeFlag.ApplicationClsf;
			childNode.MultipleSelection = true;
			childNode.Insert(this);

			childNode = new BaseNode(Snapin);
			childNode.DisplayName = RC.MainLayout.Business;
			childNode.Flag = NodeFlag.BusinessClsf;
			childNode.MultipleSelection = true;
			childNode.Insert(this);

			childNode = new BaseNode(Snapin);
			childNode.DisplayName = RC.MainLayout.Common;
			childNode.Flag = NodeFlag.CommonClsf;
			childNode.Insert(this);
		}

		/// <summary>
		/// console call this for show items in console tree
		/// </summary>
		public void Insert(BaseNode parent)
		{
			// Insert must run on the parent first, because relativeID is taken from the parent's
			// HScopeItem and is 0 until the parent is inserted.
			IConsoleNameSpace2 ns = (IConsoleNameSpace2) Snapin.ConsoleNameSpace;
			
			// Initalize scope data item
			SCOPEDATAITEM scopedataitem = new SCOPEDATAITEM();
			scopedataitem.mask = 
				(uint) (
				SCOPEDATAITEM_MASK.DISPLAYNAME	| 
				SCOPEDATAITEM_MASK.CHILDREN | 
				SCOPEDATAITEM_MASK.PARAM	| 
				SCOPEDATAITEM_MASK.IMAGE	| 
				SCOPEDATAITEM_MASK.OPENIMAGE
				);

			// The parent node needed for deleteing from console tree 
			scopedataitem.relativeID = parent.HScopeItem;
			// The address to a buffer that contains 
			// a null-terminated string that is the name of the item.
			scopedataitem.displayname = (IntPtr) RESULTDATAITEM_FLAGS.LPSTR_TEXTCALLBACK;

			// Cookie of the node that is also used for
			// sendig notifications to plugin
			scopedataitem.lParam = Cookie;
			// The index of the image to use when the item is in the collapsed state.
			scopedataitem.nImage = (int)Snapin.ImageIndexes[m_Flag];
			// The index of the image to use when the item is in the expanded state.
			scopedataitem.nOpenImage = (int)Snapin.ImageIndexes[m_Flag];
			// Zero if the node does not have child items; otherwise, nonzero.
			scopedataitem.cChildren = HasChils ? 1 : 0;
			// The console assigns the ID during InsertItem; it is stored afterwards as this node's
			// handle.
			ns.InsertItem(ref scopedataitem);
			// Save console handle scope item of this node
			HScopeItem = scopedataitem.ID;
			// Save console handle scope item of parent
			ParentHScopeItem = parent.HScopeItem;
			// need for node deleteing
			m_Parent = parent;
		}
	}
}
