namespace BRIROTO.GUI.Utilities
{
	/// <summary>
	/// Plain enum with default values, Up being 0 through Right being 3.
	/// </summary>
	public enum FlipDirection
	{
		Up, Down, Left, Right,
		// The next free value, read by 077.
		SlideOut
	};
}
