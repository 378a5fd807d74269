/*
 * Holds raw DLX capability bytes and help bytes, each with a size field.
 */
namespace BRIROTO.StdDrive.DPI
{
    public class SDlxData
    {
        public int nDlxCapabilitiesSize;
        public byte[] dlxCapabilities;

        public int nDlxHlpSize;
        public byte[] dlxHlpData;
    }
}
