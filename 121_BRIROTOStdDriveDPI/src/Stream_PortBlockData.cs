/*
 * Holds a port's parsed configuration blocks alongside their raw byte blocks; both lists start
 * null until assigned.
 */
using System.Collections.Generic;

using BRIROTO.DataModel;
using BRIROTO.BasicObjects;
using BRIROTO.StdDrive.DPI.Config;
using log4net;

namespace BRIROTO.StdDrive.DPI
{
	public class Stream_PortBlockData
	{
		public List<DpiConfigBlock> ConfigBlocks { get; set; }
		public List<byte[]> RawBlocks { get; set; }

		public Stream_PortBlockData()
		{
		}
	}
}
