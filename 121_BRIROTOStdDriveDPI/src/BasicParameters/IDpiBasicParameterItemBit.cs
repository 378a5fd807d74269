using System.Collections.Specialized;
using ElnoVan;

namespace BRIROTO.StdDrive.DPI.BasicParameters
{
    /// <summary>
    /// Enum parameter whose values are bit positions. AvailableBits holds 32 flags, one per bit.
    /// </summary>
    public interface IDpiBasicParameterItemBit : IDpiBasicParameterItemEnum
    {
        /// <summary>
        /// Flags indicating which bits are available for usage in the current Node.
        /// </summary>
        BitVector32 AvailableBits { get; }
    }
}
