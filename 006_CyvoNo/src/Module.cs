using System.Runtime.InteropServices;


/// <summary>
/// ANSI entry points: every string argument must be a null-terminated single-byte buffer.
/// </summary>
class Module
{
    [DllImport("kernel32.dll")]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public unsafe static extern HINSTANCE__* LoadLibraryA(sbyte* lpLibFileName);

    [DllImport("kernel32.dll")]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public unsafe static extern int lstrlenA(sbyte* lpString);

    [DllImport("advapi32.dll")]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe int RegQueryValueExA(HKEY__* hKey, sbyte* lpValueName, uint* lpReserved, uint* lpType, byte* lpData, uint* lpcbData);

    /// <summary>
    /// Returns zero on success; close the handle written to phkResult with RegCloseKey.
    /// </summary>
    [DllImport("advapi32.dll")]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe int RegOpenKeyExA(HKEY__* hKey, sbyte* lpSubKey, uint ulOptions, uint samDesired, HKEY__* * phkResult);

    [DllImport("advapi32.dll")]
    [System.Security.SuppressUnmanagedCodeSecurity]
    public static extern unsafe int RegCloseKey(HKEY__* hKey);
}
