/*
 * Holds the application's settings as an object that XmlSerializer can save and load, plus a
 * helper for backslash-separated feed paths and the root and head types of an OPML document.
 * Public fields and properties go into the XML. Members marked XmlIgnore stay out, including the
 * plain-text password properties. Passwords exist in saved form only as EncPassword and
 * proxyPasswordEnc, which EncryptString writes and DecryptString reads. Reading them back
 * therefore needs the same static key and IV and the same Windows user. Credentials turns the
 * stored user name, password and domain into network credentials.
 */
using System;
using System.IO;
using System.Security;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.Net;
using System.Security.Cryptography;
using System.Text;

namespace GarbeBex.Data
{
	[Serializable()]
	public class Configuration
	{
		private string baseServicesUrl = "http://services.example/";
		
		public string UserName = "";
		public bool HideOnMinimize;
		public string EncPassword = "";
		public string syncToken = "";
		public string clipToken = "";
		/// <summary>
		/// Static, so every instance shares them. EncryptString and DecryptString must see the same
		/// values, or saved passwords no longer decrypt. The 32-byte key selects 256-bit Rijndael,
		/// and the 16-byte IV matches its default 128-bit block.
		/// </summary>
		static byte[] keyb = new byte[32];
		static byte[] ivb = new byte[16];
		public InitialSubscriptionSource subscriptionChoice = InitialSubscriptionSource.Merge;
		public string clientConfigTimestamp = "";
		public int syncInterval = 60;
		public bool autoStart = true;

		public bool checkForUpdates = true;
		public bool checkForBetas = true;
		public int startDelay = 2;
		public int threadCount = 3;
		public System.Collections.ArrayList ignoreUpdateVersions = new System.Collections.ArrayList();
		public int statusColWidth = 100;
		public int titleColWidth = 200;
		public int urlColWidth = 200;
		public int errorColWidth = 200;
		public bool showIconAnimation = true;
		
		public ProxySetting proxySetting = ProxySetting.UseIEProxy;
		public ProxyCredentials proxyCreds = ProxyCredentials.NoCredentials;
		public string proxyServer = "";
		public string proxyPort = "";
		public string proxyUsername = "";
		public string proxyPasswordEnc = "";
		
		public bool showErrorStatusOnly = false;

		public bool enableTrayReader = true;
		public bool enableWindowsSync = true;
		/// <summary>
		/// Defaults to the moment the object is built, and keeps that value until loaded XML
		/// replaces it.
		/// </summary>
		public System.DateTime lastSync = System.DateTime.Now;
		public int locationId = -1;

		public bool skipMSDownloads = false;
		public bool showSkipMSDownloadWarning = true;
		public bool debugMode;

		public string currentConfiguredVersion = "";

		private string installationType = "NGOS";
		private bool useDefaultCredentials = false;
		private string defaultDomain = "";
		private bool allowDomainEdit = true;

		///addded for silent install
		[XmlIgnore]
		public bool silentInstall = false;
		/// <summary>
		/// Neither this field nor silentInstall is written to the XML, so both last only for the
		/// current run, though the copy constructor carries them over.
		/// </summary>
		[XmlIgnore]
		public string initialSyncType;

		public bool windowsRssPlatformInstalled = true;
		public bool showNewIE7Message = true;

		public enum InitialSubscriptionSource
		{
			GarbeBex = 0,
			WebFeeds = 1,
			Merge = 2
		}

		public enum ProxyCredentials
		{
			NoCredentials = 0,
			DefaultCredentials = 1,
			SpecificCredentials = 2
		}

		public enum ProxySetting
		{
			UseIEProxy = 0,
			NoProxy = 1,
			SpecificProxy =2
		}

		
		/// <summary>
		/// XmlSerializer needs this public parameterless constructor. The private fields reach the
		/// XML only through the public properties that wrap them.
		/// </summary>
		public Configuration()
		{
		}

		/// <summary>
		/// Copies field by field, so a field added to the class must also be added here, or copies
		/// keep its default. ignoreUpdateVersions is a reference, so the copy and the source share
		/// one list.
		/// </summary>
		public Configuration( Configuration o ) 
		{
		    allowDomainEdit = o.allowDomainEdit;
            autoStart= o.autoStart;
            baseServicesUrl= o.baseServicesUrl;
            checkForBetas= o.checkForBetas;
            checkForUpdates= o.checkForUpdates;
            clientConfigTimestamp= o.clientConfigTimestamp;
            clipToken= o.clipToken;
            defaultDomain= o.defaultDomain;
            enableTrayReader= o.enableTrayReader;
            enableWindowsSync= o.enableWindowsSync;
            EncPassword= o.EncPassword;
            errorColWidth= o.errorColWidth;
            HideOnMinimize= o.HideOnMinimize;
            ignoreUpdateVersions= o.ignoreUpdateVersions;
            initialSyncType= o.initialSyncType;
            installationType= o.installationType;
            lastSync= o.lastSync;
            locationId= o.locationId;
            proxyCreds= o.proxyCreds;
            proxyPasswordEnc= o.proxyPasswordEnc;
            proxyPort= o.proxyPort;
            proxyServer= o.proxyServer;
            proxySetting= o.proxySetting;
            proxyUsername= o.proxyUsername;
            showErrorStatusOnly= o.showErrorStatusOnly;
            showIconAnimation= o.showIconAnimation;
            showSkipMSDownloadWarning= o.showSkipMSDownloadWarning;
            silentInstall= o.silentInstall;
            skipMSDownloads= o.skipMSDownloads;
            startDelay = o.startDelay;
            statusColWidth = o.statusColWidth;
            subscriptionChoice = o.subscriptionChoice;
            syncInterval = o.syncInterval;
            syncToken = o.syncToken;
            threadCount = o.threadCount;
            titleColWidth= o.titleColWidth;
            urlColWidth= o.urlColWidth;
            useDefaultCredentials= o.useDefaultCredentials;
            UserName = o.UserName;
            windowsRssPlatformInstalled = o.windowsRssPlatformInstalled;
            showNewIE7Message = o.showNewIE7Message;
            currentConfiguredVersion = o.currentConfiguredVersion;
            debugMode = o.debugMode;
		}

		
		/// <summary>
		/// Decrypts on every read and encrypts on every write; only EncPassword is saved.
		/// </summary>
		[XmlIgnore]
		public string Password 
		{
			get
			{
				return DecryptString(this.EncPassword);
			}
			set
			{
				this.EncPassword = EncryptString(value);
			}
		}
		
		/// <summary>
		/// Same scheme as Password, backed by proxyPasswordEnc.
		/// </summary>
		[XmlIgnore]
		public string ProxyPassword 
		{
			get
			{
				return DecryptString(this.proxyPasswordEnc);
			}
			set
			{
				this.proxyPasswordEnc = EncryptString(value);
			}
		}

		[XmlIgnore]
		public ICredentials Credentials
		{
			get
			{
				// When default credentials are chosen, the stored user name and password are
				// ignored.
				if(this.UseDefaultCredentials)
				{
					return CredentialCache.DefaultCredentials;
				}
				else
				{
					// An empty domain gives a two-part credential, so no empty domain is sent.
					if(this.DefaultDomain.Length == 0)
					{
						return new NetworkCredential(this.UserName, this.Password);
					}
					else
					{
						return new NetworkCredential(this.UserName, this.Password, this.DefaultDomain);
					}
				}
			}
		}

		public string LocationName
		{
			get
			{
				// For a machine named PC1 this gives "PC1-GarbeBexDesktopSync".
				return string.Format("{0}-GarbeBexDesktopSync", System.Environment.MachineName);
			}
		}

		/// <summary>
		/// Only whether an identity is set is checked, not the password. Default credentials or any
		/// non-empty user name count as complete.
		/// </summary>
		public bool IsComplete
		{
			get
			{
				bool ret = false;
				if(this.useDefaultCredentials)
				{
					ret = true;
				}
				else if(this.UserName.Length > 0)
				{
					ret = true;
				}
				return ret;
			}
		}

		public string BaseServicesUrl
		{
			get
			{
				return baseServicesUrl;
			}
			set
			{
				baseServicesUrl = value;
			}
		}

		public string InstallationType
		{
			get
			{
				return installationType;
			}
			set
			{
				installationType = value;
			}
		}

		public bool UseDefaultCredentials
		{
			get
			{
				return useDefaultCredentials;
			}
			set
			{
				useDefaultCredentials = value;
			}
		}

		public string DefaultDomain
		{
			get
			{
				return defaultDomain;
			}
			set
			{
				defaultDomain = value;
			}
		}

		public bool AllowDomainEdit
		{
			get
			{
				return allowDomainEdit;
			}
			set
			{
				allowDomainEdit = value;
			}
		}

		internal static string EncryptString(string src)
		{
			// src must not be null, or ToCharArray throws.
			byte[] decBytes = Encoding.UTF8.GetBytes(src.ToCharArray());
			byte[] outBuf = new byte[]{};

			MemoryStream ms = new MemoryStream();
			RijndaelManaged encrypt = new RijndaelManaged();
			// RijndaelManaged defaults to CBC with PKCS7 padding, so the output is rounded up to
			// 16-byte blocks. A 5-byte password becomes 16 bytes, and a 16-byte one becomes 32,
			// before ProtectedData wraps them.
			CryptoStream cs = new CryptoStream(ms, encrypt.CreateEncryptor(keyb, ivb), CryptoStreamMode.Write);
			try
			{
				cs.Write(decBytes, 0, decBytes.Length);
				cs.FlushFinalBlock();
				// Sealed with the user's own key, so the saved configuration alone does not give the password.
				outBuf = ProtectedData.Protect(ms.ToArray(), null, DataProtectionScope.CurrentUser);
			}
			finally
			{ 
				ms.Close();
				cs.Close();
			}
			// Base64 keeps the binary result storable as an XML string.
			return Convert.ToBase64String(outBuf);
		}
	
		internal static string DecryptString(string src)
		{
			// An empty stored value means no password and skips decryption.
			if(src.Length == 0)
			{
				return "";
			}
			// Malformed Base64 throws here, outside any try.
			byte[] encBytes = Convert.FromBase64String(src);
			try
			{
				encBytes = ProtectedData.Unprotect(encBytes, null, DataProtectionScope.CurrentUser);
			}
			// A password saved before it was sealed with the user's key is read as it is.
			catch(CryptographicException){}
			// The plaintext is never longer than the padded ciphertext, so this buffer always fits
			// it.
			byte[] decBytes = new byte[encBytes.Length];
			RijndaelManaged decrypt = new RijndaelManaged();
			MemoryStream ms = new MemoryStream(encBytes);
			CryptoStream cs = new CryptoStream(ms, decrypt.CreateDecryptor(keyb, ivb), CryptoStreamMode.Read);
			int read = 0;
			try
			{
				// If decryption throws, read stays 0 and the method returns an empty string.
				read = cs.Read(decBytes, 0, decBytes.Length);
			}
			catch{}
			finally
			{ 
				ms.Close();
				cs.Close();    			
			}
			return Encoding.UTF8.GetString(decBytes, 0, read);
		}	
	}

	public class WebFeedPath
	{
		private string[] pathParts;
		private readonly char[] PATH_SEP = new char[]{'\\'};

		public WebFeedPath(string path)
		{
			// Splits on backslash only; a path with no backslash yields one part.
			pathParts = path.Split(PATH_SEP);
		}

		public string ParentFolder
		{
			get
			{
				// For "A\B\C" this gives "A\B". For a single part such as "C", it joins zero parts
				// and gives an empty string.
				return String.Join("\\", pathParts, 0, pathParts.Length - 1);
			}
		}
		public string Name
		{
			get
			{
				// The last part: "C" for "A\B\C", or an empty string for an empty or
				// trailing-backslash path.
				return pathParts[pathParts.Length - 1];
			}
		}
	}

	public delegate void LogEvent(string message, bool userFriendly);
	public delegate void LogException(string message);

	/// <summary>
	/// Maps to an &lt;opml&gt; root element with no namespace. It holds a head element and a body
	/// element.
	/// </summary>
	[System.Xml.Serialization.XmlRootAttribute("opml", Namespace="", IsNullable=false)]
	public class OpmlDocument {
    
			public OpmlHead head;
    
			/// <summary>
			/// Each array item is written as an &lt;outline&gt; element inside &lt;body&gt;.
			/// </summary>
			[System.Xml.Serialization.XmlArrayItemAttribute("outline", IsNullable=false)]
			public opmloutline[] body;
	}


	public class OpmlHead {
    
			public string title;
	}

}
