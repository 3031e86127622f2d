/*
 * Defines the moveable flag for global memory allocation calls.
 */
namespace LansaRel.Win32.Kernel
{
	public enum GMEM
	{
		MOVEABLE = 0x0002
	}
}
