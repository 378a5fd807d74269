/*
 * Holds a serial number and a manufacture date as integers.
 */
namespace BRIROTO.StdDrive.DPI
{
    public class Stream_MfgData
    {
        public int lSerialNumber;
        public int lDateOfManufacture;
    }
}
