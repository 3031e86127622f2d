using System.Security.Principal;
using System.Runtime.InteropServices;

namespace LansaRel.Win32.Security.Win32Structs
{
    /// <summary>
    /// The ACE_HEADER structure defines the type and size of an ACE. When you create a new ACE for an 
    /// existing ACL, initialize this structure to the appropriate values, then copy it to the memory immediately 
    /// preceding the SID in the ACE.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct ACE_HEADER
    {
        /// <summary>
        /// Specifies the ACE type. This member can be one or more of the ACE type values that WinNT.h defines.
        /// </summary>
        public AceType AceType;
        /// <summary>
        /// Specifies a set of bit flags that control ACE inheritance. This member can be a combination of the 
        /// various Inheritance flags.
        /// </summary>
        public AceFlags AceFlags;
        /// <summary>
        /// Specifies the size, in bytes, of the ACE. This member must be padded to end on a DWORD boundary.
        /// </summary>
        public ushort AceSize;
        /// <summary>
        /// Returns the marshaled size of this structure in bytes. 
        /// </summary>
        public static readonly int SizeOf = Marshal.SizeOf(typeof(ACE_HEADER));
    }
}
