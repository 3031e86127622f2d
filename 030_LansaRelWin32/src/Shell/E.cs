/*
 * HRESULT constants to compare with the UInt32 results of the PreserveSig interface methods; each
 * failure code has its top bit set.
 */
namespace LansaRel.Win32.Shell
{
public struct E
{
    public const uint  NOERROR                = 0x00000000; 
    public const uint  NOTIMPL                = 0x80004001; 
    public const uint  NOINTERFACE            = 0x80004002; 
    public const uint  INVALIDARG             = 0x80070057; 
    public const uint  OUTOFMEMORY            = 0x8007000E; 
    public const uint  FAIL                   = 0x80004005; 
}

}
