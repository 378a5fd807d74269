using System;

namespace BRIROTO.GUI.Utilities
{
	[Flags]
	public enum PrintManagerOptions : uint
	{
		/// <summary>
		/// Flags enum that holds a single option for now.
		/// </summary>
		NoSelectionPrompt = 0x1
	}
}
