/*
 * Holds vendor, product type and product code as ushorts, plus major and minor bytes, in one value
 * type.
 */
namespace BRIROTO.DeviceLogix
{
    #region ASAKey
    public struct TOPOLOGY_ASAKEY
    {
        public ushort vendorId;
        public ushort productType;
        public ushort productCode;
        public byte major;
        public byte minor;


    }
    #endregion
}
