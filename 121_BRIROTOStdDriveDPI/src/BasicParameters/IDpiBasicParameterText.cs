using BRIROTO.DataModel;
using BRIROTO.BasicObjects;

namespace BRIROTO.StdDrive.DPI.BasicParameters
{
    /// <summary>
    /// Changing parameter text. OfflineValue keeps a copy that does not need the device.
    /// </summary>
    public interface IDpiBasicParameterText : IChangingValue<string>, ITrendable
    {
        IDpiBasicParameterItem Owner { get; }

        /// <summary>
        /// This value is ALWAYS stored internally within the DPI class. The PanelView uses this
        /// value exclusively.
        /// </summary>
        KindredData<string> OfflineValue { get; }
    }
}
