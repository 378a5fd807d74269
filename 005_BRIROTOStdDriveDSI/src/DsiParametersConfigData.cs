/*
 * Serializable first-format configuration: a map from parameter number to a record holding that
 * parameter's 16-bit value.
 */
namespace BRIROTO.StdDrive.DSI
{
	using System;
	using System.Collections.Generic;

	[Serializable]
	internal class DsiParametersConfigData
	{
		public Dictionary<UInt16, DsiParameterItemConfigData> ParameterData;

		public DsiParametersConfigData()
		{ }
	}

	[Serializable]
	internal class DsiParameterItemConfigData
	{
		public UInt16 Value;
	}
}
