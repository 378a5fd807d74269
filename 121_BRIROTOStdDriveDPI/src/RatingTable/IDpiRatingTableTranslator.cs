using System;
using System.Collections.Generic;
using System.Linq;
using BRIROTO.Comm;
using ElnoVan;
using BRIROTO.BasicObjects;

namespace BRIROTO.StdDrive.DPI.RatingTable
{
  /// <summary>
  /// The Rating Table Translator object containg the methods to access the object services of the
  /// RatingTable class of the DPI module.
  /// </summary>
  public interface IDpiRatingTableTranslator
  {
    /// <summary>
    /// Reads the numeric classification that determines the forward current rating in amps
    /// and the voltage class of the power conversion device for the connected drive.
    /// (synchronous version)
    /// </summary>
    /// <param name="portNumber">The port of the device</param>
    /// <param name="virtualPort">True if the message is addressed to the DPI's virtual port</param>
    /// <returns>The synchronous response to the Rating Code attribute.</returns>
    ResponseMessage<UInt32> ReadDeviceRatingCode(Byte portNumber, Boolean virtualPort, MessagePriority priority);
    
    /// <summary>
    /// Reads the numeric classification that determines the forward current rating in amps
    /// and the voltage class of the power conversion device for the connected drive.
    /// (asynchronous version -using event queue)  The event queue version allows the
    /// application to read values during a heartbeat.
    /// </summary>
    /// <param name="portNumber">The port of the device</param>
    /// <param name="virtualPort">True if the message is addressed to the DPI's virtual port</param>
    /// <param name="userToken">The user information for the callback task</param>
    /// <param name="priority">The relative priority of the event queue job to send</param>
    /// <param name="clientCallback">The callback to call when the event is complete</param>
    void ReadDeviceRatingCode(Byte portNumber, Boolean virtualPort,
      object userToken, MessagePriority priority, Response<UInt32> clientCallback);
    
    /// <summary>
    /// Reads the bit mask value for the rating options available from the rating table (synchronous version).
    /// </summary>
    /// <param name="portNumber">The port of the device</param>
    /// <param name="virtualPort">True if the message is addressed to the DPI's virtual port</param>
    /// <returns>The synchronous response to the Rating Option Bit Mask attribute.</returns>
    ResponseMessage<Byte> ReadRatingOptionBitMask(Byte portNumber, Boolean virtualPort, MessagePriority priority);
    
    /// <summary>
    /// Reads the bit mask value for the rating options available from the rating table
    /// (asynchronous version).
    /// </summary>
    /// <param name="portNumber">The port of the device</param>
    /// <param name="virtualPort">True if the message is addressed to the DPI's virtual port</param>
    /// <param name="userToken">The user information for the callback task</param>
    /// <param name="priority">The relative priority of the event queue job to send</param>
    /// <param name="clientCallback">The callback to call when the event is complete</param>
    void ReadRatingOptionBitMask(Byte portNumber, Boolean virtualPort,
      object userToken, MessagePriority priority, Response<Byte> clientCallback);
    
    /// <summary>
    /// Reads the bit mask value for the Rating Option that is active for the drive (synchronous version).
    /// </summary>
    /// <param name="portNumber">The port of the device</param>
    /// <param name="virtualPort">True if the message is addressed to the DPI's virtual port</param>
    /// <returns>The synchronous response to the Active Rating Option Bit Mask attribute.</returns>
    ResponseMessage<Byte> ReadActiveRatingOptions(Byte portNumber, Boolean virtualPort, MessagePriority priority);
    
    /// <summary>
    /// Reads the bit mask value for the Rating Option that is active for the drive (asynchronous version).
    /// </summary>
    /// <param name="portNumber">The port of the device</param>
    /// <param name="virtualPort">True if the message is addressed to the DPI's virtual port</param>
    /// <param name="userToken">The user information for the callback task</param>
    /// <param name="priority">The relative priority of the event queue job to send</param>
    /// <param name="clientCallback">The callback to call when the event is complete</param>
    void ReadActiveRatingOptions(Byte portNumber, Boolean virtualPort,
      object userToken, MessagePriority priority, Response<Byte> clientCallback);
    
    /// <summary>
    /// Writes the bit mask value for the Rating Option that is active for the drive (synchronous version).
    /// </summary>
    /// <param name="portNumber">The port of the device</param>
    /// <param name="virtualPort">True if the message is addressed to the DPI's virtual port</param>
    /// <returns>The synchronous response to the Active Rating Option Bit Mask attribute.</returns>
    ResponseMessage<Byte> WriteActiveRatingOptions(Byte portNumber, Boolean virtualPort, Byte data, MessagePriority priority);
    
    /// <summary>
    /// Writes the bit mask value for the Rating Option that is active for the drive (asynchronous version).
    /// </summary>
    /// <param name="portNumber">The port of the device</param>
    /// <param name="virtualPort">True if the message is addressed to the DPI's virtual port</param>
    /// <param name="userToken">The user information for the callback task</param>
    /// <param name="priority">The relative priority of the event queue job to send</param>
    /// <param name="clientCallback">The callback to call when the event is complete</param>
    void WriteActiveRatingOptions(Byte portNumber, Boolean virtualPort, Byte data,
      object userToken, MessagePriority priority, Response<Byte> clientCallback);
    
    /// <summary>
    /// Reads the catalog number, rating, and descriptive text that is active for the drive
    /// (synchronous version).
    /// </summary>
    /// <param name="portNumber">The port of the device</param>
    /// <param name="virtualPort">True if the message is addressed to the DPI's virtual port</param>
    /// <returns>The synchronous response to the Active Rating Text attribute.</returns>
    ResponseMessage<String> ReadActiveRatingText(Byte portNumber, Boolean virtualPort, MessagePriority priority);
    
    /// <summary>
    /// Reads the catalog number, rating, and descriptive text that is active for the drive
    /// (asynchronous version).
    /// </summary>
    /// <param name="portNumber">The port of the device</param>
    /// <param name="virtualPort">True if the message is addressed to the DPI's virtual port</param>
    /// <param name="userToken">The user information for the callback task</param>
    /// <param name="priority">The relative priority of the event queue job to send</param>
    /// <param name="clientCallback">The callback to call when the event is complete</param>
    void ReadActiveRatingText(Byte portNumber, Boolean virtualPort,
      object userToken, MessagePriority priority, Response<String> clientCallback);
    
    /// <summary>
    /// Reads the catalog number that is active for the drive (synchronous version).
    /// </summary>
    /// <param name="portNumber">The port of the device</param>
    /// <param name="virtualPort">True if the message is addressed to the DPI's virtual port</param>
    /// <returns>The synchronous response to the Active Catalog Number Text attribute.</returns>
    ResponseMessage<String> ReadActiveCatalogNumberText(Byte portNumber, Boolean virtualPort, MessagePriority priority);
    
    /// <summary>
    /// Reads the catalog number that is active for the drive (asynchronous version).
    /// </summary>
    /// <param name="portNumber">The port of the device</param>
    /// <param name="virtualPort">True if the message is addressed to the DPI's virtual port</param>
    /// <param name="userToken">The user information for the callback task</param>
    /// <param name="priority">The relative priority of the event queue job to send</param>
    /// <param name="clientCallback">The callback to call when the event is complete</param>
    void ReadActiveCatalogNumberText(Byte portNumber, Boolean virtualPort,
      object userToken, MessagePriority priority, Response<String> clientCallback);
    
    /// <summary>
    /// Reads the description of the classification that determines the forward current rating in amps
    /// and the voltage class of the power conversion device for the connected drive (synchronous version).
    /// </summary>
    /// <param name="portNumber">The port of the device</param>
    /// <param name="virtualPort">True if the message is addressed to the DPI's virtual port</param>
    /// <returns>The synchronous response to the Active Descriptive Text attribute.</returns>
    ResponseMessage<String> ReadActiveDescriptiveText(Byte portNumber, Boolean virtualPort, MessagePriority priority);
    
    /// <summary>
    /// Reads the description of the classification that determines the forward current rating in amps
    /// and the voltage class of the power conversion device for the connected drive (asynchronous version).
    /// </summary>
    /// <param name="portNumber">The port of the device</param>
    /// <param name="virtualPort">True if the message is addressed to the DPI's virtual port</param>
    /// <param name="userToken">The user information for the callback task</param>
    /// <param name="priority">The relative priority of the event queue job to send</param>
    /// <param name="clientCallback">The callback to call when the event is complete</param>
    void ReadActiveDescriptiveText(Byte portNumber, Boolean virtualPort,
      object userToken, MessagePriority priority, Response<String> clientCallback);
    
    /// <summary>
    /// Reads the description of the drive rating for those ratings that report a bit value in b320 and
    /// the bit index is turned on (synchronous version).
    /// (from the drive tables...)
    /// </summary>
    /// <param name="portNumber">The port of the device</param>
    /// <param name="virtualPort">True if the message is addressed to the DPI's virtual port</param>
    /// <param name="bitIndex">The bit index to look for in the record.  Each bit has two descriptions linked
    /// to it.  Bits 0 thru 7.</param>
    /// <returns>The synchronous response to the Option Text Low attribute.</returns>
    ResponseMessage<String> ReadOptionTextLow(Byte portNumber, Boolean virtualPort, UInt16 bitIndex, MessagePriority priority);
    
    /// <summary>
    /// Reads the description of the drive rating for those ratings that report a bit value in b320 and
    /// the bit index is turned on (asychronous version).
    /// (from the drive tables...)
    /// </summary>
    /// <param name="portNumber">The port of the device</param>
    /// <param name="virtualPort">True if the message is addressed to the DPI's virtual port</param>
    /// <param name="bitIndex">The bit index to look for in the record.  Each bit has two descriptions linked
    /// to it.  Bits 0 thru 7.</param>
    /// <param name="userToken">The user information for the callback task</param>
    /// <param name="priority">The relative priority of the event queue job to send</param>
    /// <param name="clientCallback">The callback to call when the event is complete</param>
    void ReadOptionTextLow(Byte portNumber, Boolean virtualPort, UInt16 bitIndex,
      object userToken, MessagePriority priority, Response<String> clientCallback);
    
    /// <summary>
    /// Reads the description of the drive rating for those ratings that report a bit value in b320 and
    /// the bit index is turned on (synchronous version).
    /// (from the drive tables...)
    /// </summary>
    /// <param name="portNumber">The port of the device</param>
    /// <param name="virtualPort">True if the message is addressed to the DPI's virtual port</param>
    /// <param name="bitIndex">The bit index to look for in the record.  Each bit has two descriptions linked
    /// to it.  Bits 0 thru 7.</param>
    /// <returns>The synchronous response to the Option Text High attribute.</returns>
    ResponseMessage<String> ReadOptionTextHigh(Byte portNumber, Boolean virtualPort, UInt16 bitIndex, MessagePriority priority);
    
    /// <summary>
    /// Reads the description of the drive rating for those ratings that report a bit value in b320 and
    /// the bit index is turned on (asynchronous version).
    /// (from the drive tables...)
    /// </summary>
    /// <param name="portNumber">The port of the device</param>
    /// <param name="virtualPort">True if the message is addressed to the DPI's virtual port</param>
    /// <param name="bitIndex">The bit index to look for in the record.  Each bit has two descriptions linked
    /// to it.  Bits 0 thru 7.</param>
    /// <param name="userToken">The user information for the callback task</param>
    /// <param name="priority">The relative priority of the event queue job to send</param>
    /// <param name="clientCallback">The callback to call when the event is complete</param>
    void ReadOptionTextHigh(Byte portNumber, Boolean virtualPort, UInt16 bitIndex,
      object userToken, MessagePriority priority, Response<String> clientCallback);

    /// <summary>
    /// Reads all the rating table data.  This has to split up the table into the small
    /// 512 byte chunk.
    /// </summary>
    /// <param name="portNumber">The port we are using.</param>
    /// <param name="virtualPort">Is this for virtual port or not.</param>
    /// <param name="instance">The instance number we want to check (watch, it is not 1 based).</param>
    /// <param name="progressTask">Valid progress task to use...</param>
    /// <returns>The message with the data.  List is the compressed data (may need to compressed this
    /// itself to write back correctly, etc).</returns>
    ResponseMessage<List<Byte>> ReadAllRatingTableData(Byte portNumber,
      Boolean virtualPort, UInt16 instance, ProgressTask progressTask);

    /// <summary>
    /// Reads the size of the rating table compressed data. (synchronous version)
    /// </summary>
    /// <param name="portNumber">The port of the device</param>
    /// <param name="virtualPort">True if the message is addressed to the DPI's virtual port</param>
    /// <param name="instance">The instance to check (watch, it is not 1 based).</param>
    /// <returns>The synchronous response of the size of the rating table compressed data</returns>
    ResponseMessage<UInt32> ReadRatingTableCompressedSize(Byte portNumber,
      Boolean virtualPort, UInt16 instance, MessagePriority priority);

    /// <summary>
    /// Reads the size of the rating table compressed data. (asynchronous event queue version)
    /// </summary>
    /// <param name="portNumber">The port of the device</param>
    /// <param name="virtualPort">True if the message is addressed to the DPI's virtual port</param>
    /// <param name="instance">The instance to check (watch, it is not 1 based).</param>
    /// <param name="userToken"></param>
    /// <param name="priority"></param>
    /// <param name="clientCallback"></param>
    void ReadRatingTableCompressedSize(Byte portNumber, Boolean virtualPort, UInt16 instance,
      object userToken, MessagePriority priority, Response<UInt32> clientCallback);

    /// <summary>
    /// The 512 byte blocks of rating table data.
    /// </summary>
    /// <param name="portNumber">The port of the device</param>
    /// <param name="virtualPort">True if the message is addressed to the DPI's virtual port</param>
    /// <param name="instance">The instance to check (watch, it is not 1 based).</param>
    /// <param name="index">The sub-index to read (we are using the write/select to do this
    /// in the translator...  This is DIFFERENT than drive ports, etc).</param>
    /// <returns>An array of bytes</returns>
    ResponseMessage<Byte[]> ReadRatingTableData(Byte portNumber, Boolean virtualPort, UInt16 instance,
      UInt16 index, MessagePriority priority);

    /// <summary>
    /// The 512 byte blocks of rating table data. (asynchronous event queue version)
    /// </summary>
    /// <param name="portNumber">The port of the device</param>
    /// <param name="virtualPort">True if the message is addressed to the DPI's virtual port</param>
    /// <param name="instance">The instance to check (watch, it is not 1 based).</param>
    /// <param name="index">The sub-index to read (we are using the write/select to do this
    /// in the translator...  This is DIFFERENT than drive ports, etc).</param>
    /// <param name="userToken"></param>
    /// <param name="priority"></param>
    /// <param name="clientCallback"></param>
    void ReadRatingTableData(Byte portNumber, Boolean virtualPort, UInt16 instance,
      UInt16 index, object userToken, MessagePriority priority, Response<Byte[]> clientCallback);
  }
}
