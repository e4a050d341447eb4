// Stands in for the Windows RSS Platform (msfeeds.dll): the version that MainForm checks (build part >= 5730).
using System.Reflection;

[assembly: AssemblyTitle("Microsoft.Feeds.Interop")]
[assembly: AssemblyDescription("Linux stand-in for the Windows RSS Platform feed store")]
[assembly: AssemblyVersion("1.0.0.0")]
[assembly: AssemblyFileVersion("7.0.5730.0")]
// The command stubs/bin/feeds (Command/Feeds.csproj) runs FeedsCommand.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("feeds")]
