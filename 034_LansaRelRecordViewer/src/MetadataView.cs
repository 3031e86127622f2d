/*
 * Presents a StatementCollection as an editable property list and writes edits back into the
 * statements. Assigning StatementCollection or changing CurrentView rebuilds the rows through
 * FillList, which groups them and lets AddMetadataToList pick an editor for each statement type.
 * Each path that goes on to change a statement first raises Changing through CheckChanging; a
 * subscriber that throws stops the action, either by cancelling the in-place edit or by having the
 * error shown through ExceptionWrapper. New and edited properties go through MetadataDlg, whose
 * validation rejects a name already used under UserDefined. Open and Delete update the selected
 * row directly instead of rebuilding the list.
 */
namespace LansaRel.Record.Viewer
{
	using System;
	using System.Collections;
	using System.ComponentModel;
	using System.Drawing;
	using System.Windows.Forms;
	using LansaRel.Controls;
	using LansaRel.Record.Viewer.Dialogs;

	/// <summary>
	/// Shows the statements of a StatementCollection in a PropertyListView, grouped either by
	/// schema or by the first letter of the property id. Only statements under the "UserDefined"
	/// schema can be edited through the dialog or deleted; "LansaRelRecord" statements are edited
	/// only in place in the list.
	/// </summary>
	public class MetadataView : UserControl
	{
		/// <summary>
		/// Takes no arguments and returns nothing, so a subscriber can stop an edit only by
		/// throwing.
		/// </summary>
		public delegate void OnChanging();

        PropertyListView viewWindow;
		StatementCollection statementCollection;
		public StatementCollection StatementCollection
		{
			set
			{
				statementCollection = value;
				// Rebuilds the list and tries to select row index 2; with fewer than three rows
				// nothing is selected. Assigning null leaves the list empty.
				FillList(2);
			}

			get
			{
				return statementCollection;
			}
		}

		public event OnChanging Changing;
		/// <summary>
		/// Runs every subscriber, and any exception passes on to the caller, which is how an edit
		/// is stopped.
		/// </summary>
		void CheckChanging()
		{
			if(Changing != null)
				Changing();
		}

		#region Constructor
		public MetadataView()
		{
			InitializeComponent();

			viewWindow = new PropertyListView();
			viewWindow.Font = new Font("Tahoma", 8);
			viewWindow.FullRowSelect = true;
			viewWindow.HideSelection = false;
			viewWindow.Location = new System.Drawing.Point(8, 8);
			viewWindow.MultiSelect = false;
			viewWindow.Name = "propListView";
			viewWindow.Size = new System.Drawing.Size(325, 332);
            viewWindow.ValueMaxLength = 32767;
			viewWindow.View = View.Details;

			viewWindow.PropertyNameText = RC.Labels.Property;
			viewWindow.PropertyNameWidth = 140;
			viewWindow.PropertyValueText = RC.Labels.Value;
			viewWindow.PropertyValueWidth = 150;

			viewWindow.ValueChanging += new ChangingEventHandler(viewWindow_ValueChanging);
			viewWindow.ValueChanged  += new ChangedEventHandler(viewWindow_ValueChanged);

			viewWindow.KeyDown			+= new KeyEventHandler(viewWindow_KeyDown);


			//Context Menu for Metadata
			viewWindow.ContextMenuStrip     = contextMenuMetadateList;
			// The items are chosen each time the menu opens, so the designer's item list serves
			// only as a pool.
			contextMenuMetadateList.Opening += new CancelEventHandler(contextMenuMetadateList_Opening);
			propertiesMenuItemMetadata.Click        += new EventHandler(openMenuItemMetadate_Click);
			deleteMenuItemMetadata.Click            += new EventHandler(deleteMenuItemMetadate_Click);
			newPropertyMenuItemMetadata.Click       += new EventHandler (newPropertyMenuItemMetadate_Click);

			viewWindow.Dock = DockStyle.Fill;
			Controls.Add(viewWindow);

			propertiesMenuItemMetadata.Text  = RC.ContextMenu.Properties;
			deleteMenuItemMetadata.Text      = RC.ContextMenu.Delete;
			newPropertyMenuItemMetadata.Text = RC.ContextMenu.NewProperty;
		}

		#endregion

		/// <summary>
		/// A UserDefined row gets Delete, a separator and Properties. A row from any other schema
		/// cancels the menu, so nothing shows. With no selection, only New Property is offered.
		/// </summary>
		void contextMenuMetadateList_Opening(object sender, CancelEventArgs e)
		{
			contextMenuMetadateList.Items.Clear();
            if (viewWindow.SelectedItems.Count > 0)
            {
                if (statementCollection["UserDefined", viewWindow.SelectedItems[0].Text] != null)
                {
                    contextMenuMetadateList.Items.AddRange(
                        new ToolStripItem[] { deleteMenuItemMetadata, sep1MenuItemMetadata, propertiesMenuItemMetadata});

                }
                else
                    e.Cancel = true;
            }
            else
                contextMenuMetadateList.Items.Add(newPropertyMenuItemMetadata);
		}

		void newPropertyMenuItemMetadate_Click(object sender, EventArgs e)
		{			
			Create();
		}
		void deleteMenuItemMetadate_Click(object sender, EventArgs e)
		{
			Delete();
		}
		void openMenuItemMetadate_Click(object sender, EventArgs e)
		{			
			Open();
		}
		/// <summary>
		/// An exception from a Changing subscriber cancels the in-place edit instead of reaching
		/// the user.
		/// </summary>
		void viewWindow_ValueChanging(object sender, CancelEventArgs e)
		{
			try
			{
				CheckChanging();
			}
			catch
			{
				e.Cancel = true;
			}
		}
		/// <summary>
		/// The edited text in column 1 is copied back to the statement. The LansaRelRecord schema
		/// is searched before UserDefined.
		/// </summary>
		void viewWindow_ValueChanged(object sender, EventArgs e)
		{
			Statement stm = statementCollection["LansaRelRecord", viewWindow.SelectedItems[0].Text];
			
			if (stm == null)
				stm = statementCollection["UserDefined", viewWindow.SelectedItems[0].Text];

			// Last fallback for other schemas: the first statement in collection order whose
			// PropertyId matches exactly, with case counted.
			if (stm == null)
			{
				foreach(Statement s in statementCollection)
				{
					if(s.PropertyId == viewWindow.SelectedItems[0].Text)
					{
						stm = s;
						break;
					}
				}
			}

			// Column 1 holds the value; if the row matches no statement, the edit is not saved.
			if (stm != null)
				stm.Value = viewWindow.SelectedItems[0].SubItems[1].Text;
		}

		void viewWindow_KeyDown(object sender, KeyEventArgs e)
		{
			// KeyData includes modifier keys, so Shift+Delete or Ctrl+Enter do not match these
			// cases.
			switch(e.KeyData)
			{
				case Keys.Delete:
					Delete();
					break;				
				case Keys.Enter:
					Open();
					break;
			}
		}

		/// <summary>
		/// If a Changing subscriber throws, the catch shows the error and no dialog appears. On OK
		/// the statement is appended and the list rebuilt, selecting row index 2 rather than the
		/// new row.
		/// </summary>
		void Create()
		{
			try
			{
                CheckChanging();
				MetadataDlg dlg = new MetadataDlg();
				dlg.OnValidation += new MetadataDlg.Validation(dlg_OnValidation);
				if(dlg.ShowDialog() == DialogResult.OK)
				{
					statementCollection.Add(dlg.Statement);
					FillList(2);
				}
			}
			catch(Exception exp)
			{
				ExceptionWrapper.ShowExp(exp);
			}
		}

		/// <summary>
		/// A name that exists under LansaRelRecord returns here without a dialog, even if a
		/// UserDefined statement has the same name.
		/// </summary>
		void Open()
		{
			try
			{				
                if(viewWindow.SelectedItems.Count > 0)
				{
					Statement stm = statementCollection["LansaRelRecord", viewWindow.SelectedItems[0].Text];

					if(stm != null)
						return;

					stm = statementCollection["UserDefined", viewWindow.SelectedItems[0].Text];
										
					if(stm != null)
					{
						// Changing is raised only after an editable statement is found and before
						// the dialog opens.
						CheckChanging();
						MetadataDlg dlg = new MetadataDlg();
						dlg.OnValidation += new LansaRel.Record.Viewer.Dialogs.MetadataDlg.Validation(dlg_OnValidation);
						dlg.Statement = stm;
						if(dlg.ShowDialog() == DialogResult.OK)
						{
							// The dialog's values are copied into the existing statement, and then
							// the row's two columns are updated in place instead of rebuilding the
							// list.
							stm.SchemaId	= dlg.Statement.SchemaId;
							stm.PropertyId	= dlg.Statement.PropertyId;
							stm.Value		= dlg.Statement.Value;

							viewWindow.SelectedItems[0].SubItems[0].Text = stm.PropertyId;
							viewWindow.SelectedItems[0].SubItems[1].Text = stm.Value;
						}
					}
				}
			}
			catch(Exception exp)
			{
				ExceptionWrapper.ShowExp(exp);
			}
		}

		/// <summary>
		/// Throwing is how a duplicate is reported. Only the UserDefined schema is checked, so a
		/// name used only under LansaRelRecord passes.
		/// </summary>
		void dlg_OnValidation(string name)
		{
			if(statementCollection["UserDefined", name] != null)
				throw new Exception(LansaRel.Record.RC.Messages.DuplicateProperty);
		}

		/// <summary>
		/// Only UserDefined rows can be deleted. Changing is raised before the confirmation, so if
		/// a subscriber throws, no question is asked. On Yes, the statement and its row are both
		/// removed without a rebuild.
		/// </summary>
		void Delete()
		{
			try
			{
				if(viewWindow.SelectedItems.Count > 0)
				{
					string id = viewWindow.SelectedItems[0].Text;

					Statement stm = statementCollection["UserDefined", id];

					if(stm != null)
					{
						CheckChanging();
						if(DialogResult.Yes == 
							MessageBox.Show(string.Format(RC.Messages.DeleteConfirm, string.Format(RC.Messages.SingleItemConfirmPostfix, id)), RC.MainLayout.RecordViewer, MessageBoxButtons.YesNo, MessageBoxIcon.Question))
						{
							statementCollection.Remove("UserDefined", id);
							viewWindow.SelectedItems[0].Remove();
						}
					}
				}
			}
			catch(Exception exp)
			{
				ExceptionWrapper.ShowExp(exp);
			}
		}
		/// <summary>
		/// Starts as BySchema, the enum's zero value.
		/// </summary>
		ViewBy currentView;
		public ViewBy CurrentView
		{
			get{return currentView;}
			// Rebuilds only when the value really changes, and keeps the selected row's index (or
			// 0) rather than the same statement.
			set{
                    if(currentView != value)
                    {
					    currentView = value;
                        FillList(viewWindow.SelectedItems.Count > 0 ? viewWindow.SelectedItems[0].Index : 0);
                   }
			   }
		}

		/// <summary>
		/// Clears the rows, adds headings and statement rows for the current view, then selects
		/// selectIndex when it is in range.
		/// </summary>
		void FillList(int selectIndex)
		{
			viewWindow.Items.Clear();

			if(statementCollection == null)
				return;

			viewWindow.SuspendLayout();
			viewWindow.ClearItems();

			if(currentView == ViewBy.ByName)
			{
				ArrayList stmL = new ArrayList();
				foreach(Statement stm in statementCollection)
					stmL.Add(stm);

				// Sorts a copy, so the collection's own order is left as it was.
				stmL.Sort(new stmComparer());

				// firstChar holds the upper-cased letter of the last heading and starts as a
				// space, so the first letter always opens a heading. All ids that do not start
				// with a letter share one "Other" heading, added just before the first of them.
				// Sorted "7up", "apple", "Avocado", "beta" give the headings Other, A and B, with
				// both A ids under one A because case is folded.
				char firstChar = ' ';
				char leadChar = ' ';
				bool otherAdded = false;
				foreach(Statement stm in stmL)
				{
					leadChar = stm.PropertyId[0];
					if(!otherAdded && ! Char.IsLetter(leadChar))
					{
						viewWindow.AddCategory("Other");
						otherAdded = true;
					}
	
					else if(Char.IsLetter(leadChar))
					{						
						if(Char.ToUpper(leadChar) != firstChar)
						{
							firstChar = Char.ToUpper(leadChar);
							viewWindow.AddCategory(firstChar.ToString());
						}
					}
                   
					AddMetadataToList(stm);
				}
			}

			else
			{
				// The collection's own order is kept. LansaRelRecord statements come first, and
				// every other schema goes under the user-defined heading.
				viewWindow.Sorting = SortOrder.None;

				viewWindow.AddCategory(RC.MainLayout.LansaRel);



				foreach(Statement stm in statementCollection)
				{
					if(stm.SchemaId == "LansaRelRecord")
						AddMetadataToList(stm);
				}
				

				viewWindow.AddCategory(RC.Labels.UserDefined);


				foreach(Statement stm in statementCollection)
				{
					if(stm.SchemaId != "LansaRelRecord")
						AddMetadataToList(stm);
				}
			}

			viewWindow.ResumeLayout();
			
			// An index past the end, such as 2 in a short list, selects nothing.
			if(selectIndex >= 0 && selectIndex < viewWindow.Items.Count)
				viewWindow.Items[selectIndex].Selected = true;
		}

		/// <summary>
		/// Casts the statement's Type number straight to PropertyListView.DataType and builds the
		/// row with an editor that fits that type.
		/// </summary>
		void AddMetadataToList(Statement stm)
		{
			PropertyListView.Item			li			= null;
			PropertyListView.DataType		type		= PropertyListView.DataType.Text;
			PropertyListView.ControlType	controlType = PropertyListView.ControlType.Edit;
			ArrayList						valueL		= new ArrayList();

			type = (PropertyListView.DataType)stm.Type;

			string	value		= "";

			switch(type)
			{
				case PropertyListView.DataType.DateTime:
					controlType = PropertyListView.ControlType.DateTime;
					// Dates reach the list as a Windows file-time number written as text; a null
					// or empty value gives an empty cell.
					if(stm.Value != null && stm.Value.Length > 0)
						value = DateTime.Parse(stm.Value).ToFileTime().ToString();
					li = new PropertyListView.Item(stm.PropertyId, value, type, controlType, false, false);
					break;

	
				case PropertyListView.DataType.Text:
					controlType = PropertyListView.ControlType.Edit;
					value = stm.Value;
					li = new PropertyListView.Item(stm.PropertyId, value, type, controlType, false, false);
					break;
				
				case PropertyListView.DataType.TrueFalse:
					controlType = PropertyListView.ControlType.DropDownList;
					valueL.Add("True");
					valueL.Add("False");
					value = stm.Value;
					// TrueFalse and YesNo rows use the constructor that takes a list, and their
					// choices appear in a drop-down.
					li = new PropertyListView.Item(stm.PropertyId, value, valueL, type, false, false);
					break;

				case PropertyListView.DataType.Memo:
					value = stm.Value;
					controlType = PropertyListView.ControlType.Edit;
					li = new PropertyListView.Item(stm.PropertyId, value, type, controlType, false, false);
					break;
				
				case PropertyListView.DataType.YesNo:
					controlType = PropertyListView.ControlType.DropDownList;
					// YesNo uses the list's own Yes and No captions, while TrueFalse uses the
					// fixed texts True and False.
					valueL.Add(viewWindow.YesText);
					valueL.Add(viewWindow.NoText);
					value = stm.Value;
					li = new PropertyListView.Item(stm.PropertyId, value, valueL, type, false, false);
					break;

				case PropertyListView.DataType.Number:
                    
					int intValue = 0;
					controlType = PropertyListView.ControlType.Edit;
					
                    // A null or empty number shows as "0", so "" becomes "0" and "42" stays "42".
                    // Text that is not an integer makes Convert.ToInt32 throw, and the exception
                    // goes on to the caller of FillList.
                    if (stm.Value != null && stm.Value.Length > 0)
					    intValue = Convert.ToInt32(stm.Value);

                    
					li = new PropertyListView.Item(stm.PropertyId, intValue.ToString(), type, controlType, false, false);
					break;
			}
			viewWindow.AddItem(li);	
		}

		public ListViewItem SelectedItem
		{
			set
			{
			}

			// Returns the first selected row, or null when nothing is selected.
			get
			{
				if(viewWindow.SelectedItems.Count > 0)
										return viewWindow.SelectedItems[0];

				return null;
			}
		}

		public enum ViewBy
		{
			BySchema  = 0,
			ByName     = 1,
		}

		/// <summary>
		/// String.CompareTo follows the current culture, so the order comes from culture rules
		/// rather than raw character codes.
		/// </summary>
		private class stmComparer : IComparer	
		{
			public int Compare(Object x, Object y)  
			{
				return (((Statement)x).PropertyId.CompareTo(((Statement)y).PropertyId));
			}
		}

		#region Windows Form Designer generated code
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ContextMenuStrip contextMenuMetadateList;
        private System.Windows.Forms.ToolStripMenuItem propertiesMenuItemMetadata;
        private System.Windows.Forms.ToolStripMenuItem deleteMenuItemMetadata;
        private System.Windows.Forms.ToolStripMenuItem newPropertyMenuItemMetadata;
        private System.Windows.Forms.ToolStripSeparator sep1MenuItemMetadata;

        /// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing && ( components != null ) )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            this.contextMenuMetadateList = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.deleteMenuItemMetadata = new System.Windows.Forms.ToolStripMenuItem();
            this.newPropertyMenuItemMetadata = new System.Windows.Forms.ToolStripMenuItem();
            this.sep1MenuItemMetadata = new System.Windows.Forms.ToolStripSeparator();
            this.propertiesMenuItemMetadata = new System.Windows.Forms.ToolStripMenuItem();
            this.contextMenuMetadateList.SuspendLayout();
            this.SuspendLayout();
            // 
            // contextMenuMetadateList
            // 
            this.contextMenuMetadateList.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.deleteMenuItemMetadata,
            this.newPropertyMenuItemMetadata,
            this.sep1MenuItemMetadata,
            this.propertiesMenuItemMetadata});
            this.contextMenuMetadateList.Name = "contextMenuMetadateList";
            this.contextMenuMetadateList.Size = new System.Drawing.Size(153, 98);
            // 
            // deleteMenuItemMetadata
            // 
            this.deleteMenuItemMetadata.Name = "deleteMenuItemMetadata";
            this.deleteMenuItemMetadata.Size = new System.Drawing.Size(152, 22);
            this.deleteMenuItemMetadata.Text = "Delete";
            // 
            // newPropertyMenuItemMetadata
            // 
            this.newPropertyMenuItemMetadata.Name = "newPropertyMenuItemMetadata";
            this.newPropertyMenuItemMetadata.Size = new System.Drawing.Size(152, 22);
            this.newPropertyMenuItemMetadata.Text = "New Property";
            // 
            // sep1MenuItemMetadata
            // 
            this.sep1MenuItemMetadata.Name = "sep1MenuItemMetadata";
            this.sep1MenuItemMetadata.Size = new System.Drawing.Size(149, 6);
            // 
            // propertiesMenuItemMetadata
            // 
            this.propertiesMenuItemMetadata.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold);
            this.propertiesMenuItemMetadata.Name = "propertiesMenuItemMetadata";
            this.propertiesMenuItemMetadata.Size = new System.Drawing.Size(152, 22);
            this.propertiesMenuItemMetadata.Text = "Properties";
            // 
            // MetadataView
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "MetadataView";
            this.contextMenuMetadateList.ResumeLayout(false);
            this.ResumeLayout(false);

		}
		#endregion
		#endregion
	}
}
