/*
 * Data aspect values for FORMATETC.dwAspect; DVASPECT_CONTENT is an alias for CONTENT.
 */
namespace LansaRel.Win32.Shell
{
public enum DVASPECT : uint
{
    CONTENT   =1,
    DVASPECT_CONTENT = CONTENT,
    THUMBNAIL =2,
    ICON      =4,
    DOCPRINT  =8
} ;

}
