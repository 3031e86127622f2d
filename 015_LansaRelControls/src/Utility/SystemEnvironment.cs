/*
 * Answers environment questions: whether the common controls library is version 6 or later, and
 * whether Windows is exactly XP or XP and later. Each answer is computed on first access and
 * cached in a static field.
 */
namespace LansaRel.Controls.Utility {
	using System;
	using System.Runtime.InteropServices;

	public class SystemEnvironment {
		/// <summary>
		/// Cache states: -1 not yet computed, 0 false, 1 true.
		/// </summary>
		private static int isThemeEnabled=-1;
		private static int osIsXP=-1;
		private static int osIsXPOrLater=-1;
		public static bool IsThemeEnabled {
			get {
				if(isThemeEnabled==-1) {
					Win32.ComCtl.DllVersionInfo dllVInfo=new Win32.ComCtl.DllVersionInfo();
					dllVInfo.cbSize=Marshal.SizeOf(dllVInfo);
					Win32.ComCtl.API.DllGetVersion(ref dllVInfo);
					// A common controls major version below 6 is reported as themes off.
					if(dllVInfo.dwMajorVersion<6) {
						isThemeEnabled=0;
					} else {
						isThemeEnabled=1;
					}
				}
				return (isThemeEnabled==1);
			}
		}
		public static bool OSIsXP {
			get {
				if(osIsXP==-1) {
					OperatingSystem osvi=Environment.OSVersion;
					if(osvi.Platform==PlatformID.Win32NT &&
						osvi.Version.Major==5 &&
						osvi.Version.Minor==1) {
						osIsXP=1;
					} else {
						osIsXP=0;
					}
				}
				return (osIsXP==1);
			}
		}
		public static bool OSIsXPOrLater {
			get {
				if(osIsXPOrLater==-1) {
					OperatingSystem osvi=Environment.OSVersion;
					// For example, NT versions 5.1 and 6.0 pass, while 5.0 fails.
					if(osvi.Platform==PlatformID.Win32NT &&
						(osvi.Version.Major>5 ||
						(osvi.Version.Major==5 && osvi.Version.Minor>=1))) {
						osIsXPOrLater=1;
					} else {
						osIsXPOrLater=0;
					}
				}
				return (osIsXPOrLater==1);
			}
		}
	}
}
