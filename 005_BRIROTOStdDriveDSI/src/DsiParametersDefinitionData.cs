/*
 * Serializable map from parameter number to that parameter's definition record.
 */
namespace BRIROTO.StdDrive.DSI
{
	using System;
	using System.Collections.Generic;

	[Serializable]
	internal class DsiParametersDefinitionData
	{
		public Dictionary<UInt16, DsiParameterItemDefinitionData> ParameterData;		
	}
}
