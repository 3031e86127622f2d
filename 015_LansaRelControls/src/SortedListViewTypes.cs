namespace LansaRel.Controls {
	using System;

	/// <summary>
	/// Neither handler takes arguments, so subscribers read any state from the control.
	/// </summary>
	public delegate void HeaderMouseMoveHandler();
	public delegate void SortChangedHandler();

	/// <summary>
	/// Format types for sorting. String is 0 and so is the default. Custom sorts on the sort
	/// values of ListViewSubItemEx cells.
	/// </summary>
	public enum SortedListViewFormatType {
		String,
		Numeric,
		Date,
		Custom
	}
}
