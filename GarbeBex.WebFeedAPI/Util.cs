/*
 * Cuts names to 120 characters and turns backslashes into spaces; decoding returns the input
 * unchanged.
 */
using System;

namespace GarbeBex.WebFeedAPI
{
	public class Util
	{
		public static string EncodeName(string name) 
		{
			return name.Substring(0,Math.Min(120,name.Length)).Replace(@"\", " ");
		}
		public static string DecodeName(string encodedName)
		{
			return encodedName;
		}
	}
}
