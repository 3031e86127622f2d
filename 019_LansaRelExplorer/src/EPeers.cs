using System;
using System.ComponentModel;
using LansaRel.Core;
using LansaRel.Controls;

namespace LansaRel.Explorer
{
	public struct ViewByItem
	{
		public int SchemaIdx;
		public int PropIdx;
		public string PropValue;
		public ViewByItem(int schemaIdx, int propIdx)
		{
			SchemaIdx = schemaIdx;
			PropIdx = propIdx;
			PropValue = "";
		}
		public ViewByItem(int schemaIdx, int propIdx, string propValue)
		{
			SchemaIdx = schemaIdx;
			PropIdx = propIdx;
			PropValue = propValue;
		}
	}

	public struct SchemaUpdateInfo
	{
		public enum UpdateType{Add, Remove, Update};
		public string PeerDisplayName;
		public string SchemaID;
		public UpdateType Type;
		public SchemaUpdateInfo(string peerDisplayName, string schemaID, UpdateType type)
		{
			PeerDisplayName = peerDisplayName;
			SchemaID = schemaID;
			Type = type;
		}
	}

	/// <summary>
	/// ESchema.
	/// </summary>
	public class ESchema
	{
		private bool viewbyOrderValid;
		private int[] propertiesViewbyOrder;

		public Schema Schema;
		public EPeer ePeer;

		public int [] PropertiesViewbyOrder
		{
			get
			{
				if(!viewbyOrderValid)
					SetPropertiesViewbyOrder();
				return propertiesViewbyOrder;
			}
		}
		public System.Collections.ArrayList Properties;
		public int Index;
		public string ID;
		public string Label;
		public eSchemaType Type;
		public int ViewByOrder;
		public int DisplayOrder;
		public string Urn;
		public string Description;
		public bool Enable;
		public bool FullDisplayName;

		public ESchema(EPeer ePeer, Schema schema, int index)
		{
			Schema = schema;
			this.ePeer = ePeer;
			Properties = new System.Collections.ArrayList();
			// Fixed size of 100 caps how many view-by entries this schema can hold.
			propertiesViewbyOrder = new int[100];
			Index = index;

			ID = schema.ID;
			Label = schema.Label;
			Type = schema.Type;
			Description = schema.Description;
			Urn = schema.Urn;
			ViewByOrder = schema.ViewByOrder;
			DisplayOrder = schema.DisplayOrder;
			Enable = schema.Enable;
			FullDisplayName = schema.FullDisplayName;
			Enumerator enProps = schema.EnumProps();
			while(enProps.MoveNext())
				Properties.Add(schema.GetProp(enProps.Current.ToString()));

			int count = Properties.Count;
			Schema.PropSpec [] props = new Schema.PropSpec[count];
			int [] orders = new int[count];
			int x = 0;
			foreach(Schema.PropSpec spec in Properties)
			{
				props[x] = spec;
				// Fields with no display order are given 100 + position, so they sort after
				// ordered fields in their original order, e.g. the third unordered field gets 103.
				orders[x++] = spec.DisplayOrder == -1 ? 100 + x : spec.DisplayOrder;
			}
			// Sorts the fields by their keys in place, so Properties ends up in display order.
			Array.Sort(orders, props);

			Properties.Clear();
			for(x = 0; x < count; x++)
				Properties.Add(props[x]);
			// Computed after sorting because the stored indices refer to positions in the sorted
			// Properties list.
			SetPropertiesViewbyOrder();
		}

		public void RefreshPropertiesViewbyOrder()
		{
			// Recomputed lazily when PropertiesViewbyOrder is next read.
			viewbyOrderValid = false;
		}

		/// <summary>
		/// Fills propertiesViewbyOrder with Properties indices sorted by ViewByOrder, padding
		/// unused slots with -1.
		/// </summary>
		private void SetPropertiesViewbyOrder()
		{
			int [] viewby = new int[100];
			int [] viewbyIdx = new int[100];
			int x = 0;
			int k = 0;
			int i;
			for(i = 0; i < 100; i++)
				propertiesViewbyOrder[i] = -1;
			for(i = 0; i < 100; i++)
			{
				// Unused slots get int.MaxValue, so after the sort they fall behind the k real
				// entries.
				viewby[i] = viewbyIdx[i] = int.MaxValue;
			}
			foreach(Schema.PropSpec spec in Properties)
			{
				if(spec.ViewByOrder != -1)
				{
					// Skips a field that is mapped to an enabled common schema, so it does not
					// show as its own grouping.
					if(!ePeer.Peer.Schemas.Common.Enable || ePeer.Peer.Schemas.Common.FindAssignedCommon(Schema.ID, spec.ID) == null)
					{
						viewby[k] = spec.ViewByOrder;
						viewbyIdx[k++] = x;
					}
				}
				x++;
			}

			// Ties in ViewByOrder may come out in any order, since Array.Sort is not stable.
			Array.Sort(viewby, viewbyIdx);
			for(i = 0; i < k; i++)
				propertiesViewbyOrder[i] = viewbyIdx[i];

			viewbyOrderValid = true;
		}

		public int GetPropIdx(string propId)
		{
			int x = 0;
			foreach(Schema.PropSpec spec in Properties)
			{
				// IDs match without regard to case; the first match wins and -1 means not found.
				if(string.Compare(spec.ID, propId, true) == 0)
					return x;
				x++;
			}
			return -1;
		}
		public Schema.PropSpec GetProp(string propId)
		{
			Schema.PropSpec retVal = null;
			foreach(Schema.PropSpec spec in Properties)
			{
				if(string.Compare(spec.ID, propId, true) == 0)
				{
					retVal = spec;
					break;
				}
			}
			return retVal;
		}

		/// <summary>
		/// Labels match without regard to case; the first match wins and -1 means not found.
		/// </summary>
		public int GetPropIdxByLabel(string label)
		{
			int x = 0;
			foreach(Schema.PropSpec spec in Properties)
			{
				if(string.Compare(spec.Label, label, true) == 0)
					return x;
				x++;
			}
			return -1;
		}
	}
}
