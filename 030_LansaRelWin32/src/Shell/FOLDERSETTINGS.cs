/*
 * Folder view mode and flags, as two unsigned fields in native order.
 */
using System;

namespace LansaRel.Win32.Shell
{
public struct FOLDERSETTINGS
{
    public UInt32 ViewMode;
    public UInt32 fFlags; 
} ;

}
