/*
 * Reads and writes router network settings on a DPI port by building DpiMessage requests and
 * turning the replies into typed ResponseMessage results. Each attribute has a private builder
 * that fills a message with the port path, the Netclass class number, instance 0, one RouterSmall
 * attribute and the priority. Reads use GetAttributeList and writes use SetAttributeList. Each
 * public operation has two forms: a synchronous one that calls SendSynchronous and decodes the
 * reply at once, and an asynchronous one that hands the same message, the caller's token, an extra
 * token and a handler to SendMessage, where the handler decodes with the same interpreter before
 * invoking the client callback. Address-valued reads cannot decode without a descriptor and an
 * address size, which match the types returned by ReadNetworkDescriptorBits and
 * ReadSizeOfNetworkNodeAddress.
 */
using System;
using BRIROTO.BasicObjects;
using BRIROTO.Comm.Message;
using BRIROTO.DataModel;
using BRIROTO.DeviceLogix.Drive.StdDrive.Common;

namespace BRIROTO.StdDrive.DPI.Router
{
   /// <summary>
   /// The class declares no fields of its own. The port, priority and any decoding data are
   /// therefore passed into every call, or carried in the tokens given to SendMessage, rather than
   /// stored between calls.
   /// </summary>
   public class DpiRouterDpiTranslator : DpiCommTranslator, IDpiRouterTranslator
   {
      /// <summary>
      /// Synchronous form: it waits in SendSynchronous for the reply and decodes it as an unsigned
      /// 16-bit value. The interpreter gets a null user token because no caller token exists on
      /// this path.
      /// </summary>
      public ResponseMessage<UInt16> ReadNumberOfInstances(byte portNumber, bool virtualPort, MessagePriority priority)
      {
         OnlineResponseMessage responseMessage = SendSynchronous(MessageReadNumberOfInstances(portNumber, virtualPort, priority));
         return InterpretUInt16Read(responseMessage, null);
      }

      /// <summary>
      /// The extra token given to SendMessage is null here because ReadNumberOfInstancesHandler
      /// needs no decoding data beyond the reply. The address reads differ: they pass a
      /// RouterTranslatorToken in this slot.
      /// </summary>
      public void ReadNumberOfInstances(byte portNumber, bool virtualPort, object userToken, MessagePriority priority, Response<ushort> clientCallback)
      {
         SendMessage(userToken, null, clientCallback, ReadNumberOfInstancesHandler, MessageReadNumberOfInstances(portNumber, virtualPort, priority));
      }

      /// <summary>
      /// Runs when the asynchronous reply arrives. It decodes with the same interpreter as the
      /// synchronous form, so both paths produce the same result, except that this one carries the
      /// caller's token.
      /// </summary>
      private void ReadNumberOfInstancesHandler(OnlineResponseMessage response, object userToken, Response<UInt16> clientCallback)
      {
         clientCallback(InterpretUInt16Read(response, userToken));
      }

      /// <summary>
      /// Both overloads share this builder, so the request is identical on either path. All
      /// builders in this class use the Netclass class number with instance 0. Only AttributeNumber
      /// and, for writes, ServiceType and ServiceData differ between them.
      /// </summary>
      private DpiMessage MessageReadNumberOfInstances(byte portNumber, bool virtualPort, MessagePriority priority)
      {
         DpiMessage message = new DpiMessage
            {
               ServiceType = DpiService.GetAttributeList,
               Path = MessagePath(portNumber, virtualPort),
               ClassNumber = Dpi.AssemblyInstanceAtrributeSizeNetClass.Netclass,
               InstanceNumber = 0,
               AttributeNumber = RouterSmall.NumberOfInstances,
               Priority = priority };
         return message;
      }

      /// <summary>
      /// The 16 given to InterpretStringRead here must stay equal to the value used in
      /// ReadNetworkTextHandler, or the two forms would decode the same attribute differently.
      /// </summary>
      public ResponseMessage<String> ReadNetworkText(byte portNumber, bool virtualPort, MessagePriority priority)
      {
         OnlineResponseMessage responseMessage = SendSynchronous(MessageReadNetworkText(portNumber, virtualPort, priority));
         return InterpretStringRead(responseMessage, 16, null);
      }

      /// <summary>
      /// The text read needs no extra decoding data, so the extra token is null, as with the other
      /// simple reads.
      /// </summary>
      public void ReadNetworkText(byte portNumber, bool virtualPort, object userToken, MessagePriority priority, Response<string> clientCallback)
      {
         SendMessage(userToken, null, clientCallback, ReadNetworkTextHandler, MessageReadNetworkText(portNumber, virtualPort, priority));
      }

      private void ReadNetworkTextHandler(OnlineResponseMessage response, object userToken, Response<string> clientCallback)
      {
         clientCallback(InterpretStringRead(response, 16, userToken));
      }

      private DpiMessage MessageReadNetworkText(byte portNumber, bool virtualPort, MessagePriority priority)
      {
         DpiMessage message = new DpiMessage
            {
               ServiceType = DpiService.GetAttributeList,
               Path = MessagePath(portNumber, virtualPort),
               ClassNumber = Dpi.AssemblyInstanceAtrributeSizeNetClass.Netclass,
               InstanceNumber = 0,
               AttributeNumber = RouterSmall.NetworkText,
               Priority = priority
         };
         return message;
      }

      /// <summary>
      /// Returns a byte, the same type the address reads below take as dataSize. A caller can read
      /// this value first and pass it on.
      /// </summary>
      public ResponseMessage<byte> ReadSizeOfNetworkNodeAddress(byte portNumber, bool virtualPort, MessagePriority priority)
      {
         OnlineResponseMessage responseMessage = SendSynchronous(MessageReadSizeOfNetworkNodeAddress(portNumber, virtualPort, priority));
         return InterpretByteRead(responseMessage, null);
      }

      /// <summary>
      /// The async form decodes through ReadSizeOfNetworkNodeAddressHandler with the plain byte
      /// interpreter, matching the synchronous overload.
      /// </summary>
      public void ReadSizeOfNetworkNodeAddress(byte portNumber, bool virtualPort, object userToken, MessagePriority priority, Response<byte> clientCallback)
      {
         SendMessage(userToken, null, clientCallback, ReadSizeOfNetworkNodeAddressHandler, MessageReadSizeOfNetworkNodeAddress(portNumber, virtualPort, priority));
      }

      private void ReadSizeOfNetworkNodeAddressHandler(OnlineResponseMessage response, object userToken, Response<byte> clientCallback)
      {
         clientCallback(InterpretByteRead(response, userToken));
      }

      private DpiMessage MessageReadSizeOfNetworkNodeAddress(byte portNumber, bool virtualPort, MessagePriority priority)
      {
         DpiMessage message = new DpiMessage
            {
               ServiceType = DpiService.GetAttributeList,
               Path = MessagePath(portNumber, virtualPort),
               ClassNumber = Dpi.AssemblyInstanceAtrributeSizeNetClass.Netclass,
               InstanceNumber = 0,
               AttributeNumber = RouterSmall.DataSizeNetworkAddress,
               Priority = priority
         };
         return message;
      }

      /// <summary>
      /// The address reads take the descriptor and data size from the caller because
      /// InterpretAddressRead needs both to parse the address bytes. The request itself does not
      /// carry them, so MessageReadNetworkMinNodeAddress takes neither.
      /// </summary>
      public ResponseMessage<DpiRouterNodeAddress> ReadNetworkMinNodeAddress(byte portNumber, bool virtualPort, DpiNetworkDescriptorOptions descriptor, byte dataSize, MessagePriority priority)
      {
         OnlineResponseMessage responseMessage = SendSynchronous(MessageReadNetworkMinNodeAddress(portNumber, virtualPort, priority));
         return InterpretAddressRead(responseMessage, descriptor, dataSize);
      }

      /// <summary>
      /// translatorToken must be a non-null RouterTranslatorToken. ReadNodeAddressHandler casts
      /// response.UserToken to that type to recover the descriptor and data size. If null or
      /// another type arrives there, the handler throws before reaching clientCallback.
      /// </summary>
      public void ReadNetworkMinNodeAddress(byte portNumber, bool virtualPort, object userToken, RouterTranslatorToken translatorToken, MessagePriority priority, Response<DpiRouterNodeAddress> clientCallback)
      {
         SendMessage(userToken, translatorToken, clientCallback, ReadNodeAddressHandler, MessageReadNetworkMinNodeAddress(portNumber, virtualPort, priority));
      }

      private DpiMessage MessageReadNetworkMinNodeAddress(byte portNumber, bool virtualPort, MessagePriority priority)
      {
         DpiMessage message = new DpiMessage
            {
               ServiceType = DpiService.GetAttributeList,
               Path = MessagePath(portNumber, virtualPort),
               ClassNumber = Dpi.AssemblyInstanceAtrributeSizeNetClass.Netclass,
               InstanceNumber = 0,
               AttributeNumber = RouterSmall.MinAddr,
               Priority = priority
         };
         return message;
      }

      /// <summary>
      /// Same flow as the minimum-address read; only the attribute number in the request differs.
      /// </summary>
      public ResponseMessage<DpiRouterNodeAddress> ReadNetworkMaxNodeAddress(byte portNumber, bool virtualPort, DpiNetworkDescriptorOptions descriptor, byte dataSize, MessagePriority priority)
      {
         OnlineResponseMessage responseMessage = SendSynchronous(MessageReadNetworkMaxNodeAddress(portNumber, virtualPort, priority));
         return InterpretAddressRead(responseMessage, descriptor, dataSize);
      }

      /// <summary>
      /// Shares ReadNodeAddressHandler with the other address reads, so the same
      /// RouterTranslatorToken requirement applies.
      /// </summary>
      public void ReadNetworkMaxNodeAddress(byte portNumber, bool virtualPort, object userToken, RouterTranslatorToken translatorToken, MessagePriority priority, Response<DpiRouterNodeAddress> clientCallback)
      {
         SendMessage(userToken, translatorToken, clientCallback, ReadNodeAddressHandler, MessageReadNetworkMaxNodeAddress(portNumber, virtualPort, priority));
      }

      private DpiMessage MessageReadNetworkMaxNodeAddress(byte portNumber, bool virtualPort, MessagePriority priority)
      {
         DpiMessage message = new DpiMessage
            {
               ServiceType = DpiService.GetAttributeList,
               Path = MessagePath(portNumber, virtualPort),
               ClassNumber = Dpi.AssemblyInstanceAtrributeSizeNetClass.Netclass,
               InstanceNumber = 0,
               AttributeNumber = RouterSmall.MaxAddr,
               Priority = priority
         };
         return message;
      }

      /// <summary>
      /// Reads the same RouterSmall.NetAddr attribute that WriteNetworkNodeAddress sets. A read
      /// after a successful write therefore returns the stored address through the same decoder.
      /// </summary>
      public ResponseMessage<DpiRouterNodeAddress> ReadNetworkNodeAddress(byte portNumber, bool virtualPort, DpiNetworkDescriptorOptions descriptor, byte dataSize, MessagePriority priority)
      {
         OnlineResponseMessage responseMessage = SendSynchronous(MessageReadNetworkNodeAddress(portNumber, virtualPort, priority));
         return InterpretAddressRead(responseMessage, descriptor, dataSize);
      }

      /// <summary>
      /// Like the other asynchronous address reads, this one depends on translatorToken carrying
      /// the DescriptorOptions and DataSize that match the port.
      /// </summary>
      public void ReadNetworkNodeAddress(byte portNumber, bool virtualPort, Object userToken, RouterTranslatorToken translatorToken, MessagePriority priority, Response<DpiRouterNodeAddress> clientCallback)
      {
         SendMessage(userToken, translatorToken, clientCallback, ReadNodeAddressHandler, MessageReadNetworkNodeAddress(portNumber, virtualPort, priority));
      }

      /// <summary>
      /// data is placed on responseMessage.UserToken before decoding. InterpretBasicWrite therefore
      /// sees the written address in the same place the asynchronous overload supplies it, through
      /// SendMessage's extra token argument.
      /// </summary>
      public ResponseMessage<DpiRouterNodeAddress> WriteNetworkNodeAddress(byte portNumber, bool virtualPort, DpiRouterNodeAddress data, MessagePriority priority)
      {
         OnlineResponseMessage responseMessage = SendSynchronous(MessageWriteNetworkNodeAddress(portNumber, virtualPort, data, priority));
         responseMessage.UserToken = data;
         return InterpretBasicWrite<DpiRouterNodeAddress>(responseMessage, null);
      }

      /// <summary>
      /// The written address travels in the extra-token slot that the address reads use for their
      /// RouterTranslatorToken. This mirrors the UserToken assignment in the synchronous overload.
      /// </summary>
      public void WriteNetworkNodeAddress(byte portNumber, bool virtualPort, DpiRouterNodeAddress data, object userToken, MessagePriority priority, Response<DpiRouterNodeAddress> clientCallback)
      {
         SendMessage(userToken, data, clientCallback, BasicWriteHandler, MessageWriteNetworkNodeAddress(portNumber, virtualPort, data, priority));
      }

      private DpiMessage MessageReadNetworkNodeAddress(byte portNumber, bool virtualPort, MessagePriority priority)
      {
         DpiMessage message = new DpiMessage
            {
               ServiceType = DpiService.GetAttributeList,
               Path = MessagePath(portNumber, virtualPort),
               ClassNumber = Dpi.AssemblyInstanceAtrributeSizeNetClass.Netclass,
               InstanceNumber = 0,
               AttributeNumber = RouterSmall.NetAddr,
               Priority = priority
         };
         return message;
      }

      /// <summary>
      /// ServiceData comes from data.GetBytesToWrite(), so DpiRouterNodeAddress decides the byte
      /// layout and length of the written address. data must be non-null, or this throws before any
      /// message is sent.
      /// </summary>
      private DpiMessage MessageWriteNetworkNodeAddress(byte portNumber, bool virtualPort, DpiRouterNodeAddress data, MessagePriority priority)
      {
         DpiMessage message = new DpiMessage
         {
            ServiceType = DpiService.SetAttributeList,
            Path = MessagePath(portNumber, virtualPort),
            ClassNumber = Dpi.AssemblyInstanceAtrributeSizeNetClass.Netclass,
            InstanceNumber = 0,
            AttributeNumber = RouterSmall.NetAddr,
            ServiceData = data.GetBytesToWrite(),
            Priority = priority
         };
         return message;
      }

      /// <summary>
      /// Status is fetched as one byte and then typed as DpiNetworkStatusOptions by
      /// InterpretReadNetworkStatus.
      /// </summary>
      public ResponseMessage<DpiNetworkStatusOptions> ReadNetworkStatus(byte portNumber, bool virtualPort, MessagePriority priority)
      {
         OnlineResponseMessage responseMessage = SendSynchronous(MessageReadNetworkStatus(portNumber, virtualPort, priority));
         return InterpretReadNetworkStatus(responseMessage, null);
      }

      /// <summary>
      /// It has its own handler rather than a shared byte handler because the byte must be
      /// converted to DpiNetworkStatusOptions before the callback.
      /// </summary>
      public void ReadNetworkStatus(byte portNumber, bool virtualPort, object userToken, MessagePriority priority, Response<DpiNetworkStatusOptions> clientCallback)
      {
         SendMessage(userToken, null, clientCallback, ReadNetworkStatusHandler, MessageReadNetworkStatus(portNumber, virtualPort, priority));
      }

      private void ReadNetworkStatusHandler(OnlineResponseMessage response, object userToken, Response<DpiNetworkStatusOptions> clientCallback)
      {
         clientCallback(InterpretReadNetworkStatus(response, userToken));
      }

      /// <summary>
      /// Decodes a byte read and rewraps it as DpiNetworkStatusOptions, keeping ResultInfo and the
      /// receive timestamp from the byte result. The enum cast runs even when ResultInfo reports
      /// failure, and it accepts any byte, including values with no named member. Callers should
      /// check ResultInfo before using the flags.
      /// </summary>
      private ResponseMessage<DpiNetworkStatusOptions> InterpretReadNetworkStatus(OnlineResponseMessage response, Object userToken)
      {
         ResponseMessage<byte> baseResponse = InterpretByteRead(response, userToken);
         ResponseMessage<DpiNetworkStatusOptions> responseMessage = new ResponseMessage<DpiNetworkStatusOptions>(userToken,
            baseResponse.ResultInfo, (DpiNetworkStatusOptions)baseResponse.ResponseData, baseResponse.ReceiveTimeStamp);
         return responseMessage;
      }

      private DpiMessage MessageReadNetworkStatus(byte portNumber, bool virtualPort, MessagePriority priority)
      {
         DpiMessage message = new DpiMessage
            {
               ServiceType = DpiService.GetAttributeList,
               Path = MessagePath(portNumber, virtualPort),
               ClassNumber = Dpi.AssemblyInstanceAtrributeSizeNetClass.Netclass,
               InstanceNumber = 0,
               AttributeNumber = RouterSmall.NetworkStatus,
               Priority = priority
         };
         return message;
      }

      /// <summary>
      /// Descriptor bits are decoded through a 64-bit read. The resulting
      /// DpiNetworkDescriptorOptions is the type the address reads take as their descriptor.
      /// </summary>
      public ResponseMessage<DpiNetworkDescriptorOptions> ReadNetworkDescriptorBits(byte portNumber, bool virtualPort, MessagePriority priority)
      {
         OnlineResponseMessage responseMessage = SendSynchronous(MessageReadNetworkDescriptorBits(portNumber, virtualPort, priority));
         return InterpretReadNetworkDescriptorBits(responseMessage, null);
      }

      /// <summary>
      /// The extra token is null because InterpretReadNetworkDescriptorBits needs nothing beyond
      /// the reply and the caller's token.
      /// </summary>
      public void ReadNetworkDescriptorBits(byte portNumber, bool virtualPort, object userToken, MessagePriority priority, Response<DpiNetworkDescriptorOptions> clientCallback)
      {
         SendMessage(userToken, null, clientCallback, ReadNetworkDescriptorBitsHandler, MessageReadNetworkDescriptorBits(portNumber, virtualPort, priority));
      }

      private void ReadNetworkDescriptorBitsHandler(OnlineResponseMessage response, object userToken, Response<DpiNetworkDescriptorOptions> clientCallback)
      {
         clientCallback(InterpretReadNetworkDescriptorBits(response, userToken));
      }

      /// <summary>
      /// Same rewrapping as InterpretReadNetworkStatus, but it starts from InterpretUInt64Read
      /// instead of a byte read. ResultInfo and the timestamp pass through unchanged, and the cast
      /// is applied whether or not the read succeeded.
      /// </summary>
      private ResponseMessage<DpiNetworkDescriptorOptions> InterpretReadNetworkDescriptorBits(OnlineResponseMessage response, Object userToken)
      {
         ResponseMessage<UInt64> baseResponse = InterpretUInt64Read(response, userToken);
         ResponseMessage<DpiNetworkDescriptorOptions> responseMessage = new ResponseMessage<DpiNetworkDescriptorOptions>(userToken,
            baseResponse.ResultInfo, (DpiNetworkDescriptorOptions)baseResponse.ResponseData, baseResponse.ReceiveTimeStamp);
         return responseMessage;
      }

      private DpiMessage MessageReadNetworkDescriptorBits(byte portNumber, bool virtualPort, MessagePriority priority)
      {
         DpiMessage message = new DpiMessage
            {
               ServiceType = DpiService.GetAttributeList,
               Path = MessagePath(portNumber, virtualPort),
               ClassNumber = Dpi.AssemblyInstanceAtrributeSizeNetClass.Netclass,
               InstanceNumber = 0,
               AttributeNumber = RouterSmall.NetworkDescriptorBits,
               Priority = priority
            };
         return message;
      }

      /// <summary>
      /// The mask comes back as a DpiRouterNodeAddress and is decoded by InterpretAddressRead. It
      /// therefore needs the same descriptor and data size as a node address read.
      /// </summary>
      public ResponseMessage<DpiRouterNodeAddress> ReadNetworkMask(byte portNumber, bool virtualPort, DpiNetworkDescriptorOptions descriptor, byte dataSize, MessagePriority priority)
      {
         OnlineResponseMessage responseMessage = SendSynchronous(MessageReadNetworkMask(portNumber, virtualPort, priority));
         return InterpretAddressRead(responseMessage, descriptor, dataSize);
      }

      /// <summary>
      /// Uses the shared address handler, so translatorToken must be a RouterTranslatorToken here
      /// as well.
      /// </summary>
      public void ReadNetworkMask(byte portNumber, bool virtualPort, object userToken, RouterTranslatorToken translatorToken, MessagePriority priority, Response<DpiRouterNodeAddress> clientCallback)
      {
         SendMessage(userToken, translatorToken, clientCallback, ReadNodeAddressHandler, MessageReadNetworkMask(portNumber, virtualPort, priority));
      }

      /// <summary>
      /// The mask write mirrors the node-address write. The message differs only in its attribute
      /// number, and the written mask is stored as the response token for decoding.
      /// </summary>
      public ResponseMessage<DpiRouterNodeAddress> WriteNetworkMask(byte portNumber, bool virtualPort, DpiRouterNodeAddress data, MessagePriority priority)
      {
         OnlineResponseMessage responseMessage = SendSynchronous(MessageWriteNetworkMask(portNumber, virtualPort, data, priority));
         responseMessage.UserToken = data;
         return InterpretBasicWrite<DpiRouterNodeAddress>(responseMessage, null);
      }

      /// <summary>
      /// The written mask goes in the extra-token slot, so the async result is built the same way
      /// as the synchronous one.
      /// </summary>
      public void WriteNetworkMask(byte portNumber, bool virtualPort, DpiRouterNodeAddress data, object userToken, MessagePriority priority, Response<DpiRouterNodeAddress> clientCallback)
      {
         SendMessage(userToken, data, clientCallback, BasicWriteHandler, MessageWriteNetworkMask(portNumber, virtualPort, data, priority));
      }

      private DpiMessage MessageReadNetworkMask(byte portNumber, bool virtualPort, MessagePriority priority)
      {
         DpiMessage message = new DpiMessage
            {
               ServiceType = DpiService.GetAttributeList,
               Path = MessagePath(portNumber, virtualPort),
               ClassNumber = Dpi.AssemblyInstanceAtrributeSizeNetClass.Netclass,
               InstanceNumber = 0,
               AttributeNumber = RouterSmall.NetworkMask,
               Priority = priority
         };
         return message;
      }

      /// <summary>
      /// Both the read and write builders target RouterSmall.NetworkMask. Changing the attribute in
      /// one without the other would make the two operations act on different values.
      /// </summary>
      private DpiMessage MessageWriteNetworkMask(byte portNumber, bool virtualPort, DpiRouterNodeAddress data, MessagePriority priority)
      {
         DpiMessage message = new DpiMessage
         {
            ServiceType = DpiService.SetAttributeList,
            Path = MessagePath(portNumber, virtualPort),
            ClassNumber = Dpi.AssemblyInstanceAtrributeSizeNetClass.Netclass,
            InstanceNumber = 0,
            AttributeNumber = RouterSmall.NetworkMask,
            ServiceData = data.GetBytesToWrite(),
            Priority = priority
         };
         return message;
      }

      /// <summary>
      /// The gateway read and write follow the node-address pattern, with RouterSmall.GatewayAddr
      /// as the attribute.
      /// </summary>
      public ResponseMessage<DpiRouterNodeAddress> ReadGatewayAddress(byte portNumber, bool virtualPort, DpiNetworkDescriptorOptions descriptor, byte dataSize, MessagePriority priority)
      {
         OnlineResponseMessage responseMessage = SendSynchronous(MessageReadGatewayAddress(portNumber, virtualPort, priority));
         return InterpretAddressRead(responseMessage, descriptor, dataSize);
      }

      public void ReadGatewayAddress(byte portNumber, bool virtualPort, object userToken, RouterTranslatorToken translatorToken, MessagePriority priority, Response<DpiRouterNodeAddress> clientCallback)
      {
         SendMessage(userToken, translatorToken, clientCallback, ReadNodeAddressHandler, MessageReadGatewayAddress(portNumber, virtualPort, priority));
      }

      /// <summary>
      /// As with the node address, UserToken is set to data before decoding, so the result refers
      /// to the gateway address that was sent.
      /// </summary>
      public ResponseMessage<DpiRouterNodeAddress> WriteGatewayAddress(byte portNumber, bool virtualPort, DpiRouterNodeAddress data, MessagePriority priority)
      {
         OnlineResponseMessage responseMessage = SendSynchronous(MessageWriteGatewayAddress(portNumber, virtualPort, data, priority));
         responseMessage.UserToken = data;
         return InterpretBasicWrite<DpiRouterNodeAddress>(responseMessage, null);
      }

      public void WriteGatewayAddress(byte portNumber, bool virtualPort, DpiRouterNodeAddress data, object userToken, MessagePriority priority, Response<DpiRouterNodeAddress> clientCallback)
      {
         SendMessage(userToken, data, clientCallback, BasicWriteHandler, MessageWriteGatewayAddress(portNumber, virtualPort, data, priority));
      }

      private DpiMessage MessageReadGatewayAddress(byte portNumber, bool virtualPort, MessagePriority priority)
      {
         DpiMessage message = new DpiMessage
            {
               ServiceType = DpiService.GetAttributeList,
               Path = MessagePath(portNumber, virtualPort),
               ClassNumber = Dpi.AssemblyInstanceAtrributeSizeNetClass.Netclass,
               InstanceNumber = 0,
               AttributeNumber = RouterSmall.GatewayAddr,
               Priority = priority
         };
         return message;
      }

      private DpiMessage MessageWriteGatewayAddress(byte portNumber, bool virtualPort, DpiRouterNodeAddress data, MessagePriority priority)
      {
         DpiMessage message = new DpiMessage
         {
            ServiceType = DpiService.SetAttributeList,
            Path = MessagePath(portNumber, virtualPort),
            ClassNumber = Dpi.AssemblyInstanceAtrributeSizeNetClass.Netclass,
            InstanceNumber = 0,
            AttributeNumber = RouterSmall.GatewayAddr,
            ServiceData = data.GetBytesToWrite(),
            Priority = priority
         };
         return message;
      }

      /// <summary>
      /// Both the read and the write target RouterSmall.RoutingSwitchMethod, and the value is
      /// carried as a one-byte BootPSelection.
      /// </summary>
      public ResponseMessage<BootPSelection> ReadBootPEnable(byte portNumber, bool virtualPort, MessagePriority priority)
      {
         OnlineResponseMessage responseMessage = SendSynchronous(MessageReadBootPEnable(portNumber, virtualPort, priority));
         return InterpretReadBootPEnable(responseMessage, null);
      }
       
      /// <summary>
      /// The async BootP read has its own handler because the byte must be cast to BootPSelection
      /// before the callback.
      /// </summary>
      public void ReadBootPEnable(byte portNumber, bool virtualPort, object userToken, MessagePriority priority, Response<BootPSelection> clientCallback)
      {
         SendMessage(userToken, null, clientCallback, ReadBootPEnableHandler, MessageReadBootPEnable(portNumber, virtualPort, priority));
      }

      /// <summary>
      /// The enum is cast to byte to form the payload, while the enum value itself is kept as the
      /// response token.
      /// </summary>
      public ResponseMessage<BootPSelection> WriteBootPEnable(byte portNumber, bool virtualPort, BootPSelection data, MessagePriority priority)
      {
         OnlineResponseMessage responseMessage = SendSynchronous(MessageWriteBootPEnable(portNumber, virtualPort, (byte)data, priority));
         responseMessage.UserToken = data;
         // The write reply is decoded with InterpretBasicWrite, so what comes back is the token
         // set above.
         return InterpretBasicWrite<BootPSelection>(responseMessage, null);
      }

      public void WriteBootPEnable(byte portNumber, bool virtualPort, BootPSelection data, object userToken, MessagePriority priority, Response<BootPSelection> clientCallback)
      {
         // The async write goes through BasicWriteHandler, so both overloads decode their replies
         // as basic writes.
         SendMessage(userToken, data, clientCallback, BasicWriteHandler, MessageWriteBootPEnable(portNumber, virtualPort, (byte)data, priority));
      }
      
      private void ReadBootPEnableHandler(OnlineResponseMessage response, object userToken, Response<BootPSelection> clientCallback)
      {
         clientCallback(InterpretReadBootPEnable(response, userToken));
      }
       
      /// <summary>
      /// Works like the status read: a byte read is cast to BootPSelection without a range check,
      /// and ResultInfo and the timestamp are carried over.
      /// </summary>
      private ResponseMessage<BootPSelection> InterpretReadBootPEnable(OnlineResponseMessage response, Object userToken)
      {
         ResponseMessage<byte> baseResponse = InterpretByteRead(response, userToken);
         ResponseMessage<BootPSelection> responseMessage = new ResponseMessage<BootPSelection>(userToken, baseResponse.ResultInfo,
            (BootPSelection)baseResponse.ResponseData, baseResponse.ReceiveTimeStamp);
         return responseMessage;
      }

      private DpiMessage MessageReadBootPEnable(byte portNumber, bool virtualPort, MessagePriority priority)
      {
         DpiMessage message = new DpiMessage
            {
               ServiceType = DpiService.GetAttributeList,
               Path = MessagePath(portNumber, virtualPort),
               ClassNumber = Dpi.AssemblyInstanceAtrributeSizeNetClass.Netclass,
               InstanceNumber = 0,
               AttributeNumber = RouterSmall.RoutingSwitchMethod,
               Priority = priority
         };
         return message;
       }

       /// <summary>
       /// Takes the value already cast by the callers, so the payload is always exactly one byte.
       /// In an unchecked context that cast keeps only the low eight bits of the BootPSelection
       /// value.
       /// </summary>
       private DpiMessage MessageWriteBootPEnable(byte portNumber, bool virtualPort, byte data, MessagePriority priority)
       {
          // A one-element array; for example, data 1 gives ServiceData { 1 }.
          byte[] byteData = { data };
           
           DpiMessage message = new DpiMessage
              {
                 ServiceType = DpiService.SetAttributeList,
                 Path = MessagePath(portNumber, virtualPort),
                 ClassNumber = Dpi.AssemblyInstanceAtrributeSizeNetClass.Netclass,
                 InstanceNumber = 0,
                 AttributeNumber = RouterSmall.RoutingSwitchMethod,
                 ServiceData = byteData,
                 Priority = priority
           };
          return message;
       }

       /// <summary>
       /// DHCP enable is exchanged as a raw byte with no enum wrapping, unlike BootP. The read and
       /// the write both use RouterSmall.DHCPEnable.
       /// </summary>
       public ResponseMessage<byte> ReadDHCPEnable(byte portNumber, bool virtualPort, MessagePriority priority)
       {
          OnlineResponseMessage responseMessage = SendSynchronous(MessageReadDHCPEnable(portNumber, virtualPort, priority));
          return InterpretByteRead(responseMessage, null);
       }

       public void ReadDHCPEnable(byte portNumber, bool virtualPort, object userToken, MessagePriority priority, Response<byte> clientCallback)
       {
          SendMessage(userToken, null, clientCallback, ReadDHCPEnableHandler, MessageReadDHCPEnable(portNumber, virtualPort, priority));
       }

       public ResponseMessage<byte> WriteDHCPEnable(byte portNumber, bool virtualPort, byte data, MessagePriority priority)
       {
          OnlineResponseMessage responseMessage = SendSynchronous(MessageWriteDHCPEnable(portNumber, virtualPort, data, priority));
          responseMessage.UserToken = data;
          // As with BootP, the synchronous DHCP write decodes its reply as a basic write.
          return InterpretBasicWrite<byte>(responseMessage, null);
       }

       /// <summary>
       /// data is passed as the extra token, boxed as an object, mirroring the synchronous
       /// overload's UserToken assignment.
       /// </summary>
       public void WriteDHCPEnable(byte portNumber, bool virtualPort, byte data, object userToken, MessagePriority priority, Response<byte> clientCallback)
       {
          SendMessage(userToken, data, clientCallback, BasicWriteHandler, MessageWriteDHCPEnable(portNumber, virtualPort, data, priority));
       }

       /// <summary>
       /// Uses the plain byte interpreter because this class keeps DHCP enable as a byte.
       /// </summary>
       private void ReadDHCPEnableHandler(OnlineResponseMessage response, object userToken, Response<byte> clientCallback)
       {
          clientCallback(InterpretByteRead(response, userToken));
       }

       private DpiMessage MessageReadDHCPEnable(byte portNumber, bool virtualPort, MessagePriority priority)
       {
          DpiMessage message = new DpiMessage
             {
                ServiceType = DpiService.GetAttributeList,
                Path = MessagePath(portNumber, virtualPort),
                ClassNumber = Dpi.AssemblyInstanceAtrributeSizeNetClass.Netclass,
                InstanceNumber = 0,
                AttributeNumber = RouterSmall.DHCPEnable,
                Priority = priority
          };
          return message;
       }

       /// <summary>
       /// Wraps the single byte in a one-element array as ServiceData; for example, data 0 gives
       /// ServiceData { 0 }.
       /// </summary>
       private DpiMessage MessageWriteDHCPEnable(byte portNumber, bool virtualPort, byte data, MessagePriority priority)
       {
          byte[] byteData = { data };

          DpiMessage message = new DpiMessage
             {
                ServiceType = DpiService.SetAttributeList,
                Path = MessagePath(portNumber, virtualPort),
                ClassNumber = Dpi.AssemblyInstanceAtrributeSizeNetClass.Netclass,
                InstanceNumber = 0,
                AttributeNumber = RouterSmall.DHCPEnable,
                ServiceData = byteData,
                Priority = priority
          };
          return message;
       }

       /// <summary>
       /// Read-only: this class has no matching write. The byte is returned without decoding, for
       /// the caller to interpret.
       /// </summary>
       public ResponseMessage<byte> ReadSwitchesActive(byte portNumber, bool virtualPort, MessagePriority priority)
       {
          OnlineResponseMessage responseMessage = SendSynchronous(MessageReadSwitchesActive(portNumber, virtualPort, priority));
          return InterpretByteRead(responseMessage, null);
       }

       public void ReadSwitchesActive(byte portNumber, bool virtualPort, object userToken, MessagePriority priority, Response<byte> clientCallback)
       {
          SendMessage(userToken, null, clientCallback, ReadSwitchesActiveHandler, MessageReadSwitchesActive(portNumber, virtualPort, priority));
       }

       private void ReadSwitchesActiveHandler(OnlineResponseMessage response, object userToken, Response<byte> clientCallback)
       {
          clientCallback(InterpretByteRead(response, userToken));
       }

       private DpiMessage MessageReadSwitchesActive(byte portNumber, bool virtualPort, MessagePriority priority)
       {
          DpiMessage message = new DpiMessage
             {
                ServiceType = DpiService.GetAttributeList,
                Path = MessagePath(portNumber, virtualPort),
                ClassNumber = Dpi.AssemblyInstanceAtrributeSizeNetClass.Netclass,
                InstanceNumber = 0,
                AttributeNumber = RouterSmall.SwitchesActive,
                Priority = priority
          };
          return message;
       }

      /// <summary>
      /// The single completion handler for all five asynchronous address-valued reads: minimum,
      /// maximum and node address, mask and gateway.
      /// </summary>
      private void ReadNodeAddressHandler(OnlineResponseMessage response, object userToken, Response<DpiRouterNodeAddress> clientCallback)
      {
         // The descriptor and size come from response.UserToken, which holds the
         // RouterTranslatorToken passed as the extra SendMessage argument, not the caller's own
         // token.
         DpiNetworkDescriptorOptions descriptorOptions = ((RouterTranslatorToken)response.UserToken).DescriptorOptions;
         byte dataSize = ((RouterTranslatorToken)response.UserToken).DataSize;
         ResponseMessage<DpiRouterNodeAddress> responseMessage = InterpretAddressRead(response, descriptorOptions, dataSize);
         // InterpretAddressRead builds its result with a null token, so the caller's token is
         // restored here before the callback. Without it, the client could not match the reply to
         // its request.
         responseMessage.UserToken = userToken;  
         clientCallback(responseMessage);
      }

      /// <summary>
      /// Decodes an address reply in two stages that share one read position. Both the synchronous
      /// address reads and ReadNodeAddressHandler use it.
      /// </summary>
      private ResponseMessage<DpiRouterNodeAddress> InterpretAddressRead(OnlineResponseMessage response, DpiNetworkDescriptorOptions descriptor, byte dataSize)
      {
         // Starts at the beginning of the reply data. InterpretBaseDpi advances it through the ref
         // parameter, so Create starts where the base decoding stopped.
         int readPointer = 0;
         ResponseMessage<DpiRouterNodeAddress> responseMessage = InterpretBaseDpi<DpiRouterNodeAddress>(response, null, dataSize, ref readPointer);
         // On failure the address is not parsed: ResponseData keeps whatever InterpretBaseDpi set,
         // and ResultInfo carries the error.
         if (responseMessage.ResultInfo.IsSuccess)
         {
            // The same dataSize given to InterpretBaseDpi is passed to Create, so both stages
            // agree on the address length. For example, with dataSize 4 and readPointer advanced
            // to n, Create receives the full buffer, offset n, the descriptor and 4.
            responseMessage.ResponseData = DpiRouterNodeAddress.Create(response.ResponseData, readPointer, descriptor, dataSize);
         }
         return responseMessage;
      }

      /// <summary>
      /// Returns a fresh translator. This class declares no fields, so it has nothing of its own to
      /// copy.
      /// </summary>
      protected override Translator CloneWithoutData()
      {
         return new DpiRouterDpiTranslator();
      }
   }
}
