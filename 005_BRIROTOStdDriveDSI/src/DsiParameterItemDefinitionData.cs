/*
 * Serializable definition record for one parameter: descriptor, 16-bit minimum, maximum and
 * default, and units defaulting to empty.
 */
namespace BRIROTO.StdDrive.DSI
{
	using System;

	[Serializable]
	internal class DsiParameterItemDefinitionData
	{
		public DsiParameterDescriptor Descriptor;
		public UInt16 Minimum;
		public UInt16 Maximum;
		public UInt16 Default;
		public string Units = string.Empty;
	}
}
