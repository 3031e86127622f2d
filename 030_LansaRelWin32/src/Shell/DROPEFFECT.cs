/*
 * Drop effect values; IDropTarget passes them as an Int32 pdwEffect, so casts are needed.
 */
namespace LansaRel.Win32.Shell
{
public enum DROPEFFECT : long
{
    NONE    =  (0L),
    COPY    =  (1L),
    MOVE    =  (2L),
    LINK    =  (4L),
    SCROLL  =  (-0x80000000L)
} ;


}
