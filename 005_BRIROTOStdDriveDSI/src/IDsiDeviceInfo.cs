using System;
using System.Drawing;
using System.Runtime.InteropServices;

using BRIROTO.DataModel;
using BRIROTO.BasicObjects;

namespace BRIROTO.StdDrive.DSI
{
  /// <summary>
  /// Exposes dynamic information about the DSI peripheral. When a peripheral is selected to be mirrored 
  /// into the MELVIZA-SDK mirror structure, BRIROTO.StdDrvPmgr converts the device profile information (TPMC) 
  /// into an IDsiDeviceInfo object. The basis for determining what subclass of IDsiDeviceInfo should be 
  /// created for a given device is by the DsiId object generated from the selected device profile.
  /// </summary>
  [Guid("28b56e22-1679-4f27-807c-65a59dde6a33")]
  public interface IDsiDeviceInfo : IModuleData, IComparableModuleData
  {
    /// <summary>
    /// If FALSE, high byte characters in a DSI message may be interpretted as control characters rendering relready 
    /// communication unrealiable and possibly causing several faults.
    /// </summary>
    bool Unicode { get; }

    /// <summary>
    /// Exposes the current status of the drive as a human readable string.
    /// </summary>
    IDsiStatusText StatusText { get; }

    /// <summary>
    /// Provides an interface to reset the drive back to factory defaults.
    /// </summary>
    IDsiResetToDefaults ResetToDefaults { get; }

    /// <summary>
    /// Provides an interface to download/upload the selected port, be it a set of 
    /// parameters or an entire application profile.
    /// </summary>
    IDsiUploadPort UploadPort { get; }

    /// <summary>
    /// Provides an interface to download/upload the selected port, be it a set of 
    /// parameters or an entire application profile.
    /// </summary>
    IDsiDownloadPort DownloadPort { get; }

    /// <summary>
    /// The image of the peripheral as defined by the profile in TPMC. This image is displayed in the PortLabel as a visual reminder
    /// what peripheral is plugged into a given port.
    /// </summary>
    Image Image { get; }

		/// <summary>
		/// The members below are device details read from the peripheral on the given port.
		/// </summary>
		byte SeriesNumber { get; }
		string DeviceHelpPath { get; }
    string DeviceDescription { get; }
    byte Port { get; }
    string FamilyText { get; }
    string ConfigText { get; }

    IDsiSupportBits SupportBits { get; }
		IDsiExtendedSupportBits ExtendedSupportBits { get; }
		IDsiFirmwareBuild FirmwareBuild { get; }
    IDsiProgramChecksum ProgramChecksum { get; }
    IDsiLanguage Language { get; }

    IDsiAppProgName ApplicationProgramName { get; }

    /// <summary>
    /// Capability checks; callers test these before using the matching services.
    /// </summary>
    bool IsUnicastSupported { get; }
    bool IsRefPresetGood { get; }
    ResultInfo TestConnection();
    void ConfigValueChanged(DateTime utcTimeStamp);

    /// <summary>
    /// Check IsSupported and IsValid before using this value; the Guid alone cannot show whether it
    /// was read.
    /// </summary>
    IDsiAdcConfigSignatureValue AdcConfigSignature { get; }

    IDsiNVSCRC NVSCRC { get; }

    string ExtraFamilyText { get; }
  }

  /// <summary>
  /// Configuration signature read as a Guid, whose value can change over time.
  /// </summary>
  public interface IDsiAdcConfigSignatureValue :
    IReadableValue<Guid>,
    IChangingValue<Guid>
  {
    IDsiDeviceInfo Owner { get; }

    bool IsValid { get; }

    bool IsSupported { get; }
  }

  /// <summary>
  /// Check Supported before using the name, since some devices do not provide it.
  /// </summary>
  public interface IDsiAppProgName :
    IReadableValue<string>,
    IChangingValue<string>
  {
    IDsiDeviceInfo Owner { get; }

    bool Supported { get; }
  }
}
