/*
 * Declares a lost-focus event delegate that carries key-press arguments.
 */
namespace LansaRel.Controls {
	using System.Windows.Forms;

	public delegate void LostFocusEventHandler(object sender, KeyPressEventArgs e);
}
