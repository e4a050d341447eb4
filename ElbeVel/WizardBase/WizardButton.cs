using System;

namespace ElbeVel.WizardBase
{
	/// <summary>
	/// The wizard buttons a page offers. None disables every button, Cancel included;
	/// DisabledCancel alone leaves only Cancel enabled. Cancel is enabled with any other flag.
	/// </summary>
	[Flags]
	public enum WizardButton
	{
		None = 0,
		Back = 1,
		Next = 2,
		Finish = 4,
		DisabledCancel = 8
	}
}
