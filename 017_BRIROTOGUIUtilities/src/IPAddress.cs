using System;
using BasicObjects = BRIROTO.BasicObjects;

namespace BRIROTO.GUI.Utilities
{
	/// <summary>
	/// here for backwards compatability
	/// </summary>
	[Obsolete("Use BRIROTO.BasicObjects.IPv4Address")]
	public class IPAddress : BasicObjects.IPv4Address
	{
	}
}
