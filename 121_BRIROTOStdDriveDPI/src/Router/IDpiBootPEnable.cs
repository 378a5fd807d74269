/*
 * Typed BootP setting of a router that can be read, written and watched for change, with Owner
 * leading back to its router.
 */
using System.Runtime.Serialization.Formatters;
using BRIROTO.BasicObjects;
using BRIROTO.StdDrive.DPI.Parameters;

namespace BRIROTO.StdDrive.DPI.Router
{
    public interface IDpiBootPEnable :
        IReadableValue<BootPSelection>,
        IChangingValue<BootPSelection>,
        IWritableValue<BootPSelection>,
        IConfigValue,
        IChangingValue,
        IUpdateValue
    {
        IDpiRouter Owner { get; }
    }
}
