/*
 * Declares a view that builds its own Windows Forms control, reloads its data and selects items by
 * name.
 */
using System.Windows.Forms;
using LansaRel.Record;

namespace LansaRel.Record.Viewer {
	internal interface ICustomView {
		Control CreateViewWindow();
		void RefreshData();
		void SelectItem(string name);
	}
}
