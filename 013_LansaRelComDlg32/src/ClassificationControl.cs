/*
 * Hosts a property grid where the user views and edits the metadata (classification) of a document
 * inside a folder, grouped into one category per schema. SetPropertyItems records the folder and
 * document, reloads the schema list when the peer changes, and calls UpdatePropertyList.
 * UpdatePropertyList chooses which schemas to show, adds or removes categories, and fills values
 * from several sources: a cache built from the initial RDF, the folder's view-by values, and the
 * stored document. Edits the user made to schemas that leave the view are saved in cachedMetadata,
 * keyed "SchemaId:PropId", so they come back when the schema is shown again. Classification reads
 * the visible editable rows back out as an RDF statement set.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Collections;
using System.Data;
using System.Threading;

using LansaRel.Win32.User;

using LansaRel.Core;
using LansaRel.Rdf;
using LansaRel.Explorer;
using LansaRel.Controls;

namespace LansaRel.ComDlg32 {
	
internal class ClassificationControl : System.Windows.Forms.UserControl {

	private LansaRel.Controls.PropertyListView	listViewProperty;
	private System.ComponentModel.Container components;

	/// <summary>
	/// Peer resolved from the folder's PeerIdx; it is replaced only when SetPropertyItems sees a
	/// different peer index.
	/// </summary>
	private	EPeer				ePeer;
	private	FolderInfo			fInfo;
	/// <summary>
	/// The control owns this PIDL copy and deletes it when a new one arrives.
	/// </summary>
	private IntPtr				docPidl;

	private Hashtable			allSchemaProps;
	/// <summary>
	/// Enabled schemas with at least one property, sorted by RetrieveSchemasProperties; unused
	/// slots stay null, so loops over it stop at the first null.
	/// </summary>
	private LansaRel.Core.Schema[]	allSchemas;

	/// <summary>
	/// Schema ids whose categories were present after the last UpdatePropertyList; used to find
	/// which categories to drop and which are new.
	/// </summary>
	private ArrayList			curVisibleSchemasId;
	/// <summary>
	/// Schemas whose cached values were already applied once, so a later refresh does not overwrite
	/// newer edits with the cache.
	/// </summary>
	private ArrayList			initializedSchemas;

	/// <summary>
	/// View-by entries of the current folder; the previous list is kept during an update to tell
	/// new view-bys from ones already applied.
	/// </summary>
	private ArrayList			viewBysInfo;

	private	string				extension;

	private delegate void DelegateUpdatePropertyList(bool invoked);

	public IButtonControl AcceptButton;
	public IButtonControl CancelButton;

	public string Extension {
		get { 
			return extension; 
		}
		set { 
			extension = value;
			// The cache is rebuilt only when it already exists and there is an initial RDF,
			// because the schema mapped from the extension changes how CurrentFile predicates are
			// resolved.
			if (cachedMetadata != null && initialRDF != null && extension != null && extension.Length > 0) {
				// update cachedMetadata if Extention is modified!
				UpdateCachedMetadata();
			}
			// Before SetPropertyItems has run there is no folder, so the list is not refreshed.
			if (fInfo != null) {
				UpdatePropertyList(false);
			}
		}
	}

	public bool InOpenDialog;
	public bool	hasItems {
		get {
			return listViewProperty.Items.Count > 0;
		}
	}

	public	bool	Filled {
		get {		
			foreach (ListViewItem item in listViewProperty.Items) {
				PropertyListView.Item	itemObject = item.Tag as PropertyListView.Item;
				// Only mandatory item rows are checked; a null or empty value in any of them makes
				// the form incomplete, while category rows are ignored.
				if (itemObject.RowType == PropertyListView.RowType.Item && itemObject.Mandatory) {
					string	val = listViewProperty.GetItemValue(item);
					if (val == null || val == "") return false;
				}
			}
			return true;
		}
	}

	LansaRel.Rdf.RDF	initialRDF;
	LansaRel.Rdf.RDF	classification;
	Hashtable	cachedMetadata;

	public LansaRel.Rdf.RDF Classification {
		get {
			// Built on first read and then returned as is; the setter stores only the initial RDF
			// and leaves this field alone.
			if (classification == null) {
				classification = new LansaRel.Rdf.RDF();

				foreach (ListViewItem item in listViewProperty.Items) {
					PropertyListView.Item	itemObject = item.Tag as PropertyListView.Item;
					// Only editable item rows that carry a "SchemaId:PropId" tag are exported.
					if (itemObject.RowType == PropertyListView.RowType.Item && !itemObject.ReadOnly && itemObject.Tag != null) {
						string	val = listViewProperty.GetItemValue(item);
						if (val != null && val != "") {
							try {
								string[]	temp = itemObject.Tag.ToString().Split(':');
								ESchema		eschema = ePeer.GetESchema(temp[0]);
								LansaRel.Core.Schema.PropSpec	prop = eschema.GetProp(temp[1]);
								// The access level is shown as a name, so it is turned back into
								// its level value; the "current user" label is left out so the
								// default applies.
								if (eschema.ID == "EDMS" && prop.ID == "AccessLevel") {
									// don't add the "(Current User)" text....
									if (val == RC.Labels.CurrentUserAccessLevel) {
										continue;
									}
									val = ePeer.GetAccessLevel(val).ToString();
								}
								classification.SetStatement(0, eschema.Urn + prop.ID, val);
							} catch {}
						}
					}
				}
			}
			return classification;
		}
		set {
			initialRDF = value;
		}
	}

	Hashtable CachedMetadata {
		get {
			if (cachedMetadata == null) {
				UpdateCachedMetadata();
			}
			return cachedMetadata;
		}
	}

	void UpdateCachedMetadata() {
		// Passing the field by ref lets the static helper create the table when it is still null.
		GetFullMappedClassification(ref cachedMetadata, initialRDF, Extension, ePeer.Peer);
	}

	internal static RDF GetFullMappedClassification(ref Hashtable cachedMetadata, RDF initialRDF, string Extension, Peer peer) {
			LansaRel.Rdf.RDF	clsf = new LansaRel.Rdf.RDF();

			// A new cache takes every value; an existing cache only gains CurrentFile-based values
			// it does not already hold.
			bool	constructCache = cachedMetadata == null;
			bool	currentFileBased = false;
			string	key = null;

			if (constructCache) {
				cachedMetadata = new Hashtable();
			}

			// Only the first row is read, and column 0 is skipped; each other column is one
			// predicate.
			if (initialRDF != null && initialRDF.DataTable.Rows.Count > 0) {
				DataRow	row = initialRDF.DataTable.Rows[0];
				// The extension maps to a document class, and that schema's URN replaces the
				// CurrentFile namespace so generic values land on the real class.
				string	schemaId = Extension != null && Extension.Length > 0 ?
								   peer.DocumentsType.Get(Extension) :
								   null;
				for(int i=1; i<row.Table.Columns.Count; i++) {
					if (!row.IsNull(i)) {
						string	predicate = initialRDF.Predicates[i].ToString();
						currentFileBased = predicate.StartsWith("http://www.lansarel.example/schemas/CurrentFile#");
						if (schemaId != null) {
							if (currentFileBased) {
								predicate = predicate.Replace("http://www.lansarel.example/schemas/CurrentFile#", peer.Schemas.Get(schemaId).Urn);
							}
						}

						string	val = row[i].ToString();
						LansaRel.Core.Schema spec = peer.Schemas.GetByUrn(LansaRel.Rdf.Util.GetNamespace(predicate));
						// A value is kept only when its namespace is a known schema, the property
						// exists there, and the value is non-empty.
						if (spec != null && spec.GetProp(LansaRel.Rdf.Util.GetResourceName(predicate)).ID != null && val.Length != 0) {
							key = spec.ID + ":" + LansaRel.Rdf.Util.GetResourceName(predicate);

							if (constructCache || (currentFileBased && !cachedMetadata.Contains(key))) {
								cachedMetadata[key] = val;
								clsf.SetStatement(0, predicate, val);
							}
							// If the property is mapped to a Common property, the value is also
							// cached under "Common:<prop>", but only while Common metadata is
							// enabled.
							string 	commonProp = peer.Schemas.Common.FindAssignedCommon(spec.ID, LansaRel.Rdf.Util.GetResourceName(predicate));
							key = "Common" + ":" + commonProp;
							if (peer.Schemas.Common.Enable) {
								if (commonProp != null && (constructCache || (currentFileBased && !(cachedMetadata.Contains(key))))) {
									cachedMetadata[key] = val;
									clsf.SetStatement(0, predicate, val);
								}
							}
						}
					}
				}
			}
		return clsf;
	}

	public void FitColumnsWidth(int width) {
		// Value column fills the remaining width minus 20, with 120 as the minimum: width 300 with
		// a 100-wide name column gives 180, while width 200 gives 80 and is raised to 120.
		listViewProperty.Columns[1].Width = Math.Max(120, width - listViewProperty.Columns[0].Width - 20);
	}

	public ClassificationControl() {
		// This call is required by the Windows.Forms Designer.
		InitializeComponent();
		
		// Both lists must exist before the first SetPropertyItems, since UpdatePropertyList reads
		// them on every call.
		curVisibleSchemasId = new ArrayList();
		initializedSchemas = new ArrayList();

		listViewProperty.Enter		+= new EventHandler(listViewProperty_Enter);
		listViewProperty.Leave		+= new EventHandler(listViewProperty_Leave);
		listViewProperty.ThisLostFocus	+= new LostFocusEventHandler(listViewProperty_ThisLostFocus);
		listViewProperty.OnPreDefinedValuesRequired += new PreDefinedValuesRequired(listViewProperty_OnPreDefinedValuesRequired);
		
		listViewProperty.Visible = true;
		// load localized text
		listViewProperty.PropertyNameText = RC.Labels.PropertyName;
		listViewProperty.PropertyValueText = RC.Labels.PropertyValue;
		listViewProperty.ValueMaxLength = LansaRel.Core.Environment.MaxPropertyValueLength;
		// Starting widths; FitColumnsWidth resizes the value column later.
		listViewProperty.Columns[0].Width = 100;
		listViewProperty.Columns[1].Width = 120;// the width of 20 characters

	}

	/// <summary>
	/// Clean up any resources being used.
	/// </summary>
	protected override void Dispose( bool disposing ) {
		if( disposing ) {
			if(components != null)  {
				components.Dispose();
			}
		}
		base.Dispose( disposing );
	}

	#region Component Designer generated code
	/// <summary>
	/// Required method for Designer support - do not modify
	/// the contents of this method with the code editor.
	/// </summary>
	void InitializeComponent() {
		this.listViewProperty = new LansaRel.Controls.PropertyListView();
		this.SuspendLayout();
		// 
		// listViewProperty
		//
		this.listViewProperty.Dock = System.Windows.Forms.DockStyle.Fill;
		this.listViewProperty.FullRowSelect = true;
		this.listViewProperty.HideSelection = false;
		this.listViewProperty.Location = new System.Drawing.Point(0, 0);
		this.listViewProperty.MultipleValueText = "(multiple values)";
		this.listViewProperty.MultiSelect = false;
		this.listViewProperty.Name = "listViewProperty";
		this.listViewProperty.PropertyNameText = "Property";
		this.listViewProperty.PropertyNameWidth = 140;
		this.listViewProperty.PropertyValueText = "Value";
		this.listViewProperty.PropertyValueWidth = 45;
		this.listViewProperty.Size = new System.Drawing.Size(224, 400);
		this.listViewProperty.TabIndex = 0;
		this.listViewProperty.ValueMaxLength = 255;
		this.listViewProperty.View = System.Windows.Forms.View.Details;
		// 
		// PropertyControl
		//
		this.Controls.Add(this.listViewProperty);
		this.Name = "PropertyControl";
		this.Size = new System.Drawing.Size(224, 400);

		this.ResumeLayout(false);
	}
	#endregion

	public void RetrieveSchemasProperties() {
		allSchemaProps = new Hashtable();
		// At most 256 qualifying schemas fit; the first curSchema slots are filled and sorted.
		allSchemas = new LansaRel.Core.Schema[256];

		int curSchema = 0;
		foreach (ESchema schema in ePeer.Schemas) {
			if (schema.Enable) {
				ArrayList	props = new ArrayList();

				foreach (LansaRel.Core.Schema.PropSpec propSpec in schema.Properties) {
					props.Add(propSpec);
				}
				if (props.Count > 0) {
					allSchemas[curSchema++] = schema.Schema;
					allSchemaProps[schema.ID] = props;
				}
			}
		}
		{
			int[]	types = new int[curSchema];
			for(int i=0; i<curSchema; i++) {
				// Sort keys: EDMS gets 200, Business schemas 100, others their DisplayOrder. With
				// display orders 10 and 300, the order after sorting is 10, Business, EDMS, 300.
				types[i] = allSchemas[i].ID == "EDMS" ? 200 :
						(allSchemas[i].Type == LansaRel.Core.eSchemaType.Business ? 100 : allSchemas[i].DisplayOrder);
			}
			Array.Sort(types, allSchemas, 0, curSchema);
		}
	}

	public void SetPropertyItems(FolderInfo fInfo, IntPtr docPidl) {
		// Monitor.Exit in finally runs only if Monitor.Enter returned, which this flag records.
		bool	hasntBeenLocked = true;
		try {
			Monitor.Enter(this);
			hasntBeenLocked = false;

			FolderInfo	oldfInfo = this.fInfo;
			// A new peer means different schemas, so the list is rebuilt. Changed values are first
			// saved to the cache under their tags so they survive the rebuild.
			if (this.fInfo == null || this.fInfo.PeerIdx != fInfo.PeerIdx) {
				// recache all...
				ePeer = EPeers.GetPeer(fInfo.PeerIdx);
				RetrieveSchemasProperties();
				// cache for unchanged docPidl *and* changed fInfo
				// save current values
				foreach (ListViewItem item in listViewProperty.Items) {
					PropertyListView.Item	listvItem = item.Tag as PropertyListView.Item;
					if (listvItem.RowType == PropertyListView.RowType.Item && listvItem.Changed) {
						if ((string)listvItem.Tag == "EDMS:AccessLevel") {
							// Access level is cached as its level value, matching what the
							// Classification getter exports.
							CachedMetadata[listvItem.Tag] = ePeer.GetAccessLevel(listViewProperty.GetItemValue(item)).ToString();
						} else {
							CachedMetadata[listvItem.Tag] = listViewProperty.GetItemValue(item);
						}
					}
				}

				initializedSchemas.Clear();
				listViewProperty.ClearItems();
				curVisibleSchemasId.Clear();
			}
			this.fInfo = fInfo;

			// A missing PIDL counts as document id -1, so a switch between "no document" and a
			// document is seen as a change.
			int	oldDocId = this.docPidl == IntPtr.Zero ? -1 : PIDLManager.GetPIDLData(this.docPidl).DocId;
			int	newDocId = docPidl == IntPtr.Zero ? -1 : PIDLManager.GetPIDLData(docPidl).DocId;

			if (this.docPidl != IntPtr.Zero) PIDLManager.Delete(this.docPidl);
			this.docPidl = PIDLManager.Copy(docPidl);

			// The list is redrawn only when the folder object or the document id changed; control
			// changes are marshalled to the UI thread with Invoke.
			if (oldfInfo != fInfo || oldDocId != newDocId) {
				if (InvokeRequired) {
					DelegateUpdatePropertyList delegat = new DelegateUpdatePropertyList(UpdatePropertyList);
					Invoke(delegat,new object[]{true});
				}
				else {
					UpdatePropertyList(false);
				}
			}
		} catch { }
		finally {
			if (!hasntBeenLocked) Monitor.Exit(this);
		}
	}

	private	void	SetValue(string schemaId, string propId, string value, bool readOnly, bool changed) {
		foreach (ListViewItem item in listViewProperty.Items) {
			PropertyListView.Item	itemObject = item.Tag as PropertyListView.Item;
			if (itemObject.RowType == PropertyListView.RowType.Item && itemObject.Tag != null) {
				string[]	split = itemObject.Tag.ToString().Split(':');
				// Only the first row whose tag matches is updated. A null value leaves the text
				// and changed flag alone but still sets read-only.
				if (split[0] == schemaId && split[1] == propId) {
					if (value != null) {
						listViewProperty.SetItemValue(item.Index, value);
						listViewProperty.SetItemChanged(item.Index, changed);
					}
					listViewProperty.SetItemReadOnly(item.Index, readOnly);
					break;
				}
			}
		}
	}

	private	void	ResetValues() {
		foreach (ListViewItem item in listViewProperty.Items) {
			PropertyListView.Item	itemObject = item.Tag as PropertyListView.Item;
			// Rows the user changed keep their values; all other item rows are blanked.
			if (itemObject.RowType == PropertyListView.RowType.Item && !itemObject.Changed) {
				item.SubItems[1].Text = itemObject.Value = "";
			}
		}
	}

	private void UpdatePropertyList(bool invoked) {
		Document	document = null;
		ArrayList	strAllDocClassesDefReal = new ArrayList();
		ArrayList	strAllDocClassesDef = new ArrayList();

		if (docPidl != IntPtr.Zero) {
			try {
				// The document's valid schemas limit which categories appear when a document is
				// selected; a failed lookup leaves the document null.
				document = ePeer.Peer.Documents.Get(PIDLManager.GetPIDLData(docPidl).DocId);

				if (document != null)
					strAllDocClassesDefReal = document.Metadata.ValidSchemas.GetArrayList();
			} catch {}
		}

		ArrayList	oldviewBysInfo = new ArrayList();
		if (viewBysInfo != null) oldviewBysInfo.AddRange(viewBysInfo);
		bool		firstview = viewBysInfo == null;
		string		primaryDocClassId = null;
		viewBysInfo = FoldersInfo.GetViewByAndAppSchema(fInfo, ref primaryDocClassId);

		LansaRel.Core.Schema[]	schemas = allSchemas;
		Hashtable	schemaProps = allSchemaProps;

		// Open dialog or no extension: without a document, Application schemas show, plus the
		// Business schema that is the folder's primary class; with a document, only its valid
		// schemas. EDMS is always added.
		if (InOpenDialog || Extension == null) {
			foreach (LansaRel.Core.Schema curSchema in schemas) {
				if (curSchema == null)
					break;
				bool	show = curSchema.Type == eSchemaType.Application || curSchema.Type == eSchemaType.Business;
				if (document == null) {
					show &= curSchema.Type == eSchemaType.Application || (primaryDocClassId != null && curSchema.Type == eSchemaType.Business && curSchema.ID == primaryDocClassId);
				} else {
					show &= strAllDocClassesDefReal != null && strAllDocClassesDefReal.Contains(curSchema.ID);
				}
				show |= curSchema.ID == "EDMS";
				if (show)
					strAllDocClassesDef.Add(curSchema);
			}
		} else {
			// ADD Common Metadta If neccessary
			primaryDocClassId = ePeer.Peer.DocumentsType.Get(Extension);
			foreach (LansaRel.Core.Schema curSchema in schemas) {
				if (curSchema == null)
					break;
				if (curSchema.Type == eSchemaType.Application || curSchema.ID == "EDMS" || (primaryDocClassId != null && curSchema.Type == eSchemaType.Business && curSchema.ID == primaryDocClassId))
					strAllDocClassesDef.Add(curSchema);
			}

			bool	enable = false;
			// Common stays only if some shown schema has a property assigned to a Common property;
			// otherwise its entry is removed.
			if (ePeer.Peer.Schemas.Common.Enable) {
				foreach (LansaRel.Core.Schema curSchema in strAllDocClassesDef) {
					foreach (string prop in curSchema.EnumProps().GetArrayList()) {
						if (ePeer.Peer.Schemas.Common.FindAssignedCommon(curSchema.ID, prop) != null) {
							enable = true;
							break;
						}
					}
				}
			}
			if (!enable) {
				for (int i=0; i<strAllDocClassesDef.Count; i++) {
					if (((LansaRel.Core.Schema)strAllDocClassesDef[i]).ID == "Common") {
						strAllDocClassesDef.RemoveAt(i);
						break;
					}
				}
			}
		}
		// remeber last selected
		string lastSelectedProp = listViewProperty.SelectedItems.Count > 0 ? (string)((PropertyListView.Item)listViewProperty.SelectedItems[0].Tag).Tag : null;

		listViewProperty.BeginUpdate();
		#region delete

		ArrayList	wasItemsVisible = new ArrayList();
		bool didIndexReset = false;

		// Categories that are no longer wanted are removed. Their changed values go to the cache
		// first, and they are marked uninitialized so the cache is applied again if they return.
		for (int i=0; i<curVisibleSchemasId.Count; i++) {
			int j = 0;
			for (j=0; j<strAllDocClassesDef.Count; j++)
				if (curVisibleSchemasId[i].ToString() == ((LansaRel.Core.Schema)strAllDocClassesDef[j]).ID)
					break;
			if (j == strAllDocClassesDef.Count) {
				// save data to cache
				ArrayList	items = listViewProperty.GetCategoryItems(curVisibleSchemasId[i].ToString());
				foreach (ListViewItem item in items) {
					PropertyListView.Item	listvItem = item.Tag as PropertyListView.Item;
					if (listvItem.RowType == PropertyListView.RowType.Item && listvItem.Changed) {
						CachedMetadata[listvItem.Tag] = listViewProperty.GetItemValue(item);
					}
				}
				initializedSchemas.Remove(curVisibleSchemasId[i].ToString());
				listViewProperty.RemoveCategory(curVisibleSchemasId[i].ToString(), true);
				didIndexReset = true;
			}
		}
		#endregion
		#region view
		// wasItemsVisible collects the schemas that have no category yet; their categories and
		// rows are added fresh below.
		for (int i=0; i<strAllDocClassesDef.Count; i++) {
			int j = 0;
			for (j=0; j<curVisibleSchemasId.Count; j++)
				if (((LansaRel.Core.Schema)strAllDocClassesDef[i]).ID == curVisibleSchemasId[j].ToString())
					break;
			if (j == curVisibleSchemasId.Count) {
				wasItemsVisible.Add(((LansaRel.Core.Schema)strAllDocClassesDef[i]).ID);
				didIndexReset = true;
			}
		}
		if (InOpenDialog) {
			// hacky
			ResetValues();
		}
		ListViewItem	lastSelectedItem = null;
		ArrayList addedItems = new ArrayList();

		for (int i=0; i<strAllDocClassesDef.Count; i++) {
			LansaRel.Core.Schema	curSchema = (LansaRel.Core.Schema)strAllDocClassesDef[i];
			bool hasInserted = ! wasItemsVisible.Contains(curSchema.ID);

			int j = 0;
			foreach (LansaRel.Core.Schema.PropSpec prop in (ArrayList)schemaProps[curSchema.ID]) {
				bool	refreshIfChanged = InOpenDialog;
				string	schemaLabel = curSchema.FullDisplayName ? curSchema.Label + ":" : "";

				PropertyListView.Item	propItem = new PropertyListView.Item(schemaLabel + prop.Label, "");
				propItem.Tag = curSchema.ID + ":" + prop.ID;
				// Read-only if the schema says so, in the open dialog, or if a read-only mapped
				// property already locked this Common row earlier in the loop.
				listViewProperty.SetItemData(propItem, (PropertyListView.DataType)prop.Type, prop.IsReadonly || addedItems.Contains(propItem.Tag) || InOpenDialog, prop.IsMandatory);

				PropertyListView.Item	pLVItemObject = null;
				ListViewItem	pLVItem = listViewProperty.GetItem(propItem.Tag);
				if (pLVItem != null) pLVItemObject = pLVItem.Tag as PropertyListView.Item;

				if (curSchema.ID == "Common" && pLVItem != null) {
					listViewProperty.SetItemReadOnly(pLVItem.Index, propItem.ReadOnly);
				}

				string	mappedCommonProperty = ePeer.Peer.Schemas.Common.FindAssignedCommon(curSchema.ID, prop.ID);
				// A property mapped to Common takes no value of its own here. If it is read-only,
				// the matching Common row is locked, its changed flag cleared, and its id recorded
				// so it is created read-only.
				if (ePeer.Peer.Schemas.Common.Enable && mappedCommonProperty != null) {
					// MIGHT over-write values
					if (prop.IsReadonly) {
						string	realPropId = "Common:" + mappedCommonProperty;
						ListViewItem	realProp = listViewProperty.GetItem(realPropId);
						if (realProp != null) {
							listViewProperty.SetItemReadOnly(realProp.Index, true);
							listViewProperty.SetItemChanged(realProp.Index, false);
						}
						addedItems.Add(realPropId);
					}
				} else {
					// Cached values are applied only the first time a schema is initialized, and
					// never in the open dialog.
					if (!InOpenDialog && CachedMetadata != null && !initializedSchemas.Contains(curSchema.ID) && (string)CachedMetadata[propItem.Tag] != null) {
						propItem.Value = (string)CachedMetadata[propItem.Tag];
						propItem.Changed = true;
						refreshIfChanged = true;
					}

					// For a view-by seen on the previous pass, the row is refreshed only if the
					// user has not edited it.
					if (pLVItemObject != null && !InOpenDialog) {
						foreach (ViewByItem item in oldviewBysInfo) {
							ESchema	slvSchema = (ESchema)ePeer.Schemas[item.SchemaIdx];
							if (curSchema.ID == slvSchema.ID && prop.ID == ((LansaRel.Core.Schema.PropSpec)slvSchema.Properties[item.PropIdx]).ID) {
								refreshIfChanged = !pLVItemObject.Changed;
							}
						}
					}
					// will over-write any old values...
					// if does not contain ViewBys OR equal ViewBys and propItem.Value 
					foreach (ViewByItem item in viewBysInfo) {
						// View-by values overwrite the row always in the open dialog; otherwise
						// only for view-bys that are new since the last pass, and on the first
						// view only when the row is still empty.
						if (InOpenDialog || (!oldviewBysInfo.Contains(item) && (propItem.Value == "" || !firstview))) {
							ESchema	slvSchema = (ESchema)ePeer.Schemas[item.SchemaIdx];
							if (curSchema.ID == slvSchema.ID && prop.ID == ((LansaRel.Core.Schema.PropSpec)slvSchema.Properties[item.PropIdx]).ID) {
								propItem.Value = item.PropValue;
								propItem.Changed = !InOpenDialog;
								refreshIfChanged = true;
							}
						}
					}

					bool	removeProperty = false;
					if (document != null) {
						// A selected document's stored value replaces every earlier source; a
						// missing Common value removes the row.
						propItem.Value = document.GetPropertyValue(curSchema.ID, prop.ID);
						if (propItem.Value == null && curSchema.ID == "Common")
							removeProperty = true;
					} else if (curSchema.ID == "Common"){
						// Common Metadata Only.
						ArrayList	assignedProps = ePeer.Peer.Schemas.Common.GetAssigendProperties(prop.ID);
						// Without a document, a Common property is dropped when no schema is
						// assigned to it, or, once a primary class is known, when none of the
						// shown schemas is assigned.
						if (assignedProps.Count == 0) {
							removeProperty = true;
						}
						// documentsType is a class
						if (primaryDocClassId != null) {
							bool	hasIt = false;
							foreach (LansaRel.Core.Schema aSchema in strAllDocClassesDef) {
								foreach (System.Collections.DictionaryEntry		aProp in assignedProps) {
									if (aProp.Key.ToString() == aSchema.ID) 
										hasIt = true;
								}
							}
							removeProperty = ! hasIt;
						}
					}
					
					
					// only remainer, if has document loaded/pressed F6
					if (removeProperty) {
						// delete property if CommonMetdata has no ON Edit or schema without Lbael/ID
						listViewProperty.RemoveItem(curSchema.ID, curSchema.ID + ":" + prop.ID);
						// remove complete schema?
						if (listViewProperty.GetCategoryItemsCount(curSchema.ID) == 0) {
							listViewProperty.RemoveCategory(curSchema.ID, true);
							strAllDocClassesDef.RemoveAt(i--);
							didIndexReset = true;
						}
					} else {
						if (curSchema.ID == "EDMS") {
							// Of the EDMS properties only AccessLevel is shown, and only when the
							// edition supports the security feature; the rest are skipped without
							// advancing j.
							if (prop.ID != "AccessLevel" || 
								! Edition.Support(eFeature.SecurityEnhancement)) continue;

							propItem.ControlType = PropertyListView.ControlType.DropDownList;
							propItem.DataType = PropertyListView.DataType.Text;
							propItem.Values = new ArrayList();
							foreach (LansaRel.Core.AccessLevel lvl in ePeer.Peer.AccessLevels.Enum()) {
								propItem.Values.Add(lvl.Name);
							}

							// A numeric value is clamped to the highest level index. With 3
							// levels, "7" becomes index 2. A non-numeric value fails the
							// conversion and keeps index 2.
							int maxPos = propItem.Values.Count - 1;
							try {
								// This may also be an AccessLevel name String, if value set by the client...why? 
								// Because of compatibility of WinFS to LansaRel
								maxPos = Math.Min(Convert.ToInt32(propItem.Value), maxPos);
							} catch {}
							if (propItem.Value != null && propItem.Value != "")
								propItem.Value = ePeer.GetAccessLevel(maxPos);
							else if (!InOpenDialog) {
								// An empty level on a new item either shows the "current user"
								// label, which Classification skips, or defaults to level 0 and is
								// marked changed so it is exported.
								if (Options.Get(eOption.NewDocumentInheritMyAccessLevel)) {
									propItem.Value = RC.Labels.CurrentUserAccessLevel;
								} else {
									propItem.Value = ePeer.GetAccessLevel(0);
									propItem.Changed = true;
								}
							}

						}
						
						if (!hasInserted) {
							hasInserted = true;
							// The category is created only on the schema's first shown row, at the
							// position matching the schema's index.
							listViewProperty.AddCategory(curSchema.Label, curSchema.ID, i);
						}
						// Read-only rows are never reported as changed.
						propItem.Changed = propItem.Changed && ! propItem.ReadOnly;

						// New schemas and missing rows are added at position j. Existing rows are
						// updated only when a source above asked for a refresh, so untouched user
						// edits stay.
						if (wasItemsVisible.Contains(curSchema.ID) || listViewProperty.GetItem(curSchema.ID + ":" + prop.ID) == null) {
							listViewProperty.AddItem(propItem, curSchema.ID, j);
						} else if (refreshIfChanged) {
							SetValue(curSchema.ID, prop.ID, 
									 propItem.Value, propItem.ReadOnly, propItem.Changed);
						}
						j++;
					}
				}
			}
			if (!initializedSchemas.Contains(curSchema.ID)) {
				initializedSchemas.Add(curSchema.ID);
			}
		}
		lastSelectedItem = listViewProperty.GetItem(lastSelectedProp);
		#endregion
		// The visible-schema list is rebuilt only when categories were added or removed; a count
		// of -1 means the category is absent.
		if (didIndexReset) {
			curVisibleSchemasId.Clear();

			foreach (LansaRel.Core.Schema curSchema in strAllDocClassesDef) {
				if (listViewProperty.GetCategoryItemsCount(curSchema.ID) != -1)
					curVisibleSchemasId.Add(curSchema.ID);
			}
		}
		listViewProperty.EndUpdate();
		// The previous selection is restored by tag when the row still exists; otherwise a default
		// row is selected if nothing is selected.
		if (lastSelectedItem != null) {
			lastSelectedItem.Selected = true;
			lastSelectedItem.EnsureVisible();
		} else if (listViewProperty.Items.Count > 0 && listViewProperty.SelectedItems.Count == 0) {
			listViewProperty.Items[2].Selected = true;
			listViewProperty.Items[0].EnsureVisible();
		}
		// Sends WM_HSCROLL with zero parameters, which is SB_LINELEFT in Win32.
		LansaRel.Win32.User.API.SendMessage(listViewProperty.Handle, (uint) LansaRel.Win32.User.WM.WM_HSCROLL, IntPtr.Zero, IntPtr.Zero);
	}
	
	private void listViewProperty_OnPreDefinedValuesRequired(object sender) {
		PropertyListView.Item	item = sender as PropertyListView.Item;
		// Choices are loaded once per row: the query lists the distinct values this property has
		// across documents. Column 1 of each result row is the value.
		if (item.Values == null) {
			string[]	temp = item.Tag.ToString().Split(':');
			string		schemaUrn = ePeer.GetESchema(temp[0]).Urn;

			item.Values = new ArrayList();
			string	sql = "Select DISTINCT ?A1 From *  Where  (?X, <{0}:{1}>, ?A1) Using {0} for <{2}>";
			// {0} is the schema id used as the prefix, {1} the property id, {2} the schema URN
			// bound to that prefix.
			string	query = string.Format(sql, temp[0], temp[1], schemaUrn);
			LansaRel.Rdf.RDF	result = ePeer.Peer.Documents.Search(query, null);
			foreach (DataRow row in result.DataTable.Rows) {
				item.Values.Add(row[1]);
			}
		}
	}

	/// <summary>
	/// While the grid has focus the form loses its accept and cancel buttons, so Enter and Escape
	/// reach the in-place editor.
	/// </summary>
	private void listViewProperty_Enter(object sender, System.EventArgs e) {
		// exit the parent form's acceptbutton!
		try {
			this.FindForm().AcceptButton = null;
			this.FindForm().CancelButton = null;
		} catch {}
	}

	private void listViewProperty_ThisLostFocus(object sender, KeyPressEventArgs e) {
		try {
			// Enter or Escape that ends editing is passed on to the stored buttons; a null button
			// raises an exception that is swallowed.
			if (e.KeyChar == (char) Keys.Enter) {
				AcceptButton.PerformClick();
			} else if (e.KeyChar == (char) Keys.Escape) {
				CancelButton.PerformClick();
			}
		} catch {}
	}

	/// <summary>
	/// Gives the form back the buttons stored in AcceptButton and CancelButton when focus leaves
	/// the grid.
	/// </summary>
	private void listViewProperty_Leave(object sender, System.EventArgs e) {
		// let the parent catch it!
		try {
			this.FindForm().AcceptButton = AcceptButton;
			this.FindForm().CancelButton = CancelButton;
		} catch {}
	}
}
}
