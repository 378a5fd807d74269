/*
 * Carries one device's identity as read from a port: a family code and a config code, each with
 * its text, all set once in the constructor.
 */
namespace BRIROTO.StdDrive.DPI.PortVerification
{
    public class DpiPortVerifDeviceInfo
    {
        public byte FamilyCode { get; private set; }
        public byte ConfigCode { get; private set; }

        public string FamilyText { get; private set; }
        public string ConfigText { get; private set; }

        public DpiPortVerifDeviceInfo(byte familyCode, byte configCode, string familyText, string configText )
        {
            FamilyCode = familyCode;
            ConfigCode = configCode;

            FamilyText = familyText;
            ConfigText = configText;
        }

    }
}
