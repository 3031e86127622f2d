/*
 * Lists the metadata properties shared by all selected documents, grouped by schema, and writes
 * edits back to every document. FillData keeps only the schemas valid for every document and
 * orders them. It adds one row per property with a value, marking rows with differing values and
 * rows that must stay read-only. Each row's tag holds "schemaID:propID", which Apply and the
 * predefined-values lookup split to find the property. Apply sets changed values on each document,
 * writes their metadata while advancing the parent's progress, then refreshes the shell folder
 * view.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using System.IO;
using System.Security.Principal;

using LansaRel.Core;
using LansaRel.Util;
using static LansaRel.Core.Schema;
using LansaRel.Controls;
using LansaRel.Win32.Shell;
using LansaRel.Win32.Net;
using LansaRel.Rdf;

namespace LansaRel.Explorer
{
	class LansaRelPage : System.Windows.Forms.UserControl, IPropertyPage
	{
		public LansaRelPage(PropertiesForm parent): base()
		{

			try 
			{
				this.parent = parent;

				// This call is required by the Windows.Forms Designer.
				InitializeComponent();

				propListView.PropertyNameText = RC.PropertiesDialog.PropertyName;
				propListView.PropertyValueText = RC.PropertiesDialog.PropertyValue;
                // The value column takes the remaining list width minus a 25-pixel margin.
                propListView.PropertyValueWidth = propListView.Width - propListView.Columns[0].Width - 25;
				propListView.ValueMaxLength = LansaRel.Core.Environment.MaxPropertyValueLength;
				propListView.MultipleValueText = RC.PropertiesDialog.MultipleValues;
				propListView.MultipleDocument = parent.Multiple;
				
			}
			catch
			{
				throw;
			}
		}

		LansaRel.Controls.PropertyListView propListView;
		private PropertiesForm parent;
		/// <summary>
		/// Set by ValueChanged and cleared by Apply; it also sizes GetApplyProgressCount.
		/// </summary>
		private bool Changed=false;
		private bool Filled=false;
		private void InitializeComponent()
		{
			this.propListView = new LansaRel.Controls.PropertyListView();
			this.labelNoItems = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// propListView
			// 
			this.propListView.Font = new System.Drawing.Font("Tahoma", 8F);
			this.propListView.FullRowSelect = true;
			this.propListView.HideSelection = false;
			this.propListView.Location = new System.Drawing.Point(8, 8);
			this.propListView.MultipleValueText = "(multiple values)";
			this.propListView.MultiSelect = false;
			this.propListView.Name = "propListView";
			this.propListView.PropertyNameText = "Property";
			this.propListView.PropertyNameWidth = 140;
			this.propListView.PropertyValueText = "Value";
			this.propListView.PropertyValueWidth = 110;
			this.propListView.Size = new System.Drawing.Size(325, 332);
			this.propListView.TabIndex = 1;
			this.propListView.ValueMaxLength = 32767;
			this.propListView.View = System.Windows.Forms.View.Details;
			this.propListView.Visible = false;
			this.propListView.ValueChanged += new LansaRel.Controls.ChangedEventHandler(propListView_ValueChanged);
			this.propListView.ThisLostFocus += new LansaRel.Controls.LostFocusEventHandler(propListView_ThisLostFocus);
			this.propListView.Enter += new System.EventHandler(this.propListView_Enter);
			// 
			// labelNoItems
			// 
			this.labelNoItems.Location = new System.Drawing.Point(8, 32);
			this.labelNoItems.Name = "labelNoItems";
			this.labelNoItems.Size = new System.Drawing.Size(325, 40);
			this.labelNoItems.TabIndex = 0;
			this.labelNoItems.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			this.labelNoItems.Visible = false;
			// 
			// LansaRelPage
			// 
			this.Controls.Add(this.labelNoItems);
			this.Controls.Add(this.propListView);
			this.Name = "LansaRelPage";
			this.Size = new System.Drawing.Size(344, 360);
			this.ResumeLayout(false);

		}

		private Label labelNoItems;
		public void FillData()
		{

			if(!Filled)
			{
				Filled = true;

				propListView.Hide();

				ArrayList schemas = new ArrayList();
				Hashtable schemasAll = new Hashtable();
				Enumerator schemasEnum;
				ESchema eschema;
				int i = 0;

				Cursor.Current = Cursors.WaitCursor;

				// Holds "schemaID:propID" keys that will be shown read-only. For folders, these
				// are the parent folder's view-by properties, skipping entries with SchemaIdx -1
				// and FILE-schema entries other than FILEExtensionIdx.
				ArrayList folderExcludeSchemaIdx = new ArrayList();
				if( parent.AllAreFolder )
				{
					ArrayList viewByInfo = FoldersInfo.GetViewByInfo( parent.fInfo.Parent );
					foreach(ViewByItem item in viewByInfo)
					{
						if( item.SchemaIdx != -1 )
							if( item.SchemaIdx != parent.ePeer.FILESchemaIdx
								|| item.SchemaIdx == parent.ePeer.FILEExtensionIdx
							  )
							{
								eschema = (ESchema)parent.ePeer.Schemas[item.SchemaIdx];
								folderExcludeSchemaIdx.Add(
									eschema.ID + ":" + 
									((PropSpec)eschema.Properties[item.PropIdx]).ID
									);
							}
					}
				}

				//retrive schema(s) of all documents
				foreach(Document doc in parent.Documents)
				{
					// schemasAll maps each schema name to how many documents list it.
					schemasEnum = doc.Metadata.ValidSchemas;
					while(schemasEnum.MoveNext())
					{
						if(schemasAll.Contains(schemasEnum.Current.ToString()))
							schemasAll[schemasEnum.Current.ToString()]=
								(int)schemasAll[schemasEnum.Current.ToString()]+1;
						else
							schemasAll[schemasEnum.Current.ToString()]=1;
					}
				}

				// Only schemas counted once per document survive: with 3 documents, a schema found
				// in all 3 is kept and one found in 2 is dropped.
				foreach(string key in schemasAll.Keys)
				{
					if((int)schemasAll[key] == parent.Documents.Count)
						schemas.Add(key);
				}

				// Parallel arrays of schemas and sort keys. "File" and unresolved schemas are
				// skipped, so only the first i slots get filled.
				ESchema[] ss = new ESchema[schemas.Count];
				int[] o      = new int[schemas.Count];

				propListView.Items.Clear();
				i=0;
				foreach(string schema in schemas)
				{
					if(schema == "File")
						continue;

					eschema = parent.ePeer.GetESchema(schema);

					if(eschema != null && eschema.Properties != null)
					{
						ss[i] = eschema;
						// EDMS sorts last (300), application schemas before it (200), others by
						// DisplayOrder. With no DisplayOrder the key is 100 plus the
						// already-incremented index, so slot 0 gets 101.
						if(eschema.ID == "EDMS")
							o[i++] = 300;
						else
							if(eschema.Type == eSchemaType.Application)
							o[i++] = 200;
						else	
							o[i++] = eschema.DisplayOrder==-1?(100+i):eschema.DisplayOrder;
					}

				}

				// s is the number of filled slots; with none, the list stays empty and the
				// no-items label shows.
				int s = i;

				if(s != 0)
				{
					try
					{
						// Read-only properties mapped to a common property make that "Common:id"
						// row read-only too.
						if(parent.ePeer.Peer.Schemas.Common.Enable)
						{
							foreach(string key in schemasAll.Keys)
							{
								eschema = parent.ePeer.GetESchema(key);
								if (eschema != null)
								{
									foreach(PropSpec ps in eschema.Properties)
									{
										string myid= parent.ePeer.Peer.Schemas.Common.FindAssignedCommon(eschema.ID,ps.ID);
										if(ps.ID != "" && ps.IsReadonly && myid!=null)
											folderExcludeSchemaIdx.Add("Common:"+myid);
									}
								}
							}

						}
						// Sorts only the first s entries of both arrays, keyed by o.
						Array.Sort(o,ss,0,s);

						i=0;
						for(i=0; i<s; i++)
						{
							string label;
							string value;
							bool addedCategory = false;
							eschema = ss[i];

							// With FullDisplayName, each row label is prefixed with
							// "SchemaLabel:".
							label = eschema.FullDisplayName?eschema.Label + ":":"";

							foreach(PropSpec pSpec in eschema.Properties)
							{
								if( pSpec.ID == "" )
									continue;

								// A property mapped to a common property is left out, and only its
								// common row is shown.
								if(parent.ePeer.Peer.Schemas.Common.Enable && 
									parent.ePeer.Peer.Schemas.Common.FindAssignedCommon(eschema.ID,pSpec.ID) != null)
								{
									//prefer SDC to domain specific property
									continue;
								}

								PropertyListView.Item lvi = new PropertyListView.Item(label + pSpec.Label,"");
								lvi.Tag = eschema.ID + ":" + pSpec.ID;
									
								// Compares every further document case-insensitively ("a" and "A"
								// match). A mismatch sets MultipleValue and stops the scan except
								// for the Common schema. A null value ends the loop, and a null
								// final value hides the row.
								lvi.Value = value = parent.Document0.GetPropertyValue(eschema.ID, pSpec.ID);

								for(int j=1; j<parent.Documents.Count && (value != null); j++)
								{
									if (string.Compare(value = ((Document)parent.Documents[j]).GetPropertyValue(
										eschema.ID, pSpec.ID), lvi.Value, true) != 0)
									{
										lvi.MultipleValue = true;
										if( eschema.ID != "Common" )
											break;
									}
								}

								// when all values are null (even property value has been indexed), we will not display it
								
								if(value != null)
								{
									// Every row is read-only without write permission, or when
									// Document0 is deleted or expired, or in insert-field mode;
									// otherwise the property's own flag decides.
									bool readOnly = !parent.HasPermission(ePermission.Write) || parent.Document0.Deleted != eDelete.NULL || parent.Document0.Expired || parent.ActAsInsertFieldForm ? true : pSpec.IsReadonly;
									// Excluded keys, and application or Common rows in an
									// activity-ID based folder, are also forced read-only.
									if(folderExcludeSchemaIdx.Contains(lvi.Tag)||
										(eschema.Type==eSchemaType.Application||eschema.ID=="Common") && 
										FolderFlag.IsActivityIDBased(parent.fInfo.RootFlag)
										)
									{
										readOnly = true;
									}

									propListView.SetItemData(lvi, (PropertyListView.DataType)pSpec.Type, readOnly, pSpec.IsMandatory);
									if(eschema.ID == "EDMS")
									{
										// Of EDMS properties only AccessLevel is listed, and only
										// when the edition supports it. It becomes a drop-down of
										// level names, with the stored number shown as its name.
										if( pSpec.ID != "AccessLevel" || !Edition.Support(eFeature.UserCategorizedAccessLevel))
											continue;
										
										lvi.ControlType = PropertyListView.ControlType.DropDownList;
										lvi.DataType = PropertyListView.DataType.Text;
										lvi.Values = new ArrayList();
										foreach( AccessLevel aLevel in parent.ePeer.Peer.AccessLevels.Enum() )
											lvi.Values.Add(aLevel.Name);
										lvi.Value = parent.ePeer.Peer.AccessLevels.Get(Convert.ToInt32(value)).Name;
									}

									// Adds the schema header once, before its first shown row, so
									// schemas with no rows get no header.
									if(!addedCategory)
									{
										addedCategory = true;
										propListView.AddCategory(eschema.Label);
									}
									propListView.AddItem(lvi);
								}
							}
						}
					}
					catch(Exception e) { MessageBox2.Show(e.Message, RC.MainLayout.LansaRel, MessageBoxButtons.OK, MessageBoxIcon.Error); }
				}


				if (propListView.Items.Count > 0)
				{
					propListView.AddLine(PropertyListView.RowType.Line, "");
				
					//bind event handler when list is populated because ItemChanged will be triggered whenever was sorted 
					//which leads to GetPredefinedConstraintValues to be called in each sorting action.
					propListView.OnPreDefinedValuesRequired += new LansaRel.Controls.PreDefinedValuesRequired(propListView_OnPreDefinedValuesRequired); 

					propListView.Show();
					propListView.Focus();
				}
				else
				{
					labelNoItems.Text = RC.Messages.NoItemsToView;
					labelNoItems.Show();
				}

				Cursor.Current = Cursors.Default;
			}
		}
		private void propListView_Enter(object sender, System.EventArgs e)
		{
			// Clearing the form's accept and cancel buttons lets the list handle Enter and Esc;
			// ThisLostFocus maps them back to OK and Cancel.
			FindForm().AcceptButton=null;
			FindForm().CancelButton= null;
		}

		private void propListView_ThisLostFocus(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			if(e.KeyChar == '\r')
			{
				parent.buttonOk_Click(this, null);
			}
			else if(e.KeyChar == '\x1b')
			{
				parent.buttonCancel_Click(this, null);
			}
		}

		private void propListView_ValueChanged(object sender, System.EventArgs e)
		{
			parent.Changed = Changed = true;
		}

		public int GetApplyProgressCount() 
		{
			// One step before writing plus one per document, matching Apply's increments: 3
			// documents give 4.
			return Changed ? parent.Documents.Count + 1 : 0;
		}


		private void propListView_OnPreDefinedValuesRequired(object sender)
		{
			LansaRel.Controls.PropertyListView.Item item = sender as LansaRel.Controls.PropertyListView.Item;
			// Values load once per row by querying the distinct values of that property, taking
			// column 1 of each result row.
			if(item.Values == null)
			{
				string k = item.Tag.ToString();
				string[] p = k.Split(':');
				string urn = parent.ePeer.GetESchema(p[0]).Urn;
				item.Values = new ArrayList();

				//k=ns:propname to dig out property value corresponding to urn-based resource id
				//using Schemaless query
				string statement = "Select DISTINCT ?A1 From *  Where  (?X, <{0}:{1}>, ?A1) Using {0} for <{2}>";
				string statementPopulated = string.Format(statement,p[0],p[1],urn);
				RDF rdf = parent.ePeer.Peer.Documents.Search(statementPopulated, null);
				foreach(DataRow row in rdf.DataTable.Rows)
				{
					item.Values.Add(row[1]);
				}
			}
		}

		public bool Apply()
		{
			if(Changed)
			{
				string[] p;
				string value;

				foreach(ListViewItem lvi in propListView.Items)
				{
					LansaRel.Controls.PropertyListView.Item item = lvi.Tag as LansaRel.Controls.PropertyListView.Item;
					if(item.RowType==PropertyListView.RowType.Item)
					{
						string k = item.Tag.ToString();
						p = k.Split(':');
						if(item.Changed)
						{
							if ((value = propListView.GetItemValue(lvi)) == "")
								value = "";

							//convert AccessLevel name to AccessLevel Value automatically
							if(p[0] == "EDMS" &&  p[1] == "AccessLevel")
							{
								// The chosen level name is stored as its number; an unknown name
								// maps to the count of levels minus one.
								AccessLevel level = parent.ePeer.Peer.AccessLevels.Get(value);
								value = level != null ? level.Level.ToString() : (parent.ePeer.Peer.AccessLevels.Enum().Count - 1).ToString();
							}
					
							foreach(Document doc in parent.Documents)
							{
								doc.SetPropertyValue(p[0], p[1], value);
								if(p[0] == "EDMS" &&  p[1] == "AccessLevel") 
									doc.AccessLevel = Convert.ToInt32(value);
							}
						}
					}
				}

				// Advances the parent's progress once before the writes and once per document,
				// then sets it to parent.counts.
				parent.progress++;
				foreach(Document doc in parent.Documents)
				{
					doc.WriteMetadata();
					parent.progress++;
				}
				parent.progress=parent.counts;
				
				propListView.Reset();
				Changed = false;
			
				IntPtr up;
				// Constraint folders get no shell refresh; for folders a PIDL is built from the
				// folder info and freed afterwards.
				if(parent.fInfo.Flag != FolderFlag.Constraint)
				{
					if(parent.AllAreFolder)
					{
						up=ShellFolder.GetPidlFromFolderInfo(parent.fInfo);
						ShellFolder.UPDATE_DIR(up, parent.fInfo, true);
						PIDLManager.Delete(up);
					}
					else
						ShellFolder.UPDATE_DIR(parent.sfFolder.pidlFQ, parent.fInfo, true);
				}
			}
			
			if(Visible)
				propListView.Focus();
			if(parent.ActAsInsertFieldForm)
			{
				// Insert-field mode passes the selected row to the parent as "schema:prop:type",
				// then name and value, on separate lines.
				LansaRel.Controls.PropertyListView.Item item = (LansaRel.Controls.PropertyListView.Item)propListView.SelectedItems[0].Tag;
				if(item.RowType==LansaRel.Controls.PropertyListView.RowType.Item)
					parent.InsertingField = item.Tag.ToString() +  ':' +  
						(int)item.DataType + '\n' + 
						item.Name + '\n' + 
						item.Value;
			}
			return true;
		}
	}
}
