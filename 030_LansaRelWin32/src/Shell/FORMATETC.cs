/*
 * Describes requested data: clipboard format, target device, aspect, item index and storage medium
 * type.
 */
using System;

namespace LansaRel.Win32.Shell
{

public struct FORMATETC
{
    public CF             cfFormat;
    public UInt32         ptd; // PDVTARGETDEVICE
    public DVASPECT       dwAspect;
    public Int32          lindex;
    public TYMED          tymed;
} ;

}
