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
	internal class DpiConfigCsfTranslator : CsfTranslator, IDpiConfigTranslator
	{
		// ---------------------------------------------------------------------
		/// <summary>
		/// Creates a new, empty translator of the same type as the current instance.
		/// </summary>
		/// <returns>Empty translator of the same type as the instance.</returns>
		protected override Translator CloneWithoutData()
		{
			// Each clone starts with no parsed data; every read below parses the port again from
			// the connection and keeps no state.
			return new DpiConfigCsfTranslator();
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
			// A file holds one config object, so the instance count is always 1, whatever port is
			// asked for.
			ResponseMessage<ushort> response = new ResponseMessage<ushort>(1, DateTime.UtcNow);
			response.UserToken = userToken;

			// The callback runs through ThreadInvoker even though no device is contacted, so
			// callers see the same asynchronous completion as with a live device.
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
			// The port is parsed again on every call; nothing is cached here, so each call
			// reflects the connection's current parse result.
			ResponseMessage<ICsfPortInfo> portInfo = CsfFileConnection.ParseCsfPort(portNumber);

			// A parse failure is passed on as a failed response carrying the parse result, and no
			// descriptor is built.
			if (!portInfo.ResultInfo.IsSuccess)
				return new ResponseMessage<DpiConfigClassDescriptor>(portInfo);

			// Zero means no descriptor flags are set; the only flag this method can set is
			// OrderDependantBlocks.
			DpiConfigClassDescriptor classDescriptor = 0;

			// The first header block is checked, falling back to the first sub data store when
			// HeaderBlock1 is null, as ReadNumberOfBlocks does.
			if ((portInfo.ResponseData.ParsedData.HeaderBlock1 != null ?
				portInfo.ResponseData.ParsedData.HeaderBlock1.NumberOfBlocks :
				portInfo.ResponseData.ParsedData.SubDataStores[0].HeaderBlock1.NumberOfBlocks) > 0)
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
			// Always reports zero order dependant blocks, whatever the file holds.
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
			// The file holds no instance names, so an empty string is returned as a successful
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
			// Zero means an empty descriptor with no flags set.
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
			// The response is built from the parse result first, so a failed parse reaches the
			// client as that failure together with the user token.
			ResponseMessage<ICsfPortInfo> portInfo = CsfFileConnection.ParseCsfPort(portNumber);
			ResponseMessage<ushort> responseMessage = new ResponseMessage<ushort>(portInfo.ResultInfo);
			responseMessage.UserToken = userToken;

			// The callback is still invoked on failure, so the client always gets exactly one
			// completion.
			if (!portInfo.ResultInfo.IsSuccess)
			{
				ThreadInvoker.BeginInvoke(clientCallback, responseMessage);
				return;
			}

			// A port whose own first header block is null takes its block count from the first sub
			// data store. That branch assumes at least one sub data store exists.
			responseMessage.ResponseData = portInfo.ResponseData.ParsedData.HeaderBlock1 != null ?
				portInfo.ResponseData.ParsedData.HeaderBlock1.NumberOfBlocks :
				portInfo.ResponseData.ParsedData.SubDataStores[0].HeaderBlock1.NumberOfBlocks;

			ThreadInvoker.BeginInvoke(clientCallback, responseMessage);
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
			// No error history is kept in a file, so the count is always zero.
			ResponseMessage<ushort> responseMessage = new ResponseMessage<ushort>(0, DateTime.UtcNow);
			responseMessage.UserToken = userToken;
			ThreadInvoker.BeginInvoke(clientCallback, responseMessage);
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
			// The instance, firstBlock and numberOfBlocks arguments are not used; every config
			// block parsed for the port is returned.
			ResponseMessage<ICsfPortInfo> portInfo = CsfFileConnection.ParseCsfPort(portNumber);

			if (portInfo.ResultInfo.IsSuccess)
				return new ResponseMessage<List<DpiConfigBlock>>(portInfo.ResponseData.PortBlockData.ConfigBlocks, DateTime.UtcNow);
			else return new ResponseMessage<List<DpiConfigBlock>>(portInfo);
		}

		/// <summary>
		/// Contructs a list of config blocks representing the config object
		/// header block information from the device for an instance.
		/// </summary>
		private ResponseMessage<List<DpiConfigBlock>> CreateConfigObjectHeaderBlocks(byte portNumber, bool virtualPort)
		{
			// The body matches ReadDataBlocks: it returns the whole parsed block list, not just
			// the header blocks.
			ResponseMessage<ICsfPortInfo> portInfo = CsfFileConnection.ParseCsfPort(portNumber);

			if (portInfo.ResultInfo.IsSuccess)
				return new ResponseMessage<List<DpiConfigBlock>>(portInfo.ResponseData.PortBlockData.ConfigBlocks, DateTime.UtcNow);
			else return new ResponseMessage<List<DpiConfigBlock>>(portInfo);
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
			// Writing to a file is not supported. The failure result carries no data.
			return new ResponseMessage<IList<DpiConfigBlock>>(new ResultInfo(new ResultInfoErrorText(Resources.NotSupported, Resources.NotSupported)));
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
			// Config commands have no meaning without a live device, so a "not supported" result
			// is sent through the callback together with the user token.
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
