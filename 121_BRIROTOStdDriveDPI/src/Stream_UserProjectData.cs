/*
 * Plain holder of user project data as public read-write properties with an implicit parameterless
 * constructor; it has no logic.
 */
using System.Xml.Serialization;

namespace BRIROTO.StdDrive.DPI
{
	public class Stream_UserProjectData
	{
		public string HarmonyPath { get; set; }
		public string AuxCommData { get; set; }
		public int StaticAssemblyNumber { get; set; }
		public int NumberOfPorts { get; set; }
		public string UserDefinedText { get; set; }
		public int NumberOfQDMParameters { get; set; }
		public string QDMParameterList { get; set; }
		public int AccessLevel { get; set; }
	}
}
