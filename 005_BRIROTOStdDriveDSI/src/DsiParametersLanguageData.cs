/*
 * Serializable first-format language data: each parameter's name, defaulting to empty, plus an
 * enum subtype that adds texts keyed by byte value.
 */
namespace BRIROTO.StdDrive.DSI
{
	using System;
	using System.Collections.Generic;

	[Serializable]
	internal class DsiParametersLanguageData
	{
		public Dictionary<UInt16, DsiParameterItemLanguageData> ParameterData;
	}

	[Serializable]
	internal class DsiParameterItemLanguageData
	{
		public string Name = string.Empty;
	}

	[Serializable]
	internal class DsiParameterItemEnumLanguageData : DsiParameterItemLanguageData
	{
		public Dictionary<byte, string> Enumerations;
	}
}
