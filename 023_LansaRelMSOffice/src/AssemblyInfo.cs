using System.Reflection;
using System.Runtime.CompilerServices;

[assembly: AssemblyTitle("LansaRel.MSOffice.dll")]
[assembly: AssemblyDescription("Provides an AddIn to Microsoft Office that supports the saving to LansaRel when an assembly is loaded.")]
[assembly: AssemblyCompany("LansaRel Inc")]
[assembly: AssemblyProduct("LansaRel")]
[assembly: AssemblyVersion("4.2.0.0")]
