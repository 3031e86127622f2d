using System.Security.Principal;
using System.Runtime.InteropServices;

namespace LansaRel.Win32.Security.Win32Structs
{
    /// <summary>
    /// Managed version of the Win32 ACL structure.
    /// </summary>
	public struct ACL
	{
        /// <summary>
        /// Revision of the ACL.
        /// </summary>
		public AclRevision AclRevision;
        /// <summary>
        /// Not used.
        /// </summary>
		public byte Sbz1;
        /// <summary>
        /// Size, in bytes, of the ACL. This includes the ACL structure itself, 
        /// the ACE headers, the ACE access masks, and the SIDs in each ACE.
        /// </summary>
		public ushort AclSize;
        /// <summary>
        /// Number of ACEs in the ACL.
        /// </summary>
		public ushort AceCount;
        /// <summary>
        /// Not used.
        /// </summary>
		public ushort Sbz2;

        /// <summary>
        /// Returns the marshaled size of the ACL structure, which represents only the 
        /// ACL header made up of the five fields.
        /// </summary>
        public static readonly int SizeOf = Marshal.SizeOf(typeof(ACL));
    }
}
