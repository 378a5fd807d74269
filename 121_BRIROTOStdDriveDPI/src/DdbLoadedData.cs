/*
 * Holds the support bits read from the DB for a device, and flags for whether those bits were
 * invalid and whether untrusted info should be reloaded.
 */
using System.Windows.Forms;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.UseComm.Dpi;
using ElnoVan;


namespace BRIROTO.StdDrive.DPI
{
	/// <summary>
	/// Contains captured physical device information from the DB.
	/// </summary>
	internal class DdbLoadedData
	{
		public DpiProductSupportOptions SupportBits;
		public DpiProductExtendedSupportOptions ExtendedSupportBits;
		public bool DdbSupportBitsWereInvalid = false;
		public bool ReloadNotTrustedDdbInfo = false;
		public bool ReloadNotTrustedVirtualOnDualDdbInfo = false;
	}
}
