/*
 * Flags for the dialog settings in BROWSEINFO.ulFlags; [Flags] lets values be combined with
 * bitwise OR.
 */
using System;

namespace LansaRel.Win32.Shell
{
[Flags]
public enum BIF : uint
{
    RETURNONLYFSDIRS   =  0x00000001,
    DONTGOBELOWDOMAIN  =  0x00000002,
    STATUSTEXT         =  0x00000004,
    RETURNFSANCESTORS  =  0x00000008,
    EDITBOX            =  0x00000010,
    VALIDATE           =  0x00000020,
    NEWDIALOGSTYLE     =  0x00000040,
    /// <summary>
    /// USENEWUI is 0x50, the OR of NEWDIALOGSTYLE (0x40) and EDITBOX (0x10), so a test for it must
    /// check both bits.
    /// </summary>
    USENEWUI           = (NEWDIALOGSTYLE|EDITBOX),
    BROWSEINCLUDEURLS  =  0x00000080,
    UAHINT             =  0x00000100,
    NONEWFOLDERBUTTON  =  0x00000200,
    NOTRANSLATETARGETS =  0x00000400,
    BROWSEFORCOMPUTER  =  0x00001000,
    BROWSEFORPRINTER   =  0x00002000,
    BROWSEINCLUDEFILES =  0x00004000,
    SHAREABLE          =  0x00008000
} ;

}
