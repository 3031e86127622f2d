/*
 * Names one schema property of a peer by three indices and looks up its IDs and labels through
 * EPeers on every read, so the indices must still be valid then.
 */
using LansaRel.Core;
using LansaRel.Events;

namespace LansaRel.Explorer
{
	internal class AttributeItem
	{
		/// <summary>
		/// Indices into the peer list, that peer's Schemas and that schema's Properties, in that
		/// order.
		/// </summary>
		public int PeerIdx, SchemaIdx, PropIdx;
		public eSchemaPropSpecType PropType;

		public string SchemaID
		{
			get
			{
				ESchema s = (ESchema)EPeers.GetPeer(PeerIdx).Schemas[SchemaIdx];
				return s.ID;
			}
		}

		public string PropID
		{
			get
			{
				ESchema s = (ESchema)EPeers.GetPeer(PeerIdx).Schemas[SchemaIdx];
				return ((Schema.PropSpec)s.Properties[PropIdx]).ID;
			}
		}	// PropID

		public AttributeItem() { 
			PeerIdx = SchemaIdx = PropIdx = 0;
			PropType = 0;
		}

		public AttributeItem(int peerIdx, int schemaIdx, int propIdx, eSchemaPropSpecType propType)
		{
			PeerIdx = peerIdx;
			SchemaIdx = schemaIdx;
			PropIdx = propIdx;
			PropType = propType;
		}	// constructor

		/// <summary>
		/// Schema label and property label joined by a colon.
		/// </summary>
		public override string ToString()
		{
			EPeer peer = EPeers.GetPeer(PeerIdx);
			ESchema s = (ESchema)peer.Schemas[SchemaIdx];
			return s.Label + ":" + ((Schema.PropSpec)s.Properties[PropIdx]).Label;
		}

		/// <summary>
		/// Schema ID and property ID joined by a colon.
		/// </summary>
		public string ToString(bool withID)
		{
			ESchema s = (ESchema)EPeers.GetPeer(PeerIdx).Schemas[SchemaIdx];
			return s.ID + ":" + ((Schema.PropSpec)s.Properties[PropIdx]).ID;
		}	// ToString
	}
}
