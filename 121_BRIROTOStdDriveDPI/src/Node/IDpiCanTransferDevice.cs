using BRIROTO.BasicObjects;
using BRIROTO.Comm;
using BRIROTO.DataModel;

namespace BRIROTO.StdDrive.DPI.Node
{
    /// <summary>
    /// Reports whether a device can be transferred. When it cannot, TransferInfoMessage holds text
    /// that explains why.
    /// </summary>
    public interface IDpiCanTransferDevice
    {
        /// <summary>
        /// Gets a value indicating whether this instance can transfer.
        /// </summary>
        /// <value><c>true</c> if this instance can transfer; otherwise, <c>false</c>.</value>
        bool CanTransfer { get; }

        /// <summary>
        /// Gets the transfer info message.
        /// </summary>
        /// <value>The transfer info message.</value>
        string TransferInfoMessage { get; }
    }
}
