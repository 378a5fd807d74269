using System;
using System.Collections.Generic;

namespace BRIROTO.StdDrive.DSI.FileGroup
{
	/// <summary>
	/// Group config groups a series of related elements (db parameters).
	/// </summary>
	class DsiGroupConfigData
	{
		public ushort Number = 0;
		public string Name = null;
		/// <summary>
		/// Parameter numbers belonging to this group; null until set.
		/// </summary>
		public IList<ushort> Elements = null;

		/// <summary>
		/// MinValue marks a name or element list that has not yet been given a time.
		/// </summary>
		public DateTime NameTime = System.DateTime.MinValue;
		public DateTime ElementsTime = System.DateTime.MinValue;
	}
}
