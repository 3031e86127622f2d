/*
 * Loads the assembly at a file path and returns its full display name. Being a MarshalByRefObject,
 * the class can be called across an application domain boundary.
 */
using System;
using System.Text;
using System.Reflection;
using System.Runtime.InteropServices;

namespace ComReg{
	internal class FusionHelper : MarshalByRefObject
	{
		public const int FORMAT_MESSAGE_FROM_SYSTEM  = 0x1000;
		[DllImport("Kernel32.dll")]
		public static extern int FormatMessage(int flags, IntPtr source, int messageId, 
			int languageId, StringBuilder buffer, int size, IntPtr arguments);

		internal string FullAssemblyName(string assemblyfile)

		{
			Assembly asm=Assembly.LoadFrom(assemblyfile);
			return asm.FullName;

		}
	}
}
