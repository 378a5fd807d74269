/*
 * Plain data holder for one parameter's descriptor, range, default and units.
 */
using System;
using ElnoVan;

namespace BRIROTO.StdDrive.DSI {
	class DsiParameterItemDefinitionDataV2
	{
		public DsiParameterDescriptor Descriptor;
		public UInt16 Minimum;
		public UInt16 Maximum;
		public UInt16 Default;
		public String Units;
	}
}
