using System;

namespace BRIROTO.GUI.Utilities
{
	[Flags]
	public enum PrintManagerOptions : uint
	{
		/// <summary>
		/// Flags enum that holds a single option for now.
		/// </summary>
		NoSelectionPrompt = 0x1,
		// The next free bits, assigned here: the pages print in portrait; a wide table is tiled over several pages.
		Portrait = 0x2,
		TileParameterToMultiplePages = 0x4
	}
}
