/*
 * Wraps reads and writes of class 47 attributes as DPI messages on a chosen port, with virtual
 * ports as an option, and turns the replies into typed ResponseMessage results. Each attribute has
 * three parts: a private Message* builder that fills in service, path, class, instance and
 * attribute; a synchronous method that sends it with SendSynchronous and decodes the reply; and an
 * async overload that hands the same message to SendMessage with a private handler. That handler
 * runs the same Interpret* call and passes the result to the client callback. Attributes 3 to 10
 * are read at instance zero, while attributes 1 and 2 take a caller-given instance.
 * ReadAllRatingTableData chains a size read, a block count and the nested RatingTableReader, then
 * joins the returned blocks into one byte list.
 */
using System;
using System.Collections.Generic;
using BRIROTO.BasicObjects;
using BRIROTO.Comm;
using BRIROTO.Comm.Message;
using BRIROTO.DataModel.UseComm;
using BRIROTO.StdDrive.DPI.Properties;

namespace BRIROTO.StdDrive.DPI.RatingTable
{
	/// <summary>
	/// Gets its send, decode and path helpers from DpiCommTranslator, and adds the rating-table
	/// attribute requests listed in IDpiRatingTableTranslator.
	/// </summary>
	internal class DpiRatingTableDpiTranslator : DpiCommTranslator, IDpiRatingTableTranslator
	{
		/// <summary>
		/// Gives back a fresh translator with no state of its own, because the class keeps no
		/// fields outside the nested reader.
		/// </summary>
		protected override BRIROTO.DataModel.Translator CloneWithoutData()
		{
			return new DpiRatingTableDpiTranslator();
		}

		#region IDpiRatingTableTranslator Members

		public ResponseMessage<uint> ReadDeviceRatingCode(byte portNumber, bool virtualPort,
			MessagePriority priority)
		{
			// Blocks until the reply to the attribute-3 read arrives, then decodes its payload as
			// a 32-bit unsigned value.
			OnlineResponseMessage response = SendSynchronous(MessageReadDeviceRatingCode(portNumber, virtualPort, priority));
			return InterpretUInt32Read(response);
		}

		public void ReadDeviceRatingCode(byte portNumber, bool virtualPort, object userToken, MessagePriority priority,
			Response<uint> clientCallback)
		{
			// The second argument is null because a read sends no data. The handler below is what
			// decodes the reply once it comes in.
			SendMessage(userToken, null, clientCallback, ReadDeviceRatingCodeHandler,
				MessageReadDeviceRatingCode(portNumber, virtualPort, priority));
		}

		private void ReadDeviceRatingCodeHandler(OnlineResponseMessage response, object userToken,
			Response<uint> clientCallback)
		{
			// Passes userToken into the decode step so that the callback's result carries the
			// caller's token.
			clientCallback(InterpretUInt32Read(response, userToken));
		}

		/// <summary>
		/// Reads class 47, instance zero, attribute 3 with no service data. The other readers below
		/// differ from this one mostly in the attribute number.
		/// </summary>
		private DpiMessage MessageReadDeviceRatingCode(byte portNumber, bool virtualPort, MessagePriority priority)
		{
			DpiMessage msg = new DpiMessage();
			msg.ServiceType = DpiService.ServiceCodeGetAttributeSingle;
			msg.Path = MessagePath(portNumber, virtualPort);
			msg.ClassNumber = 47;
			msg.InstanceNumber = DpiInstance.InstanceZero;
			msg.AttributeNumber = 3;
			msg.Priority = priority;
			return msg;
		}

		public ResponseMessage<byte> ReadRatingOptionBitMask(byte portNumber, bool virtualPort, MessagePriority priority)
		{
			OnlineResponseMessage response = SendSynchronous(MessageReadRatingOptionBitMask(portNumber, virtualPort, priority));
			// The reply is decoded as a single byte, so the mask can hold at most eight option
			// bits.
			return InterpretByteRead(response);
		}

		public void ReadRatingOptionBitMask(byte portNumber, bool virtualPort, object userToken, MessagePriority priority,
			Response<byte> clientCallback)
		{
			SendMessage(userToken, null, clientCallback, ReadRatingOptionBitMaskHandler,
				MessageReadRatingOptionBitMask(portNumber, virtualPort, priority));
		}

		private void ReadRatingOptionBitMaskHandler(OnlineResponseMessage response, object userToken,
			Response<byte> clientCallback)
		{
			clientCallback(InterpretByteRead(response, userToken));
		}

		private DpiMessage MessageReadRatingOptionBitMask(byte portNumber, bool virtualPort, MessagePriority priority)
		{
			DpiMessage msg = new DpiMessage();
			msg.ServiceType = DpiService.ServiceCodeGetAttributeSingle;
			msg.Path = MessagePath(portNumber, virtualPort);
			msg.ClassNumber = 47;
			msg.InstanceNumber = DpiInstance.InstanceZero;
			// Attribute 4 holds the option bit mask. Attribute 5, used by the next methods, holds
			// the options that are currently active.
			msg.AttributeNumber = 4;
			msg.Priority = priority;
			return msg;
		}

		public ResponseMessage<byte> ReadActiveRatingOptions(byte portNumber, bool virtualPort, MessagePriority priority)
		{
			OnlineResponseMessage response = SendSynchronous(MessageReadActiveRatingOptions(portNumber, virtualPort, priority));
			return InterpretByteRead(response);
		}

		public void ReadActiveRatingOptions(byte portNumber, bool virtualPort, object userToken, MessagePriority priority,
			Response<byte> clientCallback)
		{
			SendMessage(userToken, null, clientCallback, ReadActiveRatingOptionsHandler,
				MessageReadActiveRatingOptions(portNumber, virtualPort, priority));
		}

		public ResponseMessage<byte> WriteActiveRatingOptions(byte portNumber, bool virtualPort, byte data,
			MessagePriority priority)
		{
			OnlineResponseMessage response =
				SendSynchronous(MessageWriteActiveRatingOptions(portNumber, virtualPort, data, priority));
			// The synchronous path stores the written byte in the response's UserToken so that
			// InterpretBasicWrite<byte> gets it there. The async overload passes it to SendMessage
			// as its data argument.
			response.UserToken = data;
			return InterpretBasicWrite<byte>(response);
		}

		public void WriteActiveRatingOptions(byte portNumber, bool virtualPort, byte data, object userToken,
			MessagePriority priority, Response<byte> clientCallback)
		{
			// Passes data where the read methods pass null, so the written value travels with the
			// request to WriteActiveRatingOptionsHandler.
			SendMessage(userToken, data, clientCallback, WriteActiveRatingOptionsHandler,
				MessageWriteActiveRatingOptions(portNumber, virtualPort, data, priority));
		}

		private void ReadActiveRatingOptionsHandler(OnlineResponseMessage response, object userToken,
			Response<byte> clientCallback)
		{
			clientCallback(InterpretByteRead(response, userToken));
		}

		private void WriteActiveRatingOptionsHandler(OnlineResponseMessage response, object userToken,
			BRIROTO.BasicObjects.Response<byte> clientCallback)
		{
			clientCallback(InterpretBasicWrite<byte>(response, userToken));
		}

		/// <summary>
		/// This builder is public and static, unlike the other builders, so it can be called
		/// without a translator instance. It depends only on its arguments and the static
		/// MessagePath.
		/// </summary>
		public static DpiMessage MessageReadActiveRatingOptions(byte portNumber, bool virtualPort, MessagePriority priority)
		{
			DpiMessage msg = new DpiMessage();
			msg.ServiceType = DpiService.ServiceCodeGetAttributeSingle;
			msg.Path = MessagePath(portNumber, virtualPort);
			msg.ClassNumber = 47;
			msg.InstanceNumber = DpiInstance.InstanceZero;
			msg.AttributeNumber = 5;
			msg.Priority = priority;
			return msg;
		}

		private DpiMessage MessageWriteActiveRatingOptions(byte portNumber, bool virtualPort, byte data,
			MessagePriority priority)
		{
			DpiMessage msg = new DpiMessage();
			// Uses the Set service on attribute 5, which is the same attribute that
			// MessageReadActiveRatingOptions reads.
			msg.ServiceType = DpiService.ServiceCodeSetAttributeSingle;
			msg.Path = MessagePath(portNumber, virtualPort);
			msg.ClassNumber = 47;
			msg.InstanceNumber = DpiInstance.InstanceZero;
			msg.AttributeNumber = 5;
			// The payload is exactly one byte, the new option bits.
			msg.ServiceData = new byte[] {data};
			msg.Priority = priority;
			return msg;
		}

		public ResponseMessage<string> ReadActiveRatingText(byte portNumber, bool virtualPort, MessagePriority priority)
		{
			OnlineResponseMessage response = SendSynchronous(MessageReadActiveRatingText(portNumber, virtualPort, priority));
			// Decodes the reply with InterpretStringNRead. The null token is used because a
			// synchronous caller has no token to return.
			return InterpretStringNRead(response, null);
		}

		public void ReadActiveRatingText(byte portNumber, bool virtualPort, object userToken, MessagePriority priority,
			Response<string> clientCallback)
		{
			SendMessage(userToken, null, clientCallback, ReadActiveRatingTextHandler,
				MessageReadActiveRatingText(portNumber, virtualPort, priority));
		}

		private void ReadActiveRatingTextHandler(OnlineResponseMessage response, object userToken,
			BRIROTO.BasicObjects.Response<string> clientCallback)
		{
			clientCallback(InterpretStringNRead(response, userToken));
		}

		private DpiMessage MessageReadActiveRatingText(byte portNumber, bool virtualPort, MessagePriority priority)
		{
			DpiMessage msg = new DpiMessage();
			msg.ServiceType = DpiService.ServiceCodeGetAttributeSingle;
			msg.Path = MessagePath(portNumber, virtualPort);
			msg.ClassNumber = 47;
			msg.InstanceNumber = DpiInstance.InstanceZero;
			// Attributes 6, 7 and 8 are the three text reads (rating, catalog number and
			// description). All are decoded as strings by InterpretStringNRead.
			msg.AttributeNumber = 0x6;
			msg.Priority = priority;
			return msg;
		}

		public ResponseMessage<string> ReadActiveCatalogNumberText(byte portNumber, bool virtualPort,
			MessagePriority priority)
		{
			OnlineResponseMessage response =
				SendSynchronous(MessageReadActiveCatalogNumberText(portNumber, virtualPort, priority));
			return InterpretStringNRead(response, null);
		}

		public void ReadActiveCatalogNumberText(byte portNumber, bool virtualPort, object userToken,
			MessagePriority priority, Response<string> clientCallback)
		{
			SendMessage(userToken, null, clientCallback, ReadActiveCatalogNumberTextHandler,
				MessageReadActiveCatalogNumberText(portNumber, virtualPort, priority));
		}

		private void ReadActiveCatalogNumberTextHandler(OnlineResponseMessage response, object userToken,
			Response<string> clientCallback)
		{
			clientCallback(InterpretStringNRead(response, userToken));
		}

		private DpiMessage MessageReadActiveCatalogNumberText(byte portNumber, bool virtualPort, MessagePriority priority)
		{
			DpiMessage msg = new DpiMessage();
			msg.ServiceType = DpiService.ServiceCodeGetAttributeSingle;
			msg.Path = MessagePath(portNumber, virtualPort);
			msg.ClassNumber = 47;
			msg.InstanceNumber = DpiInstance.InstanceZero;
			msg.AttributeNumber = 0x7;
			msg.Priority = priority;
			return msg;
		}

		public ResponseMessage<string> ReadActiveDescriptiveText(byte portNumber, bool virtualPort, MessagePriority priority)
		{
			OnlineResponseMessage response =
				SendSynchronous(MessageReadActiveDescriptiveText(portNumber, virtualPort, priority));
			return InterpretStringNRead(response, null);
		}

		public void ReadActiveDescriptiveText(byte portNumber, bool virtualPort, object userToken, MessagePriority priority,
			Response<string> clientCallback)
		{
			SendMessage(userToken, null, clientCallback, ReadActiveDescriptiveTextHandler,
				MessageReadActiveDescriptiveText(portNumber, virtualPort, priority));
		}

		private void ReadActiveDescriptiveTextHandler(OnlineResponseMessage response, object userToken,
			Response<string> clientCallback)
		{
			clientCallback(InterpretStringNRead(response, userToken));
		}

		private DpiMessage MessageReadActiveDescriptiveText(byte portNumber, bool virtualPort, MessagePriority priority)
		{
			DpiMessage msg = new DpiMessage();
			msg.ServiceType = DpiService.ServiceCodeGetAttributeSingle;
			msg.Path = MessagePath(portNumber, virtualPort);
			msg.ClassNumber = 47;
			msg.InstanceNumber = DpiInstance.InstanceZero;
			msg.AttributeNumber = 0x8;
			msg.Priority = priority;
			return msg;
		}

		/// <summary>
		/// bitIndex picks which option's text to return. Attribute 9 serves the low texts and
		/// attribute 10, below, the high texts.
		/// </summary>
		public ResponseMessage<string> ReadOptionTextLow(byte portNumber, bool virtualPort, ushort bitIndex,
			MessagePriority priority)
		{
			OnlineResponseMessage response =
				SendSynchronous(MessageReadOptionTextLow(portNumber, virtualPort, bitIndex, priority));
			return InterpretStringNRead(response, null);
		}

		public void ReadOptionTextLow(byte portNumber, bool virtualPort, ushort bitIndex, object userToken,
			MessagePriority priority, Response<string> clientCallback)
		{
			SendMessage(userToken, null, clientCallback, ReadOptionTextLowHandler,
				MessageReadOptionTextLow(portNumber, virtualPort, bitIndex, priority));
		}

		private void ReadOptionTextLowHandler(OnlineResponseMessage response, object userToken,
			Response<string> clientCallback)
		{
			clientCallback(InterpretStringNRead(response, userToken));
		}

		private DpiMessage MessageReadOptionTextLow(byte portNumber, bool virtualPort, ushort bitIndex, MessagePriority priority)
		{
			DpiMessage msg = new DpiMessage();
			msg.ServiceType = DpiService.ServiceCodeGetAttributeSingle;
			msg.Path = MessagePath(portNumber, virtualPort);
			msg.ClassNumber = 47;
			msg.InstanceNumber = DpiInstance.InstanceZero;
			msg.AttributeNumber = 0x9;
			msg.Priority = priority;
			// BitConverter.GetBytes on a ushort gives two bytes in the platform's byte order. For
			// example, bitIndex 3 on a little-endian machine sends {0x03, 0x00}.
			msg.ServiceData = BitConverter.GetBytes(bitIndex);
			return msg;
		}

		public ResponseMessage<string> ReadOptionTextHigh(byte portNumber, bool virtualPort, ushort bitIndex,
			MessagePriority priority)
		{
			OnlineResponseMessage response =
				SendSynchronous(MessageReadOptionTextHigh(portNumber, virtualPort, bitIndex, priority));
			return InterpretStringNRead(response, null);
		}

		public void ReadOptionTextHigh(byte portNumber, bool virtualPort, ushort bitIndex, object userToken,
			MessagePriority priority, Response<string> clientCallback)
		{
			SendMessage(userToken, null, clientCallback, ReadOptionTextHighHandler,
				MessageReadOptionTextHigh(portNumber, virtualPort, bitIndex, priority));
		}

		private void ReadOptionTextHighHandler(OnlineResponseMessage response, object userToken,
			Response<string> clientCallback)
		{
			clientCallback(InterpretStringNRead(response, userToken));
		}

		private DpiMessage MessageReadOptionTextHigh(byte portNumber, bool virtualPort, ushort bitIndex, MessagePriority priority)
		{
			DpiMessage msg = new DpiMessage();
			msg.ServiceType = DpiService.ServiceCodeGetAttributeSingle;
			msg.Path = MessagePath(portNumber, virtualPort);
			msg.ClassNumber = 47;
			msg.InstanceNumber = DpiInstance.InstanceZero;
			msg.AttributeNumber = 10;
			msg.Priority = priority;
			msg.ServiceData = BitConverter.GetBytes(bitIndex);
			return msg;
		}

		/// <summary>
		/// Reads a whole rating table instance in its compressed form. It first reads the size,
		/// then the blocks, then joins them. It does not decompress the data.
		/// </summary>
		public ResponseMessage<List<byte>> ReadAllRatingTableData(byte portNumber, bool virtualPort, ushort instance,
			ProgressTask progressTask)
		{
			//get the compressed size of the data
			OnlineResponseMessage response =
				SendSynchronous(MessageReadRatingTableCompressedSize(portNumber, virtualPort, instance,
					MessagePriority.UiResponsive));
			// This first size read always uses UiResponsive priority and ignores progressTask,
			// apart from the cancel check that follows it.
			ResponseMessage<uint> compSizeResponse = InterpretUInt32Read(response);

			// Cancellation is checked before the size result, so a cancelled task returns a
			// canceled result even if the size read failed.
			if (progressTask.Cancel)
			{
				return new ResponseMessage<List<byte>>(ResultInfo.GetCanceledResult());
			}
			if (!compSizeResponse.ResultInfo.IsSuccess)
				return new ResponseMessage<List<byte>>(compSizeResponse);

			//get the number of blocks in the rating table
			uint numBlocks = (uint)Math.Ceiling(compSizeResponse.ResponseData / 96.0);

			// A new reader is made for each call, so its owner and block count fields are never
			// shared between table reads.
			RatingTableReader reader = new RatingTableReader();
			ResponseMessage<List<byte[]>> tableResponse = reader.ReadRatingTable(this, portNumber, virtualPort, instance,
				numBlocks, progressTask);
			if (!tableResponse.ResultInfo.IsSuccess)
			{
				return new ResponseMessage<List<byte>>(tableResponse);
			}

			//the data that was read is compressed. get it in one byte array.
			List<byte> compressedData = new List<byte>();
			// Blocks are added in list order, so the order of the result list sets the byte order
			// of the compressed stream.
			foreach (byte[] block in tableResponse.ResponseData)
			{
				compressedData.AddRange(block);
			}

			// The result keeps the timestamp of the block read, not the timestamp of the size
			// read.
			return new ResponseMessage<List<byte>>(compressedData, tableResponse.ReceiveTimeStamp);
		}

		public ResponseMessage<uint> ReadRatingTableCompressedSize(byte portNumber, bool virtualPort, ushort instance,
			MessagePriority priority)
		{
			OnlineResponseMessage response =
				SendSynchronous(MessageReadRatingTableCompressedSize(portNumber, virtualPort, instance, priority));
			// This is the public form of the size read that ReadAllRatingTableData does inline. It
			// lets the caller choose the priority.
			return InterpretUInt32Read(response);
		}

		public void ReadRatingTableCompressedSize(byte portNumber, bool virtualPort, ushort instance, object userToken,
			MessagePriority priority, Response<uint> clientCallback)
		{
			SendMessage(userToken, null, clientCallback, ReadRatingTableCompressedSizeHandler,
				MessageReadRatingTableCompressedSize(portNumber, virtualPort, instance, priority));
		}

		private void ReadRatingTableCompressedSizeHandler(OnlineResponseMessage response, object userToken,
			Response<uint> clientCallback)
		{
			clientCallback(InterpretUInt32Read(response, userToken));
		}

		/// <summary>
		/// Unlike the instance-zero attributes, the table size and the table blocks are read at the
		/// instance the caller passes in.
		/// </summary>
		private DpiMessage MessageReadRatingTableCompressedSize(byte portNumber, bool virtualPort, ushort instance,
			MessagePriority priority)
		{
			DpiMessage msg = new DpiMessage();
			msg.ServiceType = DpiService.ServiceCodeGetAttributeSingle;
			msg.Path = MessagePath(portNumber, virtualPort);
			msg.ClassNumber = 47;
			msg.InstanceNumber = instance;
			msg.AttributeNumber = 1;
			msg.Priority = priority;
			return msg;
		}

		/// <summary>
		/// index is the zero-based block number. It is sent as two bytes of service data by
		/// MessageReadRatingTableData.
		/// </summary>
		public ResponseMessage<byte[]> ReadRatingTableData(byte portNumber, bool virtualPort, ushort instance, ushort index,
			MessagePriority priority)
		{
			OnlineResponseMessage response =
				SendSynchronous(MessageReadRatingTableData(portNumber, virtualPort, instance, index, priority));
			// Uses the rating-table decoder, which removes the DPI header and keeps the raw block
			// bytes.
			return InterpretReadRatingTableData(response, null);
		}

		public void ReadRatingTableData(byte portNumber, bool virtualPort, ushort instance, ushort index, object userToken,
			MessagePriority priority, Response<byte[]> clientCallback)
		{
			SendMessage(userToken, null, clientCallback, ReadRatingTableDataHandler,
				MessageReadRatingTableData(portNumber, virtualPort, instance, index, priority));
		}

		private void ReadRatingTableDataHandler(OnlineResponseMessage response, object userToken,
			Response<byte[]> clientCallback)
		{
			clientCallback(InterpretReadRatingTableData(response, userToken));
		}

		/// <summary>
		/// Decodes the common DPI part of the reply. It then returns only the bytes after the
		/// identifiers, as a new array.
		/// </summary>
		private ResponseMessage<byte[]> InterpretReadRatingTableData(OnlineResponseMessage response, object userToken)
		{
			int dataIndex = 0;
			// InterpretBaseDpi moves dataIndex past the identifiers it read through the ref
			// argument. That final value marks where the block data starts.
			ResponseMessage<byte[]> dpiResponse = InterpretBaseDpi<byte[]>(response, userToken, -1, ref dataIndex);

			//check DPI specific error information that is returned in the data of the message
			byte[] newData = null;
			// On failure, ResponseData is left null rather than set to an empty array, so callers
			// must check ResultInfo before using the data.
			if (dpiResponse.ResultInfo.IsSuccess)
			{
				//move the block of data starting after the DPI identifiers to the begining of the array.
				int length = response.ResponseData.Length - dataIndex;
				newData = new byte[length];
				Array.Copy(response.ResponseData, dataIndex, newData, 0, length);
			}

			dpiResponse.ResponseData = newData;
			return dpiResponse;
		}

		private DpiMessage MessageReadRatingTableData(byte portNumber, bool virtualPort, ushort instance, ushort index,
			MessagePriority priority)
		{
			DpiMessage msg = new DpiMessage();
			msg.ServiceType = DpiService.ServiceCodeGetAttributeSingle;
			msg.Path = MessagePath(portNumber, virtualPort);
			msg.ClassNumber = 47;
			msg.InstanceNumber = instance;
			msg.AttributeNumber = 2;
			msg.Priority = priority;
			// The block number goes in the service data, so one attribute (2) serves every block
			// by index.
			msg.ServiceData = BitConverter.GetBytes(index);
			return msg;
		}

		#endregion

		#region Nested type: RatingTableReader

		/// <summary>
		/// Sends one attribute-2 read per block through MultiMessage and decodes each reply with
		/// the owner's DPI helpers. That is why the owner is kept in a field.
		/// </summary>
		private class RatingTableReader : MultiMessage<byte[]>
		{
			private uint m_numBlocks;
			private DpiRatingTableDpiTranslator m_owner;

			public ResponseMessage<List<byte[]>> ReadRatingTable(DpiRatingTableDpiTranslator owner, byte portNumber,
				bool virtualPort, ushort instance, uint numberOfBlocks,
				ProgressTask progressTask)
			{
				// m_owner must be set before ReadData runs, because InterpretResponse uses it for
				// every reply.
				m_owner = owner;
				m_numBlocks = numberOfBlocks;
				List<OnlineMessage> msgList = new List<OnlineMessage>();
				//queue all of the read requests
				progressTask.UpdateCompletion(0,
					string.Format(Resources.ReadingRatingTableBlock, 0));
				// Builds every request before any is sent. Block numbers run from 0 to
				// numberOfBlocks - 1 and are cast to ushort to match the index parameter.
				for (int count = 0; count < numberOfBlocks; count++)
				{
					msgList.Add(owner.MessageReadRatingTableData(portNumber, virtualPort, instance, (ushort)count,
						MessagePriority.UiResponsive));
				}

				// Uses the owner's connection, cast to CommConnection, as the channel that
				// ReadData sends the queued messages on.
				return ReadData((CommConnection)owner.Connection, msgList, progressTask);
			}

			/// <summary>
			/// Repeats the header removal done in InterpretReadRatingTableData, but passes a null
			/// token because no per-block caller token exists.
			/// </summary>
			protected override ResponseMessage<byte[]> InterpretResponse(OnlineResponseMessage response, int messageSentIndex,
				out int listIndex)
			{
				// Puts each reply at the list position of the request it answers, so that the
				// block order follows the index order.
				listIndex = messageSentIndex;

				int dataIndex = 0;
				// Returns the reply's DPI result. Its ResponseData is set to null below when that
				// result is not a success.
				ResponseMessage<byte[]> dpiResponse = m_owner.InterpretBaseDpi<byte[]>(response, null, -1, ref dataIndex);

				//check DPI specific error information that came back as data in the message
				byte[] newData = null;
				if (dpiResponse.ResultInfo.IsSuccess)
				{
					//move the block of data starting after the DPI identifiers to the begining of the array.
					int length = response.ResponseData.Length - dataIndex;
					newData = new byte[length];
					Array.Copy(response.ResponseData, dataIndex, newData, 0, length);
				}

				dpiResponse.ResponseData = newData;
				return dpiResponse;
			}

			/// <summary>
			/// Numbers the progress text from one. For example, with 0 messages received it shows
			/// block 1, and with 2 received it shows block 3.
			/// </summary>
			protected override void UpdateProgress(ProgressTask progressTask, double percentDone, int messagesReceived)
			{
				progressTask.UpdateCompletion(percentDone,
				                              string.Format(Resources.ReadingRatingTableBlock,
				                                            (messagesReceived + 1)));
			}
		}

		#endregion
	}
}
