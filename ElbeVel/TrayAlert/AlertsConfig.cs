using System;

namespace ElbeVel.TrayAlert
{
	/// <summary>
	/// How new items are announced: the reader fades in, pops up, or only the tray icon changes.
	/// </summary>
	public enum NotifyShowType
	{
		FADE = 0,
		POPUP = 1,
		NONE = 2
	}

	/// <summary>
	/// Which items the reader shows: every unread item or only those new since the last check.
	/// </summary>
	public enum PostShowType
	{
		SHOW_ALL_UNREAD = 0,
		SHOW_ONLY_NEW = 1
	}

	/// <summary>
	/// How much of an item the reader shows.
	/// </summary>
	public enum DisplayType
	{
		FULL = 0,
		SUMMARY = 1,
		HEADLINE = 2
	}

	/// <summary>
	/// The notifier's settings, saved as trayAlert.config (XmlSerializer). Times are in
	/// milliseconds: AlertShowInterval 1 000 to 60 000, AlertInterval 60 000 to 6 000 000
	/// (the notifier options page shows them as seconds and minutes).
	/// </summary>
	[Serializable()]
	public class AlertsConfig
	{
		public NotifyShowType NotifyShow = NotifyShowType.FADE;
		public int AlertShowInterval = 5000;
		public PostShowType PostShow = PostShowType.SHOW_ALL_UNREAD;
		public DisplayType DisplayOption = DisplayType.FULL;
		public int AlertInterval = 300000;

		// The GarbeBex location whose feeds the notifier watches.
		public string LocationName = string.Format("{0}-GarbeBexDesktopNotifier", System.Environment.MachineName);
		public int LocationID = -1;
		public string SyncToken = "";

		public AlertsConfig()
		{
		}

		public AlertsConfig(AlertsConfig o)
		{
			NotifyShow = o.NotifyShow;
			AlertShowInterval = o.AlertShowInterval;
			PostShow = o.PostShow;
			DisplayOption = o.DisplayOption;
			AlertInterval = o.AlertInterval;
			LocationName = o.LocationName;
			LocationID = o.LocationID;
			SyncToken = o.SyncToken;
		}
	}
}
