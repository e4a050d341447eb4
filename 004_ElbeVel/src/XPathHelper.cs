using System;

namespace ElbeVel
{
    public static class XPathHelper
    {
        /// <summary>
        /// Replaces each single quote with the XML entity; a null str throws
        /// NullReferenceException.
        /// </summary>
        public static string EscapeForXPath(string str)
        {
            return str.Replace("'", "&apos;");
        }
    }
}
