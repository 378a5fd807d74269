/*
 * Implements IDsiCompare with only a parameterless constructor and no members of its own, so it
 * carries no state or behaviour.
 */
using ElnoVan;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.StdDrive.DPI;
using BRIROTO.GUI.Utilities;
using BRIROTO.DataModel.UseFile;
using BRIROTO.DataModel.MenuItems;
using BRIROTO.DataModel.Utilities;
using BRIROTO.DataModel.AddIns.GuiInterface;
using BRIROTO.StdDrive.Utilities;

namespace BRIROTO.StdDrive.DSI
{
	public class DsiCompare : IDsiCompare
	{
		#region Constructors

		public DsiCompare()
		{
		}

		#endregion
	}
}
