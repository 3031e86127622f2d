using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using Microsoft.VisualC;

// Native types of the Windows headers that Module and FSMapi point at. The C++ compiler emits each
// as an opaque value type of the native size (32-bit layout); the fields are read through pointers.

[StructLayout(LayoutKind.Sequential, Size = 16)]
[NativeCppClass, MiscellaneousBits(64)]
public struct _SPropValue
{
}

[StructLayout(LayoutKind.Sequential, Size = 20)]
[NativeCppClass, MiscellaneousBits(64)]
internal struct _OVERLAPPED
{
}

[StructLayout(LayoutKind.Sequential, Size = 12)]
[NativeCppClass, MiscellaneousBits(64)]
internal struct _SECURITY_ATTRIBUTES
{
}

[StructLayout(LayoutKind.Sequential, Size = 276)]
[NativeCppClass, MiscellaneousBits(64)]
internal struct _OSVERSIONINFOW
{
}

[StructLayout(LayoutKind.Sequential, Size = 4)]
[NativeCppClass, MiscellaneousBits(64)]
internal struct IStorage
{
}

[StructLayout(LayoutKind.Sequential, Size = 4)]
[NativeCppClass, MiscellaneousBits(64)]
internal struct HINSTANCE__
{
}

[StructLayout(LayoutKind.Sequential, Size = 12)]
[NativeCppClass, MiscellaneousBits(64)]
internal struct tagSTGOPTIONS
{
}

[StructLayout(LayoutKind.Sequential, Size = 16)]
[NativeCppClass, MiscellaneousBits(64)]
internal struct _GUID
{
}

[StructLayout(LayoutKind.Sequential, Size = 16)]
[NativeCppClass, MiscellaneousBits(64)]
internal struct _SYSTEMTIME
{
}

[StructLayout(LayoutKind.Sequential, Size = 8)]
[NativeCppClass, MiscellaneousBits(64)]
internal struct _FILETIME
{
}
