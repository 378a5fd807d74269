using BRIROTO.BasicObjects;
using BRIROTO.BasicObjects.XmlData.Files;
using BRIROTO.DataModel;
using BRIROTO.StdDrive.DPI.Properties;
using ElnoVan;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace BRIROTO.StdDrive.DPI.Config
{
	// -------------------------------------------------------------------------
	/// <summary>
	/// Translator for config from an external file
	/// </summary>
	internal class DpiConfigDdbTranslator : DdbTranslator, IDpiConfigTranslator
	{
		// ---------------------------------------------------------------------
		/// <summary>
		/// Creates a new, empty translator of the same type as the current instance.
		/// </summary>
		/// <returns>Empty translator of the same type as the instance.</returns>
		protected override Translator CloneWithoutData()
		{
			return new DpiConfigDdbTranslator();
		}

		// ---------------------------------------------------------------------

		/// <summary>
		/// Read number of instances in the device
		/// </summary>
		/// <param name="portNumber">The port number to read the data from.</param>
		/// <param name="virtualPort">Indicates whether to read from a virtual port.</param>
		/// <param name="userToken">Token to be supplied back to the client on completion.</param>
		/// <param name="priority">Priority of the read message.</param>
		/// <param name="clientCallback">Response to be executed on completion.
		/// May be null, in which case <paramref name="userToken"/> is ignored.</param>
		public void ReadNumberOfInstances(byte portNumber, bool virtualPort, object userToken, 
			MessagePriority priority, Response<UInt16> clientCallback)
		{
			// A description file describes one config object, so the instance count is always 1.
			ResponseMessage<ushort> response = new ResponseMessage<ushort>(1, DateTime.UtcNow);
			response.UserToken = userToken;

			ThreadInvoker.BeginInvoke(clientCallback, response);
		}

		/// <summary>
		/// Read Class Descriptor
		/// </summary>
		/// <param name="portNumber">The port number to read the data from.</param>
		/// <param name="virtualPort">Indicates whether to read from a virtual port.</param>
		/// <returns>Class Descriptor</returns>
		public ResponseMessage<DpiConfigClassDescriptor> ReadClassDescriptor(byte portNumber, bool virtualPort)
		{
			// Parsed for every call; a parse failure is returned as a failed response.
			ResponseMessage<IDdbPortInfo> portInfo = DdbFileConnection.ParseDdbPort(portNumber);

			if (!portInfo.ResultInfo.IsSuccess)
				return new ResponseMessage<DpiConfigClassDescriptor>(portInfo);

			DpiConfigClassDescriptor classDescriptor = 0;

			// Order dependency is taken from the fixed block count in the file's config object
			// data.
			if (portInfo.ResponseData.ConfigObjectData.nNumFixedBlocks > 0)
			{
				classDescriptor = DpiConfigClassDescriptor.OrderDependantBlocks;
			}

			return new ResponseMessage<DpiConfigClassDescriptor>(classDescriptor, DateTime.UtcNow);
		}

		/// <summary>
		/// Read the number of order dependant blocks for the device.
		/// </summary>
		/// <param name="portNumber">The port number to read the data from.</param>
		/// <param name="virtualPort">Indicates whether to read from a virtual port.</param>
		/// <returns>The number of order dependant blocks contained in the DDB file.</returns>
		public ResponseMessage<ushort> ReadNumOrderDependantBlocks(byte portNumber, bool virtualPort)
		{
			// Always reports zero order dependant blocks, even when ReadClassDescriptor sets the
			// OrderDependantBlocks flag.
			return new ResponseMessage<ushort>(0, DateTime.UtcNow);
		}

		/// <summary>
		/// Read the name of an instance
		/// </summary>
		/// <param name="portNumber">The port number to read the data from.</param>
		/// <param name="virtualPort">Indicates whether to read from a virtual port.</param>
		/// <param name="instance">Instance Number to read data from</param>
		/// <param name="userToken">Token to be supplied back to the client on completion.</param>
		/// <param name="priority">Priority of the read message.</param>
		/// <param name="clientCallback">Response to be executed on completion.
		/// May be null, in which case <paramref name="userToken"/> is ignored.</param>
		public void ReadName(byte portNumber, bool virtualPort, ushort instance, 
			object userToken, MessagePriority priority, Response<string> clientCallback)
		{
            // The file supplies no instance names, so an empty string is returned as a successful
            // result.
            ResponseMessage<string> response = new ResponseMessage<string>(string.Empty, DateTime.UtcNow);
            response.UserToken = userToken;
			
			ThreadInvoker.BeginInvoke(clientCallback, response);
		}

		/// <summary>
		/// Read config object Descriptors
		/// </summary>
		/// <param name="portNumber"></param>
		/// <param name="virtualPort"></param>
		/// <param name="instance"></param>
		/// <returns>Config object descriptor</returns>
		public ResponseMessage<DpiConfigInstanceDescriptor> 
			ReadConfigurationDescriptor(byte portNumber, bool virtualPort, ushort instance)
		{
            return new ResponseMessage<DpiConfigInstanceDescriptor>(0, DateTime.UtcNow);
		}

		/// <summary>
		/// Read the expected number of blocks for a config object instance
		/// from the device.
		/// </summary>
		/// <param name="portNumber">The port number to read from.</param>
		/// <param name="virtualPort">Indicates whether to read from a virtual port.</param>
		/// <param name="instance">The object instance.</param>
		/// <param name="userToken">Token to be supplied back to the client on completion.</param>
		/// <param name="priority">Priority of the read message.</param>
		/// <param name="clientCallback">Response to be executed on completion.
		/// May be null, in which case <paramref name="userToken"/> is ignored.</param>
		public void ReadNumberOfBlocks(byte portNumber, bool virtualPort, ushort instance, object userToken,
			MessagePriority priority, Response<ushort> clientCallback)
		{
			// Unlike the saved-config translator, this one reports block counts as not supported.
			ThreadInvoker.BeginInvoke(clientCallback, new ResponseMessage<ushort>
				(
					userToken,
					new ResultInfo
					(
						new ResultInfoErrorText
						(
							Resources.NotSupported,
							Resources.NotSupported
						)
					)
				)
			);
		}

		/// <summary>
		/// Read an object's diagnostic error occurrence count.
		/// </summary>
		/// <param name="portNumber">The port number to read from.</param>
		/// <param name="virtualPort">Indicates whether to read from a virtual port.</param>
		/// <param name="instance">Instance number to read from.</param>
		/// <param name="userToken">Token to be supplied back to the client on completion.</param>
		/// <param name="priority">Priority of the read message.</param>
		/// <param name="clientCallback">Response to be executed on completion.
		/// May be null, in which case <paramref name="userToken"/> is ignored.</param>
		public void ReadErrorCount(byte portNumber, bool virtualPort, ushort instance,
			object userToken, MessagePriority priority, Response<ushort> clientCallback)
		{
			// A description file holds no error history, so the count is reported as not
			// supported.
			ThreadInvoker.BeginInvoke(clientCallback, new ResponseMessage<ushort>
				(
					userToken,
					new ResultInfo
					(
						new ResultInfoErrorText
						(
							Resources.NotSupported,
							Resources.NotSupported
						)
					)
				)
			);
		}

		/// <summary>
		/// Read config object data blocks.
		/// </summary>
		/// <param name="portNumber">The port number to read from.</param>
		/// <param name="virtualPort">Indicates whether to read from a virtual port.</param>
		/// <param name="instance">Instance Number to read data from</param>
		/// <param name="firstBlock">The number of the first block to read.</param>
		/// <param name="numberOfBlocks">The number of config blocks to read.</param>
		/// <param name="priority">The priority of the read message.</param>
		/// <param name="progressTask">The async progress reporter of the task, or <c>null</c>.</param>
		/// <returns>The requested config blocks.</returns>
		public ResponseMessage<List<DpiConfigBlock>> ReadDataBlocks(byte portNumber, bool virtualPort, 
			ushort instance, ushort firstBlock, ushort numberOfBlocks, 
			MessagePriority priority, ProgressTask progressTask)
		{
			// Only a read of the two header blocks starting at block 0 is answered; every other
			// range fails as not supported.
			if (firstBlock == 0 && numberOfBlocks == 2)
				return CreateConfigObjectHeaderBlocks(portNumber, virtualPort);
			else
				return new ResponseMessage<List<DpiConfigBlock>>
					(
						new ResultInfo
						(
							new ResultInfoErrorText
							(
								Resources.NotSupported,
								Resources.NotSupported
							)
						)
					);
		}

		/// <summary>
		/// Contructs a list of config blocks representing the config object
		/// header block information from the device for an instance.
		/// </summary>
		private ResponseMessage<List<DpiConfigBlock>> CreateConfigObjectHeaderBlocks(byte portNumber, bool virtualPort)
		{
			ResponseMessage<IDdbPortInfo> portInfo = DdbFileConnection.ParseDdbPort(portNumber);

			if (!portInfo.ResultInfo.IsSuccess)
				return new ResponseMessage<List<DpiConfigBlock>>(portInfo);

			// Both header blocks are 66 bytes long, and each one is filled with zeros before the
			// fields are set.
			byte[] driveHeaderConfigBlockData = new byte[66];

			for (int i = 0; i < 66; i++)
				driveHeaderConfigBlockData[i] = 0x00;

			SDeviceDefinition device = portInfo.ResponseData.SchemaLevelData.DeviceDefinition;
			// Byte 2 of the drive header is always 0x02, and the info header below sets byte 0 to
			// 0x01.
			driveHeaderConfigBlockData[2] = 0x02;
			// Each device code is truncated to its low byte, except the firmware revision, which
			// takes two bytes in low-high order. For example, 0x0305 is stored as 0x05 at index 9
			// and 0x03 at index 10.
			driveHeaderConfigBlockData[4] = (byte)device.usBrandCode;
			driveHeaderConfigBlockData[6] = (byte)device.usDeviceFamilyCode;
			driveHeaderConfigBlockData[7] = (byte)device.usDeviceConfigCode;
			driveHeaderConfigBlockData[8] = (byte)device.usProductSeries;
			driveHeaderConfigBlockData[9] = (byte)device.usProductFWRevision;
			driveHeaderConfigBlockData[10] = (byte)(device.usProductFWRevision >> 8);
			driveHeaderConfigBlockData[11] = (byte)device.usDeviceCharacterSet;
			// Bytes 34 to 49 are filled with 16 spaces (0x20) and not left as zeros.
			for (int i = 34; i < 50; i++)
				driveHeaderConfigBlockData[i] = 0x20;

			byte[] infoHeaderConfigBlockData = new byte[66];
			for (int i = 0; i < 66; i++)
				infoHeaderConfigBlockData[i] = 0x00;
			infoHeaderConfigBlockData[0] = 0x01;
			// The info header has two 16-byte fields filled with spaces, at indexes 2 to 17 and 34
			// to 49.
			for (int i = 2; i < 18; i++)
				infoHeaderConfigBlockData[i] = 0x20;
			for (int i = 34; i < 50; i++)
				infoHeaderConfigBlockData[i] = 0x20;

			// The order matters: the drive header is returned first and the info header second,
			// and both blocks get the value 0x0000.
			return new ResponseMessage<List<DpiConfigBlock>>
					(
						new List<DpiConfigBlock>
						{
							new DpiConfigBlock(driveHeaderConfigBlockData, 0x0000),
							new DpiConfigBlock(infoHeaderConfigBlockData, 0x0000)
						},
						DateTime.UtcNow
					);
		}

		/// <summary>
		/// Write config to device
		/// </summary>
		/// <param name="portNumber">The port number to write to.</param>
		/// <param name="virtualPort">Indicates whether to write to a virtual port.</param>
		/// <param name="instance">Instance to write data to</param>
		/// <param name="data">The blocks to write.</param>
		/// <param name="progressTask">Task used to report progress and/or allow cancellation of the operation.</param>
		/// <param name="priority">Priority of the write messages.</param>
		/// <returns>Writes config to device and returns what was written.</returns>
		public ResponseMessage<IList<DpiConfigBlock>> WriteDataBlocks(byte portNumber, bool virtualPort, ushort instance, IList<DpiConfigBlock> data,
			ProgressTask progressTask, MessagePriority priority)
		{
			// Writing to a description file is not supported.
			return new ResponseMessage<IList<DpiConfigBlock>>
				(
					new ResultInfo
					(
						new ResultInfoErrorText
						(
							Resources.NotSupported,
							Resources.NotSupported
						)
					)
				);
		}

		/// <summary>
		/// Read the Command block bits for the specified instance from the device
		/// </summary>
		/// <param name="portNumber">The port number to read from.</param>
		/// <param name="virtualPort">Indicates whether to read from a virtual port.</param>
		/// <param name="userToken">Token to be supplied back to the client on completion.</param>
		/// <param name="priority">Priority of the read message.</param>
		/// <param name="clientCallback">Response to be executed on completion.
		/// May be null, in which case <paramref name="userToken"/> is ignored.</param>
		public void ReadConfigCommand(byte portNumber, bool virtualPort, object userToken, MessagePriority priority, Response<DpiConfigCommands> clientCallback)
		{
			// Config commands need a live device, so a "not supported" result is sent through the
			// callback together with the user token.
			ThreadInvoker.BeginInvoke(
				clientCallback,
				new ResponseMessage<DpiConfigCommands>(
					userToken,
					new ResultInfo(
						new ResultInfoErrorText(
							Resources.NotSupported,
							Resources.NotSupported)
						)
					)
				);
		}

		/// <summary>
		/// write the command bits for the instance
		/// </summary>
		/// <param name="portNumber">The port number to write to.</param>
		/// <param name="virtualPort">Indicates whether to write to a virtual port.</param>
		/// <param name="data">The blocks to write.</param>
		/// <param name="userToken">Token to be supplied back to the client on completion.</param>
		/// <param name="priority">Priority of the write message.</param>
		/// <param name="clientCallback">Response to be executed on completion.
		/// May be null, in which case <paramref name="userToken"/> is ignored.</param>
		public void WriteConfigCommand(byte portNumber, bool virtualPort, DpiConfigCommands data, object userToken, MessagePriority priority, Response<DpiConfigCommands> clientCallback)
		{
			// Sends the same "not supported" result as ReadConfigCommand; the data argument is
			// ignored.
			ThreadInvoker.BeginInvoke(
				clientCallback,
				new ResponseMessage<DpiConfigCommands>(
					userToken,
					new ResultInfo(
						new ResultInfoErrorText(
							Resources.NotSupported,
							Resources.NotSupported)
						)
					)
				);
		}
	}
}
