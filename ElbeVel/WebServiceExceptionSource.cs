using System;

namespace ElbeVel
{
	/// <summary>
	/// The part of the program a web service error comes from. MainForm reports Windows sync
	/// errors as WINDOWS_SYNC and WebServiceExceptionHandler tests SYNCSUBS; they are one source.
	/// </summary>
	public enum WebServiceExceptionSource
	{
		WINDOWS_SYNC = 0,
		SYNCSUBS = 0,
		NOTIFIER = 1
	}

	/// <summary>
	/// The kind of the current web service error (WebServiceExceptionHandler.WSExectionType).
	/// </summary>
	public enum WebServiceExceptionType
	{
		NONE,
		HTTP,
		SOAP
	}
}
