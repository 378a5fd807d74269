/*
 * Holds six text labels for bits 2 and 3 of Common Logic Status: one for each of the four on/off
 * combinations of the two bits and one for each bit alone. All six are given to the constructor
 * and have private setters, so an instance does not change after it is built.
 */
namespace BRIROTO.StdDrive.DPI.DeviceInfo
{
    using BRIROTO.BasicObjects;
    using BRIROTO.DataModel;
    using BRIROTO.StdDrive.DPI.Config;
    using BRIROTO.StdDrive.DPI.Properties;
    using ElnoVan;

    /// <summary>Represents the combination of bit 2 and bit 3 of Common Logic Status.</summary>
    public class DpiCmnLgcStsBit2_3Redef
    {
        public string OffOffState { get; private set; }

        public string OffOnState { get; private set; }

        public string OnOffState { get; private set; }

        public string OnOnState { get; private set; }

        public string Bit2Status { get; private set; }

        public string Bit3Status { get; private set; }

        public DpiCmnLgcStsBit2_3Redef(string offOffState, string offOnState,
            string onOffState, string onOnState, string bit2Status, string bit3Status)
        {
            OffOffState = offOffState;
            OffOnState = offOnState;
            OnOffState = onOffState;
            OnOnState = onOnState;
            Bit2Status = bit2Status;
            Bit3Status = bit3Status;
        }
    }
}
