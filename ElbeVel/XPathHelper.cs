using System;

namespace ElbeVel
{
    public static class XPathHelper
    {
        /// <summary>
        /// Returns str as an XPath string literal, quotes included, as SubscriptionManager builds it
        /// (concat() pieces around an apostrophe); a null str throws NullReferenceException.
        /// </summary>
        public static string EscapeForXPath(string str)
        {
            return GarbeBex.SyncManager.SubscriptionManager.EscapeForXPath(str);
        }
    }
}
