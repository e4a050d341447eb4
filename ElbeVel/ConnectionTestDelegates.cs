using System;

namespace ElbeVel
{
	/// <summary>
	/// Reports one connection test step's result text (ConnectionTestSuite to its page).
	/// </summary>
	public delegate void UpdateConnectionTestResultsDelegate(string status);

	/// <summary>
	/// Reports the end of the connection tests and whether they all passed.
	/// </summary>
	public delegate void ConnectionTestingCompleteDelegate(bool success);
}
