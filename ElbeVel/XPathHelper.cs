using System;

namespace ElbeVel
{
    public static class XPathHelper
    {
        /// <summary>
        /// Returns str as an XPath string literal, quotes included (XPath literals have no escapes,
        /// so a value with an apostrophe becomes concat('Bob', "'", 's')); a null str throws
        /// NullReferenceException.
        /// </summary>
        public static string EscapeForXPath(string str)
        {
            if (str.IndexOf('\'') < 0)
                return "'" + str + "'";
            return "concat('" + str.Replace("'", "', \"'\", '") + "')";
        }
    }
}
