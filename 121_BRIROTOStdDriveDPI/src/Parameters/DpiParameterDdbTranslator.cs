using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BRIROTO.StdDrive.DPI.BasicParameters;
using BRIROTO.StdDrive.DPI.Cip;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.GUI.Utilities;
using BRIROTO.DeviceLogix;
using ElnoVan;

namespace BRIROTO.StdDrive.DPI.Parameters
{
	/// <summary>
	/// translator giving access to the dpi parameters directly from the ddb
	/// </summary>
	internal class DpiParameterDdbTranslator : DdbTranslator, IDpiParameterTranslator, IDpiBasicParameterTranslator
	{
		/// <summary>
		/// Returns a fresh translator of the same type without copying any data; the base class
		/// decides how the clone gets its data.
		/// </summary>
		protected override Translator CloneWithoutData()
		{
			return new DpiParameterDdbTranslator();
		}

		#region IDpiParameterTranslator members
		/// <summary>
		/// Reads the number of supported instances
		/// </summary>
		/// <param name="portNumber">
		/// <param name="virtualPort">
		/// <returns>number of parameters on this port</returns>
		public ResponseMessage<ushort> ReadNumberInstances(byte portNumber, bool virtualPort)
		{
			// Every DDB-backed read starts this way. ParseDdbPort settles whether the request goes
			// to the virtual or the real parameter tables, so later branches test isVirtualPort,
			// not the virtualPort argument.
			bool isVirtualPort;
			ResponseMessage<IDdbPortInfo> ddbPortResult = ParseDdbPort(portNumber, virtualPort, out isVirtualPort);
			// If the port cannot be resolved, the failure is wrapped into the caller's response
			// type and no table is read.
			if (!ddbPortResult.ResultInfo.IsSuccess)
			{
				return new ResponseMessage<ushort>(ddbPortResult);
			}

			// The count is the last parameter number, not the number of stored entries, so gaps in
			// the numbering still count. For example, parameters 1, 2 and 5 give 5.
			ushort numberParams = 0;
			if (isVirtualPort)
			{
				// The cast to ushort keeps only the low 16 bits in an unchecked context, so a last
				// number of 70000 would be reported as 4464.
				numberParams = (ushort)ddbPortResult.ResponseData.VirtualDataTableStatistics.nLastParameterNumber;
			}
			else
			{
				numberParams = (ushort)ddbPortResult.ResponseData.DataTableStatistics.nLastParameterNumber;
			}
			return new ResponseMessage<ushort>(numberParams, DateTime.UtcNow);
		}

		/// <summary>
		/// Write NVS command to Network
		/// </summary>
		/// <param name="portNumber"></param>
		/// <param name="virtualPort"></param>
		/// <param name="cmd">command to write</param>
		/// <param name="userToken"></param>
		/// <param name="priority"></param>
		/// <param name="callback"></param>
		public void WriteNVSCommand(byte portNumber, bool virtualPort, NVSWriteCommand cmd, object userToken, MessagePriority priority, 
			Response<NVSWriteCommand> callback)
		{
			// Writes are not possible against the stored description. The callback still always
			// fires, with a NotSupported error, so callers waiting on it are released.
			ThreadInvoker.BeginInvoke(
				callback,
				new object[] { new ResponseMessage<NVSWriteCommand>(userToken, new ResultInfo(new ResultInfoErrorText(Properties.Resources.NotSupported, Properties.Resources.NotSupported))) }
				);
		}

		/// <summary>
		/// Host Controller sends a Read Checksum message; Drive responds with type and Checksum of first parameters saved to NVS memory location (no offsets applied).
		/// </summary>
		public void ReadNVSParameterChecksum(byte portNumber, bool virtualPort, object userToken, MessagePriority priority, Response<ushort> callback)
		{
			// Checksums only exist on a live drive, so this always answers NotSupported through
			// the callback.
			ThreadInvoker.BeginInvoke(
				callback,
				new object[] { new ResponseMessage<ushort>(userToken, new ResultInfo(new ResultInfoErrorText(Properties.Resources.NotSupported, Properties.Resources.NotSupported))) }
				);
		}

		/// <summary>
		/// For 20-COMM only - Host Controller sends a Read Checksum message; Drive responds with type and Checksum of first parameters saved to NVS memory location (no offsets applied).
		/// This will be read back on power cycle.
		/// </summary>
		/// <param name="portNumber"></param>
		/// <param name="virtualPort"></param>
		/// <param name="userToken"></param>
		/// <param name="priority"></param>
		/// <param name="callback"></param>
		public void ReadNVSLinkChecksum(byte portNumber, bool virtualPort, object userToken, MessagePriority priority, Response<ushort> callback)
		{
			// Like the parameter checksum, this always answers NotSupported through the callback.
			ThreadInvoker.BeginInvoke(
				callback,
				new object[] { new ResponseMessage<ushort>(userToken, new ResultInfo(new ResultInfoErrorText(Properties.Resources.NotSupported, Properties.Resources.NotSupported))) }
				);
		}

		/// <summary>
		/// Reads the instance number of the first parameter processing error.
		/// </summary>
		/// <param name="portNumber"></param>
		/// <param name="virtualPort"></param>
		/// <param name="userToken"></param>
		/// <param name="priority"></param>
		/// <param name="callback"></param>
		public void ReadFirstParProcessingError(byte portNumber, bool virtualPort, object userToken, MessagePriority priority, Response<ushort> callback)
		{
			// Unlike the other network-only calls, this reports success with 0, so callers see no
			// processing error rather than an unsupported operation.
			ThreadInvoker.BeginInvoke(
				callback,
				new object[] { new ResponseMessage<ushort>(userToken, 0, DateTime.UtcNow) }
				);
		}

		/// <summary>
		/// Write Link Command Info to Network
		/// </summary>
		/// <param name="portNumber"></param>
		/// <param name="virtualPort"></param>
		/// <param name="cmd">command to send to drive</param>
		/// <param name="userToken"></param>
		/// <param name="priority"></param>
		/// <param name="callback"></param>
		public void WriteLinkCommand(byte portNumber, bool virtualPort, LinkCommand cmd, object userToken,
			MessagePriority priority,
			Response<LinkCommand> callback)
		{
			// Link commands cannot be sent offline, so the callback always receives NotSupported.
			ThreadInvoker.BeginInvoke(
				callback,
				new object[] { new ResponseMessage<LinkCommand>(userToken, new ResultInfo(new ResultInfoErrorText(Properties.Resources.NotSupported, Properties.Resources.NotSupported))) }
				);
		}

		/// <summary>
		/// Reads the number of datalinks on specified port
		/// </summary>
		/// <param name="portNumber">
		/// <param name="virtualPort">
		/// <returns></returns>
		public ResponseMessage<ushort> ReadNumberSIDatalinks(byte portNumber, bool virtualPort)
		{
			// Counts the parameters in the selected table whose extended descriptor marks them as
			// a datalink.
			bool isVirtualPort;
			ResponseMessage<IDdbPortInfo> ddbPortResult = ParseDdbPort(portNumber, virtualPort, out isVirtualPort);
			if (!ddbPortResult.ResultInfo.IsSuccess)
			{
				return new ResponseMessage<ushort>(ddbPortResult);
			}

			ushort numLinks = 0;
			if (isVirtualPort)
			{
				// The else-if means a parameter flagged both DatalinkIn and DatalinkOut is counted
				// once, not twice.
				foreach (KeyValuePair<Int32, SParameter> param in ddbPortResult.ResponseData.VirtualBaseParameterData.ParameterData)
				{
					if (param.Value.ParameterExtendedDescriptor.IsBitSetUInt64(DpiParameterExtendedDescriptor.DatalinkIn))
					{
						// numLinks is a ushort, so more than 65535 flagged parameters would wrap
						// back toward zero.
						++numLinks;
					}
					else if (param.Value.ParameterExtendedDescriptor.IsBitSetUInt64(DpiParameterExtendedDescriptor.DatalinkOut))
					{
						++numLinks;
					}
				}
			}
			else
			{
				// The non-virtual table is counted the same way as the virtual one: each flagged
				// parameter adds one.
				foreach (KeyValuePair<Int32, SParameter> param in ddbPortResult.ResponseData.BaseParameterData.ParameterData)
				{
					if (param.Value.ParameterExtendedDescriptor.IsBitSetUInt64(DpiParameterExtendedDescriptor.DatalinkIn))
					{
						++numLinks;
					}
					else if (param.Value.ParameterExtendedDescriptor.IsBitSetUInt64(DpiParameterExtendedDescriptor.DatalinkOut))
					{
						++numLinks;
					}
				}
			}
			return new ResponseMessage<ushort>(numLinks, DateTime.UtcNow);
		}

		/// <summary>
		/// Reads all the SI datalinks from the network and stores them in a list which is returned
		/// in the callback.
		/// </summary>
		/// <param name="portNumber">
		/// <param name="virtualPort">
		/// <param name="numberDatalinks">
		/// <returns>
		/// The datalink values.
		/// </returns>
		public void ReadDatalinksFromNet(byte portNumber, bool virtualPort, ushort numberDatalinks, object userToken,
			MessagePriority priority,
			Response<List<ushort>> callback)
		{
			// Datalink values exist only on the network, so this always answers NotSupported.
			ThreadInvoker.BeginInvoke(
				callback,
				new object[] { new ResponseMessage<List<ushort>>(userToken, new ResultInfo(new ResultInfoErrorText(Properties.Resources.NotSupported, Properties.Resources.NotSupported))) }
				);
		}

		/// <summary>
		/// Reads all the SI datalinks to the network and stores them in a list which is returned
		/// in the callback.
		/// </summary>
		/// <param name="portNumber">
		/// <param name="virtualPort">
		/// <param name="numberDatalinks">
		/// <returns>
		/// The datalink values.
		/// </returns>
		public void ReadDatalinksToNet(byte portNumber, bool virtualPort, ushort numberDatalinks, object userToken, MessagePriority priority,
			Response<List<ushort>> callback)
		{
			// Like ReadDatalinksFromNet, this always answers NotSupported.
			ThreadInvoker.BeginInvoke(
				callback,
				new object[] { new ResponseMessage<List<ushort>>(userToken, new ResultInfo(new ResultInfoErrorText(Properties.Resources.NotSupported, Properties.Resources.NotSupported))) }
				);
		}

		/// <summary>
		/// Reads the text to display when a disabled drive is detected
		/// </summary>
		/// <param name="portNumber"></param>
		/// <param name="virtualPort"></param>
		/// <returns>Text to display when a disabled drive is detected</returns>
		public ResponseMessage<string> ReadDisabledText(byte portNumber, bool virtualPort)
		{
			// The text comes from resources, not from the DDB, so port and virtual flag are
			// ignored.
			return new ResponseMessage<string>(Properties.Resources.DefaultDisabledText, DateTime.UtcNow);
		}

		/// <summary>
		/// Reads the full offline information for all parameters on the port.
		/// </summary>
		/// <param name="portNumber">
		/// <param name="virtualPort">
		/// <param name="numberOfParameter">
		/// <param name="progressTask">
		/// <returns>A list of offline parameter information.</returns>
		public ResponseMessage<List<DpiOfflineFull>> ReadAllOfflineFullWExtDesc(byte portNumber, bool virtualPort,
			ushort numberOfParameter,
			ProgressTask progressTask)
		{
			// Builds one entry for every number from 1 to numberOfParameter, so the result lines
			// up by index with parameter numbers.
			bool isVirtualPort;
			ResponseMessage<IDdbPortInfo> ddbPortResult = ParseDdbPort(portNumber, virtualPort, out isVirtualPort);
			if (!ddbPortResult.ResultInfo.IsSuccess)
			{
				return new ResponseMessage<List<DpiOfflineFull>>(ddbPortResult);
			}

			// paramList refers to the DDB's own dictionary and is only read here.
			SortedDictionary<int, SParameter> paramList;
			if (isVirtualPort)
			{
				paramList = ddbPortResult.ResponseData.VirtualBaseParameterData.ParameterData;
			}
			else
			{
				paramList = ddbPortResult.ResponseData.BaseParameterData.ParameterData;
			}
			// Sizing the list to numberOfParameter avoids regrowth. A count of 0 gives an empty
			// list.
			List<DpiOfflineFull> retNvsList = new List<DpiOfflineFull>(numberOfParameter);

			SParameter sparam;
			// Numbering starts at 1, so instance 0 is never part of the result. Numbers above the
			// table's last parameter are filled with dummy entries rather than failing.
			for (int i = 1; i <= numberOfParameter; i++)
			{
				if (paramList.TryGetValue(i, out sparam))
				{
					retNvsList.Add(ConvertSParameterToOfflineFull(sparam));
				}
				else
				{
					// Some drives have gaps in their parameter list, so create artifical entries
					retNvsList.Add(ConvertSParameterToOfflineFull(new DummySParameter(i)));
				}
			}
			// Progress is reported only once, at completion, because the whole read is a local
			// lookup.
			progressTask.UpdateCompletion(1, string.Empty);

			return new ResponseMessage<List<DpiOfflineFull>>(retNvsList, DateTime.UtcNow);
		}

		/// <summary>
		/// Reads the full offline information for a single parameter.
		/// </summary>
		/// <param name="portNumber">
		/// <param name="virtualPort">
		/// <param name="instance">
		public ResponseMessage<DpiOfflineFull> ReadOfflineReadFull(byte portNumber, bool virtualPort, ushort instance)
		{
			// Unlike the online reads, a missing instance here is not an error; it yields a dummy
			// entry built from the instance number.
			bool isVirtualPort;
			ResponseMessage<IDdbPortInfo> ddbPortResult = ParseDdbPort(portNumber, virtualPort, out isVirtualPort);
			if (!ddbPortResult.ResultInfo.IsSuccess)
			{
				return new ResponseMessage<DpiOfflineFull>(ddbPortResult);
			}

			DpiOfflineFull offlineFull = null;
			SParameter sparam;
			if (isVirtualPort)
			{
				// In the virtual table a failed TryGetValue falls back to a dummy parameter.
				if (!ddbPortResult.ResponseData.VirtualBaseParameterData.ParameterData.TryGetValue(instance, out sparam))
				{
					sparam = new DummySParameter(instance);
				}
				offlineFull = ConvertSParameterToOfflineFull(sparam);
			}
			else
			{
				// In the base table the lookup result is ignored and a null out value triggers the
				// same dummy fallback. A stored null entry would therefore also be replaced.
				ddbPortResult.ResponseData.BaseParameterData.ParameterData.TryGetValue(instance, out sparam);
				if (sparam == null)
				{
					sparam = new DummySParameter(instance);
				}
				offlineFull = ConvertSParameterToOfflineFull(sparam);
			}
			return new ResponseMessage<DpiOfflineFull>(offlineFull, DateTime.UtcNow);
		}

		/// <summary>
		/// Maps DDB fields to the offline record. Several values are narrowed by casts: base,
		/// divisor, multiplier and parameter numbers to 16 bits, and the formula number to 8 bits.
		/// </summary>
		private DpiOfflineFull ConvertSParameterToOfflineFull(SParameter param)
		{
			// Offset is cast to Int16, so a stored low half of 65535 is read as -1. Default,
			// maximum, minimum and value pass through uncast.
			return new DpiOfflineFull
			{
				Base = (UInt16)param.dwBaseValue,
				BaseParameter = (UInt16)param.nBaseParameter,
				Default = param.dwInitValue,
				Divisor = (UInt16)param.dwDivValue,
				DivisorParameter = (UInt16)param.nDivParameter,
				DpiDescriptor = param.ParameterDescriptor,
				DpiExtendedDescriptor = param.ParameterExtendedDescriptor,
				FormulaNumber = (byte)param.nConversionCode,
				HelpInstance = (UInt16)param.nHelpInstance,
				Maximum = param.dwMaxValue,
				Minimum = param.dwMinValue,
				Multiplier = (UInt16)param.dwMultValue,
				MultiplierParameter = (UInt16)param.nMultParameter,
				Offset = (Int16)param.dwOffsetValue,
				OffsetParameter = (UInt16)param.nOffsetParameter,
				OnlineDefaultParameter = (UInt16)param.nDefaultScaleParameter,
				OnlineMaxParameter = (UInt16)param.nMaxScaleParameter,
				OnlineMinParameter = (UInt16)param.nMinScaleParameter,
				ParameterName = param.strParameterName,
				ParameterValue = param.dwValue,
				Units = param.strEngUnits
			};
		}

		/// <summary>
		/// Reads the online information for the specified parameters on the port.
		/// </summary>
		/// <param name="portNumber">
		/// <param name="virtualPort">
		/// <param name="parameters">
		/// <param name="priority">
		/// <param name="progressTask">
		public ResponseMessage<List<DpiOnlineFull>> ReadOnlineReadFull(byte portNumber, bool virtualPort, List<ushort> parameters,
			MessagePriority priority,
			ProgressTask progressTask)
		{
			// All or nothing: the first instance that cannot be read aborts the batch, and the
			// partial list is dropped.
			List<DpiOnlineFull> retList = new List<DpiOnlineFull>();
			// The result keeps the order of the parameters list, including duplicates. priority
			// and progressTask are not used.
			foreach (ushort parameter in parameters)
			{
				ResponseMessage<DpiOnlineFull> retParam = ReadOnlineReadFull(portNumber, virtualPort, parameter);
				if (!retParam.ResultInfo.IsSuccess)
				{
					return new ResponseMessage<List<DpiOnlineFull>>(retParam);
				}
				retList.Add(retParam.ResponseData);
			}
			return new ResponseMessage<List<DpiOnlineFull>>(retList, DateTime.UtcNow);
		}

		/// <summary>
		/// Reads the online information for a single parameter on the port.
		/// </summary>
		/// <param name="portNumber">
		/// <param name="virtualPort">
		/// <param name="instance">
		/// <param name="userToken">
		/// <param name="priority">
		/// <param name="callback">
		public void ReadOnlineReadFull(byte portNumber, bool virtualPort, ushort instance, object userToken,
			MessagePriority priority,
			Response<DpiOnlineFull> callback)
		{
			// Runs the lookup synchronously, then hands the response to the callback through
			// ThreadInvoker with the caller's token attached.
			ResponseMessage<DpiOnlineFull> retVal = ReadOnlineReadFull(portNumber, virtualPort, instance);
			retVal.UserToken = userToken;

			ThreadInvoker.BeginInvoke(callback, new object[] { retVal });
		}

		/// <summary>
		/// Unlike the offline read, a missing instance is an error with empty text here, not a
		/// dummy entry.
		/// </summary>
		private ResponseMessage<DpiOnlineFull> ReadOnlineReadFull(byte portNumber, bool virtualPort, ushort instance)
		{
			bool isVirtualPort;
			ResponseMessage<IDdbPortInfo> ddbPortResult = ParseDdbPort(portNumber, virtualPort, out isVirtualPort);
			if (!ddbPortResult.ResultInfo.IsSuccess)
			{
				return new ResponseMessage<DpiOnlineFull>(ddbPortResult);
			}

			DpiOnlineFull onlineFull = null;
			SParameter sparam;
			// Virtual parameters never get a link value; DpiLink stays at the 0 set by the
			// converter.
			if (isVirtualPort)
			{
				if (!ddbPortResult.ResponseData.VirtualBaseParameterData.ParameterData.TryGetValue(instance, out sparam))
				{
					return new ResponseMessage<DpiOnlineFull>(new ResultInfo(new ResultInfoErrorText()));
				}
				onlineFull = ConvertSParameterToOnlineFull(sparam);
			}
			else
			{
				if (!ddbPortResult.ResponseData.BaseParameterData.ParameterData.TryGetValue(instance, out sparam))
				{
					return new ResponseMessage<DpiOnlineFull>(new ResultInfo(new ResultInfoErrorText()));
				}
				onlineFull = ConvertSParameterToOnlineFull(sparam);
				// Only base-table parameters can have a default link from DefaultLinksData.
				int variable;
				//Some parameters don't have link/default values as they are not user configurable
				if (ddbPortResult.ResponseData.DefaultLinksData.DefaultLinks.TryGetValue(instance, out variable))
				{
					// The link number is narrowed to ushort.
					onlineFull.DpiLink = (ushort)variable;
				}
			}
			return new ResponseMessage<DpiOnlineFull>(onlineFull, DateTime.UtcNow);
		}

		/// <summary>
		/// The online record starts with DpiLink, NextParameter and PreviousParameter at 0; only
		/// the caller may fill in a link afterwards.
		/// </summary>
		private DpiOnlineFull ConvertSParameterToOnlineFull(SParameter param)
		{
			return new DpiOnlineFull
			{
				Base = (UInt16)param.dwBaseValue,
				Default = param.dwInitValue,
				Divisor = (UInt16)param.dwDivValue,
				DpiDescriptor = param.ParameterDescriptor,
				DpiExtendedDescriptor = param.ParameterExtendedDescriptor,
				DpiLink = 0,
				Maximum = param.dwMaxValue,
				Minimum = param.dwMinValue,
				Multiplier = (UInt16)param.dwMultValue,
				NextParameter = 0,
				Offset = (Int16)param.dwOffsetValue,
				ParameterName = param.strParameterName,
				ParameterValue = param.dwValue,
				PreviousParameter = 0,
				Units = param.strEngUnits
			};
		}

		/// <summary>
		/// Reads the Dpi descriptor information of a single parameter on the port.
		/// </summary>
		/// <param name="portNumber">
		/// <param name="virtualPort">
		/// <param name="instance">
		public ResponseMessage<DpiParameterDescriptor> ReadDpiDescriptor(byte portNumber, bool virtualPort, ushort instance)
		{
			// The descriptor starts at 0 but is always overwritten on success, since both branches
			// return early on a missing instance.
			bool isVirtualPort;
			ResponseMessage<IDdbPortInfo> ddbPortResult = ParseDdbPort(portNumber, virtualPort, out isVirtualPort);
			if (!ddbPortResult.ResultInfo.IsSuccess)
			{
				return new ResponseMessage<DpiParameterDescriptor>(ddbPortResult);
			}

			DpiParameterDescriptor descriptor = 0;
			SParameter sparam;
			if (isVirtualPort)
			{
				if (!ddbPortResult.ResponseData.VirtualBaseParameterData.ParameterData.TryGetValue(instance, out sparam))
				{
					return new ResponseMessage<DpiParameterDescriptor>(new ResultInfo(new ResultInfoErrorText()));
				}
			}
			else
			{
				if (!ddbPortResult.ResponseData.BaseParameterData.ParameterData.TryGetValue(instance, out sparam))
				{
					return new ResponseMessage<DpiParameterDescriptor>(new ResultInfo(new ResultInfoErrorText()));
				}
			}
			descriptor = sparam.ParameterDescriptor;
			return new ResponseMessage<DpiParameterDescriptor>(descriptor, DateTime.UtcNow);
		}

		/// <summary>
		/// Reads the value of a single parameter on the port.
		/// </summary>
		/// <param name="portNumber">
		/// <param name="virtualPort">
		/// <param name="instance">
		/// <param name="userToken">
		/// <param name="descriptor">
		/// <param name="priority">
		/// <param name="callback">
		public void ReadValue(byte portNumber, bool virtualPort, ushort instance, object userToken, DpiParameterDescriptor descriptor,
			MessagePriority priority,
			Response<DpiParameterData> callback)
		{
			// The descriptor argument is ignored; the data is built from the descriptor stored in
			// the DDB.
			ResponseMessage<DpiParameterData> retVal = ReadValue(portNumber, virtualPort, instance);
			retVal.UserToken = userToken;

			ThreadInvoker.BeginInvoke(callback, new object[] { retVal });
		}

		/// <summary>
		/// The value and its stored descriptor go together into DpiParameterData.Create, so type
		/// interpretation follows the DDB, not the caller.
		/// </summary>
		private ResponseMessage<DpiParameterData> ReadValue(byte portNumber, bool virtualPort, ushort instance)
		{
			bool isVirtualPort;
			ResponseMessage<IDdbPortInfo> ddbPortResult = ParseDdbPort(portNumber, virtualPort, out isVirtualPort);
			if (!ddbPortResult.ResultInfo.IsSuccess)
			{
				return new ResponseMessage<DpiParameterData>(ddbPortResult);
			}

			DpiParameterData data = null;
			SParameter sparam;
			if (isVirtualPort)
			{
				if (!ddbPortResult.ResponseData.VirtualBaseParameterData.ParameterData.TryGetValue(instance, out sparam))
				{
					return new ResponseMessage<DpiParameterData>(new ResultInfo(new ResultInfoErrorText()));
				}
				data = DpiParameterData.Create(sparam.dwValue, sparam.ParameterDescriptor);
			}
			else
			{
				if (!ddbPortResult.ResponseData.BaseParameterData.ParameterData.TryGetValue(instance, out sparam))
				{
					return new ResponseMessage<DpiParameterData>(new ResultInfo(new ResultInfoErrorText()));
				}
				data = DpiParameterData.Create(sparam.dwValue, sparam.ParameterDescriptor);
			}
			return new ResponseMessage<DpiParameterData>(data, DateTime.UtcNow);
		}

		/// <summary>
		/// Writes a value for a single parameter on the port.
		/// </summary>
		/// <param name="portNumber">
		/// <param name="virtualPort">
		/// <param name="instance">
		/// <param name="value">
		/// <param name="userToken">
		/// <param name="priority">
		/// <param name="callback">
		public void WriteValue(byte portNumber, bool virtualPort, ushort instance, DpiParameterData value,
			object userToken, MessagePriority priority,
			Response<DpiParameterData> callback)
		{
			// Values cannot be written to the stored description, so this always answers
			// NotSupported.
			ThreadInvoker.BeginInvoke(
				callback,
				new object[] { new ResponseMessage<DpiParameterData>(userToken, new ResultInfo(new ResultInfoErrorText(Properties.Resources.NotSupported, Properties.Resources.NotSupported))) }
				);
		}

		/// <summary>
		/// Reads the link value for each parameter in the port.
		/// </summary>
		/// <param name="portNumber">
		/// <param name="virtualPort">
		/// <param name="parsToRead">
		/// <param name="progressTask">
		/// <param name="priority">
		/// <returns>List of link values for the parameters if success</returns>
		public ResponseMessage<List<ushort>> ReadLinks(byte portNumber, bool virtualPort, List<ushort> parsToRead,
			ProgressTask progressTask,
			MessagePriority priority)
		{
			// Reads links one at a time. The first failure returns that error and drops the links
			// already read.
			List<ushort> ret = new List<ushort>();
			for (ushort i = 0; i < parsToRead.Count; i++)
			{
				// Progress is the fraction of parameters done before this one. For example, the
				// third of four reports 0.5, and the final call reports 1.
				progressTask.UpdateCompletion(((1.0) * i) / parsToRead.Count,
					String.Format(Properties.Resources.UploadingParameter, parsToRead[i]));
				ResponseMessage<ushort> instResponse = ReadLink(portNumber, virtualPort, parsToRead[i], priority);
				if (!instResponse.ResultInfo.IsSuccess)
					return new ResponseMessage<List<ushort>>(instResponse);

				ret.Add(instResponse.ResponseData);
			}
			progressTask.UpdateCompletion(1, string.Empty);
			return new ResponseMessage<List<ushort>>(ret, DateTime.UtcNow);
		}

		/// <summary>
		/// Reads the link value for the parameter.
		/// </summary>
		/// <param name="portNumber">
		/// <param name="virtualPort">
		/// <param name="instance">
		/// <param name="priority">
		/// <returns>The link value.</returns>
		public ResponseMessage<ushort> ReadLink(byte portNumber, bool virtualPort, ushort instance,
			MessagePriority priority)
		{
			// For a virtual port this returns success with 0 without checking that the instance
			// exists.
			bool isVirtualPort;
			ResponseMessage<IDdbPortInfo> ddbPortResult = ParseDdbPort(portNumber, virtualPort, out isVirtualPort);
			if (!ddbPortResult.ResultInfo.IsSuccess)
			{
				return new ResponseMessage<ushort>(ddbPortResult);
			}

			ushort retLink = 0;
			// Only base-table instances are checked and looked up for default links.
			if (!isVirtualPort)
			{
				SParameter sparam;
				// A base instance missing from the table is an error, while an existing one
				// without a default link gives 0.
				if (!ddbPortResult.ResponseData.BaseParameterData.ParameterData.TryGetValue(instance, out sparam))
				{
					return new ResponseMessage<ushort>(new ResultInfo(new ResultInfoErrorText()));
				}
				int variable;
				//Some parameters don't have link/default values as they are not user configurable
				if (ddbPortResult.ResponseData.DefaultLinksData.DefaultLinks.TryGetValue(instance, out variable))
				{
					retLink = (ushort)variable;
				}
			}
			return new ResponseMessage<ushort>(retLink, DateTime.UtcNow);
		}

		/// <summary>
		/// Reads the link value for the parameter.
		/// </summary>
		/// <param name="portNumber">
		/// <param name="virtualPort">
		/// <param name="instance">
		/// <param name="userToken">
		/// <param name="priority">
		/// <param name="callback">
		public void ReadLink(byte portNumber, bool virtualPort, ushort instance, object userToken, MessagePriority priority,
			Response<ushort> callback)
		{
			// Wraps the synchronous ReadLink and delivers its result, with the user token, through
			// ThreadInvoker.
			ResponseMessage<ushort> retValue = ReadLink(portNumber, virtualPort, instance, priority);
			retValue.UserToken = userToken;

			ThreadInvoker.BeginInvoke(callback, new object[] { retValue });
		}

		/// <summary>
		/// Writes the link value for a single parameter on the port.
		/// </summary>
		/// <param name="portNumber">
		/// <param name="virtualPort">
		/// <param name="instance">
		/// <param name="value">
		/// <param name="userToken">
		/// <param name="priority">
		/// <param name="callback">
		public void WriteLink(byte portNumber, bool virtualPort, ushort instance, ushort value, object userToken,
			MessagePriority priority,
			Response<ushort> callback)
		{
			// Links cannot be written offline, so the callback always receives NotSupported.
			ThreadInvoker.BeginInvoke(
				callback,
				new object[] { new ResponseMessage<ushort>(userToken, new ResultInfo(new ResultInfoErrorText(Properties.Resources.NotSupported, Properties.Resources.NotSupported))) }
				);
		}

		/// <summary>
		/// Reads the help instance number for the parameter.
		/// </summary>
		/// <param name="portNumber">
		/// <param name="virtualPort">
		/// <param name="instance">
		/// <returns>The help instance number.</returns>
		public ResponseMessage<ushort> ReadHelpInstance(byte portNumber, bool virtualPort, ushort instance)
		{
			bool isVirtualPort;
			ResponseMessage<IDdbPortInfo> ddbPortResult = ParseDdbPort(portNumber, virtualPort, out isVirtualPort);
			if (!ddbPortResult.ResultInfo.IsSuccess)
			{
				return new ResponseMessage<ushort>(ddbPortResult);
			}

			SParameter sparam;
			if (isVirtualPort)
			{
				if (!ddbPortResult.ResponseData.VirtualBaseParameterData.ParameterData.TryGetValue(instance, out sparam))
				{
					return new ResponseMessage<ushort>(new ResultInfo(new ResultInfoErrorText()));
				}
			}
			else
			{
				if (!ddbPortResult.ResponseData.BaseParameterData.ParameterData.TryGetValue(instance, out sparam))
				{
					return new ResponseMessage<ushort>(new ResultInfo(new ResultInfoErrorText()));
				}
			}

			// The help instance is narrowed to ushort.
			return new ResponseMessage<ushort>((ushort)sparam.nHelpInstance, DateTime.UtcNow);
		}

		/// <summary>
		/// Reads the alias of a parameter instance in a port.
		/// </summary>
		/// <param name="portNumber">
		/// <param name="virtualPort">
		/// <param name="instance">
		/// <param name="userToken">
		/// <param name="priority">
		/// <returns>Parameter alias</returns>
		public void ReadParameterAlias(byte portNumber, bool virtualPort, ushort instance, object userToken,
			MessagePriority priority,
			Response<string> callback)
		{
			// Same pattern as the other callback reads: synchronous lookup, then token attached,
			// then asynchronous delivery.
			ResponseMessage<string> retValue = ReadParameterAlias(portNumber, virtualPort, instance);
			retValue.UserToken = userToken;

			ThreadInvoker.BeginInvoke(callback, new object[] { retValue });
		}

		private ResponseMessage<string> ReadParameterAlias(byte portNumber, bool virtualPort, ushort instance)
		{
			bool isVirtualPort;
			ResponseMessage<IDdbPortInfo> ddbPortResult = ParseDdbPort(portNumber, virtualPort, out isVirtualPort);
			if (!ddbPortResult.ResultInfo.IsSuccess)
			{
				return new ResponseMessage<string>(ddbPortResult);
			}

			SParameter sparam;
			if (isVirtualPort)
			{
				if (!ddbPortResult.ResponseData.VirtualBaseParameterData.ParameterData.TryGetValue(instance, out sparam))
				{
					return new ResponseMessage<string>(new ResultInfo(new ResultInfoErrorText()));
				}
			}
			else
			{
				if (!ddbPortResult.ResponseData.BaseParameterData.ParameterData.TryGetValue(instance, out sparam))
				{
					return new ResponseMessage<string>(new ResultInfo(new ResultInfoErrorText()));
				}
			}
			// The alias is returned as stored, so it may be whatever the DDB holds, including
			// null.
			return new ResponseMessage<string>(sparam.strParameterAlias, DateTime.UtcNow);
		}

		/// <summary>
		/// Writes the alias of a parameter instance in a port.
		/// </summary>
		/// <param name="portNumber">
		/// <param name="virtualPort">
		/// <param name="instance">
		/// <param name="aliasText">
		/// <param name="userToken">
		/// <param name="priority">
		public void WriteParameterAlias(byte portNumber, bool virtualPort, ushort instance, string aliasText, object userToken,
			MessagePriority priority,
			Response<string> callback)
		{
			// Aliases cannot be written to the description, so this always answers NotSupported.
			ThreadInvoker.BeginInvoke(
				callback,
				new object[] { new ResponseMessage<string>(userToken, new ResultInfo(new ResultInfoErrorText(Properties.Resources.NotSupported, Properties.Resources.NotSupported))) }
				);
		}

		/// <summary>
		/// Reads the link and default values for the parameter.
		/// </summary>
		/// <param name="portNumber">
		/// <param name="virtualPort">
		/// <param name="instance">
		/// <returns>The link and default values.</returns>
		public ResponseMessage<LinkDefault> ReadDpiLinkDefault(byte portNumber, bool virtualPort, ushort instance)
		{
			bool isVirtualPort;
			ResponseMessage<IDdbPortInfo> ddbPortResult = ParseDdbPort(portNumber, virtualPort, out isVirtualPort);
			if (!ddbPortResult.ResultInfo.IsSuccess)
			{
				return new ResponseMessage<LinkDefault>(ddbPortResult);
			}

			// Both fields start at 0, which is what virtual ports and parameters without a default
			// link return.
			LinkDefault linkDefault = new LinkDefault();
			linkDefault.Default = 0;
			linkDefault.Value = 0;
			// As in ReadLink, a virtual port never reports a missing instance and always succeeds
			// with zeros.
			if (!isVirtualPort)
			{
				SParameter sparam;
				if (!ddbPortResult.ResponseData.BaseParameterData.ParameterData.TryGetValue(instance, out sparam))
				{
					return new ResponseMessage<LinkDefault>(new ResultInfo(new ResultInfoErrorText()));
				}
				int variable;
				//Some parameters don't have link/default values as they are not user configurable
				if (ddbPortResult.ResponseData.DefaultLinksData.DefaultLinks.TryGetValue(instance, out variable))
				{
					// Offline, the current link is taken to equal the default, so both fields
					// receive the same number.
					linkDefault.Default = (ushort)variable;
					linkDefault.Value = (ushort)variable;
				}
			}
			return new ResponseMessage<LinkDefault>(linkDefault, DateTime.UtcNow);
		}

		/// <summary>
		/// Reads the international offline information of a parameter.
		/// </summary>
		/// <param name="portNumber">
		/// <param name="virtualPort">
		/// <param name="instance">
		/// <returns>International offline information of the given parameter</returns>
		public ResponseMessage<InternationalParmText> ReadOfflineInternationalParmText(byte portNumber, bool virtualPort, ushort instance)
		{
			bool isVirtualPort;
			ResponseMessage<IDdbPortInfo> ddbPortResult = ParseDdbPort(portNumber, virtualPort, out isVirtualPort);
			if (!ddbPortResult.ResultInfo.IsSuccess)
			{
				return new ResponseMessage<InternationalParmText>(ddbPortResult);
			}

			SParameter sparam;
			if (isVirtualPort)
			{
				if (!ddbPortResult.ResponseData.VirtualBaseParameterData.ParameterData.TryGetValue(instance, out sparam))
				{
					return new ResponseMessage<InternationalParmText>(new ResultInfo(new ResultInfoErrorText()));
				}
			}
			else
			{
				if (!ddbPortResult.ResponseData.BaseParameterData.ParameterData.TryGetValue(instance, out sparam))
				{
					return new ResponseMessage<InternationalParmText>(new ResultInfo(new ResultInfoErrorText()));
				}
			}

			// Only name and units are filled; the DDB holds one text set, so the international and
			// plain texts are the same.
			return new ResponseMessage<InternationalParmText>(new InternationalParmText
			{
				Name = sparam.strParameterName,
				Units = sparam.strEngUnits
			}, DateTime.UtcNow);
		}

		/// <summary>
		/// Reads the international online information of a parameter.
		/// </summary>
		/// <param name="portNumber">
		/// <param name="virtualPort">
		/// <param name="instance">
		/// <returns>International online information of the given parameter</returns>
		public ResponseMessage<InternationalParmText> ReadOnlineInternationalParmText(byte portNumber, bool virtualPort, ushort instance)
		{
			// Online and offline texts both come from the same DDB entry, so this simply
			// delegates.
			return ReadOfflineInternationalParmText(portNumber, virtualPort, instance);
		}

		/// <summary>
		/// Reads the International Online full information of requested parameters.
		/// </summary>
		/// <param name="portNumber">
		/// <param name="virtualPort">
		/// <param name="parameters">
		/// <param name="priority">
		/// <param name="progressTask">
		/// <returns>List of ntl online full nvs entries if success.</returns>
		public ResponseMessage<List<DpiOnlineFull>> ReadIntnlOnlineReadFull(byte portNumber, bool virtualPort, List<ushort> parameters,
			MessagePriority priority,
			ProgressTask progressTask)
		{
			// Identical to ReadOnlineReadFull's batch: it stops at the first failure, keeps input
			// order, and ignores priority and progressTask.
			List<DpiOnlineFull> retList = new List<DpiOnlineFull>();
			foreach (ushort parameter in parameters)
			{
				ResponseMessage<DpiOnlineFull> retParam = ReadOnlineReadFull(portNumber, virtualPort, parameter);
				if (!retParam.ResultInfo.IsSuccess)
				{
					return new ResponseMessage<List<DpiOnlineFull>>(retParam);
				}
				retList.Add(retParam.ResponseData);
			}
			return new ResponseMessage<List<DpiOnlineFull>>(retList, DateTime.UtcNow);
		}

		/// <summary>
		/// Reads the International Online full information of requested parameters.
		/// </summary>
		/// <param name="portNumber">
		/// <param name="virtualPort">
		/// <param name="instance">
		/// <param name="userToken">
		/// <param name="priority">
		/// <param name="callback">
		/// <returns>List of ntl online full nvs entries if success.</returns>
		public void ReadIntnlOnlineReadFull(byte portNumber, bool virtualPort, ushort instance, object userToken,
			MessagePriority priority,
			Response<DpiOnlineFull> callback)
		{
			// Uses the same single-instance lookup as the non-international callback read.
			ResponseMessage<DpiOnlineFull> retVal = ReadOnlineReadFull(portNumber, virtualPort, instance);
			retVal.UserToken = userToken;

			ThreadInvoker.BeginInvoke(callback, new object[] { retVal });
		}

		/// <summary>
		/// Reads the full offline information for all parameters on the port.
		/// </summary>
		/// <param name="portNumber">
		/// <param name="virtualPort">
		/// <param name="numberOfParameter">
		/// <param name="progressTask">
		/// <returns>A list of offline parameter information.</returns>
		public ResponseMessage<List<DpiOfflineFull>> ReadAllIntnlOfflineReadFull(byte portNumber, bool virtualPort,
			ushort numberOfParameter,
			ProgressTask progressTask)
		{
			// The offline international data is the same as the plain offline data, including
			// dummy entries for gaps.
			return ReadAllOfflineFullWExtDesc(portNumber, virtualPort, numberOfParameter, progressTask);
		}

		/// <summary>
		/// Reads the Bitenum Masking information for a standard instance
		/// </summary>
		/// <param name="portNumber"></param>
		/// <param name="virtualPort"></param>
		/// <param name="instance"></param>
		/// <returns>Unsigned 32bit integer bitenum mask</returns>
		public ResponseMessage<uint> ReadBitEnumMask(byte portNumber, bool virtualPort, ushort instance)
		{
			// Always show all bits.
			return new ResponseMessage<uint>(uint.MaxValue, DateTime.UtcNow);
		}

		/// <summary>
		/// Reads the international zero instance of a parameter.
		/// </summary>
		/// <param name="portNumber">
		/// <param name="virtualPort">
		/// <param name="instance">
		/// <returns>International zero of the given parameter</returns>
		public ResponseMessage<string> ReadZeroText(byte portNumber, bool virtualPort, ushort instance)
		{
			// Returns the stored indirect zero text; a missing instance is an error with empty
			// text.
			bool isVirtualPort;
			ResponseMessage<IDdbPortInfo> ddbPortResult = ParseDdbPort(portNumber, virtualPort, out isVirtualPort);
			if (!ddbPortResult.ResultInfo.IsSuccess)
			{
				return new ResponseMessage<string>(ddbPortResult);
			}

			SParameter sparam;
			if (isVirtualPort)
			{
				if (!ddbPortResult.ResponseData.VirtualBaseParameterData.ParameterData.TryGetValue(instance, out sparam))
				{
					return new ResponseMessage<string>(new ResultInfo(new ResultInfoErrorText()));
				}
			}
			else
			{
				if (!ddbPortResult.ResponseData.BaseParameterData.ParameterData.TryGetValue(instance, out sparam))
				{
					return new ResponseMessage<string>(new ResultInfo(new ResultInfoErrorText()));
				}
			}

			return new ResponseMessage<string>(sparam.strIndirectZeroText, DateTime.UtcNow);
		}


		/// <summary>
		/// Reads a parameter's enum text.
		/// </summary>
		public ResponseMessage<List<KeyValuePair<byte, string>>> ReadEnumText(byte portNumber, bool virtualPort, ushort parameter, byte minimumValue, byte maximumValue, ProgressTask progressTask)
		{
			// minimumValue and maximumValue bound the enum keys inclusively. If minimum is greater
			// than maximum, the result is an empty list.
			bool isVirtualPort;
			ResponseMessage<IDdbPortInfo> ddbPortResult = ParseDdbPort(portNumber, virtualPort, out isVirtualPort);
			if (!ddbPortResult.ResultInfo.IsSuccess)
			{
				return new ResponseMessage<List<KeyValuePair<byte, string>>>(ddbPortResult);
			}

			SParameter sparam;
			if (isVirtualPort)
			{
				if (!ddbPortResult.ResponseData.VirtualBaseParameterData.ParameterData.TryGetValue(parameter, out sparam))
				{
					return new ResponseMessage<List<KeyValuePair<byte, string>>>(new ResultInfo(new ResultInfoErrorText()));
				}
			}
			else
			{
				if (!ddbPortResult.ResponseData.BaseParameterData.ParameterData.TryGetValue(parameter, out sparam))
				{
					return new ResponseMessage<List<KeyValuePair<byte, string>>>(new ResultInfo(new ResultInfoErrorText()));
				}
			}

			List<KeyValuePair<byte, string>> enumText = new List<KeyValuePair<byte, string>>();
			// Entries keep the order of sparam.EnumData; progressTask is not used.
			foreach (var entry in sparam.EnumData)
			{
				if (entry.Key >= minimumValue && entry.Key <= maximumValue)
				{
					enumText.Add(entry);
				}
			}
			return new ResponseMessage<List<KeyValuePair<byte, string>>>(enumText, DateTime.UtcNow);
		}


		/// <summary>
		/// Reads a parameter's International EIS Enum Look up Range enum text.
		/// </summary>
		public ResponseMessage<List<KeyValuePair<byte, string>>> ReadIntnlEnumText(byte portNumber, bool virtualPort, ushort parameter, byte minimumValue, byte maximumValue, ProgressTask progressTask)
		{
			// Enum texts have no separate international form in the DDB, so this delegates to
			// ReadEnumText.
			return ReadEnumText(portNumber, virtualPort, parameter, minimumValue, maximumValue, progressTask);
		}

		/// <summary>
		/// Reads the indirect list for an indirect parameter.
		/// </summary>
		/// <param name="portNumber">
		/// <param name="virtualPort">
		/// <param name="instance">
		/// <param name="progressTask">
		/// <returns>A list of parameter numbers in the indirect list, or error message if cannot read list.</returns>
		public ResponseMessage<List<ushort>> ReadIndirectList(byte portNumber, bool virtualPort, ushort instance,
			ProgressTask progressTask)
		{
			// The instance is first tried as a type-specific selection list id and only then as a
			// parameter number.
			bool isVirtualPort;
			ResponseMessage<IDdbPortInfo> ddbPortResult = ParseDdbPort(portNumber, virtualPort, out isVirtualPort);
			if (!ddbPortResult.ResultInfo.IsSuccess)
			{
				return new ResponseMessage<List<ushort>>(ddbPortResult);
			}

			List<ushort> paramList = new List<ushort>();
			// Without type-specific lists, the answer is an empty list and success, even if the
			// parameter itself has its own selection list.
			if (ddbPortResult.ResponseData.TypeSpecificSelectionLists == null)
			{
				return new ResponseMessage<List<ushort>>(paramList, DateTime.UtcNow);
			}
			// The instance number is cast to DpiIndirectTypeSpecificInstances only to use it as a
			// dictionary key; any number is accepted.
			if (ddbPortResult.ResponseData.TypeSpecificSelectionLists.selectionLists.ContainsKey((DpiIndirectTypeSpecificInstances)instance))
			{
				foreach (SSelectionParamInfo selectionList in ddbPortResult.ResponseData.TypeSpecificSelectionLists.selectionLists[(DpiIndirectTypeSpecificInstances)instance].parameterList)
				{
					// Each parameter number is narrowed to ushort.
					paramList.Add((ushort)selectionList.nParamNumber);
				}
			}
			else
			{
				// An unknown instance gives an empty list and success rather than an error.
				SParameter param;
				if (isVirtualPort)
				{
					if (ddbPortResult.ResponseData.VirtualBaseParameterData.ParameterData.TryGetValue(instance, out param))
					{
						// The returned list refers to the parameter's own paramSelectionList from
						// the DDB, not to paramList.
						paramList = param.paramSelectionList;
					}
				}
				else
				{
					if (ddbPortResult.ResponseData.BaseParameterData.ParameterData.TryGetValue(instance, out param))
					{
						paramList = param.paramSelectionList;
					}
				}
			}

			return new ResponseMessage<List<ushort>>(paramList, DateTime.UtcNow);
		}

		/// <summary>
		/// Reads the device write protect password
		/// </summary>
		/// <param name="portNumber">
		/// <param name="virtualPort">
		/// <param name="userToken">token to pass to callback</param>
		/// <param name="priority">network priority for command</param>
		/// <param name="clientCallback">
		/// <returns>Result information (passed to callback)</returns>
		public void ReadWriteProtectPassword(byte portNumber, bool virtualPort,
			object userToken, MessagePriority priority,
			Response<ushort> clientCallback)
		{
			// Always reports success with password 0, so callers see no write protection.
			ThreadInvoker.BeginInvoke(
				clientCallback,
				new object[] { new ResponseMessage<ushort>(userToken, ResultInfo.GetSuccessResult(), 0, DateTime.UtcNow) });
		}

		/// <summary>
		/// Writes the device write protect password.
		/// </summary>
		public void WriteWriteProtectPassword(byte portNumber, bool virtualPort, ushort data,
			object userToken, MessagePriority priority,
			Response<ushort> clientCallback)
		{
			// Echoes the given password back as success; nothing is stored, so a later read still
			// returns 0.
			ThreadInvoker.BeginInvoke(
				clientCallback,
				new object[] { new ResponseMessage<ushort>(userToken, ResultInfo.GetSuccessResult(), data, DateTime.UtcNow) });
		}

		/// <summary>
		/// Reads the maximum value for a write protect password.
		/// </summary>
		/// <param name="portNumber">
		/// <param name="virtualPort">
		/// <returns>Maximum password value</returns>
		public ResponseMessage<ushort> ReadMaximumPasswordValue(byte portNumber, bool virtualPort)
		{
			// The maximum is the full ushort range, 65535. There is no user token, so null is
			// passed.
			return new ResponseMessage<ushort>(null, ResultInfo.GetSuccessResult(), UInt16.MaxValue, DateTime.UtcNow);
		}
		#endregion
	}

}
