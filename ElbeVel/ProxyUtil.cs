/*
 * Turns a saved proxy choice into a WebProxy and installs it as the default proxy that WebRequest
 * uses for the whole process.
 */
using System;
using System.Windows.Forms;
using System.Net;
using System.Xml.Serialization;
using Microsoft.Win32;
using GarbeBex.Data;

namespace ElbeVel {
	class ProxyUtil {
		public static void SetGlobalProxy(
			Configuration.ProxySetting proxySetting,
			string proxyServer,
			string proxyPort,
			Configuration.ProxyCredentials proxyCreds,
			string userName,
			string password
		) {
			WebProxy proxy = null;

			switch (proxySetting) {
				case Configuration.ProxySetting.NoProxy:
					proxy = null;
					break;
				case Configuration.ProxySetting.SpecificProxy:
					// Int32.Parse throws on an empty, non-numeric or out-of-range port, and
					// nothing here catches it, so the default proxy stays unchanged.
					proxy = new WebProxy(proxyServer, Int32.Parse(proxyPort));
					switch (proxyCreds) {
						case Configuration.ProxyCredentials.NoCredentials:
							break;
						case Configuration.ProxyCredentials.DefaultCredentials:
							proxy.Credentials = CredentialCache.DefaultCredentials;
							break;
						case Configuration.ProxyCredentials.SpecificCredentials:
							proxy.Credentials = new NetworkCredential(userName, password);
							break;
					}
					break;
				case Configuration.ProxySetting.UseIEProxy:
					proxy = WebProxy.GetDefaultProxy();
					break;
			}

			// NoProxy, and any setting outside the three cases, leaves null here, so requests go
			// direct without a proxy.
			WebRequest.DefaultWebProxy = proxy;
		}
	}
}
