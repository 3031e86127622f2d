/*
 * Fetches the shell's system image list handles, small and large, once when the class is first
 * used.
 */
using System;
using System.Windows.Forms;
using LansaRel.Win32.Shell;

namespace LansaRel.Record.Viewer
{
    class Utility
    {
        private const int FILE_ATTRIBUTE_NORMAL = 0x80;
        private const uint SHGFI_LARGEICON = 0x0;
        private const uint SHGFI_SMALLICON = 0x1;
        private const uint SHGFI_USEFILEATTRIBUTE = 0x10;
        private const uint SHGFI_SYSICONINDEX = 0x4000;

        public static IntPtr himlSmall;
        public static IntPtr himlLarge;

        static Utility()
        {
            SHFILEINFO shfi = new SHFILEINFO();
            // USEFILEATTRIBUTE makes the shell use the ".dll" extension without any real file, and
            // SYSICONINDEX makes the call return the system image list handle.
            himlSmall = API.SHGetFileInfo(".dll", FILE_ATTRIBUTE_NORMAL, ref shfi,
                System.Runtime.InteropServices.Marshal.SizeOf(shfi.GetType()),
                SHGFI_USEFILEATTRIBUTE | SHGFI_SYSICONINDEX | SHGFI_SMALLICON);

            himlLarge = API.SHGetFileInfo(".dll", FILE_ATTRIBUTE_NORMAL, ref shfi,
                System.Runtime.InteropServices.Marshal.SizeOf(shfi.GetType()),
                SHGFI_USEFILEATTRIBUTE | SHGFI_SYSICONINDEX | SHGFI_LARGEICON);
        }
    }
}
