/*
 * A TreeView that sizes itself to its visible rows so that its parent, not the tree, does the
 * scrolling. The height is recomputed from the visible-node count on Initialize and after a
 * collapse, and grown by the number of direct children before an expand. Each new height goes to
 * the parent's SetControlSize. On selection, the parent's scroll position is moved by whole rows
 * to bring the node into view. Parent must be a ScrollableUserControl, and AfterSelect also casts
 * it to UserControl.
 */
using LansaRel.Win32;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;

namespace LansaRel.Record.Viewer
{
    class AutoSizableTreeView : TreeView
    {
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Extra pixels added on top of the rows in each full recompute.
        /// </summary>
        private int BaseHeight = 5;

        /// <summary>
        /// Walks NextVisibleNode from the first root, giving 0 for an empty tree; a root expanded
        /// to two children counts 3.
        /// </summary>
        private int VisibleItemsCount
        {
            get
            {
                int count = 0;

                if (this.Nodes.Count > 0)
                {
                    TreeNode node = this.Nodes[0];
                    count = 1;
                    while ((node = node.NextVisibleNode) != null)
                        count++;
                }

                return count;
            }
        }

        public AutoSizableTreeView() : base()
        {
            this.InitializeComponent();

            // The tree never scrolls itself; the parent's autoscroll is what lets the user reach
            // its rows.
            this.Scrollable = false;
            this.HideSelection = false;
            this.BorderStyle = System.Windows.Forms.BorderStyle.None;

            // attach the methods that should be triggered by events
            this.BeforeExpand +=
                new System.Windows.Forms.TreeViewCancelEventHandler(
                   this.AutoSizableTreeView_BeforeExpand);
            this.AfterCollapse += 
                new System.Windows.Forms.TreeViewEventHandler(
                   this.AutoSizableTreeView_AfterCollapse);

            this.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.AutoSizableTreeView_AfterSelect);
                
        }

        private void AutoSizableTreeView_AfterSelect(object sender, TreeViewEventArgs e)
        {
            Rectangle nodeClientRectangle = e.Node.Bounds;

            // Top moves with the parent's scroll offset, so this is the node's bottom in the
            // parent's visible area.
            int nodeOffsetFromView = nodeClientRectangle.Bottom + this.Top;
            UserControl parentCtl = (UserControl)this.Parent;

            int parentHeight = this.Parent.ClientRectangle.Height;


            if (nodeOffsetFromView > parentHeight)
            {
                // AutoScrollPosition reads back negative, hence the negation. An overflow of 30
                // with ItemHeight 16 scrolls down (30/16+1)*16 = 32.
                parentCtl.AutoScrollPosition = new Point(parentCtl.AutoScrollPosition.X, (parentCtl.AutoScrollPosition.Y * -1) + (((nodeOffsetFromView - parentHeight) / this.ItemHeight + 1) * this.ItemHeight));
            }

            if (nodeOffsetFromView < this.ItemHeight)
            {
                parentCtl.AutoScrollPosition = new Point(parentCtl.AutoScrollPosition.X, parentCtl.AutoScrollPosition.Y * -1 - ((this.ItemHeight - nodeOffsetFromView) / this.ItemHeight + 1) * this.ItemHeight);

            }

        }

        private void AutoSizableTreeView_AfterCollapse
            (object sender, TreeViewEventArgs e)
        {
            this.SetHeight(BaseHeight + this.VisibleItemsCount * this.ItemHeight);
            // Also collapses descendants, so a later expand shows only direct children, matching
            // BeforeExpand's count.
            e.Node.Collapse(false);
        }

        private void AutoSizableTreeView_BeforeExpand
            (object sender, TreeViewCancelEventArgs e)
        {
            // Four children with ItemHeight 16 add 64 pixels.
            this.SetHeight(this.Height + e.Node.GetNodeCount(false) * 
                this.ItemHeight);
        }

        private void SetHeight(int height)
        {
            ((ScrollableUserControl)this.Parent).SetControlSize(this, height);
        }

       

        public void Initialize()
        {
            this.SetHeight(BaseHeight + this.VisibleItemsCount * this.ItemHeight);

        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
                components.Dispose();
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }

    }

}
