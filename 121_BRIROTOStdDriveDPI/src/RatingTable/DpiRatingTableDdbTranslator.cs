/*
 * Answers rating table requests for a drive described by a DDB file. Port data is parsed through
 * DdbFileConnection on each request, and the rating code, option bit mask, active options and full
 * table bytes are read from its RatingTableData. Every other request, including the option write,
 * returns a failed message whose error text is the NotSupported resource instead of throwing. This
 * differs from the CSF translator, which throws for most of these. Each callback overload computes
 * its synchronous twin, sets the caller's token and passes callback and message to
 * ThreadInvoker.BeginInvoke, so unsupported requests also reach the callback.
 */
using System;
using System.Collections.Generic;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.StdDrive.DPI.DDBFile;
using ElnoVan;

namespace BRIROTO.StdDrive.DPI.RatingTable {
   internal class DpiRatingTableDdbTranslator : DdbTranslator, IDpiRatingTableTranslator {
      protected override Translator CloneWithoutData() {
         return new DpiRatingTableDdbTranslator();
      }

      /// <summary>
      /// A failed port parse is returned as the result before RatingTableData is touched. On
      /// success, the file's rating code field is cast to uint.
      /// </summary>
      public ResponseMessage<uint> ReadDeviceRatingCode(byte portNumber, bool virtualPort, MessagePriority priority) {
         var csfPort = DdbFileConnection.ParseDdbPort(portNumber);
         if(!csfPort.ResultInfo.IsSuccess)
            return new ResponseMessage<uint>(csfPort);
         return new ResponseMessage<uint>((uint)csfPort.ResponseData.RatingTableData.nRatingCode, DateTime.UtcNow);
      }
      /// <summary>
      /// Every callback overload in this class follows the same pattern. The result is computed
      /// first on the calling thread, and the token is attached so the caller can tell replies
      /// apart.
      /// </summary>
      public void ReadDeviceRatingCode(byte portNumber, bool virtualPort, object userToken, MessagePriority priority, Response<uint> clientCallback) {
         var msg = ReadDeviceRatingCode(portNumber, virtualPort, priority);
         msg.UserToken = userToken;
         ThreadInvoker.BeginInvoke(clientCallback, msg);
      }
      /// <summary>
      /// If the stored mask is wider than a byte, the cast keeps only the low 8 bits; for example,
      /// a stored 0x1FF would be reported as 0xFF.
      /// </summary>
      public ResponseMessage<byte> ReadRatingOptionBitMask(byte portNumber, bool virtualPort, MessagePriority priority) {
         var ddbPort = DdbFileConnection.ParseDdbPort(portNumber);
         if(!ddbPort.ResultInfo.IsSuccess)
            return new ResponseMessage<byte>(ddbPort);
         return new ResponseMessage<byte>((byte)ddbPort.ResponseData.RatingTableData.nRatingOptionBitMask, DateTime.UtcNow);
      }
      public void ReadRatingOptionBitMask(byte portNumber, bool virtualPort, object userToken, MessagePriority priority, Response<byte> clientCallback) {
         var msg = ReadRatingOptionBitMask(portNumber, virtualPort, priority);
         msg.UserToken = userToken;
         ThreadInvoker.BeginInvoke(clientCallback, msg);
      }
      /// <summary>
      /// Reports the option set recorded in the file as the active one. The same byte cast applies
      /// here as for the bit mask.
      /// </summary>
      public ResponseMessage<byte> ReadActiveRatingOptions(byte portNumber, bool virtualPort, MessagePriority priority) {
         var ddbPort = DdbFileConnection.ParseDdbPort(portNumber);
         if(!ddbPort.ResultInfo.IsSuccess)
            return new ResponseMessage<byte>(ddbPort);
         return new ResponseMessage<byte>((byte)ddbPort.ResponseData.RatingTableData.nRatingOptions, DateTime.UtcNow);
      }
      public void ReadActiveRatingOptions(byte portNumber, bool virtualPort, object userToken, MessagePriority priority, Response<byte> clientCallback) {
         var msg = ReadActiveRatingOptions(portNumber, virtualPort, priority);
         msg.UserToken = userToken;
         ThreadInvoker.BeginInvoke(clientCallback, msg);
      }
      /// <summary>
      /// The write is rejected with a failed result for any data, and the method does not touch the
      /// parsed port data.
      /// </summary>
      public ResponseMessage<byte> WriteActiveRatingOptions(byte portNumber, bool virtualPort, byte data, MessagePriority priority) {
         return new ResponseMessage<byte>(new ResultInfo(new ResultInfoErrorText(Properties.Resources.NotSupported, Properties.Resources.NotSupported)));
      }
      /// <summary>
      /// The rejected write is still delivered through the callback, so asynchronous callers
      /// receive a failure message rather than an exception.
      /// </summary>
      public void WriteActiveRatingOptions(byte portNumber, bool virtualPort, byte data, object userToken, MessagePriority priority, Response<byte> clientCallback) {
         var msg = WriteActiveRatingOptions(portNumber, virtualPort, data, priority);
         msg.UserToken = userToken;
         ThreadInvoker.BeginInvoke(clientCallback, msg);
      }
      /// <summary>
      /// Fails with the NotSupported text as both error parts. The CSF translator instead returns
      /// an empty string with success.
      /// </summary>
      public ResponseMessage<string> ReadActiveRatingText(byte portNumber, bool virtualPort, MessagePriority priority) {
         return new ResponseMessage<string>(new ResultInfo(new ResultInfoErrorText(Properties.Resources.NotSupported, Properties.Resources.NotSupported)));
      }
      public void ReadActiveRatingText(byte portNumber, bool virtualPort, object userToken, MessagePriority priority, Response<string> clientCallback) {
         var msg = ReadActiveRatingText(portNumber, virtualPort, priority);
         msg.UserToken = userToken;
         ThreadInvoker.BeginInvoke(clientCallback, msg);
      }
      public ResponseMessage<string> ReadActiveCatalogNumberText(byte portNumber, bool virtualPort, MessagePriority priority) {
         return new ResponseMessage<string>(new ResultInfo(new ResultInfoErrorText(Properties.Resources.NotSupported, Properties.Resources.NotSupported)));
      }
      public void ReadActiveCatalogNumberText(byte portNumber, bool virtualPort, object userToken, MessagePriority priority, Response<string> clientCallback) {
         var msg = ReadActiveCatalogNumberText(portNumber, virtualPort, priority);
         msg.UserToken = userToken;
         ThreadInvoker.BeginInvoke(clientCallback, msg);
      }
      public ResponseMessage<string> ReadActiveDescriptiveText(byte portNumber, bool virtualPort, MessagePriority priority) {
         return new ResponseMessage<string>(new ResultInfo(new ResultInfoErrorText(Properties.Resources.NotSupported, Properties.Resources.NotSupported)));
      }
      public void ReadActiveDescriptiveText(byte portNumber, bool virtualPort, object userToken, MessagePriority priority, Response<string> clientCallback) {
         var msg = ReadActiveDescriptiveText(portNumber, virtualPort, priority);
         msg.UserToken = userToken;
         ThreadInvoker.BeginInvoke(clientCallback, msg);
      }
      /// <summary>
      /// Option text lookups fail for any bit index, and the index is not examined.
      /// </summary>
      public ResponseMessage<string> ReadOptionTextLow(byte portNumber, bool virtualPort, ushort bitIndex, MessagePriority priority) {
         return new ResponseMessage<string>(new ResultInfo(new ResultInfoErrorText(Properties.Resources.NotSupported, Properties.Resources.NotSupported)));
      }
      public void ReadOptionTextLow(byte portNumber, bool virtualPort, ushort bitIndex, object userToken, MessagePriority priority, Response<string> clientCallback) {
         var msg = ReadOptionTextLow(portNumber, virtualPort, bitIndex, priority);
         msg.UserToken = userToken;
         ThreadInvoker.BeginInvoke(clientCallback, msg);
      }
      public ResponseMessage<string> ReadOptionTextHigh(byte portNumber, bool virtualPort, ushort bitIndex, MessagePriority priority) {
         return new ResponseMessage<string>(new ResultInfo(new ResultInfoErrorText(Properties.Resources.NotSupported, Properties.Resources.NotSupported)));
      }
      public void ReadOptionTextHigh(byte portNumber, bool virtualPort, ushort bitIndex, object userToken, MessagePriority priority, Response<string> clientCallback) {
         var msg = ReadOptionTextHigh(portNumber, virtualPort, bitIndex, priority);
         msg.UserToken = userToken;
         ThreadInvoker.BeginInvoke(clientCallback, msg);
      }
      /// <summary>
      /// Returns the whole table from the parsed file in one response. The List constructor copies
      /// the bytes, so a caller changing the list leaves the parsed file data as it was.
      /// </summary>
      public ResponseMessage<List<byte>> ReadAllRatingTableData(byte portNumber, bool virtualPort, ushort instance, ProgressTask progressTask) {
         var ddbPort = DdbFileConnection.ParseDdbPort(portNumber);
         if(!ddbPort.ResultInfo.IsSuccess)
            return new ResponseMessage<List<byte>>(ddbPort);
         return new ResponseMessage<List<byte>>(new List<byte>(ddbPort.ResponseData.RatingTableData.bRatingTableFile), DateTime.UtcNow);
      }
      /// <summary>
      /// Size and chunk reads fail, so among the table reads in this class only
      /// ReadAllRatingTableData returns table bytes.
      /// </summary>
      public ResponseMessage<uint> ReadRatingTableCompressedSize(byte portNumber, bool virtualPort, ushort instance, MessagePriority priority) {
         return new ResponseMessage<uint>(new ResultInfo(new ResultInfoErrorText(Properties.Resources.NotSupported, Properties.Resources.NotSupported)));
      }
      public void ReadRatingTableCompressedSize(byte portNumber, bool virtualPort, ushort instance, object userToken, MessagePriority priority, Response<uint> clientCallback) {
         var msg = ReadRatingTableCompressedSize(portNumber, virtualPort, instance, priority);
         msg.UserToken = userToken;
         ThreadInvoker.BeginInvoke(clientCallback, msg);
      }
      public ResponseMessage<byte[]> ReadRatingTableData(byte portNumber, bool virtualPort, ushort instance, ushort index, MessagePriority priority) {
         return new ResponseMessage<byte[]>(new ResultInfo(new ResultInfoErrorText(Properties.Resources.NotSupported, Properties.Resources.NotSupported)));
      }
      public void ReadRatingTableData(byte portNumber, bool virtualPort, ushort instance, ushort index, object userToken, MessagePriority priority, Response<byte[]> clientCallback) {
         var msg = ReadRatingTableData(portNumber, virtualPort, instance, index, priority);
         msg.UserToken = userToken;
         ThreadInvoker.BeginInvoke(clientCallback, msg);
      }
   }
}
