using System;

namespace BRIROTO.GUI.Utilities
{
	[Flags]
	public enum PrintOptions : uint
	{
		/// <summary>
		/// Flags that can be combined, for example Checked | Visible is 0x5.
		/// </summary>
		Checked = 0x1,
		CallForUpload = 0x2,
		Visible = 0x4,
		// Other names callers use: Selected is the checked (preselected) state; TagValid marks a task whose Tag is set.
		Selected = Checked,
		TagValid = 0x8,
		// The next free bits, assigned here: the first page always prints; the task prints in landscape; a wide table is tiled over several pages.
		AlwaysFirstPage = 0x10,
		Landscape = 0x20, LandScape = Landscape,
		TileParameterToMultiplePages = 0x40,
		DefaultSelected = 0x80, // the DSI compare's task of the port shown
	}
}
