namespace BRIROTO.GUI.Utilities
{
	public enum FlipType
	{
		/// <summary>
		/// The 0x10 bit tells the Go values apart from the Flip values; the low bits choose the
		/// side.
		/// </summary>
		FlipToOtherSide = 0x00,
		FlipToSideA = 0x01,
		FlipToSideB = 0x02,
		GoToOtherSide = 0x10,
		GoToSideA = 0x11,
		GoToSideB = 0x12,
		GoToCurrentSide = 0x13,
		FlipToA = FlipToSideA,
		FlipToB = FlipToSideB,
		CrossFadeSideAToSideB = FlipToOtherSide,
		InstantSideASmallerToLargerSize = GoToSideA,
		// Other names 077 reads: a flip from the side shown to the other one, or to a given side.
		SideAToSideB = FlipToOtherSide, SideBToSideA = FlipToOtherSide,
		SideA = FlipToSideA, SideB = FlipToSideB
	}
}
