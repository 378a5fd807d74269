using BRIROTO.UseServices.Export;
using BRIROTO.UseServices.Tags;
using BRIROTO.StdDrive.DPI.PeripheralPorts;
using DeviceLogix.Comm;
using System;
using BRIROTO.Comm;
using ElnoVan;
using BRIROTO.BasicObjects;

namespace BRIROTO.StdDrive.DPI.PortVerification
{
  /// <summary>
  /// The Port Verification Translator object containg the methods to access the object services of the
  /// Port Verification class of the DPI module.
  /// </summary>
  public interface IDpiPortVerificationTranslator
  {
    /// <summary>
    /// Both the port number and the virtual-port flag select which device is addressed. The
    /// returned UInt16 is the highest instance number on that port, which bounds the instance
    /// passed to ReadDeviceInformation.
    /// </summary>
    ResponseMessage<UInt16> ReadMaxInstNumber(Byte portNumber, Boolean virtualPort);

    /// <summary>
    /// Queued only; the result reaches the caller through clientCallback along with userToken.
    /// </summary>
    void ReadDeviceConflictBits(Byte portNumber, Boolean virtualPort,
      object userToken, MessagePriority priority, Response<ConflictBits> clientCallback);

    /// <summary>
    /// The ports are passed as PortBitFlags, so bit 15 has no named meaning. The callback receives
    /// the accepted value.
    /// </summary>
    void WritePortAcceptCommand(byte portNumber, bool virtualPort, PortBitFlags data,
      object userToken, MessagePriority priority, Response<PortBitFlags> clientCallback);

    /// <summary>
    /// The instance should lie between 1 and the value from ReadMaxInstNumber for the same port and
    /// virtual flag.
    /// </summary>
    void ReadDeviceInformation(Byte portNumber, Boolean virtualPort, UInt16 instance,
      object userToken, MessagePriority priority, Response<DpiPortVerifDeviceInfo> clientCallback);
  }
}
