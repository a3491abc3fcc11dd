using System.Reflection;
using System.Runtime.InteropServices;

// The update check compares this version with the one the server reports.
[assembly: AssemblyTitle("RalleVan")]
[assembly: AssemblyProduct("RalleVan")]
[assembly: ComVisible(false)]
[assembly: AssemblyVersion("1.0.0.0")]
[assembly: AssemblyFileVersion("1.0.0.0")]
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("RalleVan.Tests")]
