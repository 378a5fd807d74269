using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Threading;
using log4net;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.DataModel.AddIns;
using BRIROTO.DataModel.UseComm;
using BRIROTO.StdDrive.DPI.Config;
using ElnoVan;

namespace BRIROTO.StdDrive.DPI.DeviceInfo
{
  /// <summary>
  /// The interface that an object must implement to be a DPI Device Information Class
  /// </summary>
  [Guid("e8bbf14d-f7d3-4bdf-8a80-6099ef6f550b")]
  public interface IDpiDeviceInfoClass : IDpiModuleData, IEventSource
  {
    /// <summary>
    /// Call when the configuration has changed and passes the date/time the configuration
    /// was changed in the form of a utc time stamp.
    /// </summary>
    /// <param name="utcTimeStamp">UTC time stamp that corresponds to when the configuration was
    /// changed.</param>
    void ConfigValueChanged(DateTime utcTimeStamp);

    /// <summary>
    /// Tries to substitute a trivial request to test a connection that requires a response,
    /// which does something harmless.   Returns the result.   Must probably be overridden
    /// for virtual ports.
    /// </summary>
    ResultInfo TestConnection();

    /// <summary>
    /// Gets a device image for this device.   Returns null if not supported.
    /// </summary>
    Image Image { get; }

    /// <summary>
    /// The upload command's Xml options structure.  
    /// </summary>
    DpiXmlLoadOptions UploadXmlOptions { get; }

    /// <summary>
    /// The download command's Xml options structure.  
    /// </summary>
    DpiXmlLoadOptions DownloadXmlOptions { get; }
     
    #region Access To This Device's DPI Device Information Values

    /// <summary>
    /// The device description.
    /// </summary>
    string DeviceDescription { get; }

    /// <summary>
    /// An path to a help file for this device.
    /// </summary>
    string DeviceHelpPath { get; }
     
    /// <summary>
    /// The family text.
    /// </summary>
    string FamilyText { get; }

    /// <summary>
    /// The extra family text.
    /// </summary>
    string ExtraFamilyText { get; }

    /// <summary>
    /// The extra config text.
    /// </summary>
    string ExtraConfigText { get; }
 
    /// <summary>
    /// Product series number.
    /// </summary>
    byte ProductSeriesNumber { get; }

    /// <summary>
    /// Number of components.
    /// </summary>
    IDpiComponentCountValue ComponentCount { get; }
   /// <summary>
   /// The components.
   /// </summary>
    ReadOnlyCollection<IDpiDeviceInfoInstance> Components { get; }



    /// <summary>
    /// Unlike the other text values here, the user text is writable and takes part in
    /// configuration, since it implements IWritableValue, IConfigValue and IDpiConfigWritableValue.
    /// The translator has both a plain and an international write for it, so keep this value and
    /// both translator writes in step when the write path changes.
    /// </summary>
    IDpiUserTextValue UserText { get; }
    /// <summary>
    /// The status text is read-only and trendable. The translator reads it through ReadStatusText
    /// and ReadIntrntnlStatusText, but nothing in this interface lets a caller change it.
    /// </summary>
    IDpiStatusTextValue StatusText { get; }
    /// <summary>
    /// This is a plain string, not a value object, so it carries no owner, support flag or trend.
    /// It lines up with the synchronous ReadConfigurationText on the translator, which returns a
    /// ResponseMessage instead of taking a callback.
    /// </summary>
    string ConfigText { get; }
    /// <summary>
    /// Check IsSupported and IsValid before trusting the number, because a device may not provide
    /// the CRC or may report one that is not valid. The value is a uint and matches ReadNvsCrc on
    /// the translator. ReadNvsChecksum is a separate ushort read and should not be treated as the
    /// same value.
    /// </summary>
    IDpiNvsCrcValue NvsCrc { get; }
    /// <summary>
    /// ConstantOptions holds the static product options alongside the value read from the device.
    /// When IsPeripheral is true, the per-parameter options do not apply. Callers must branch on it
    /// before interpreting parameter options.
    /// </summary>
    IDpiSupportBitsValue SupportBits { get; }
    /// <summary>
    /// Not every device supports this attribute, so check IsSupported before showing or comparing
    /// the date.
    /// </summary>
    IDpiDateOfManufactureValue DateOfManufacture { get; }
    /// <summary>
    /// This is the device-level serial number. The per-component serial number is
    /// IDpiSerialNumValue on IDpiDeviceInfoInstance. Both expose IsSupported and both hold a uint,
    /// so do not mix the two up.
    /// </summary>
    IDpiSerialNumberValue SerialNumber { get; }
    /// <summary>
    /// Unlike its neighbours, this value is not ITrendable, so it cannot be trended like the
    /// others. Check IsSupported before reading the redefinition.
    /// </summary>
    IDpiLgcStsRedefinitionValue LogicStatusRedefinition { get; }
    /// <summary>
    /// Both technical support texts share one interface. Each has its own IsSupported, so check
    /// them one by one. The translator offers writes for them, but this interface exposes them only
    /// as readable.
    /// </summary>
    IDpiTechSupportTextValue TechSupportText1 { get; }
    /// <summary>
    /// This is read through ReadTechSupport2 and written through WriteTechSupport2. It is kept
    /// apart from TechSupportText1 and is never merged with it.
    /// </summary>
    IDpiTechSupportTextValue TechSupportText2 { get; }
    /// <summary>
    /// This is read-only to callers, while the translator returns a mutable List of byte from
    /// ReadFamilyCodeList. Wrapping that list keeps callers from changing the stored codes. An
    /// empty collection is still a valid result.
    /// </summary>
    ReadOnlyCollection<byte> CompatibleFamilyCodes { get; }
    /// <summary>
    /// As with SupportBits, ConstantOptions carries the static extended options next to the value
    /// read from the device.
    /// </summary>
    IDpiExtendedSupportBitsValue ExtendedSupportBits { get; }
    /// <summary>
    /// The entries are byte port numbers, the same type the translator takes as portNumber. When
    /// one of these is passed to a translator call, set virtualPort to true so the number is taken
    /// as a virtual port.
    /// </summary>
    ReadOnlyCollection<byte> SupportedVirtualPorts { get; }
    /// <summary>
    /// This is a ushort parameter index obtained from ReadSiLgcCmdParIndex. It is a bare number,
    /// not a value object, so it has no support flag or change notification.
    /// </summary>
    ushort LogicCommandParameter { get; }
    /// <summary>
    /// This is a ushort parameter index obtained from ReadSiLgcStsParIndex. Like the command index
    /// above, it is a bare number and is not refreshed through a value object.
    /// </summary>
    ushort LogicStatusParameter { get; }
    /// <summary>
    /// The translator reads and writes this signature as a Guid through ReadAdcCfgSig and
    /// WriteAdcCfgSig. Any change to how it is stored must keep a Guid round trip.
    /// </summary>
    IDpiAdcConfigSignatureValue AdcConfigSignature { get; }
    /// <summary>
    /// This is a bare ushort read once through the synchronous ReadSiDriverCode call.
    /// </summary>
    ushort SiDriverCode { get; }
    /// <summary>
    /// This is a plain string from ReadCustomizationText. The translator also has
    /// ReadIntrntnlCustomizationText, but only one text is exposed here.
    /// </summary>
    string CustomizationText { get; }
    #endregion

    #region Upload/Download Port Objects

    /// <summary>
    /// This Upload Port Object provides access to a generic upload command object, which is a synchronous call
    /// (and DO NOT call it from a GUI Thread), to upload the ini data to the caller.
    /// </summary>
    IDpiUploadPort UploadPort { get; }
    /// <summary>
    /// This Download Port Object provides access to a generic download command object, which 
    /// is a synchronous write call for a long task (and DO NOT call it from a GUI Thread) that downloads ini data 
    /// to the device.
    /// </summary>
    IDpiDownloadPort DownloadPort { get; }
    /// <summary>
    /// This provides the port that a proxy should consider calling if it needs to make a long task transfer on a GUI thread.
    /// This port is considered the preferred port, however, any port can be written to.   This usually would be set to 
    /// 1 because it is a standard port.
    /// </summary>
    int PreferredDefaultPort { get; }
    #endregion
  }

  /// <summary>
  /// Interface for the component count item value.
  /// </summary>
  public interface IDpiComponentCountValue : IReadableValue<byte>, IGraphableInteger, ITrendable
  {
    /// <summary>
    /// Parent component.
    /// </summary>
    IDpiDeviceInfoClass Owner { get; }
  }
  /// <summary>
  /// Interface for the 'date of manufacture; value.
  /// </summary>
  public interface IDpiDateOfManufactureValue : IReadableValue<DateTime>, IGraphableInteger, ITrendable
  {
    /// <summary>
    /// Parent component.
    /// </summary>
    IDpiDeviceInfoClass Owner { get; }
    /// <summary>
    /// If supported by the device.
    /// </summary>
    bool IsSupported { get; }
  }
  /// <summary>
  /// Interface for the device info instance item.
  /// </summary>
  public interface IDpiDeviceInfoInstance
  {
    /// <summary>
    /// Parent component.
    /// </summary>
    IDpiDeviceInfoClass Owner { get; }
    /// <summary>
    /// Component instance.
    /// </summary>
    byte ComponentInstance { get; }
    /// <summary>
    /// Name.
    /// </summary>
    IDpiNameValue Name { get; }
    /// <summary>
    /// Revision.
    /// </summary>
    IDpiRevisionValue Revision { get; }
    /// <summary>
    /// Change number.
    /// </summary>
    IDpiChangeNumberValue ChangeNumber { get; }
    /// <summary>
    /// Flash object count.
    /// </summary>
    IDpiFlashInstanceCountValue FlashObjectCount { get; }
    /// <summary>
    /// Serial number.
    /// </summary>
    IDpiSerialNumValue SerialNumber { get; }
    /// <summary>
    /// Flash object list.
    /// </summary>
    ReadOnlyCollection<IDpiFlashInstance> FlashObjects { get; }
  }
  /// <summary>
  /// Interface for the flash instance item.
  /// </summary>
  public interface IDpiFlashInstance
  {
    /// <summary>
    /// The parent 'device info instance' component.
    /// </summary>
    IDpiDeviceInfoInstance Component { get; }
    /// <summary>
    /// Flash Object Instance
    /// </summary>
    ushort FlashObjectInstance { get; }
    /// <summary>
    /// The flash object's name.
    /// </summary>
    IDpiFlashInstanceNameValue Name { get; }
    /// <summary>
    /// The flash object's revision.
    /// </summary>
    IDpiFlashInstanceRevisionValue Revision { get; }
    /// <summary>
    /// Flash checksum.
    /// </summary>
    IDpiFlashInstanceChecksumValue Checksum { get; }
  }
  /// <summary>
  /// Interface for the flash instance count value.
  /// </summary>
  public interface IDpiFlashInstanceCountValue : IReadableValue<ushort>, IGraphableInteger, ITrendable
  {
    /// <summary>
    /// The parent 'device info instance' component.
    /// </summary>
    IDpiDeviceInfoInstance Owner { get; }
  }
  /// <summary>
  /// Interface for the flash instance checksum value.
  /// </summary>
  public interface IDpiFlashInstanceChecksumValue : IReadableValue<ushort>, IGraphableInteger, ITrendable
  {
    /// <summary>
    /// The parent 'flash instance' component.
    /// </summary>
    IDpiFlashInstance Owner { get; }
  }
  /// <summary>
  /// Interface for the component name value object.
  /// </summary>
  public interface IDpiNameValue : IReadableValue<string>, ITrendable
  {
    /// <summary>
    /// The parent 'device info instance' component.
    /// </summary>
    IDpiDeviceInfoInstance Owner { get; }
  }
  /// <summary>
  /// Interface for the flash instance name value object.
  /// </summary>
  public interface IDpiFlashInstanceNameValue : IReadableValue<string>, ITrendable
  {
    /// <summary>
    /// The parent 'flash instance' component.
    /// </summary>
    IDpiFlashInstance Owner { get; }
  }
  /// <summary>
  /// Interface for the revision value object.
  /// </summary>
  public interface IDpiRevisionValue : IReadableValue<Version>, ITrendable
  {
    /// <summary>
    /// The parent 'device info instance' component.
    /// </summary>
    IDpiDeviceInfoInstance Owner { get; }
  }
  /// <summary>
  /// Interface for the flash instance revision value object.
  /// </summary>
  public interface IDpiFlashInstanceRevisionValue : IReadableValue<Version>, ITrendable
  {
    /// <summary>
    /// The parent 'flash instance' component.
    /// </summary>
    IDpiFlashInstance Owner { get; }
  }
  /// <summary>
  /// Interface for the serial number value object.
  /// </summary>
  public interface IDpiSerialNumValue : IReadableValue<uint>, IGraphableInteger, ITrendable
  {
    /// <summary>
    /// The parent 'device info instance' component.
    /// </summary>
    IDpiDeviceInfoInstance Owner { get; }
    /// <summary>
    /// If this value is supported in the device (this must be a serial number attribute,
    /// not a serial number service).
    /// </summary>
    bool IsSupported { get; }
  }
  /// <summary>
  /// Interface for the user text value item.
  /// </summary>
  public interface IDpiUserTextValue : IReadableValue<string>, IWritableValue<string>, IConfigValue, ITrendable, IDpiConfigWritableValue
  {
    /// <summary>
    /// Parent component.
    /// </summary>
    IDpiDeviceInfoClass Owner { get; }
  }
  /// <summary>
  /// Interface for the status text value item.
  /// </summary>
  public interface IDpiStatusTextValue : IReadableValue<string>, ITrendable
  {
    /// <summary>
    /// Parent component.
    /// </summary>
    IDpiDeviceInfoClass Owner { get; }
  }
  /// <summary>
  /// Interface of the NvsCrc Value object.
  /// </summary>
  public interface IDpiNvsCrcValue : IReadableValue<uint>, IGraphableInteger, ITrendable
  {
    /// <summary>
    /// Parent component.
    /// </summary>
    IDpiDeviceInfoClass Owner { get; }
    /// <summary>
    /// If this number is valid.
    /// </summary>
    bool IsValid { get; }
    /// <summary>
    /// If this number supported..
    /// </summary>
    bool IsSupported { get; set; }
  }
  /// <summary>
  /// Interface for the support bits value item.
  /// </summary>
  public interface IDpiSupportBitsValue : IReadableValue<DpiProductSupportOptions>, ITrendable
  {
    /// <summary>
    /// Parent component.
    /// </summary>
    IDpiDeviceInfoClass Owner { get; }

    /// <summary>
    /// The product static options'
    /// </summary>
    DpiProductSupportOptions ConstantOptions { get; }

    /// <summary>
    /// If the Peripheral flag is set in the support bits. If the Peripheral flag is set
    /// parameter_t::Options will not apply. Callers are should verify whether the device 
    /// is a peripheral or non peripheral device.
    /// </summary>
    bool IsPeripheral { get; }
  }
  /// <summary>
  /// Interface for the serial number value item.
  /// </summary>
  public interface IDpiSerialNumberValue : IReadableValue<uint>, IGraphableInteger, ITrendable
  {
    /// <summary>
    /// Parent component.
    /// </summary>
    IDpiDeviceInfoClass Owner { get; }
    /// <summary>
    /// Identifies if the value can be retrieved.
    /// </summary>
    bool IsSupported { get; }
  }
  /// <summary>
  /// Interface for the logic status redef value.
  /// </summary>
  public interface IDpiLgcStsRedefinitionValue : IReadableValue<DpiCmnLgcStsBit2_3Redef>
  {
    /// <summary>
    /// Parent component.
    /// </summary>
    IDpiDeviceInfoClass Owner { get; }
    /// <summary>
    /// If its supported property.
    /// </summary>
    bool IsSupported { get; }
  }
  /// <summary>
  /// Interface for the technical support text value item.
  /// </summary>
  public interface IDpiTechSupportTextValue : IReadableValue<string>, ITrendable
  {
    /// <summary>
    /// Parent component.
    /// </summary>
    IDpiDeviceInfoClass Owner { get; }
    /// <summary>
    /// Identifies if the value is supported or not.
    /// </summary>
    bool IsSupported { get; }
  }
  /// <summary>
  /// Interface for the extended support bits value item.
  /// </summary>
  public interface IDpiExtendedSupportBitsValue : IReadableValue<DpiProductExtendedSupportOptions>, ITrendable
  {
    /// <summary>
    /// Parent component.
    /// </summary>
    IDpiDeviceInfoClass Owner { get; }
    /// <summary>
    /// Constant options.
    /// </summary>
    DpiProductExtendedSupportOptions ConstantOptions { get; }
  }
  /// <summary>
  /// Interface for the upload port.
  /// </summary>
  public interface IDpiUploadPort : IReadableValue
   {
    /// <summary>
    /// Parent component.
    /// </summary>
    IDpiDeviceInfoClass Owner { get; }
    /// <summary>
    /// This is a synchronous call to allow this port object to be used in other GUI'ed interfaces.
    /// This should be automatically called in a long task data context.
    /// </summary>
    /// <param name="taskData">The long task's data.</param>
    /// <param name="options">The upload file options.</param>
    /// <param name="priority">The upload's priority.</param>
    ResponseMessage SynchronousRead(LongTaskData taskData, DpiUploadOptions options, MessagePriority priority);
   }
  /// <summary>
  /// Interface for the download port
  /// </summary>
  public interface IDpiDownloadPort
  {
    /// <summary>
    /// Owner
    /// </summary>
    IDpiDeviceInfoClass Owner { get; }
    /// <summary>
    /// This is a synchronous call to allow this port object to be used in other GUI'ed interfaces.
    /// This should be automatically called in a long task data context.
    /// </summary>
    /// <param name="taskData">The long task's data.</param>
    /// <param name="options">The download options.</param>
    /// <param name="priority">The upload's priority.</param>
    ResponseMessage SynchronousWrite(LongTaskData taskData, DpiDownloadOptions options, MessagePriority priority);
  }

  /// <summary>
  /// Data exchange interface that reads and writes the device information attributes of a port.
  /// </summary>
  public interface IDpiDeviceInfoTranslator
  {
    /// <summary>
    /// Reads the family text.
    /// </summary>
    ResponseMessage<string> ReadFamilyText(byte portNumber, bool virtualPort);
    /// <summary>
    /// Reads the product series number.
    /// </summary>
    ResponseMessage<byte> ReadSeriesNumber(byte portNumber, bool virtualPort);
    /// <summary>
    /// Reads the number of components.
    /// </summary>
    void ReadNumberOfComponents(byte portNumber, bool virtualPort, object userToken, MessagePriority priority,
      Response<byte> callback);
    /// <summary>
    /// Reads the user text.
    /// </summary>
    void ReadUserText(byte portNumber, bool virtualPort, object userToken, MessagePriority priority,
      Response<string> callback);
    /// <summary>
    /// Writes the user text.
    /// </summary>
    void WriteUserText(byte portNumber, bool virtualPort, string userText, object userToken, MessagePriority priority,
      Response<string> callback);
    /// <summary>
    /// Reads the status text.
    /// </summary>
    void ReadStatusText(byte portNumber, bool virtualPort, object UserToken, MessagePriority priority,
      Response<string> callback);
    /// <summary>
    /// Reads the configuration text.
    /// </summary>
    ResponseMessage<string> ReadConfigurationText(byte portNumber, bool virtualPort);
    /// <summary>
    /// Reads the NVS checksum.
    /// </summary>
    void ReadNvsChecksum(byte portNumber, bool virtualPort, object userToken, MessagePriority priority,
      Response<ushort> callback);
    /// <summary>
    /// Reads the class revision.
    /// </summary>
    ResponseMessage<ushort> ReadClassRevision(byte portNumber, bool virtualPort);
    /// <summary>
    /// Reads the support bits.
    /// </summary>
    void ReadSupportBits(byte portNumber, bool virtualPort, object userToken, MessagePriority priority,
      Response<DpiProductSupportOptions> callback);
    /// <summary>
    /// Reads the date of manufacture.
    /// </summary>
    void ReadDateOfManufacture(byte portNumber, bool virtualPort, object userToken, MessagePriority priority,
      Response<DateTime> callback);
    /// <summary>
    /// Reads the serial number.
    /// </summary>
    void ReadSerialNumber(byte portNumber, bool virtualPort, object userToken, MessagePriority priority,
      Response<uint> callback);
    /// <summary>
    /// Reads the logic status redefinition.
    /// </summary>
    void ReadLgcStsRedef(byte portNumber, bool virtualPort, object userToken, MessagePriority priority,
      Response<DpiCmnLgcStsBit2_3Redef> callback);
    /// <summary>
    /// Reads the first technical support text.
    /// </summary>
    void ReadTechSupport1(byte portNumber, bool virtualPort, object userToken, MessagePriority priority,
      Response<string> callback);
    /// <summary>
    /// Writes the first technical support text.
    /// </summary>
    void WriteTechSupport1(byte portNumber, bool virtualPort, string supportText, object userToken, MessagePriority priority,
      Response<string> callback);
    /// <summary>
    /// Reads the second technical support text.
    /// </summary>
    void ReadTechSupport2(byte portNumber, bool virtualPort, object userToken, MessagePriority priority,
      Response<string> callback);
    /// <summary>
    /// Writes the second technical support text.
    /// </summary>
    void WriteTechSupport2(byte portNumber, bool virtualPort, string supportText, object userToken, MessagePriority priority,
      Response<string> callback);
    /// <summary>
    /// Reads the compatible family code list.
    /// </summary>
    ResponseMessage<List<byte>> ReadFamilyCodeList(byte portNumber, bool virtualPort);
    /// <summary>
    /// Reads the extended support bits.
    /// </summary>
    void ReadExtendedSupportBits(byte portNumber, bool virtualPort, object UserToken, MessagePriority priority,
      Response<DpiProductExtendedSupportOptions> callback);
    /// <summary>
    /// Reads the international status text.
    /// </summary>
    void ReadIntrntnlStatusText(byte portNumber, bool virtualPort, object UserToken, MessagePriority priority,
      Response<string> callback);
    /// <summary>
    /// Reads the international user text.
    /// </summary>
    void ReadIntrntnlUserText(byte portNumber, bool virtualPort, object userToken, MessagePriority priority,
      Response<string> callback);
    /// <summary>
    /// Writes the international user text.
    /// </summary>
    void WriteIntrntnlUserText(byte portNumber, bool virtualPort, string userText, object userToken, MessagePriority priority,
      Response<string> callback);
    /// <summary>
    /// Reads the supported virtual ports.
    /// </summary>
    ResponseMessage<List<byte>> ReadSupportedVirtualPorts(byte portNumber, bool virtualPort);
    /// <summary>
    /// Reads the NVS CRC.
    /// </summary>
    void ReadNvsCrc(byte portNumber, bool virtualPort, object userToken, MessagePriority priority,
      Response<uint> callback);
    /// <summary>
    /// Reads the logic command parameter index.
    /// </summary>
    ResponseMessage<ushort> ReadSiLgcCmdParIndex(byte portNumber, bool virtualPort);
    /// <summary>
    /// Reads the logic status parameter index.
    /// </summary>
    ResponseMessage<ushort> ReadSiLgcStsParIndex(byte portNumber, bool virtualPort);
    /// <summary>
    /// Reads the ADC configuration signature.
    /// </summary>
    void ReadAdcCfgSig(byte portNumber, bool virtualPort, object userToken, MessagePriority priority,
      Response<Guid> callback);
    /// <summary>
    /// Writes the ADC configuration signature.
    /// </summary>
    void WriteAdcCfgSig(byte portNumber, bool virtualPort, Guid guid, object userToken, MessagePriority priority,
      Response<Guid> callback);
    /// <summary>
    /// Reads the driver code.
    /// </summary>
    ResponseMessage<ushort> ReadSiDriverCode(byte portNumber, bool virtualPort);
    /// <summary>
    /// Reads the customization text.
    /// </summary>
    ResponseMessage<string> ReadCustomizationText(byte portNumber, bool virtualPort);
    /// <summary>
    /// Reads the international customization text.
    /// </summary>
    ResponseMessage<string> ReadIntrntnlCustomizationText(byte portNumber, bool virtualPort);
    /// <summary>
    /// Reads a component's name.
    /// </summary>
    void ReadComponentName(byte portNumber, bool virtualPort, ushort componentInstance, object userToken, MessagePriority priority,
      Response<string> callback);
    /// <summary>
    /// Reads a component's revision.
    /// </summary>
    void ReadComponentRevision(byte portNumber, bool virtualPort, ushort componentInstance, object UserToken, MessagePriority priority,
      Response<Version> callback);
    /// <summary>
    /// Reads a component's change number.
    /// </summary>
    void ReadComponentChangeNum(byte portNumber, bool virtualPort, ushort componentInstance, object userToken, MessagePriority priority,
      Response<byte> callback);
    /// <summary>
    /// Reads a component's first flash object instance.
    /// </summary>
    ResponseMessage<ushort> ReadFirstFlashObjectInstance(byte portNumber, bool virtualPort, ushort componentInstance, MessagePriority priority);
    /// <summary>
    /// Reads a component's number of flash objects.
    /// </summary>
    void ReadNumberOfFlashObjects(byte portNumber, bool virtualPort, ushort componentInstance, object userToken, MessagePriority priority,
      Response<byte> callback);
    /// <summary>
    /// Reads a component's serial number.
    /// </summary>
    void ReadComponentSerialNumber(byte portNumber, bool virtualPort, ushort componentInstance, object userToken, MessagePriority priority,
      Response<uint> callback);
    /// <summary>
    /// Reads a component's international name.
    /// </summary>
    void ReadIntrntnlComponentName(byte portNumber, bool virtualPort, ushort componentInstance, object userToken, MessagePriority priority,
      Response<string> callback);
    /// <summary>
    /// Reads the flash class revision.
    /// </summary>
    ResponseMessage<ushort> ReadFlashClassRev(byte portNumber, bool virtualPort);
    /// <summary>
    /// Reads a flash object's name.
    /// </summary>
    void ReadFlashName(byte portNumber, bool virtualPort, ushort flashInstance, object userToken, MessagePriority priority,
      Response<string> callback);
    /// <summary>
    /// Reads a flash object's revision.
    /// </summary>
    void ReadFlashRevision(byte portNumber, bool virtualPort, ushort flashInstance, object userToken, MessagePriority priority,
      Response<Version> callback);
    /// <summary>
    /// Reads a flash object's checksum.
    /// </summary>
    void ReadFlashChecksum(byte portNumber, bool virtualPort, ushort flashInstance, object userToken, MessagePriority priority,
      Response<ushort> callback);
    /// <summary>
    /// Reads a flash object's build number.
    /// </summary>
    ResponseMessage<ushort> ReadFlashBuildNum(byte portNumber, bool virtualPort, ushort flashInstance, MessagePriority priority);
    /// <summary>
    /// Reads a flash object's international name.
    /// </summary>
    void ReadIntrntnlFlashName(byte portNumber, bool virtualPort, ushort flashInstance, object userToken, MessagePriority priority,
      Response<string> callback);
    /// <summary>
    /// Tests the connection to the port.
    /// </summary>
    ResultInfo TestConnection(byte portNumber, bool virtualPort);
  }

}
