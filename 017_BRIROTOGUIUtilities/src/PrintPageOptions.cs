/*
 * Header choice for a printed page; None is an alias of NoHeader.
 */
namespace BRIROTO.GUI.Utilities
{
	public enum PrintPageOptions
	{
		NoHeader = 0,
		AppendHeader = 1,
		None = NoHeader
	}
}
