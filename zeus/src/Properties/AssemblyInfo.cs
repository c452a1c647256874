using System.Reflection;
using System.Runtime.InteropServices;

[assembly: AssemblyTitle("MiFP")]
[assembly: AssemblyDescription("Fingerprint and palm print scanning")]
[assembly: AssemblyCompany("Torviza")]
[assembly: AssemblyProduct("MiFP")]
[assembly: AssemblyCopyright("Copyright © Torviza")]
[assembly: ComVisible(false)]
[assembly: AssemblyVersion("1.0.0.0")]
[assembly: AssemblyFileVersion("1.0.0.0")]
