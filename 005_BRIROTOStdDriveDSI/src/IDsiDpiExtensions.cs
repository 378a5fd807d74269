/*
 * Models DPI data of a device as a tree. The extensions object holds user text, a serial number, a
 * component count and the components. Each component holds its name, revision, change number and
 * flash objects, and each flash object holds its name, revision and checksum. Each leaf is a
 * readable value that can signal changes and points back to its Owner. The translator is the
 * port-level reader for this data: each call takes a port number, plus a component or flash object
 * instance where needed, and answers through a callback, except for two calls that return a
 * ResponseMessage directly.
 */
using System;
using System.Collections.ObjectModel;
using System.Runtime.InteropServices;
using BRIROTO.DataModel;
using BRIROTO.BasicObjects;

namespace BRIROTO.StdDrive.DSI
{
  [Guid("FB66B1B7-D505-4A62-A8E3-6FD05C118F8A")]
  public interface IDsiDpiExtensions : IDsiModuleData
  {
    bool Supported { get; }
    IDsiUserText UserText { get; }
    IDpiSerialNumber SerialNumber { get; }
    IDpiComponentCount ComponentCount { get; }
    ReadOnlyCollection<IDpiComponent> Components { get; }
    IDsiParameterItem CmdStatSelectParameter { get; }
    void LoadCmdStatSelectData(IDsiParameterItem loadCmdStatSelectParameter);
  }

  public interface IDpiComponent
  {
    IDsiDpiExtensions Owner { get; }
    /// <summary>
    /// Held as a byte, while the translator's component reads take a ushort instance, so it widens
    /// without loss.
    /// </summary>
    byte ComponentInstance { get; }
    IDpiComponentName Name { get; }
    IDpiComponentRevision Revision { get; }
    IDpiComponentChangeNumber ChangeNumber { get; }
    IDpiFlashObjectCount FlashObjectCount { get; }
    ReadOnlyCollection<IDpiFlashObject> FlashObjects { get; }
  }

  public interface IDpiComponentName :
    IReadableValue<string>,
    IChangingValue<string>
  {
    IDpiComponent Owner { get; }
  }

  /// <summary>
  /// Exposed as a Version, while ReadDpiComponentRevision delivers a ushort, so an implementer has
  /// to convert the 16-bit value.
  /// </summary>
  public interface IDpiComponentRevision :
    IReadableValue<Version>,
    IChangingValue<Version>
  {
    IDpiComponent Owner { get; }
  }

  public interface IDpiComponentChangeNumber :
    IReadableValue<byte>,
    IChangingValue<byte>
  {
    IDpiComponent Owner { get; }
  }

  public interface IDsiDpiExtensionsTranslator
  {
    bool DpiSupported { get; }
    void ReadUserDefinableText(byte portNumber, object userToken, MessagePriority priority, Response<string> callback);
    void ReadInternationalUserDefinableText(byte portNumber, object userToken, MessagePriority priority, Response<string> callback);
    /// <summary>
    /// Both text writes answer with a string through the callback rather than a plain completion.
    /// </summary>
    void WriteUserDefinableText(byte portNumber, string userText, object userToken, MessagePriority priority, Response<string> callback);
    void WriteInternationalUserDefinableText(byte portNumber, string userText, object userToken, MessagePriority priority, Response<string> callback);
    void ReadDpiSerialNumber(byte portNumber, object userToken, MessagePriority priority, Response<uint> callback);
    void ReadDpiNumberOfComponents(byte portNumber, object userToken, MessagePriority priority, Response<byte> callback);
    void ReadDpiComponentName(byte portNumber, ushort dpiComponentInstance, object userToken, MessagePriority priority, Response<string> callback);
    void ReadDpiComponentInternationalName(byte portNumber, ushort dpiComponentInstance, object userToken, MessagePriority priority, Response<string> callback);
    void ReadDpiComponentRevision(byte portNumber, ushort dpiComponentInstance, object userToken, MessagePriority priority, Response<ushort> callback);
    void ReadDpiComponentHardwareChangeNumber(byte portNumber, ushort dpiComponentInstance, object userToken, MessagePriority priority, Response<byte> callback);
    void ReadDpiNumberOfFlashObjects(byte portNumber, ushort dpiComponentInstance, object userToken, MessagePriority priority, Response<byte> callback);
    /// <summary>
    /// Returns synchronously rather than through a callback.
    /// </summary>
    ResponseMessage<ushort> ReadDpiFirstFlashObjectInstance(byte portNumber, ushort dpiComponentInstance, MessagePriority priority);
    void ReadDpiFlashObjectName(byte portNumber, ushort dpiFlashObjInstance, object userToken, MessagePriority priority, Response<string> callback);
    void ReadDpiFlashObjectInternationalName(byte portNumber, ushort dpiFlashObjInstance, object userToken, MessagePriority priority, Response<string> callback);
    void ReadDpiFlashObjectRevision(byte portNumber, ushort dpiFlashObjInstance, object userToken, MessagePriority priority, Response<ushort> callback);
    /// <summary>
    /// Also synchronous; IDpiFlashObject has no matching build number value.
    /// </summary>
    ResponseMessage<ushort> ReadDpiFlashObjectBuildNumber(byte portNumber, ushort dpiFlashObjInstance, MessagePriority priority);
    void ReadDpiFlashObjectChecksum(byte portNumber, ushort dpiFlashObjInstance, object userToken, MessagePriority priority, Response<ushort> callback);
  }

  public interface IDpiSerialNumber :
    IReadableValue<uint>,
    IChangingValue<uint>
  {
    IDsiDpiExtensions Owner { get; }
  }

  /// <summary>
  /// Typed as a byte, matching ReadDpiNumberOfComponents, so the count can be at most 255.
  /// </summary>
  public interface IDpiComponentCount :
    IReadableValue<byte>,
    IChangingValue<byte>
  {
    IDsiDpiExtensions Owner { get; }
  }

  public interface IDpiFlashObjectCount :
    IReadableValue<byte>,
    IChangingValue<byte>
  {
    /// <summary>
    /// Owned by a component, so each component counts its own flash objects, up to 255.
    /// </summary>
    IDpiComponent Owner { get; }
  }

  public interface IDpiFlashObject
  {
    IDpiComponent Owner { get; }
    IDpiFlashObjectName Name { get; }
    IDpiFlashObjectRevision Revision { get; }
    IDpiFlashObjectChecksum Checksum { get; }

    /// <summary>
    /// A ushort, matching the dpiFlashObjInstance argument of the flash object reads.
    /// </summary>
    ushort FlashObjectInstance { get; }
  }

  public interface IDpiFlashObjectName :
    IReadableValue<string>,
    IChangingValue<string>
  {
    IDpiFlashObject Owner { get; }
  }

  /// <summary>
  /// Exposed as a Version, while ReadDpiFlashObjectRevision delivers a ushort.
  /// </summary>
  public interface IDpiFlashObjectRevision :
    IReadableValue<Version>,
    IChangingValue<Version>
  {
    IDpiFlashObject Owner { get; }
  }

  public interface IDpiFlashObjectChecksum :
    IReadableValue<ushort>,
    IChangingValue<ushort>
  {
    IDpiFlashObject Owner { get; }
  }
}
