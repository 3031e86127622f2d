using System.Reflection;

[assembly: AssemblyTitle("FS Update Manager")]
[assembly: AssemblyDescription("FS Update Manager for LansaRel")]
[assembly: AssemblyProduct("LansaRel Business Edition")]
[assembly: AssemblyVersion("4.2.0.0")]
