/*
 * Names the three steps the space wizard can start from, valued 0 to 2.
 */
using System.Windows.Forms;

using LansaRel.Win32;
using LansaRel.Win32.Shell;
using LansaRel.Controls;
using LansaRel.Explorer.Win32Wrapper;


using LansaRel.Util;

using LansaRel.Core;

namespace LansaRel.Explorer.SpaceWizard
{
	#region SpaceWizard

	public enum eStartStep
	{
		Select = 0,
		RemoteSpace = 1,
		LocalSpace = 2
	}
	#endregion
}
