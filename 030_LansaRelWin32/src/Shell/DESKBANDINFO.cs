/*
 * Size, title and colour record that IDeskBand.GetBandInfo fills; dwMask selects which fields are
 * meaningful.
 */
using System.Runtime.InteropServices;

namespace LansaRel.Win32.Shell
{
[StructLayout(LayoutKind.Sequential, CharSet=CharSet.Unicode)]
public  struct DESKBANDINFO 
{
  public int                    dwMask;
  public Winbase.POINT          ptMinSize;
  public Winbase.POINT          ptMaxSize;
  public Winbase.POINT          ptIntegral;
  public Winbase.POINT          ptActual;
  /// <summary>
  /// The title is a fixed inline buffer of 256 UTF-16 characters; longer strings are cut off when
  /// marshaled.
  /// </summary>
  [MarshalAs(UnmanagedType.ByValTStr, SizeConst=256)]
  public string                 wszTitle;
  public int                    dwModeFlags;
  public int                    crBkgnd;
}

}
