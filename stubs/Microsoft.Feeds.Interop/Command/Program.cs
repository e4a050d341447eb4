// Stands in for the browser's feed UI: the entry of stubs/bin/feeds (FeedsCommand.cs in the stand-in).
namespace Microsoft.Feeds.Interop
{
	internal static class Program
	{
		private static int Main(string[] args)
		{
			return FeedsCommand.Main(args);
		}
	}
}
