using System;
using System.Windows.Forms;

namespace BRIROTO.GUI.Utilities
{
	[Flags]
	public enum ResultMessageBoxButtons : uint
	{
		OK = 0x1,
		Yes = 0x10,
		/// <summary>
		/// Yes and No have distinct values, so they can be told apart in a combined value.
		/// </summary>
		No = 0x10000000,
		Abort = 0x100,
		Retry = 0x1000,
		Continue = 0x10000,
		Ignore = 0x100000,
		Cancel = 0x1000000,
		AbortIgnore = Abort | Ignore,
		YesNo = Yes | No
	}
}
