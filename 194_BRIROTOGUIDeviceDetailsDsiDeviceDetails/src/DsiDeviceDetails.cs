using BRIROTO.GUI.DeviceDetails.DpiDeviceDetails;
using BRIROTO.StdDrive.DSI;

namespace BRIROTO.GUI.DeviceDetails.DsiDeviceDetails
{
    /// <summary>
    /// The Details tab of the DSI properties: the rows of DeviceDetails (description, family,
    /// configuration, port, revision), read from the DSI device information of the port's module.
    /// </summary>
    public class DsiDeviceDetails : DeviceDetails<IDsiDeviceInfo>
    {
        protected override string DescriptionOf(IDsiDeviceInfo info) { return info.DeviceDescription; }

        protected override string FamilyOf(IDsiDeviceInfo info) { return info.FamilyText; }

        protected override string ConfigOf(IDsiDeviceInfo info) { return info.ConfigText; }
    }
}
