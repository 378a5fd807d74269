/*
 * Declares per-port reads and writes of device data, each addressed by a byte port number. Most
 * calls are asynchronous: they take a user token, a message priority and a typed callback that
 * receives the result. Family text, configuration text, series number, one of the reset overloads
 * and TestConnection return their result directly instead.
 */
using System;
using System.Collections.Generic;

using BRIROTO.BasicObjects;

namespace BRIROTO.StdDrive.DSI
{
  public interface IDsiDeviceInfoTranslator
  {
    bool SupportsChecksum { get; }

    ResponseMessage<string> ReadFamilyText(byte portNumber);
    ResponseMessage<string> ReadConfigurationText(byte portNumber);
    ResponseMessage<byte> ReadSeriesNumber(byte portNumber);
    void ReadSupportBits(byte portNumber, object userToken, MessagePriority priority, Response<DsiSupportBits> callback);
		/// <summary>
		/// Delivers a separate 16-bit word from ReadSupportBits, typed as DsiExtendedSupportBits.
		/// </summary>
		void ReadExtendedSupportBits(byte portNumber, object userToken, MessagePriority priority, Response<DsiExtendedSupportBits> callback);
    void ReadStatusText(byte portNumber, object userToken, MessagePriority priority, Response<string> callback);
    /// <summary>
    /// International form of ReadStatusText, with the same arguments and result type.
    /// </summary>
    void ReadInternationalStatusText(byte portNumber, object userToken, MessagePriority priority, Response<string> callback);
    void ReadPassword(byte portNumber, object userToken, MessagePriority priority, Response<ushort> callback);
    /// <summary>
    /// Blocking form of the reset; the overload below reports through a callback.
    /// </summary>
    ResponseMessage ResetToDefaults(byte portNumber, MessagePriority priority);
    void ResetToDefaults(byte portNumber, object userToken, MessagePriority priority, Response callback);
    void ReadApplicationProgramName(byte portNumber, object userToken, MessagePriority priority, Response<string> callback);
    void ReadInternationalApplicationProgramName(byte portNumber, object userToken, MessagePriority priority, Response<string> callback);
    void ReadFirmwareBuildNumber(byte portNumber, object userToken, MessagePriority priority, Response<ushort> callback);
    void ReadProgramChecksum(byte portNumber, object userToken, MessagePriority priority, Response<ushort> callback);
    /// <summary>
    /// Delivers a 16-bit value, while ReadNVSCRC below delivers 32 bits.
    /// </summary>
    void ReadNVSChecksum(byte portNumber, object userToken, MessagePriority priority, Response<ushort> callback);
    void ReadLanguage(byte portNumber, object userToken, MessagePriority priority, Response<StdDrvLanguage> callback);
    /// <summary>
    /// The callback receives a StdDrvLanguage, the same type that was written.
    /// </summary>
    void WriteLanguage(StdDrvLanguage language, byte portNumber, object userToken, MessagePriority priority, Response<StdDrvLanguage> callback);
    void ReadSupportedLanguageList(byte portNumber, object userToken, MessagePriority priority, Response<List<StdDrvLanguage>> callback);
    ResultInfo TestConnection(byte portNumber);

    void ReadAdcCfgSig(byte portNumber, object userToken, MessagePriority priority, Response<Guid> callback);

    void ReadNVSCRC(byte portNumber, object userToken, MessagePriority priority, Response<uint> callback);
  }
}
