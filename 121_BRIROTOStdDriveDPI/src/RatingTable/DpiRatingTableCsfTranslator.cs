/*
 * Answers rating table requests for a drive whose data comes from a CSF file. The rating code is
 * the only value taken from file data: the port is parsed through CsfFileConnection and the code
 * is read from the first header block. The three active text reads answer with a successful empty
 * string. Every option, bit mask, write and table-data request throws NotSupportedException. Each
 * callback overload runs its synchronous twin first, stamps the caller's token on the result and
 * hands callback and message to ThreadInvoker.BeginInvoke.
 */
using System;
using System.Collections.Generic;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.StdDrive.DPI.CSFFile;
using ElnoVan;

namespace BRIROTO.StdDrive.DPI.RatingTable {
   internal class DpiRatingTableCsfTranslator : CsfTranslator, IDpiRatingTableTranslator {
      /// <summary>
      /// This class declares no fields, so a bare new instance is all it has to supply.
      /// </summary>
      protected override Translator CloneWithoutData() {
         return new DpiRatingTableCsfTranslator();
      }

      /// <summary>
      /// Calls ParseCsfPort on every request. If the parse fails, a message built from the failed
      /// parse response is returned and no header is read.
      /// </summary>
      public ResponseMessage<uint> ReadDeviceRatingCode(byte portNumber, bool virtualPort, MessagePriority priority) {
         var csfPort = CsfFileConnection.ParseCsfPort(portNumber);
         if(!csfPort.ResultInfo.IsSuccess)
            return new ResponseMessage<uint>(csfPort);
         // The code is timestamped with the current UTC time, which is the moment of the read and
         // not a time stored in the file.
         return new ResponseMessage<uint>(csfPort.ResponseData.ParsedData.HeaderBlock1.RatingCode, DateTime.UtcNow);
      }
      /// <summary>
      /// The message is built on the calling thread before dispatch, so a failed parse reaches the
      /// callback as a failed message. The token lets the caller match the reply to its request.
      /// </summary>
      public void ReadDeviceRatingCode(byte portNumber, bool virtualPort, object userToken, MessagePriority priority, Response<uint> clientCallback) {
         var msg = ReadDeviceRatingCode(portNumber, virtualPort, priority);
         msg.UserToken = userToken;
         ThreadInvoker.BeginInvoke(clientCallback, msg);
      }
      /// <summary>
      /// Throws at once. The matching callback overloads also throw rather than sending a failed
      /// message, so for these requests the client callback is not invoked.
      /// </summary>
      public ResponseMessage<byte> ReadRatingOptionBitMask(byte portNumber, bool virtualPort, MessagePriority priority) {
         throw new NotSupportedException();
      }
      public void ReadRatingOptionBitMask(byte portNumber, bool virtualPort, object userToken, MessagePriority priority, Response<byte> clientCallback) {
         throw new NotSupportedException();
      }
      public ResponseMessage<byte> ReadActiveRatingOptions(byte portNumber, bool virtualPort, MessagePriority priority) {
         throw new NotSupportedException();
      }
      public void ReadActiveRatingOptions(byte portNumber, bool virtualPort, object userToken, MessagePriority priority, Response<byte> clientCallback) {
         throw new NotSupportedException();
      }
      public ResponseMessage<byte> WriteActiveRatingOptions(byte portNumber, bool virtualPort, byte data, MessagePriority priority) {
         throw new NotSupportedException();
      }
      public void WriteActiveRatingOptions(byte portNumber, bool virtualPort, byte data, object userToken, MessagePriority priority, Response<byte> clientCallback) {
         throw new NotSupportedException();
      }
      /// <summary>
      /// Answers with a successful empty string, so callers see no text rather than an error. The
      /// catalog number and descriptive text reads below do the same.
      /// </summary>
      public ResponseMessage<string> ReadActiveRatingText(byte portNumber, bool virtualPort, MessagePriority priority) {
         return new ResponseMessage<string>(string.Empty, DateTime.UtcNow);
      }
      public void ReadActiveRatingText(byte portNumber, bool virtualPort, object userToken, MessagePriority priority, Response<string> clientCallback) {
         var msg = ReadActiveRatingText(portNumber, virtualPort, priority);
         msg.UserToken = userToken;
         ThreadInvoker.BeginInvoke(clientCallback, msg);
      }
      public ResponseMessage<string> ReadActiveCatalogNumberText(byte portNumber, bool virtualPort, MessagePriority priority) {
         return new ResponseMessage<string>(string.Empty, DateTime.UtcNow);
      }
      public void ReadActiveCatalogNumberText(byte portNumber, bool virtualPort, object userToken, MessagePriority priority, Response<string> clientCallback) {
         var msg = ReadActiveCatalogNumberText(portNumber, virtualPort, priority);
         msg.UserToken = userToken;
         ThreadInvoker.BeginInvoke(clientCallback, msg);
      }
      public ResponseMessage<string> ReadActiveDescriptiveText(byte portNumber, bool virtualPort, MessagePriority priority) {
         return new ResponseMessage<string>(string.Empty, DateTime.UtcNow);
      }
      public void ReadActiveDescriptiveText(byte portNumber, bool virtualPort, object userToken, MessagePriority priority, Response<string> clientCallback) {
         var msg = ReadActiveDescriptiveText(portNumber, virtualPort, priority);
         msg.UserToken = userToken;
         ThreadInvoker.BeginInvoke(clientCallback, msg);
      }
      /// <summary>
      /// Both the low and high variants throw for any bit index, and the index is not examined.
      /// </summary>
      public ResponseMessage<string> ReadOptionTextLow(byte portNumber, bool virtualPort, ushort bitIndex, MessagePriority priority) {
         throw new NotSupportedException();
      }
      public void ReadOptionTextLow(byte portNumber, bool virtualPort, ushort bitIndex, object userToken, MessagePriority priority, Response<string> clientCallback) {
         throw new NotSupportedException();
      }
      public ResponseMessage<string> ReadOptionTextHigh(byte portNumber, bool virtualPort, ushort bitIndex, MessagePriority priority) {
         throw new NotSupportedException();
      }
      public void ReadOptionTextHigh(byte portNumber, bool virtualPort, ushort bitIndex, object userToken, MessagePriority priority, Response<string> clientCallback) {
         throw new NotSupportedException();
      }
      /// <summary>
      /// The bulk, size and chunked table reads all throw, so no rating table bytes come out of
      /// this translator.
      /// </summary>
      public ResponseMessage<List<byte>> ReadAllRatingTableData(byte portNumber, bool virtualPort, ushort instance, ProgressTask progressTask) {
         throw new NotSupportedException();
      }
      public ResponseMessage<uint> ReadRatingTableCompressedSize(byte portNumber, bool virtualPort, ushort instance, MessagePriority priority) {
         throw new NotSupportedException();
      }
      public void ReadRatingTableCompressedSize(byte portNumber, bool virtualPort, ushort instance, object userToken, MessagePriority priority, Response<uint> clientCallback) {
         throw new NotSupportedException();
      }
      public ResponseMessage<byte[]> ReadRatingTableData(byte portNumber, bool virtualPort, ushort instance, ushort index, MessagePriority priority) {
         throw new NotSupportedException();
      }
      public void ReadRatingTableData(byte portNumber, bool virtualPort, ushort instance, ushort index, object userToken, MessagePriority priority, Response<byte[]> clientCallback) {
         throw new NotSupportedException();
      }
   }
}
