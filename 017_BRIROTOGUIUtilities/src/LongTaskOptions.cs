using System;
using System.Windows.Forms;

namespace BRIROTO.GUI.Utilities
{
	/// <summary>
	/// Flags that can be combined; None means no option is set.
	/// </summary>
	[Flags]
	public enum LongTaskOptions : uint
	{
		None = 0,
		Modeless = 0x1,
		AutoCloseProgress = 0x2,
		TopMost = 0x4,

		// Other names callers use: closing when done, running without a modal window; the
		// progress window always offers cancel.
		HideProgressIfNoError = AutoCloseProgress,
		kCloseDialogWhenDone = AutoCloseProgress,
		StartAndForget = Modeless,
		AllowCancel = None,
		IsCancelable = None,
		Cancelable = None,
		CancelButton = None,
		ShowCancelButton = None,
		ShowProgress = None,
		ShowModalProgress = None,
		ProgressDialog = None,
		ShowModalDialogOnDelay = None,
		DPITask = None,
		SelectBrowse = None,
		PowerPopup = None
	}
}
