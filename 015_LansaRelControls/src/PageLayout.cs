/*
 * Lists the page layout choices; InteriorPage, being zero, is the default value.
 */
namespace LansaRel.Controls {
	using System.Windows.Forms;

	#region PageLayout
	public enum PageLayout {
		InteriorPage,
		ExteriorPage,
		None
	}
	#endregion
}
