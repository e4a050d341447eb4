using System;

namespace ElbeVel
{
	/// <summary>
	/// A feed's status error other than a Windows download error (SubscriptionDownloadStatus.OtherErrors).
	/// NONE and FEED_NONE are the same value: no error.
	/// </summary>
	public enum FEED_STATUS_ERROR
	{
		NONE = 0,
		FEED_NONE = 0,
		FEED_CREATE_FAILED = 1
	}
}
