/*
 * Shows a rule's actions as a title label followed by one LinkLabel per CriteriaItem, stacked by
 * DisplayOrder. Controls[0] is the title and the item behind Controls[k] is criterias[k-1], so
 * each insert or removal updates both collections and shifts the labels below by one row and one
 * tab stop. Clicking a label's link opens a dialog to pick spaces, stores them in the item's Tag
 * and redraws the label; redraws and removals set Changed, which fires Change.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using LansaRel.Rdf;
using LansaRel.Core;

namespace LansaRel.MSOutlook
{
	public class CriteriaControl : System.Windows.Forms.Panel
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		private ArrayList criterias;
		private System.Windows.Forms.Label labelTitle;
		private bool changed;
		private bool raiseChange;

		public delegate void OnChange();
		private event OnChange change;
		public event OnChange Change
		{
			add { change += value; }
			remove { change -= value; }
		}

		/// <summary>
		/// Raises Change only when set to true; setting false never notifies.
		/// </summary>
		public bool Changed
		{
			get  	
			{
				return changed;
			}
			set
			{
				changed = value;
				if(raiseChange)
				{
					if(changed && change != null)
						change();
				}
			}
		}


		public ArrayList Criterias
		{
			get { return criterias; } 
		}

		public bool HasUnAssignedCriteria
		{
			get
			{
				foreach(Criteria.CriteriaItem cItem in criterias)
				{
					// An item needs a value unless its type is None; a null or empty space list
					// counts as unassigned.
					if((cItem.ValueType != Criteria.eCriteriaValueType.None) && 
						((cItem.Tag == null) || ((ArrayList)cItem.Tag).Count == 0)) // Not set yet...
						return true;
				}
				return false;
			}
		}

		public CriteriaControl()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
			criterias = new ArrayList();
			labelTitle.Text = RC.FolderOption.AfterMessageArrive;
			changed = false;
			raiseChange = true;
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

		public void AddCriteria(Criteria.CriteriaItem criteriaItem)
		{
			// (n+1)th Position..
			int insPos = 1;
			// Finds the first label whose item has a larger DisplayOrder, so equal orders go after
			// existing ones. With orders 0 and 2 at controls 1 and 2, adding order 1 stops at
			// insPos 2 and the item goes to criterias[1].
			for(; insPos < this.Controls.Count; insPos++)
			{
				if(((Criteria.CriteriaItem)((this.Controls[insPos] as LinkLabel).Tag)).DisplayOrder > criteriaItem.DisplayOrder)
					break;
			}

			LinkLabel l = new LinkLabel();
			l.Tag = criteriaItem;
			l.Name = "Action" + criteriaItem.Id.ToString();
			l.Size = new System.Drawing.Size(this.Width - 10, 16);
			l.Location = new System.Drawing.Point(4, labelTitle.Bottom + (insPos -1)* l.Height);
			l.AutoSize = true;
			l.TabIndex = insPos;
			l.LinkClicked += new LinkLabelLinkClickedEventHandler(linkLabel_LinkClicked);
			this.Controls.Add(l);
			this.Controls.SetChildIndex(l,insPos);

			// Reset Top and TabOrder of all LinkLabels..
			for(int i = insPos + 1; i < this.Controls.Count; i++)
			{
				this.Controls[i].Top += l.Height;
				this.Controls[i].TabIndex += 1;
			}

			// The list index is one less than the control index because of the title label.
			criterias.Insert(insPos - 1, criteriaItem);
			RefreshLinkLabel(insPos);
			changed = true;
		}

		/// <summary>
		/// Sets the label text to Text with {0} replaced by DispalyValue and links only that value:
		/// Text "x {0}" with value "A" gives "x A" with a link starting at 2, length 1. Text
		/// without {0} gets an empty link area.
		/// </summary>
		private void RefreshLinkLabel(int index)
		{
			LinkLabel l = this.Controls[index] as LinkLabel;
			Criteria.CriteriaItem cItem = (Criteria.CriteriaItem)(l.Tag);
			string prefix = "";
			if(index > 1)
			{
				LinkLabel lprev = this.Controls[index - 1] as LinkLabel;
				Criteria.CriteriaItem cItemPrev = (Criteria.CriteriaItem)(lprev.Tag);
			}
			int pos = cItem.Text.IndexOf("{0}");
			string s = cItem.DispalyValue;
			l.Text = prefix + string.Format(cItem.Text, s);
			if(pos != -1)
			{
				// Link the string that user selects from selection form...
				l.LinkArea = new System.Windows.Forms.LinkArea(pos + prefix.Length, s.Length);
			}
			else
			{	
				l.LinkArea = new System.Windows.Forms.LinkArea(0,0);
			}
			Changed = true;
		}

		public void RemoveCriteria(Criteria.CriteriaItem criteriaItem)
		{
			LinkLabel l = null;
			int index = 1;
			for(; index < this.Controls.Count; index++)
			{
				if(this.Controls[index] is LinkLabel)
				{
					l = (LinkLabel)this.Controls[index];
					Criteria.CriteriaItem cItem = (Criteria.CriteriaItem)l.Tag;
					// Matches by Id, not by reference; if none matches, index ends at
					// Controls.Count and nothing is removed.
					if(cItem.Id == criteriaItem.Id)
						break;
				}
			}
			if(index < this.Controls.Count)
			{
				criterias.RemoveAt(index - 1); // Except First label...
				this.Controls.RemoveAt(index);
				for(int i = index; i < this.Controls.Count; i++)
				{
					// Each later label moves up by its own height, undoing the shift AddCriteria
					// made.
					this.Controls[i].Top -= this.Controls[i].Height;
					this.Controls[i].TabIndex -= 1;
				}
				
				Changed = true;
			}
		}

		/// <summary>
		/// Removes every label and re-adds the title so Controls[0] stays the title; it does not
		/// set Changed.
		/// </summary>
		public void Clear()
		{
			criterias.Clear();
			this.Controls.Clear();
			this.Controls.Add(labelTitle);
		}
	
		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.labelTitle = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// labelTitle
			// 
			this.labelTitle.Location = new System.Drawing.Point(4, 2);
			this.labelTitle.Name = "labelTitle";
			this.labelTitle.Size = new System.Drawing.Size(300, 16);
			this.labelTitle.TabIndex = 0;
			this.labelTitle.Text = "Apply this rule after the message arrives";
			// 
			// CriteriaControl
			// 
			this.AutoScroll = true;
			this.BackColor = System.Drawing.SystemColors.Window;
			this.Controls.AddRange(new System.Windows.Forms.Control[] {this.labelTitle});
			this.Size = new System.Drawing.Size(400, 128);
			this.ResumeLayout(false);

		}
		#endregion
		private void linkLabel_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			LinkLabel l = sender as LinkLabel;
			Criteria.CriteriaItem clicked = (Criteria.CriteriaItem)l.Tag;
			Form frm = null;
			// Only LansaRel-typed items open a dialog; clicks on others are ignored.
			switch(clicked.ValueType)
			{
				case Criteria.eCriteriaValueType.LansaRel:
					frm = new ClassificationDialog((ArrayList)clicked.Tag, (eActions)clicked.Id);
					break;
				default:return;
			}
			if(frm.ShowDialog() == DialogResult.OK) 
			{ 
				// Assigning Tag rebuilds Value from the chosen spaces before the label is redrawn.
				clicked.Tag = ((ClassificationDialog)frm).Spaces;
				RefreshLinkLabel(this.Controls.IndexOf(l));
			}
		}
	}
}
