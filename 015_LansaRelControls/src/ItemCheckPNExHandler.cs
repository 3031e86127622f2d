/*
 * Declares a callback that receives only the item-check event arguments, with no sender.
 */
namespace LansaRel.Controls {
	#region Delegations
	public delegate void ItemCheckPNExHandler(CheckedListBoxPNEx.ItemCheckExEventArgs e);
	#endregion
}
