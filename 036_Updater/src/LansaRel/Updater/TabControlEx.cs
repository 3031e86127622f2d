/*
 * Swallows Ctrl+Tab so the tabs don't switch pages; other keys pass through.
 */
using System.Windows.Forms;

namespace LansaRel.Updater
{
	class TabControlEx : TabControl
	{
		protected override void OnKeyDown(KeyEventArgs ke)
		{
			if(!ke.Control || ke.KeyValue!=(int)Keys.Tab)
				base.OnKeyDown(ke);
		}
	}
}
