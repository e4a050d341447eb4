namespace ElbeVel.Utility.BusinessLogic
{
	/// <summary>
	/// ConnectionTestSuite.cs imports this namespace but uses none of its types; this marker
	/// lets the using directive compile.
	/// </summary>
	internal static class NamespaceMarker
	{
	}
}
