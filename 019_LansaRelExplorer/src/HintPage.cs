/*
 * Shows a property page with a check-box tree of schemas and their properties, and saves the
 * checked properties as hint items for one peer. Without a parent form the page uses peer 0 and
 * fills the tree at once; with a parent it takes the parent's peer and waits for FillData.
 * AddSchema builds each schema node from the stored hint items, the AfterCheck handler keeps
 * parent and child marks in step, and Apply writes the checked children back through
 * HintItems.Init, Add and Flush.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using LansaRel.Win32;
using LansaRel.Win32.User;

namespace LansaRel.Explorer
{
	/// <summary>
	/// Summary description for HintPage.
	/// </summary>
	public class HintPage: System.Windows.Forms.UserControl, IPropertyPage
	{
		/// <summary>
		/// State images of the tree's nodes.
		/// </summary>
		private enum eNODESTATETYPE
		{
			/// <summary>
			/// Values are state-image indices; SetNodeState shifts them left 12 bits into the
			/// item's state-image field, so partchecked (3) becomes 0x3000.
			/// </summary>
			@unchecked = 1,
			@checked = 2,
			partchecked = 3
		}

		private System.Windows.Forms.TreeView treeViewHint;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ImageList stateImageList;
		private System.Windows.Forms.Label labelShowHint;

		/// <summary>
		/// First Name node of the File schema; AddSchema grays and checks it, and the AfterCheck
		/// handler checks it again whenever it or its schema node is clicked.
		/// </summary>
		private TreeNode osName = null;
		private EPeer ePeer;
		private PropertiesForm parent;
		private bool Filled = false;
		private bool changed = false;
		/// <summary>
		/// Only setting true notifies anyone: the parent form if there is one, else
		/// Utility.ApplyChanged on this control's handle.
		/// </summary>
		private bool Changed
		{
			get { return changed; }
			set 
			{ 
				changed = value;
				if(changed)
				{
					if(parent!=null)
						parent.Changed = true;
					else
						Utility.ApplyChanged(this.Handle);
				}
			}
		}

		public HintPage()
		{
			Initialize();
			ePeer = EPeers.GetPeer(0);
			FillData();
		}

		/// <summary>
		/// Unlike the parameterless constructor, this one does not fill the tree, so FillData must
		/// be called later.
		/// </summary>
		public HintPage(PropertiesForm parent)
		{
			this.parent = parent;
			ePeer = parent.ePeer;
			Initialize();
		}

		private void Initialize()
		{
			InitializeComponent();
			labelShowHint.Text = RC.HintDialog.ShowHint;
			// wParam 2 selects the state image list, so the tree draws its check marks from
			// stateImageList, including the part-checked image.
			API.SendMessage(treeViewHint.Handle, (int)TVM.TVM_SETIMAGELIST, 2, stateImageList.Handle.ToInt32());
		}

		public void FillData()
		{
			// Filled makes repeated calls do nothing. Schemas are added in the order File, EDMS,
			// then Business, then Application.
			if(!Filled)
			{
				Filled = true;
				ESchema fileSchema = (ESchema)ePeer.Schemas[ePeer.FILESchemaIdx];
				ESchema edmsSchema = (ESchema)ePeer.Schemas[ePeer.EDMSSchemaIdx];

				AddSchema(fileSchema);
				AddSchema(edmsSchema);

				foreach(ESchema s in ePeer.Schemas)
					if(s.Type == LansaRel.Core.eSchemaType.Business)
						AddSchema(s);

				foreach(ESchema s in ePeer.Schemas)
					if(s.Type == LansaRel.Core.eSchemaType.Application)
						AddSchema(s);

				if(treeViewHint.Nodes.Count > 0)
					treeViewHint.SelectedNode = treeViewHint.Nodes[0];

				treeViewHint.Focus();
			}
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Designer생성 코드
		/// <summary> 
		/// 디자이너 지원에 필요한 메소드입니다. 
		/// 이 메소드의 내용을 코드 편집기로 수정하지 마십시오.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(HintPage));
			this.treeViewHint = new System.Windows.Forms.TreeView();
			this.stateImageList = new System.Windows.Forms.ImageList(this.components);
			this.labelShowHint = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// treeViewHint
			// 
			this.treeViewHint.CheckBoxes = true;
			this.treeViewHint.ImageIndex = -1;
			this.treeViewHint.Location = new System.Drawing.Point(8, 30);
			this.treeViewHint.Name = "treeViewHint";
			this.treeViewHint.SelectedImageIndex = -1;
			this.treeViewHint.Size = new System.Drawing.Size(325, 308);
			this.treeViewHint.TabIndex = 1;
			this.treeViewHint.AfterCheck += new System.Windows.Forms.TreeViewEventHandler(this.treeViewHint_AfterCheck);
			// 
			// stateImageList
			// 
			this.stateImageList.ImageSize = new System.Drawing.Size(13, 13);
			this.stateImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("stateImageList.ImageStream")));
			this.stateImageList.TransparentColor = System.Drawing.Color.White;
			// 
			// labelShowHint
			// 
			this.labelShowHint.Location = new System.Drawing.Point(8, 12);
			this.labelShowHint.Name = "labelShowHint";
			this.labelShowHint.Size = new System.Drawing.Size(328, 13);
			this.labelShowHint.TabIndex = 0;
			this.labelShowHint.Text = "labelShowHint";
			// 
			// HintPage
			// 
			this.Controls.Add(this.labelShowHint);
			this.Controls.Add(this.treeViewHint);
			this.Name = "HintPage";
			this.Size = new System.Drawing.Size(344, 352);
			this.ResumeLayout(false);

		}
		#endregion

		#region Methods...
		private void SetNodeState(IntPtr handle, int stateImageIndex)
		{
			TVITEM item = new TVITEM();
			item.mask = 0x0018; // TVIF_STATE | TVIF_HANDLE
			item.state = stateImageIndex;
			item.state = item.state << 12;
			item.stateMask = 0xF000; // get all state bits
			item.hItem = handle;
			item.pszText = 	IntPtr.Zero;
			item.cchTextMax = 0;
			item.iImage = 0;
			item.iSelectedImage = 0;
			item.cChildren = 0;
			item.lParam = IntPtr.Zero;

			API.SendMessage(treeViewHint.Handle, TVM.TVM_SETITEM, 0, ref item);
		}

		/// <summary>
		/// Properties with a blank ID and label are skipped, and a schema with no remaining
		/// properties is not added. A schema node is checked when all its children are checked and
		/// gets the part-checked image when only some are.
		/// </summary>
		private void AddSchema(ESchema eSchema)
		{
			int childCount = 0;
			TreeNode schemaNode = new TreeNode(eSchema.Label);
			schemaNode.Tag = eSchema.ID;

			TreeNode node;
			foreach(LansaRel.Core.Schema.PropSpec prop in eSchema.Properties)
			{
				if(prop.ID.Trim() == "" && prop.Label.Trim() == "")
					continue;

				if(eSchema.ID == "File" && prop.ID == "Extension")
					node = schemaNode.Nodes.Add(RC.ContextMenu.Type);
				else
					node = schemaNode.Nodes.Add(prop.Label);
				node.Tag = prop.ID;

				if(osName == null && eSchema.ID == "File" && prop.ID == "Name")
				{
					osName = node;
					osName.ForeColor = Color.Gray;
				}

				if(HintItems.Contains(parent != null ? parent.fInfo.PeerIdx : 0, eSchema.ID, prop.ID) || node == osName)
				{
					node.Checked = true;
					childCount++;
				}
			}

			if(schemaNode.Nodes.Count > 0)
			{
				treeViewHint.Nodes.Add(schemaNode);		
				if(childCount > 0)
				{
					if(childCount == schemaNode.Nodes.Count)
						schemaNode.Checked = true;
					else
					{
						SetNodeState(schemaNode.Handle, (int)eNODESTATETYPE.partchecked);
					}
				}
			}
		}
		#endregion

		private void treeViewHint_AfterCheck(object sender, System.Windows.Forms.TreeViewEventArgs e)
		{
			// Checks set from code arrive with action Unknown and are ignored here, so the
			// assignments below do not re-enter this handler.
			if(e.Action == TreeViewAction.Unknown) return;

			TreeNode node = e.Node;
			
			if(node.Parent == null)
			{
				if(node == osName.Parent)  // Rdf Node
				{
					osName.Checked = true;
					int childCount = 0;
					foreach(TreeNode n in node.Nodes)
					{
						if(n.Checked)
							childCount++;
					}

					// If only the Name child was checked, everything is checked and the image is
					// 3-1=2; otherwise the other children are cleared and the image is 3. The loop
					// starts at 1, so the first child is not touched.
					bool check = false;
					if(childCount == 1)
						check = true;

					node.Checked = check;
					SetNodeState(node.Handle, (int)eNODESTATETYPE.partchecked-(check?1:0));
					for(int i=1; i<node.Nodes.Count; i++)
						node.Nodes[i].Checked = check;
				}
				else
				{
					foreach(TreeNode n in node.Nodes)
						n.Checked = node.Checked;
				}
			}
			else
			{
				if(node == osName)
					osName.Checked = true;

				int childCount = 0;
				foreach(TreeNode n in node.Parent.Nodes)
				{
					if(n.Checked)
						childCount++;
				}

				if(childCount == 0)
					node.Parent.Checked = false;
				else if(childCount == node.Parent.Nodes.Count)
					node.Parent.Checked = true;
				else
				{
					// Checked is set first so that the part-checked image set next is the one left
					// showing.
					node.Parent.Checked = false;
					SetNodeState(node.Parent.Handle, (int)eNODESTATETYPE.partchecked);
				}
			}

			Changed = true;
		}

		#region IPropertyPage 멤버

		public bool OnApply()
		{
			return Apply();
		}

		public int GetApplyProgressCount()
		{
			return 0;
		}

		public bool Apply()
		{
			// Only checked children under top-level nodes that read as checked are written, using
			// peer 0 without a parent form. Changed is then reset and true returned even if
			// nothing was saved.
			if(Changed)
			{
				int peerIdx = parent != null ? parent.fInfo.PeerIdx : 0;
				HintItems.Init(peerIdx);
				string schemaId;
				foreach(TreeNode node in treeViewHint.Nodes)
				{
					if(node.Checked)
					{
						schemaId = node.Tag.ToString();
						foreach(TreeNode child in node.Nodes)
						{
							if(child.Checked)
								HintItems.Add(peerIdx, schemaId, child.Tag.ToString());
						}
					}
				}

				HintItems.Flush(peerIdx);
			}
			Changed = false;
			return true;
		}

		#endregion
	}
}
