using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using ElbeVel.ConfigurationWizard;
using GarbeBex.Data;
using Xunit;

namespace ElbeVel.Tests
{
	/// <summary>
	/// The main window's dialogs: Options results as MainForm.ShowConfigurationDialog reads them, the
	/// update offer built from the sync-service stand-in's reply, the status list's column sort and
	/// the event viewer's log.
	/// </summary>
	public class DialogTests : IDisposable
	{
		/// <summary>
		/// A fresh folder name for each instance; xUnit builds a new instance for every test, so
		/// tests never share one.
		/// </summary>
		private readonly string home = Path.Combine(Path.GetTempPath(), "elbevel-dlg-" + Guid.NewGuid().ToString("N"));
		/// <summary>
		/// Kept so Dispose can restore the variable; if it was unset, this is null, and setting
		/// null removes the variable again.
		/// </summary>
		private readonly string oldConfigHome = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");

		public DialogTests()
		{
			Directory.CreateDirectory(home);
			// Anything that locates its configuration folder through this variable now reads and
			// writes in the temporary folder.
			Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", home);
		}

		public void Dispose()
		{
			Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", oldConfigHome);
			// The folder is deleted recursively, so whatever a dialog saved there goes with it.
			Directory.Delete(home, true);
		}

		/// <summary>Answers Yes to the dialog's confirmations.</summary>
		private class YesConfigurationDialog : ConfigurationDialog
		{
			/// <summary>
			/// Confirmations would otherwise wait for a click on a message box; returning Yes lets
			/// the confirmed action go ahead at once. The three nulls match the arguments the tests
			/// pass to the base dialog.
			/// </summary>
			public YesConfigurationDialog(MainForm owner, Configuration config, CONFIGURATION_TABS tab)
				: base(owner, null, null, tab, config, null) { }
			protected override DialogResult AskUser(string question) { return DialogResult.Yes; }
		}

		/// <summary>Shows the dialog modally as MainForm does, doing the user's part once it is shown.</summary>
		private static DialogResult Run(Form dlg, Action<Form> user)
		{
			// The handler runs inside ShowDialog, once the dialog is visible. ShowDialog returns
			// only when the dialog closes, so the user action must end by closing it, or the test
			// blocks.
			dlg.Shown += delegate { user(dlg); };
			return dlg.ShowDialog();
		}

		private static T Find<T>(Form dlg, string name) where T : Control
		{
			// Searches nested containers such as tab pages too. An unknown name makes the [0]
			// index throw, and a control of another type makes the cast throw.
			return (T)dlg.Controls.Find(name, true)[0];
		}

		[Fact]
		public void OptionsOkAfterTurningTheNotifierOnAsksForItAndEditsTheSettingsInPlace()
		{
			using (MainForm owner = new MainForm("GarbeBex Desktop", false))
			{
				Configuration config = new Configuration();
				// The notifier starts off and beta checks start on, so every assertion below sees
				// a change made through the dialog.
				config.enableTrayReader = false;
				config.checkForBetas = true;
				ConfigurationDialog dlg = new ConfigurationDialog(owner, null, null, ConfigurationDialog.CONFIGURATION_TABS.Notifier, config, null);
				DialogResult result = Run(dlg, delegate (Form f)
				{
					Find<CheckBox>(f, "chkEnableNotifier").Checked = true;
					Find<NumericUpDown>(f, "numStartDelay").Value = 7;
					Find<CheckBox>(f, "chkCheckForBetas").Checked = false;
					// OK must report that the notifier was turned on through ConfigWizardFlag,
					// report no feature to disable, and write the new values into the same
					// Configuration object that was passed in.
					Find<Button>(f, "btnOk").PerformClick();
				});

				Assert.Equal(DialogResult.OK, result);
				Assert.Equal(ConfigurationWizardForm.NOTIFIER_CONFIG, dlg.ConfigWizardFlag);
				Assert.Equal(0, dlg.DisableFeatureFlag);
				Assert.True(config.enableTrayReader);
				Assert.Equal(7, config.startDelay);
				Assert.False(config.checkForBetas);
			}
		}

		[Fact]
		public void OptionsTurningWindowsSyncOffAndResetAreReportedWithoutOk()
		{
			using (MainForm owner = new MainForm("GarbeBex Desktop", false))
			{
				Configuration config = new Configuration();
				config.enableWindowsSync = true;
				ConfigurationDialog off = new YesConfigurationDialog(owner, config, ConfigurationDialog.CONFIGURATION_TABS.WindowsSync);
				// With Windows sync on, this button (confirmed by the Yes override) closes the
				// dialog without OK. The wish to turn the feature off comes back only through
				// DisableFeatureFlag, while Reset stays false.
				Assert.NotEqual(DialogResult.OK, Run(off, delegate (Form f) { Find<Button>(f, "btnWindowsSync").PerformClick(); }));
				Assert.Equal(ConfigurationWizardForm.WRPS_CONFIG, off.DisableFeatureFlag);
				Assert.Equal(0, off.ConfigWizardFlag);
				Assert.False(off.Reset);

				// The same configuration is reused. Reset from the General tab closes without OK
				// and sets only Reset, with both flags at 0.
				ConfigurationDialog reset = new YesConfigurationDialog(owner, config, ConfigurationDialog.CONFIGURATION_TABS.General);
				Assert.NotEqual(DialogResult.OK, Run(reset, delegate (Form f) { Find<Button>(f, "btnReset").PerformClick(); }));
				Assert.True(reset.Reset);
				Assert.Equal(0, reset.ConfigWizardFlag);
				Assert.Equal(0, reset.DisableFeatureFlag);
			}
		}

		[Fact]
		public void UpdateFromTheServiceIsOfferedUnlessItsVersionIsIgnored()
		{
			using (SyncServiceStandIn service = SyncServiceStandIn.Start("user", "secret"))
			using (Control parent = new Control())
			{
				Configuration config = new Configuration();
				config.BaseServicesUrl = service.BaseUrl;
				GarbeBex.SyncManager.SyncManager syncm = new GarbeBex.SyncManager.SyncManager(parent);
				syncm.Config = config;
				// Asks as version 0.9.0.0. The reply is given to CheckForUpdatesDlg with an empty
				// ignore list, and the dialog offers the newer 1.0.0.0.
				string reply = syncm.CheckForUpdates("GarbeBex Desktop", "0.9.0.0", "False");

				CheckForUpdatesDlg offer = new CheckForUpdatesDlg(reply, new ArrayList());
				Assert.True(offer.DoShowDialog);
				Assert.Equal("1.0.0.0", offer.NewVersion);

				Assert.False(new CheckForUpdatesDlg(reply, new ArrayList(new string[] { "1.0.0.0" })).DoShowDialog);
				Assert.False(new CheckForUpdatesDlg(syncm.CheckForUpdates("GarbeBex Desktop", "1.0.0.0", "False"), new ArrayList()).DoShowDialog);
			}
		}

		[Fact]
		public void StatusListSortsByTheClickedColumnAndReverses()
		{
			using (ListView lv = new ListView())
			{
				foreach (string[] row in new string[][] { new string[] { "OK", "beta", "", "http://b/" }, new string[] { "Error", "Alpha", "404", "http://c/" }, new string[] { "OK", "gamma", "", "http://a/" } })
					lv.Items.Add(new ListViewItem(row));
				IntPtr shown = lv.Handle; // Mono's ListView sorts only once it has a window, as on screen
				ListViewColumnSorter sorter = new ListViewColumnSorter();
				lv.ListViewItemSorter = sorter;

				// As MainForm.lvSubStatus_ColumnClick: another column sorts ascending, the same one reverses.
				sorter.SortColumn = 1;
				sorter.Order = SortOrder.Ascending;
				lv.Sort();
				Assert.Equal(new string[] { "Alpha", "beta", "gamma" }, Column(lv, 1));
				sorter.Order = SortOrder.Descending;
				lv.Sort();
				Assert.Equal(new string[] { "gamma", "beta", "Alpha" }, Column(lv, 1));
				sorter.SortColumn = 3;
				sorter.Order = SortOrder.Ascending;
				lv.Sort();
				Assert.Equal(new string[] { "http://a/", "http://b/", "http://c/" }, Column(lv, 3));
			}
		}

		/// <summary>
		/// Reads one column's text in the list's current order; SubItems[0] is the item's own text.
		/// </summary>
		private static string[] Column(ListView lv, int column)
		{
			string[] texts = new string[lv.Items.Count];
			for (int i = 0; i < texts.Length; i++)
				texts[i] = lv.Items[i].SubItems[column].Text;
			return texts;
		}

		[Fact]
		public void EventViewerKeepsTheLoggedLinesAndOnlyHidesOnAUsersClose()
		{
			EventViewerDialog viewer = new EventViewerDialog();
			viewer.LogEvent("12/14/2026 12:00:00 - Initializing");
			viewer.LogEvent("12/14/2026 12:00:05 - Configuration saved");
			// Each logged line is preceded by "\r\n", so the text starts with a line break and has
			// none at the end.
			Assert.Equal("\r\n12/14/2026 12:00:00 - Initializing\r\n12/14/2026 12:00:05 - Configuration saved", viewer.CurrentEvents);

			viewer.Show();
			// While AllowClose is false, Close only hides the viewer, which keeps collecting
			// lines.
			viewer.Close();
			Assert.False(viewer.IsDisposed);
			Assert.False(viewer.Visible);
			viewer.LogEvent("12/14/2026 12:01:00 - Synchronizing manually with GarbeBex");
			Assert.EndsWith("Synchronizing manually with GarbeBex", viewer.CurrentEvents);

			viewer.AllowClose = true;
			viewer.Show();
			viewer.Close();
			// Once AllowClose is set, Close really closes and disposes the form.
			Assert.True(viewer.IsDisposed);
		}
	}
}
