/*
 * Wraps schemas and property specs for display in Windows Forms lists. CurrentSchema pairs a
 * schema with a label and renders as that label. The two ListViewItem subclasses show a spec's
 * label in the first column and a related label in the second. Equality goes by IDs rather than
 * references, and both return a fixed hash so that equal items hash alike.
 */
using LansaRel.Explorer;
using LansaRel.Core;

namespace LansaRel.Admin
{
	class CurrentSchema
	{
		Schema schema;
		string label;
		public CurrentSchema(Schema sSchema, string sLabel)
		{
			schema = sSchema;
			label = sLabel;
		}
		public Schema Schema {get{return schema;}}
		public string Label {get{return label;}}
		/// <summary>
		/// Returning the label makes anything that renders the object as text show the label.
		/// </summary>
		public override string ToString()
		{
			return label;
		}
	}

	class CommonListViewItem : System.Windows.Forms.ListViewItem
	{
		Schema schema;
		Schema.PropSpec spec;
		public Schema Schema {get{return schema;}}
		public Schema.PropSpec Spec {get{return spec;}}
		public CommonListViewItem(Schema schema, Schema.PropSpec spec)
		{
			this.schema = schema;
			this.spec = spec;
			Text = Spec.Label;
			SubItems.Add(schema.Label);
		}

		public override int GetHashCode()
		{
			return 0;
		}
		
		public override bool Equals(object o)
		{
			// Two items are equal only when both the schema ID and the spec ID match.
			return Schema.ID==((CommonListViewItem)o).Schema.ID && Spec.ID==((CommonListViewItem)o).Spec.ID;
		}
	}

	class SchemaListViewItem : System.Windows.Forms.ListViewItem
	{
		Schema.PropSpec spec;
		Schema.PropSpec commonSpec;
		public Schema.PropSpec Spec {get{return spec;}}
		public Schema.PropSpec CommonSpec {
			get{return commonSpec;}
			// Keeps the second column in step with the value: a non-null spec overwrites or adds
			// it, and null removes it if present.
			set{
				commonSpec=value;
				if (commonSpec!=null) 
				{
					if (SubItems.Count>1)
						SubItems[1].Text = commonSpec.Label;
					else
						SubItems.Add(commonSpec.Label);
				}
				else if (SubItems.Count>1)
					SubItems.RemoveAt(1);
			}
		}
		public SchemaListViewItem(Schema.PropSpec spec, Schema.PropSpec commonSpec)
		{
			this.spec = spec;
			this.commonSpec = commonSpec;
			Text = Spec.Label;
			if (commonSpec!=null) SubItems.Add(commonSpec.Label);
		}

		public override int GetHashCode()
		{
			return 0;
		}
		
		public override bool Equals(object o)
		{
			Schema.PropSpec otherCommon = ((SchemaListViewItem)o).CommonSpec;
			// Spec IDs must match, and the common specs must both be null or share an ID; one null
			// against one set is unequal.
			return Spec.ID==((SchemaListViewItem)o).Spec.ID && (CommonSpec==null ? otherCommon==null : otherCommon!=null && CommonSpec.ID==otherCommon.ID);
		}
	}
}
