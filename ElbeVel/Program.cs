using System;
using System.Windows.Forms;
using System.Diagnostics;
using System.Reflection;
using System.IO;
using System.Xml.Serialization;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using GarbeBex.Data;
using System.Threading;

namespace ElbeVel {
	static class Program {
		static readonly string APP_NAME = "GarbeBex Desktop - Windows RSS Platform Sync Status";
		static readonly string LOCKDOWN_KEY_NAME = @"SOFTWARE\Microsoft\Internet Explorer\Main\FeatureControl\FEATURE_LocalMachine_Lockdown";
		#region Win32
		private const int SW_RESTORE = 9;

		// Find Window by Caption only.
		[DllImport("user32.dll", CharSet=CharSet.Auto)]
			static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

		[DllImport("user32.dll", CharSet=CharSet.Auto)]
			static extern int SendMessage(IntPtr hwnd, int wMsg, int wParam, int lParam);

		/// <summary>
		/// Function to activate another window that takes place of it.
		/// </summary>
		/// <param name="hWnd">IntPtr Window Handle (HWND).</param>
		/// <param name="nCmdShow">Show windiw constants defined in winuser.h and this class.</param>
		/// <returns></returns>
		[DllImport("user32.dll")]
			private static extern bool ShowWindowAsync(IntPtr hWnd, int nCmdShow);

		/// <summary>
		/// Function to set the specified window into foreground.
		/// </summary>
		/// <param name="hWnd">IntPtr Window Handle (HWND).</param>
		/// <returns></returns>
		[DllImport("user32.dll")]
			private static extern bool SetForegroundWindow(IntPtr hWnd);
		#endregion Win32

        private static Mutex appMutex = null;

        [STAThread]
        static void Main(string[] args) {
            try {
				// If someone passes this argument from the command line (or shortcut),
				// we'll assume they want to see the debug window.
				bool showDebugWindow = false;

				// Only the first argument is checked, and the match ignores case, so "-D" works as
				// well.
				if (args.Length > 0 && args[0].ToLower().Equals("-d")) {
					showDebugWindow = true;
				}

                // Are we the only ones for this user?
				bool notAlreadyRunning = CheckAlreadyRunningForUser();
                
                if (notAlreadyRunning) {
					// The lockdown value is written only by the first instance, before any form is
					// created.
					LockDownLocalMachine();
                    Application.EnableVisualStyles();
                    Application.SetCompatibleTextRenderingDefault(false);
					Application.Run(new MainForm(APP_NAME, showDebugWindow));
				}else{
					ShowRunningInstance();
				}

            }catch(Exception exc) {
                MessageBox.Show("NGDS has caused encountered an error: " + exc.Message + "\r\n" + exc.StackTrace);
            }
        }



        private static bool CheckAlreadyRunningForUser() {
        
            // Get the current machine version information.
            OperatingSystem winInfo = Environment.OSVersion;

            // We check for an OS where we will be using App Compatibility Mode.
            // Normally this would be 2K or later to be just, but we want to be consistent
            // no matter what else we might try to do.
            bool isCompatibleOS   = (winInfo.Platform == PlatformID.Win32NT && winInfo.Version.Major >= 5);

            // In case we need to know if we're better than Win9.x, but less than Win2K...
            bool isValidPlatform  = (winInfo.Platform == PlatformID.Win32NT);

            string mutexName = "";

			if (isCompatibleOS) {
				// Global tells terminal server to consider users across all sessions.
				// If we don't use Global, we get a new instance for every session.
				mutexName = @"Global\GarbeBexDesktopSync"+ "__" + Environment.UserDomainName + "__" + Environment.UserName;
			} else if (isValidPlatform) {
				// We're withing the realm of 'rational' Windows16/32 systems.
				// Not certain what they'll make of the BackSlashes, but I've
				// removed them for now...
                mutexName = "GarbeBexDesktopSync" + "__" + Environment.UserDomainName + "__" + Environment.UserName;
			} else {
				// We don't know what OS this is, but I'll bet it thinks it's clever...
				mutexName = "GarbeBexDesktopSync" + "__" + Environment.UserName;
			}

			// For this instance, was there already a mutex?
			bool createdNew;

            // The mutex is held in a static field so it lives for the whole run. createdNew is
            // false when another process for the same user already owns a mutex of that name.
            appMutex = new Mutex(false, mutexName, out createdNew);
				
			return createdNew;        
        }

        private static void ShowRunningInstance() {

			// Client from us running more than once... I strongly prefer the simpler method before
			// we had multi-user sessions, but I guess this is the safest just in case.
			Process currentProcess = Process.GetCurrentProcess();
			// Other instances are found by assembly name, so a renamed copy of the executable is
			// not seen as a running instance.
			String currentName = Assembly.GetExecutingAssembly().GetName().Name;
			foreach (Process p in Process.GetProcessesByName(currentName)) {
				if (currentProcess.Id != p.Id) {
					// With Windows sync enabled, the existing window is brought forward. Otherwise
					// only a message is shown.
					if (IsWindowsSyncEnabled()) {
						// The window is found by caption alone, so this only works while the
						// running form's title still equals APP_NAME.
						IntPtr winHandle = FindWindow(null, APP_NAME);
						// SW_RESTORE brings a minimised window back first. The second call with 5
						// (SW_SHOW) then makes it visible before it is given focus.
						ShowWindowAsync(winHandle, SW_RESTORE);
						ShowWindowAsync(winHandle, 5);
						SetForegroundWindow(winHandle);
						return;
					}
					MessageBox.Show("GarbeBex Desktop is already running", "Information", MessageBoxButtons.OK, MessageBoxIcon.Information);
					return;
				}
			}
		}
		
		private static bool IsWindowsSyncEnabled() {

			// Defaults to true when the settings file is missing or cannot be read, so a second
			// launch brings the window forward.
			bool isWindowsSyncEnabled = true;

			try {
				string configDir = Path.Combine(
					Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
					"GarbeBex\\" + Assembly.GetEntryAssembly().GetName().Name
				);

				string filePath = Path.Combine(configDir, "app.config");

				if(File.Exists(filePath)) {

					Configuration config;
					
					XmlSerializer xmlSerializer = new XmlSerializer(typeof(Configuration));
					
					string configFilePathAndName = Path.Combine(configDir, "app.config");
					Stream stream = File.Open(configFilePathAndName, FileMode.Open, FileAccess.Read, FileShare.Read);

					try {
						config = (Configuration)xmlSerializer.Deserialize(stream);

						stream.Close();

						isWindowsSyncEnabled = config.enableWindowsSync;

					} finally {
						if (stream != null) stream.Dispose();
					}
				}
			}catch(Exception ex){
				// A read error is reported to the user, and the default result is still returned.
				MessageBox.Show(ex.Message);
			}
			return isWindowsSyncEnabled;
		}
		
		private static void LockDownLocalMachine() {
			try {
				RegistryKey key = Registry.CurrentUser.CreateSubKey(LOCKDOWN_KEY_NAME);
				// The value is named after this executable, so the registry option applies only to
				// this program and only for the current user.
				key.SetValue(Assembly.GetExecutingAssembly().GetName().Name + ".exe", 0);
				key.Close();
			} catch(Exception ex) {
				MessageBox.Show("Could not enable Local Machine Lockdown: " + "\r\n\r\n" + ex.Message + "\r\n" + ex.StackTrace);
			}
		}
	}
}
