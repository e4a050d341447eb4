using System;
using System.IO;
using System.Xml;
using System.Reflection;

using GarbeBex.Data;

namespace ElbeVel
{
	/// <summary>
	/// Reads config file with client configuration settings that are different from defaults
	/// </summary>
	internal class ClientConfigReader
	{
		/// <summary>
		/// XPath expressions starting with "//" match the first element of that name anywhere in
		/// the document, so these tags need not sit at a fixed depth.
		/// </summary>
		private static string INSTALLATION_TYPE = "//InstallationType";
		private static string REQUIRES_ACTIVATION = "//RequiresActivation";
		private static string AUTHENTICATION_METHOD = "//AuthenticationMethod";
		private static string BASE_SERVICES_URL = "//BaseServicesUrl";
		private static string USE_LOGIN_CREDENTIALS = "//UseLoginCredentials";
		private static string DEFAULT_DOMAIN_NAME = "//DefaultDomainName";
		private static string ALLOW_EDIT_DOMAIN = "//AllowDomainEdit";
		private static string ALLOW_NONSYNC_FEEDS = "//AllowNonSyncFeeds";
		private static string ORG_CODE = "//OrgCode";

		/// <summary>
		/// The settings below are read only when a ElbeVel element exists; otherwise the config
		/// keeps whatever values it already had.
		/// </summary>
		private static string ELBEVEL = "//ElbeVel";
		private static string SILENT_INSTALL = "//ElbeVel/SilentInstall";
		private static string INITIAL_SYNC_TYPE = "//ElbeVel/InitialSyncType";
		private static string SYNC_INTERVAL = "//ElbeVel/SyncInterval";
		private static string START_ON_LOGIN = "//ElbeVel/StartOnLogin";
		private static string START_UP_DELAY = "//ElbeVel/StartUpDelay";
		private static string ENABLE_NOTIFIER = "//ElbeVel/EnableNotifier";
		private static string ENABLE_WINDOWS_SYNC = "//ElbeVel/EnableWindowsSync";

		private static string DEFAULT_INSTALLATION_TYPE = "NGOS";
		private static string DEFAULT_AUTHENTICATION_METHOD = "Digest";
		private static string DEFAULT_BASE_SERVICES_URL = "http://services.feedreader.example/";

		private static bool DEFAULT_REQUIRES_ACTIVATION = true;
		private static bool DEFAULT_USE_LOGIN_CREDENTIALS = false;
		private static bool DEFAULT_ALLOW_EDIT_DOMAIN = true;
		private static bool DEFAULT_ALLOW_NONSYNC_FEEDS = true;

		private static bool DEFAULT_SILENT_INSTALL = false;
		private static string DEFAULT_INITIAL_SYNC = "MERGE";
		private static int DEFAULT_SYNC_INTERVAL = 60;
		private static bool DEFAULT_START_ON_LOGIN = false;
		private static int DEFAULT_START_UP_DELAY = 2;
		private static bool DEFAULT_ENABLE_TRAY_READER = false;
		private static bool DEFAULT_ENABLE_WINDOWS_SYNC = true;

		/// <summary>
		/// Absolute path of NGClientConfig.xml in the directory of the running assembly.
		/// </summary>
		public static string ConfigFilePath
		{
			get
			{
				string assemblyLocation = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
				return assemblyLocation + @"\NGClientConfig.xml";
			}
		}

		/// <summary>
		/// Checks if the client config file exists or not
		/// </summary>
		public static bool ConfigFileExists
		{
			get { return File.Exists(ConfigFilePath); }
		}

		/// <summary>
		/// Compares the file's last-write time in ticks, as a string, with the stamp that
		/// ReadConfigFile stored. Any difference, older or newer, counts as newer. A missing file
		/// never does.
		/// </summary>
		public static bool ConfigIsNewer(Configuration config)
		{
			bool isNewer = false;
			if (ConfigFileExists)
			{
				string clientConfLastWrite = File.GetLastWriteTime(ConfigFilePath).Ticks.ToString();
				isNewer = !clientConfLastWrite.Equals(config.clientConfigTimestamp);
			}
			return isNewer;
		}

		/// <summary>
		/// Reads the config xml file and reads settings to configure the client with
		/// Any settings that fail are set back to their defaults
		/// </summary>
		public static void ReadConfigFile(Configuration config)
		{
			try
			{
				XmlDocument doc = new XmlDocument();
				doc.Load(ConfigFilePath);

				// Read installation settings
				SetInstallationType(doc.SelectSingleNode(ClientConfigReader.INSTALLATION_TYPE), config);
				SetBaseServicesUrl(doc.SelectSingleNode(ClientConfigReader.BASE_SERVICES_URL), config);
				SetUseLoginCreds(doc.SelectSingleNode(ClientConfigReader.USE_LOGIN_CREDENTIALS), config);
				SetDefaultDomainName(doc.SelectSingleNode(ClientConfigReader.DEFAULT_DOMAIN_NAME), config);
				SetAllowDomainEdit(doc.SelectSingleNode(ClientConfigReader.ALLOW_EDIT_DOMAIN), config);

				// Read ElbeVel config values if the //ElbeVel node exists
				if (doc.SelectSingleNode(ClientConfigReader.ELBEVEL) != null)
				{
					SetSilentInstall(doc.SelectSingleNode(ClientConfigReader.SILENT_INSTALL), config);
					SetInitialSyncType(doc.SelectSingleNode(ClientConfigReader.INITIAL_SYNC_TYPE), config);
					SetSyncInterval(doc.SelectSingleNode(ClientConfigReader.SYNC_INTERVAL), config);
					SetStartOnLogin(doc.SelectSingleNode(ClientConfigReader.START_ON_LOGIN), config);
					SetStartupDelay(doc.SelectSingleNode(ClientConfigReader.START_UP_DELAY), config);
					SetEnableTrayReader(doc.SelectSingleNode(ClientConfigReader.ENABLE_NOTIFIER), config);
					SetEnableWindowsSync(doc.SelectSingleNode(ClientConfigReader.ENABLE_WINDOWS_SYNC), config);
				}

                // The stamp is stored only after every setter has run. If the load or an XPath
                // call throws, the stamp stays as it was, and ConfigIsNewer keeps reporting the
                // file as changed.
                config.clientConfigTimestamp = File.GetLastWriteTime(ConfigFilePath).Ticks.ToString();

			}
			catch (Exception e)
			{
				// A file that is missing or malformed changes nothing, so every setting keeps its
				// earlier value rather than falling back to its default.
				Console.WriteLine(e.Message);
			}
		}


		private static void SetBaseServicesUrl(XmlNode xnBaseServicesUrl, Configuration config)
		{
			try
			{
				config.BaseServicesUrl = ReadStringValue(xnBaseServicesUrl);
			}
			catch
			{
				config.BaseServicesUrl = DEFAULT_BASE_SERVICES_URL;
			}
		}


		private static void SetUseLoginCreds(XmlNode xnUseLoginCreds, Configuration config)
		{
			try
			{
				config.UseDefaultCredentials = ReadBoolValue(xnUseLoginCreds);
			}
			catch
			{
				config.UseDefaultCredentials = DEFAULT_USE_LOGIN_CREDENTIALS;
			}
		}

		/// <summary>
		/// Each setter falls back to its default only when reading throws, for example when the
		/// node is absent. Values are read as written; callers compare the install type ignoring case.
		/// </summary>
		private static void SetInstallationType(XmlNode xnInstallType, Configuration config)
		{
			try
			{
				config.InstallationType = ReadStringValue(xnInstallType);
			}
			catch
			{
				config.InstallationType = DEFAULT_INSTALLATION_TYPE;
			}
		}

		private static void SetDefaultDomainName(XmlNode xnDefaultDomain, Configuration config)
		{
			try
			{
				config.DefaultDomain = ReadStringValue(xnDefaultDomain);
			}
			catch
			{
				config.DefaultDomain = "";
			}
		}

		private static void SetAllowDomainEdit(XmlNode xnAllowDomainEdit, Configuration config)
		{
			try
			{
				config.AllowDomainEdit = ReadBoolValue(xnAllowDomainEdit);
			}
			catch
			{
				config.AllowDomainEdit = DEFAULT_ALLOW_EDIT_DOMAIN;
			}
		}

		/// <summary>
		/// This runs after SetUseLoginCreds, so a silent install overrides an explicit
		/// UseLoginCredentials of false. Reordering the calls would change that result.
		/// </summary>
		private static void SetSilentInstall(XmlNode xnSilentInstall, Configuration config)
		{
			try
			{
				config.silentInstall = ReadBoolValue(xnSilentInstall);
				if (config.silentInstall) // for a silent install, use login credentials by default
				{
					config.UseDefaultCredentials = true;
				}
			}
			catch
			{
				config.silentInstall = DEFAULT_SILENT_INSTALL;
			}
		}

		private static void SetInitialSyncType(XmlNode xnInitialSyncType, Configuration config)
		{
			try
			{
				config.initialSyncType = ReadStringValue(xnInitialSyncType);
			}
			catch
			{
				config.initialSyncType = DEFAULT_INITIAL_SYNC;
			}
		}

		/// <summary>
		/// A value that is not an integer, such as "60.5" or "", throws here and falls back to 60.
		/// </summary>
		private static void SetSyncInterval(XmlNode xnSyncInterval, Configuration config)
		{
			try
			{
				config.syncInterval = ReadIntValue(xnSyncInterval);
			}
			catch
			{
				config.syncInterval = DEFAULT_SYNC_INTERVAL;
			}
		}

		private static void SetStartOnLogin(XmlNode xnStartOnLogin, Configuration config)
		{
			try
			{
				config.autoStart = ReadBoolValue(xnStartOnLogin);
			}
			catch
			{
				config.autoStart = DEFAULT_START_ON_LOGIN;
			}
		}

		private static void SetStartupDelay(XmlNode xnStartupDelay, Configuration config)
		{
			try
			{
				config.startDelay = ReadIntValue(xnStartupDelay);
			}
			catch
			{
				config.startDelay = DEFAULT_START_UP_DELAY;
			}
		}

		private static void SetEnableTrayReader(XmlNode xnEnableNotifier, Configuration config)
		{
			try
			{
				config.enableTrayReader = ReadBoolValue(xnEnableNotifier);
			}
			catch
			{
				config.enableTrayReader = DEFAULT_ENABLE_TRAY_READER;
			}
		}

		private static void SetEnableWindowsSync(XmlNode xnEnableWindowsSync, Configuration config)
		{
			try
			{
				config.enableWindowsSync = ReadBoolValue(xnEnableWindowsSync);
			}
			catch
			{
				config.enableWindowsSync = DEFAULT_ENABLE_WINDOWS_SYNC;
			}
		}

		/// <summary>
		/// Returns the node's text, entities decoded, as written. It throws ArgumentException when
		/// the node is null.
		/// </summary>
		private static string ReadStringValue(XmlNode xmlNode)
		{
			string retResult = "";

			if (xmlNode == null)
				throw new ArgumentException("XML Node is null");

			if (xmlNode.InnerXml == null)
				throw new ArgumentException("InnerXml is null");

			retResult = xmlNode.InnerText;

			return retResult;
		}

		/// <summary>
		/// Like ReadIntValue, this lets a missing node or a value other than "true"/"false" throw,
		/// so the caller can apply its default.
		/// </summary>
		private static bool ReadBoolValue(XmlNode xmlNode)
		{
			return Boolean.Parse(ReadStringValue(xmlNode));
		}

		/// <summary>
		/// Like ReadBoolValue, this lets FormatException and OverflowException from Int32.Parse
		/// reach the caller, so the caller can apply its default.
		/// </summary>
		private static int ReadIntValue(XmlNode xmlNode)
		{
			return Int32.Parse(ReadStringValue(xmlNode));
		}

	}
}
