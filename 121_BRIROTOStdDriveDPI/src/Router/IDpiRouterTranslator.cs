/*
 * Translates router reads and writes into requests to one port, chosen by portNumber and
 * virtualPort. Most items come in pairs: a blocking form that returns ResponseMessage<T>, and a
 * callback form that also takes the caller's userToken and hands the result to a Response<T>
 * delegate. Address-valued reads need the address layout. The blocking form takes descriptor flags
 * and a data size, and the callback form takes a RouterTranslatorToken in their place. Each write
 * answers with the same type it sends.
 */
using System;
using BRIROTO.BasicObjects;

namespace BRIROTO.StdDrive.DPI.Router 
{
	public interface IDpiRouterTranslator
	{
		/// <summary>
		/// The instance count comes back as an unsigned 16-bit value, through
		/// Response&lt;ushort&gt; in the callback form.
		/// </summary>
		ResponseMessage<ushort>							ReadNumberOfInstances(byte portNumber, bool virtualPort, MessagePriority priority);
		void											ReadNumberOfInstances(byte portNumber, bool virtualPort, Object userToken, 
																			  MessagePriority priority, Response<ushort> clientCallback);

		/// <summary>
		/// Network text is returned as a string, in both the blocking form and the callback form.
		/// </summary>
		ResponseMessage<string>							ReadNetworkText(byte portNumber, bool virtualPort, MessagePriority priority);
		void											ReadNetworkText(byte portNumber, bool virtualPort, Object userToken, 
																		MessagePriority priority, Response<string> clientCallback);
		 
		/// <summary>
		/// The size byte read here has the same type as the dataSize argument that the blocking
		/// address reads require, so a caller without it in hand needs this read first.
		/// </summary>
		ResponseMessage<byte>							ReadSizeOfNetworkNodeAddress(byte portNumber, bool virtualPort, MessagePriority priority);
		void											ReadSizeOfNetworkNodeAddress(byte portNumber, bool virtualPort, Object userToken, 
																					 MessagePriority priority, Response<byte> clientCallback);

		/// <summary>
		/// Reads the lowest node address; descriptor and dataSize, of the types returned by
		/// ReadNetworkDescriptorBits and ReadSizeOfNetworkNodeAddress, must go with the request.
		/// </summary>
		ResponseMessage<DpiRouterNodeAddress>			ReadNetworkMinNodeAddress(byte portNumber, bool virtualPort, 
																				  DpiNetworkDescriptorOptions descriptor,
																				  byte dataSize, 
																				  MessagePriority priority);
		/// <summary>
		/// The callback form takes translatorToken where the blocking form takes descriptor and
		/// dataSize; userToken is the caller's own object.
		/// </summary>
		void											ReadNetworkMinNodeAddress(byte portNumber, bool virtualPort,
																				  Object userToken, 
																				  RouterTranslatorToken translatorToken,
																				  MessagePriority priority, 
																				  Response<DpiRouterNodeAddress> clientCallback);
		
		/// <summary>
		/// Reads the highest node address, with the same layout arguments as the minimum read.
		/// </summary>
		ResponseMessage<DpiRouterNodeAddress>			ReadNetworkMaxNodeAddress(byte portNumber, bool virtualPort,
																				  DpiNetworkDescriptorOptions descriptor, 
																				  byte dataSize, 
																				  MessagePriority priority); 
		void											ReadNetworkMaxNodeAddress(byte portNumber, bool virtualPort,
																				  Object userToken, 
																				  RouterTranslatorToken translatorToken,
																				  MessagePriority priority, 
																				  Response<DpiRouterNodeAddress> clientCallback);

		/// <summary>
		/// Reads the current node address; reads take layout arguments, but the write below takes
		/// only the address value.
		/// </summary>
		ResponseMessage<DpiRouterNodeAddress>			ReadNetworkNodeAddress(byte portNumber, bool virtualPort,
																			   DpiNetworkDescriptorOptions descriptor, 
																			   byte dataSize, 
																			   MessagePriority priority);
		void											ReadNetworkNodeAddress(byte portNumber, bool virtualPort,
																			   Object userToken, 
																			   RouterTranslatorToken translatorToken,
																			   MessagePriority priority, 
																			   Response<DpiRouterNodeAddress> clientCallback);

		/// <summary>
		/// Writes a node address, and the answer comes back typed as DpiRouterNodeAddress.
		/// </summary>
		ResponseMessage<DpiRouterNodeAddress>			WriteNetworkNodeAddress(byte portNumber, bool virtualPort,
																				DpiRouterNodeAddress data, MessagePriority priority);
		void											WriteNetworkNodeAddress(byte portNumber, bool virtualPort,
																				DpiRouterNodeAddress data, Object userToken,
																				MessagePriority priority, Response<DpiRouterNodeAddress> clientCallback);

		/// <summary>
		/// Status flags need no layout arguments; the reply is one byte of DpiNetworkStatusOptions
		/// bits.
		/// </summary>
		ResponseMessage<DpiNetworkStatusOptions>		ReadNetworkStatus(byte portNumber, bool virtualPort, MessagePriority priority);
		void											ReadNetworkStatus(byte portNumber, bool virtualPort,
																		  Object userToken, 
																		  MessagePriority priority,
																		  Response<DpiNetworkStatusOptions> clientCallback);

		/// <summary>
		/// Reads the capability bits as a DpiNetworkDescriptorOptions, the type the address reads
		/// take as their descriptor argument.
		/// </summary>
		ResponseMessage<DpiNetworkDescriptorOptions>	ReadNetworkDescriptorBits(byte portNumber, bool virtualPort, MessagePriority priority);
		void											ReadNetworkDescriptorBits(byte portNumber, bool virtualPort,
																				  Object userToken, 
																				  MessagePriority priority,
																				  Response<DpiNetworkDescriptorOptions> clientCallback);

		/// <summary>
		/// Reads the network mask, taking the same layout arguments as the node-address reads.
		/// </summary>
		ResponseMessage<DpiRouterNodeAddress>			ReadNetworkMask(byte portNumber, bool virtualPort, 
																		DpiNetworkDescriptorOptions descriptor, 
																		byte dataSize, 
																		MessagePriority priority);
		void											ReadNetworkMask(byte portNumber, bool virtualPort,
																		Object userToken, 
																		RouterTranslatorToken translatorToken,
																		MessagePriority priority,
																		Response<DpiRouterNodeAddress> clientCallback);

		/// <summary>
		/// A mask write sends the full DpiRouterNodeAddress, with no descriptor or size.
		/// </summary>
		ResponseMessage<DpiRouterNodeAddress>			WriteNetworkMask(byte portNumber, bool virtualPort, DpiRouterNodeAddress data, 
																		 MessagePriority priority);
		void											WriteNetworkMask(byte portNumber, bool virtualPort, DpiRouterNodeAddress data,
																		 Object userToken, MessagePriority priority,
																		 Response<DpiRouterNodeAddress> clientCallback);

		/// <summary>
		/// Gateway read: descriptor and dataSize in the blocking form, and a translator token in
		/// the callback form.
		/// </summary>
		ResponseMessage<DpiRouterNodeAddress>			ReadGatewayAddress(byte portNumber, bool virtualPort, 
																		   DpiNetworkDescriptorOptions descriptor,
																		   byte dataSize, 
																		   MessagePriority priority);
		void											ReadGatewayAddress(byte portNumber, bool virtualPort,
																		   Object userToken, 
																		   RouterTranslatorToken translatorToken,
																		   MessagePriority priority,
																		   Response<DpiRouterNodeAddress> clientCallback);

		/// <summary>
		/// Gateway write, mirroring the mask write with no layout arguments.
		/// </summary>
		ResponseMessage<DpiRouterNodeAddress>			WriteGatewayAddress(byte portNumber, bool virtualPort, DpiRouterNodeAddress data, 
																			MessagePriority priority); 
		void											WriteGatewayAddress(byte portNumber, bool virtualPort, 
																			DpiRouterNodeAddress data, 
																			Object userToken, MessagePriority priority,
																			Response<DpiRouterNodeAddress> clientCallback);
		/// <summary>
		/// BootP reads and writes use the BootPSelection enum, so replies come back typed as
		/// BootPSelection.
		/// </summary>
		ResponseMessage<BootPSelection>					ReadBootPEnable(byte portNumber, bool virtualPort, MessagePriority priority);
		void											ReadBootPEnable(byte portNumber, bool virtualPort,
																		Object userToken, MessagePriority priority,
																	    Response<BootPSelection> clientCallback);
		ResponseMessage<BootPSelection>					WriteBootPEnable(byte portNumber, bool virtualPort, BootPSelection data, MessagePriority priority);
		void											WriteBootPEnable(byte portNumber, bool virtualPort, BootPSelection data, Object userToken, MessagePriority priority,
																		 Response<BootPSelection> clientCallback);
		/// <summary>
		/// The DHCP setting travels as a raw byte in both directions, unlike the enum-typed BootP
		/// calls.
		/// </summary>
		ResponseMessage<byte>							ReadDHCPEnable(byte portNumber, bool virtualPort, MessagePriority priority);
		void											ReadDHCPEnable(byte portNumber, bool virtualPort, Object userToken, MessagePriority priority,
																	   Response<byte> clientCallback);
		ResponseMessage<byte>							WriteDHCPEnable(byte portNumber, bool virtualPort, byte data, MessagePriority priority);
		void											WriteDHCPEnable(byte portNumber, bool virtualPort, byte data, Object userToken, MessagePriority priority,
																		Response<byte> clientCallback);
		/// <summary>
		/// Switch state can only be read; this interface offers no write for it.
		/// </summary>
		ResponseMessage<byte>                           ReadSwitchesActive(byte portNumber, bool virtualPort, MessagePriority priority);
		void                                            ReadSwitchesActive(byte portNumber, bool virtualPort, Object userToken, MessagePriority priority, 
																		   Response<byte> clientCallback);
	}
}
