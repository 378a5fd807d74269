/*
 * Pairs a product identity (vendor, device type, product code, revision and name) passed to
 * CIPProductID with text output that shows only its display name.
 */
using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;

namespace TorvaZa.ConnectedComponentsWorkbench.ControllerChange
{
    public class CIPProduct : CIPProductID
    {
        public CIPProduct(ushort vendorID, ushort deviceType, ushort productCode, MajorMinorRevision revision, string productName)
            :base(vendorID, deviceType, productCode, revision, productName)
        {

        }

        public override string ToString()
        {
            return DisplayName;
        }
    }
}
