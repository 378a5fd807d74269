/*
 * A plain holder for IDpiCanTransferDevice that starts out unable to transfer and with an empty
 * message.
 */
namespace BRIROTO.StdDrive.DPI.Node
{
  internal class DpiCanTransferDevice : IDpiCanTransferDevice
  {
    public DpiCanTransferDevice()
    {
      this.CanTransfer = false;
      this.TransferInfoMessage = string.Empty;
    }

    #region IDpiCanTransferDevice Members
    public bool CanTransfer { get; set; }

    public string TransferInfoMessage { get; set; }

    #endregion
  }
}
