using System.Reflection;

[assembly: AssemblyTitle("Dll Register")]
[assembly: AssemblyProduct("Dll Register")]
[assembly: AssemblyVersion("1.0.0.0")]
