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
		TopMost = 0x4
	}
}
