using System.Reflection;

[assembly: AssemblyCopyright("Copyright © LansaRel Inc")]
