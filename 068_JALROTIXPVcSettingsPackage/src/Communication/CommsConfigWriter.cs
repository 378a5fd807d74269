/*
 * Holds the project's communications configuration as one compact JSON string in static state. A
 * flag records whether a change has already been reported to the application manager service.
 * InitializeCommsConfig picks a built-in template by driver key. The Set* helpers edit a parsed
 * JObject in place, along top-level keys or semicolon-separated paths, and store scalars as
 * strings. UpdateSpecialPropertiesBeforeSave rewrites the driver-derived keys from the descriptor
 * matching the stored driver key, then stores the result back. Apart from ResetComms, writes go
 * through the CurCommsconfig setter, which reports only the first real change after a load, so
 * ResetComms must run before a new configuration is loaded for that load not to count as an edit.
 */
using System;
using System.Collections.Generic;
using Microsoft.VisualStudio.Shell;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using JALROTIX.PVcBridgePackage.Interfaces;
using JALROTIX.PVcBridgePackage.Interfaces.PVcApplicationManager;
using JALROTIX.PVcSettingsPackage.Communication.CommXmlParser;

namespace JALROTIX.PVcSettingsPackage.Communication
{
	/// <summary>
	/// All members are static, so there is a single configuration and dirty flag shared by every
	/// caller in the process.
	/// </summary>
	public class CommsConfigWriter
	{
		/// <summary>
		/// True once a change to a non-empty configuration has been reported, or after
		/// InitializeCommsConfig; it keeps the setter from reporting again until ResetComms or the
		/// IsConfigDirtyChanged setter clears it.
		/// </summary>
		private static bool _isDirtyChanged = false;

		/// <summary>
		/// The current configuration as JSON text. Empty means nothing is loaded since start or
		/// ResetComms, and the setter treats the first assignment from empty as a load rather than
		/// an edit.
		/// </summary>
		private static string _curConfig = string.Empty;

		/// <summary>
		/// Gives direct access to the flag; setting it to false re-arms the modified notification
		/// without touching the stored JSON.
		/// </summary>
		public static bool IsConfigDirtyChanged
		{
			get
			{
				return _isDirtyChanged;
			}
			set
			{
				_isDirtyChanged = value;
			}
		}

		public static string CurCommsconfig
		{
			get
			{
				return _curConfig;
			}
			set
			{
				// Equal text is a no-op, so reassigning the same JSON never reports a
				// modification. The comparison is ordinal over the whole string, so whitespace or
				// property-order differences count as changes.
				if (_curConfig == value)
				{
					return;
				}
				// Reports only when replacing a non-empty configuration, and only once until the
				// flag is cleared: empty → A stores silently, A → B reports and sets the flag, B →
				// C stores silently.
				if (_curConfig != string.Empty && !_isDirtyChanged)
				{
					// The service is fetched on each report. If it is unavailable or does not
					// implement the manager interface, the cast gives null and the call is
					// skipped, but the flag is still set.
					IPVcApplicationManager iPVcApplicationManager = Package.GetGlobalService(typeof(SPVcBridgeServices)) as IPVcApplicationManager;
					iPVcApplicationManager?.SetApplicationModified(true);
					_isDirtyChanged = true;
				}
				_curConfig = value;
			}
		}

		/// <summary>
		/// Returns to the no-configuration state, so the next assignment is treated as a load, not
		/// an edit.
		/// </summary>
		public static void ResetComms()
		{
			_curConfig = string.Empty;
			_isDirtyChanged = false;
		}

		/// <summary>
		/// Starting configuration for the df1 key and the fallback for unknown keys. Unlike the
		/// other templates it has no top-level CHMINameAnsi key, so the string write of that key
		/// before save finds no token and leaves it absent. Every template has the
		/// Project;ChannelList;Channel path the path setters walk, and each one's KepwareDriverKey
		/// equals the key that selects it in InitializeCommsConfig.
		/// </summary>
		private static string GetDefaultTemplateDf1()
		{
			string text = "{\"CHMIDriverName\":\"DF1\",\"CHMIConnection\":\"Serial\",\"CHMIDefaultDevice\":";
			text += "\"PLC-1\",\"CHMIPort\":\"COM 1\",\"CHMIDLL\":\"df1_ce.dll\",";
			text += "\"KepwareDriverKey\":\"df1\",\"Project\":{\"Title\":\"Untitled\",\"Comments\":";
			text += "\"\",\"ChannelList\":{\"Channel\":{\"Name\":\"Channel1\",\"Driver\":\"DF1\",";
			text += "\"CHMIDriverKey\":{\"noini\":\"true\",\"value\":\"df1\"},\"CHMIConnection\":";
			text += "{\"noini\":\"true\",\"value\":\"Serial\"},\"Serial\":{\"Port\":\"COM 1\",";
			text += "\"Baud\":\"19200\",\"DataBits\":\"8\",\"Parity\":\"None\",\"StopBits\":";
			text += "\"1\",\"FlowControl\":\"None\",\"ReportCommErrors\":\"true\"},";
			text += "\"WriteOptimizations\":{\"Method\":\"Write last value only\",\"WritesToRead\":\"10\"},";
			text += "\"Diagnostics\":{\"Enabled\":\"false\"},\"CustomChannelProperties\":{\"LinkSettings\":";
			text += "{\"StationNumber\":\"2\",\"Protocol\":{\"xs-choice\":{\"noini\":\"true\",\"value\":";
			text += "\"FullDuplex\"},\"FullDuplex\":{\"OnlyAcceptResponsesForStationNum\":\"false\"}}}},";
			text += "\"DeviceList\":[{\"Device\":{\"Name\":\"PLC-1\",\"ModelInfo\":{\"Model\":";
			text += "\"Micrologix\"},\"ID\":\"1\",\"Timing\":{\"ResponseTimeoutMilliseconds\":\"1000\",";
			text += "\"FailAfter\":\"3\"},\"AutoDemotion\":{\"Enabled\":\"false\",\"DemoteAfter\":\"3\",";
			text += "\"DemoteForMilliseconds\":\"10000\",\"DiscardWrites\":\"false\"},\"CHMIDeviceDesc\":";
			text += "{\"noini\":\"true\",\"value\":\"\"},\"CustomDeviceProperties\":{\"ProtocolSettings\":";
			text += "{\"ErrorCheckingMethod\":\"false\",\"SwapPLC5FloatWords\":\"false\",";
			text += "\"IsRequestSizeLarge\":\"false\",\"SupportSLCNFileFloats\":\"false\"},";
			text += "\"SupportsFunctionFiles\":\"false\"}}}]}}}}";
			return text;
		}

		/// <summary>
		/// The channel has no CHMIConnection or Serial block. The port sits in
		/// CustomChannelProperties.PortName, which GetCurCHMIPort reads when the driver's
		/// connection is empty. The device ID is an empty string here.
		/// </summary>
		private static string GetDefaultTemplateDH485()
		{
			string text = "{\"CHMIDriverName\":\"DH485\",\"CHMIConnection\":\"Serial\",\"CHMINameAnsi\":";
			text += "\"true\",\"CHMIDefaultDevice\":\"PLC-1\",\"CHMIPort\":\"DHX2\",\"CHMIDLL\":";
			text += "\"allenbradley_dh485_ce.dll\",\"KepwareDriverKey\":\"allenbradley_dh485\",";
			text += "\"Project\":{\"Title\":\"Untitled\",\"Comments\":\"\",\"ChannelList\":";
			text += "{\"Channel\":{\"Name\":\"Channel1\",\"Driver\":\"Allen-Bradley DH485\",";
			text += "\"CHMIDriverKey\":{\"noini\":\"true\",\"value\":\"allenbradley_dh485\"},";
			text += "\"WriteOptimizations\":{\"Method\":\"Write last value only\",";
			text += "\"WritesToRead\":\"10\"},\"Diagnostics\":{\"Enabled\":\"false\"},";
			text += "\"CustomChannelProperties\":{\"PortName\":\"DHX2\",\"MaxNode\":\"31\",";
			text += "\"StationAddress\":\"2\",\"BaudRate\":\"19200\"},\"DeviceList\":[{\"Device\":";
			text += "{\"Name\":\"PLC-1\",\"ModelInfo\":{\"Model\":\"SLC 500 Modular I/O\"},";
			text += "\"ID\":\"\",\"Timing\":{\"ResponseTimeoutMilliseconds\":\"1000\",\"FailAfter\":";
			text += "\"3\"},\"AutoDemotion\":{\"Enabled\":\"false\",\"DemoteAfter\":\"3\",";
			text += "\"DemoteForMilliseconds\":\"10000\",\"DiscardWrites\":\"false\"},";
			text += "\"CHMIDeviceDesc\":{\"noini\":\"true\",\"value\":\"\"},\"CustomDeviceProperties\":";
			text += "{\"RequestSize\":\"236\",\"SLCModuleList\":\"\"}}}]}}}}";
			return text;
		}

		/// <summary>
		/// Serial template chosen only for the exact key "modbus". Its device Timing adds
		/// InterRequestDelayMilliseconds, and CustomDeviceProperties carries Settings, BlockSizes,
		/// Framing and ErrorHandling groups.
		/// </summary>
		private static string GetDefaultTemplateModbus()
		{
			string text = "{\"CHMIDriverName\":\"Modbus\",\"CHMIConnection\":\"Serial\",";
			text += "\"CHMINameAnsi\":\"true\",\"CHMIDefaultDevice\":\"PLC-1\",";
			text += "\"CHMIPort\":\"COM 1\",\"CHMIDLL\":\"modbus_ce.dll\",\"KepwareDriverKey\":";
			text += "\"modbus\",\"Project\":{\"Title\":\"Untitled\",\"Comments\":";
			text += "\"\",\"ChannelList\":{\"Channel\":{\"Name\":\"Channel1\",";
			text += "\"Driver\":\"Modbus Serial\",\"CHMIDriverKey\":{\"noini\":\"true\",\"value\":";
			text += "\"modbus\"},\"CHMIConnection\":{\"noini\":\"true\",\"value\":";
			text += "\"Serial\"},\"Serial\":{\"Port\":\"COM 1\",\"Baud\":\"19200\",\"DataBits\":\"8\",";
			text += "\"Parity\":\"None\",\"StopBits\":\"1\",\"FlowControl\":\"None\",";
			text += "\"ReportCommErrors\":\"true\"},\"WriteOptimizations\":{\"Method\":";
			text += "\"Write last value only\",\"WritesToRead\":\"10\"},\"Diagnostics\":";
			text += "{\"Enabled\":\"false\"},\"DeviceList\":[{\"Device\":{\"Name\":";
			text += "\"PLC-1\",\"ModelInfo\":{\"Model\":\"Modbus\"},\"ID\":\"\",";
			text += "\"Timing\":{\"ResponseTimeoutMilliseconds\":\"1000\",\"FailAfter\":";
			text += "\"3\",\"InterRequestDelayMilliseconds\":\"0\"},\"AutoDemotion\":";
			text += "{\"Enabled\":\"false\",\"DemoteAfter\":\"3\",\"DemoteForMilliseconds\":";
			text += "\"10000\",\"DiscardWrites\":\"false\"},\"CHMIDeviceDesc\":";
			text += "{\"noini\":\"true\",\"value\":\"\"},\"CustomDeviceProperties\":";
			text += "{\"Settings\":{\"ZeroBasedAddressing\":\"true\",";
			text += "\"ZeroBasedBitAddressingRegisters\":\"true\",";
			text += "\"HoldingRegisterBitMaskWrites\":\"false\",";
			text += "\"ModbusFunction06SingleRegisterWrites\":\"true\",";
			text += "\"ModbusFunction05SingleCoilWrites\":\"true\",\"DefaultModbusByteOrder\":";
			text += "\"true\",\"FirstWordLow32BitDataTypes\":\"true\",";
			text += "\"FirstDWordLow64BitDataTypes\":\"true\",\"ModiconBitOrdering\":";
			text += "\"false\"},\"BlockSizes\":{\"Output\":\"32\",\"Input\":\"32\",";
			text += "\"Internal\":\"32\",\"Holding\":\"32\"},\"Framing\":{\"UseTcpFraming\":";
			text += "\"false\"},\"ErrorHandling\":{\"DeactivateOnIllegalAddressException\":\"false\"}}}}]}}}}";
			return text;
		}

		/// <summary>
		/// Same shape as GetDefaultTemplateModbus, but without InterRequestDelayMilliseconds,
		/// Framing or ErrorHandling.
		/// </summary>
		private static string GetDefaultTemplateModbusASCII()
		{
			string text = "{\"CHMIDriverName\":\"Modbus Ascii\",\"CHMIConnection\":\"Serial\",";
			text += "\"CHMINameAnsi\":\"true\",\"CHMIDefaultDevice\":\"PLC-1\",\"CHMIPort\":";
			text += "\"COM 1\",\"CHMIDLL\":\"modbus_ascii_ce.dll\",\"KepwareDriverKey\":";
			text += "\"modbus_ascii\",\"Project\":{\"Title\":\"Untitled\",\"Comments\":";
			text += "\"\",\"ChannelList\":{\"Channel\":{\"Name\":\"Channel1\",\"Driver\":";
			text += "\"Modbus Ascii Serial\",\"CHMIDriverKey\":{\"noini\":\"true\",\"value\":";
			text += "\"modbus_ascii\"},\"CHMIConnection\":{\"noini\":\"true\",\"value\":";
			text += "\"Serial\"},\"Serial\":{\"Port\":\"COM 1\",\"Baud\":\"19200\",\"DataBits\":";
			text += "\"8\",\"Parity\":\"None\",\"StopBits\":\"1\",\"FlowControl\":\"None\",";
			text += "\"ReportCommErrors\":\"true\"},\"WriteOptimizations\":{\"Method\":";
			text += "\"Write last value only\",\"WritesToRead\":\"10\"},\"Diagnostics\":";
			text += "{\"Enabled\":\"false\"},\"DeviceList\":[{\"Device\":{\"Name\":\"PLC-1\",";
			text += "\"ModelInfo\":{\"Model\":\"Modbus Ascii\"},\"ID\":\"\",\"Timing\":";
			text += "{\"ResponseTimeoutMilliseconds\":\"1000\",\"FailAfter\":\"3\"},";
			text += "\"AutoDemotion\":{\"Enabled\":\"false\",\"DemoteAfter\":\"3\",";
			text += "\"DemoteForMilliseconds\":\"10000\",\"DiscardWrites\":\"false\"},";
			text += "\"CHMIDeviceDesc\":{\"noini\":\"true\",\"value\":\"\"},\"CustomDeviceProperties\":";
			text += "{\"Settings\":{\"ZeroBasedAddressing\":\"true\",\"ZeroBasedBitAddressingRegisters\":";
			text += "\"true\",\"HoldingRegisterBitMaskWrites\":\"false\",\"ModbusFunction06SingleRegisterWrites\":";
			text += "\"true\",\"ModbusFunction05SingleCoilWrites\":\"true\",\"DefaultModbusByteOrder\":";
			text += "\"true\",\"FirstWordLow32BitDataTypes\":\"true\",\"FirstDWordLow64BitDataTypes\":";
			text += "\"true\",\"ModiconBitOrdering\":\"false\"},\"BlockSizes\":{\"Output\":\"32\",";
			text += "\"Input\":\"32\",\"Internal\":\"32\",\"Holding\":\"32\"}}}}]}}}}";
			return text;
		}

		/// <summary>
		/// The device here has no Timing or AutoDemotion blocks, and the channel has a Timeout
		/// group under CustomChannelProperties. Device paths into those blocks find no token, and
		/// the path setters then return without writing.
		/// </summary>
		private static string GetDefaultTemplateModbusUNSOLICITED()
		{
			string text = "{\"CHMIDriverName\":\"Modbus Unsolicited\",\"CHMIConnection\":\"Serial\",";
			text += "\"CHMINameAnsi\":\"true\",\"CHMIDefaultDevice\":\"PLC-1\",\"CHMIPort\":";
			text += "\"COM 1\",\"CHMIDLL\":\"modbus_unsolicited_ce.dll\",\"KepwareDriverKey\":";
			text += "\"modbus_unsolicited\",\"Project\":{\"Title\":\"Untitled\",\"Comments\":";
			text += "\"\",\"ChannelList\":{\"Channel\":{\"Name\":\"Channel1\",\"Driver\":";
			text += "\"Modbus Unsolicited Serial\",\"CHMIDriverKey\":{\"noini\":\"true\",\"value\":";
			text += "\"modbus_unsolicited\"},\"CHMIConnection\":{\"noini\":\"true\",\"value\":";
			text += "\"Serial\"},\"Serial\":{\"Port\":\"COM 1\",\"Baud\":\"19200\",\"DataBits\":\"8\",";
			text += "\"Parity\":\"None\",\"StopBits\":\"1\",\"FlowControl\":\"None\",\"ReportCommErrors\":";
			text += "\"true\"},\"WriteOptimizations\":{\"Method\":\"Write last value only\",\"WritesToRead\":\"10\"},";
			text += "\"Diagnostics\":{\"Enabled\":\"false\"},\"CustomChannelProperties\":{\"Timeout\":";
			text += "{\"CommunicationsTimeout\":\"0\",\"RequestTimeout\":\"0\"}},\"DeviceList\":";
			text += "[{\"Device\":{\"Name\":\"PLC-1\",\"ModelInfo\":{\"Model\":\"Modbus\"},\"ID\":";
			text += "\"\",\"CHMIDeviceDesc\":{\"noini\":\"true\",\"value\":\"\"},\"CustomDeviceProperties\":";
			text += "{\"Memory\":{\"ZeroBasedAddressing\":\"true\",\"FirstWordLow32BitDataTypes\":";
			text += "\"true\",\"FirstDWordLow64BitDataTypes\":\"true\",\"AllowAddresses\":\"9999\",";
			text += "\"DataBadUntilWrite\":\"false\"}}}}]}}}}";
			return text;
		}

		/// <summary>
		/// Ethernet templates leave the top-level CHMIPort empty and carry an Ethernet block with
		/// NetworkAdapter in place of a Serial block. The device's port setting is inside
		/// CustomDeviceProperties.Communications.
		/// </summary>
		private static string GetDefaultTemplateModbusEthernet()
		{
			string text = "{\"CHMIDriverName\":\"Modbus\",\"CHMIConnection\":\"Ethernet\",";
			text += "\"CHMINameAnsi\":\"true\",\"CHMIDefaultDevice\":\"PLC-1\",\"CHMIPort\":";
			text += "\"\",\"CHMIDLL\":\"modbus_ethernet_ce.dll\",\"KepwareDriverKey\":\"modbus_ethernet\",";
			text += "\"Project\":{\"Title\":\"Untitled\",\"Comments\":\"\",\"ChannelList\":";
			text += "{\"Channel\":{\"Name\":\"Channel1\",\"Driver\":\"Modbus Ethernet\",\"CHMIDriverKey\":";
			text += "{\"noini\":\"true\",\"value\":\"modbus_ethernet\"},\"CHMIConnection\":{\"noini\":";
			text += "\"true\",\"value\":\"Ethernet\"},\"Ethernet\":{\"NetworkAdapter\":\"Default\"},";
			text += "\"WriteOptimizations\":{\"Method\":\"Write last value only\",\"WritesToRead\":\"10\"},";
			text += "\"Diagnostics\":{\"Enabled\":\"false\"},\"CustomChannelProperties\":";
			text += "{\"UseMultipleSockets\":\"true\"},\"DeviceList\":[{\"Device\":{\"Name\":\"PLC-1\",";
			text += "\"ModelInfo\":{\"Model\":\"Modbus\"},\"ID\":\"\",\"Timing\":{\"ConnectionTimeoutSeconds\":";
			text += "\"3\",\"ResponseTimeoutMilliseconds\":\"1000\",\"FailAfter\":\"3\",";
			text += "\"InterRequestDelayMilliseconds\":\"0\"},\"AutoDemotion\":{\"Enabled\":\"false\",";
			text += "\"DemoteAfter\":\"3\",\"DemoteForMilliseconds\":\"10000\",\"DiscardWrites\":\"false\"},";
			text += "\"CHMIDeviceDesc\":{\"noini\":\"true\",\"value\":\"\"},\"CustomDeviceProperties\":";
			text += "{\"Communications\":{\"Port\":\"502\",\"Protocol\":\"TCP/IP\"},\"Settings\":";
			text += "{\"ZeroBasedAddressing\":\"true\",\"ZeroBasedBitAddressingRegisters\":\"true\",";
			text += "\"HoldingRegisterBitMaskWrites\":\"true\",\"ModbusFunction06SingleRegisterWrites\":";
			text += "\"true\",\"ModbusFunction05SingleCoilWrites\":\"true\",\"ClientPrivileges\":\"Read ";
			text += "Only\",\"DefaultModbusByteOrder\":\"true\",\"FirstWordLow32BitDataTypes\":\"true\",";
			text += "\"FirstDWordLow64BitDataTypes\":\"true\",\"ModiconBitOrdering\":\"false\"},";
			text += "\"BlockSizes\":{\"Output\":\"32\",\"Input\":\"32\",\"Internal\":\"32\",\"Holding\":";
			text += "\"32\",\"PerformBlockStringRead\":\"false\"},\"Timeout\":\"0\",\"ErrorHandling\":";
			text += "{\"DeactivateOnIllegalAddressException\":\"false\"}}}}]}}}}";
			return text;
		}

		/// <summary>
		/// Here CustomChannelProperties is an empty string value rather than an object. The
		/// device's Communications group holds Port, Protocol and RequestSize.
		/// </summary>
		private static string GetDefaultTemplateABEthernet()
		{
			string text = "{\"CHMIDriverName\":\"Allen-Bradley SLC/PLC\",\"CHMIConnection\":\"Ethernet\",";
			text += "\"CHMINameAnsi\":\"true\",\"CHMIDefaultDevice\":\"PLC-1\",\"CHMIPort\":\"\",";
			text += "\"CHMIDLL\":\"allenbradley_ethernet_ce.dll\",\"KepwareDriverKey\":";
			text += "\"allenbradley_ethernet\",\"Project\":{\"Title\":\"Untitled\",\"Comments\":\"\",";
			text += "\"ChannelList\":{\"Channel\":{\"Name\":\"Channel1\",\"Driver\":\"Allen-Bradley Ethernet\",";
			text += "\"CHMIDriverKey\":{\"noini\":\"true\",\"value\":\"allenbradley_ethernet\"},";
			text += "\"CHMIConnection\":{\"noini\":\"true\",\"value\":\"Ethernet\"},\"Ethernet\":";
			text += "{\"NetworkAdapter\":\"Default\"},\"WriteOptimizations\":{\"Method\":";
			text += "\"Write last value only\",\"WritesToRead\":\"10\"},\"Diagnostics\":{\"Enabled\":";
			text += "\"false\"},\"CustomChannelProperties\":\"\",\"DeviceList\":[{\"Device\":{\"Name\":";
			text += "\"PLC-1\",\"ModelInfo\":{\"Model\":\"SLC 5/05 Open\"},\"ID\":\"\",";
			text += "\"Timing\":{\"ConnectionTimeoutSeconds\":\"3\",\"ResponseTimeoutMilliseconds\":";
			text += "\"1000\",\"FailAfter\":\"3\"},\"AutoDemotion\":{\"Enabled\":\"false\",";
			text += "\"DemoteAfter\":\"3\",\"DemoteForMilliseconds\":\"10000\",\"DiscardWrites\":";
			text += "\"false\"},\"CHMIDeviceDesc\":{\"noini\":\"true\",\"value\":\"\"},";
			text += "\"CustomDeviceProperties\":{\"SLCModuleList\":\"\",\"Communications\":{\"Port\":";
			text += "\"2222\",\"Protocol\":\"TCP/IP\",\"RequestSize\":\"512\"},\"ProtocolParameters\":\"0\"}}}]}}}}";
			return text;
		}

		/// <summary>
		/// Selected by the controllogix_ethernet key, though its CHMIDriverName and device model
		/// text differ from that key. UpdateSpecialPropertiesBeforeSave overwrites CHMIDriverName
		/// from the matched descriptor in any case.
		/// </summary>
		private static string GetDefaultTemplateControlLogixEthernet()
		{
			string text = "{\"CHMIDriverName\":\"Allen-Bradley MicroLogix/ENI\",\"CHMIConnection\":\"Ethernet\",";
			text += "\"CHMINameAnsi\":\"true\",\"CHMIDefaultDevice\":\"PLC-1\",\"CHMIPort\":\"\",";
			text += "\"CHMIDLL\":\"controllogix_ethernet_ce.dll\",\"KepwareDriverKey\":\"controllogix_ethernet\",";
			text += "\"Project\":{\"Title\":\"Untitled\",\"Comments\":\"\",\"ChannelList\":{\"Channel\":";
			text += "{\"Name\":\"Channel1\",\"Driver\":\"ControlLogix Ethernet\",\"CHMIDriverKey\":{\"noini\":";
			text += "\"true\",\"value\":\"controllogix_ethernet\"},\"CHMIConnection\":{\"noini\":\"true\",";
			text += "\"value\":\"Ethernet\"},\"Ethernet\":{\"NetworkAdapter\":\"Default\"},";
			text += "\"WriteOptimizations\":{\"Method\":\"Write last value only\",\"WritesToRead\":\"10\"},";
			text += "\"Diagnostics\":{\"Enabled\":\"false\"},\"CustomChannelProperties\":\"\",";
			text += "\"DeviceList\":[{\"Device\":{\"Name\":\"PLC-1\",\"ModelInfo\":{\"Model\":";
			text += "\"MicroLogix 1100\"},\"ID\":\"\",\"Timing\":{\"ConnectionTimeoutSeconds\":";
			text += "\"3\",\"ResponseTimeoutMilliseconds\":\"1000\",\"FailAfter\":\"3\",";
			text += "\"InterRequestDelayMilliseconds\":\"0\"},\"AutoDemotion\":{\"Enabled\":\"false\",";
			text += "\"DemoteAfter\":\"3\",\"DemoteForMilliseconds\":\"10000\",\"DiscardWrites\":";
			text += "\"false\"},\"CHMIDeviceDesc\":{\"noini\":\"true\",\"value\":\"\"},";
			text += "\"CustomDeviceProperties\":{\"Gateway\":{\"ENETPort\":\"44818\",\"RequestSize\":";
			text += "\"232\",\"BlockWriteFunctionFiles\":\"false\"}}}}]}}}}";
			return text;
		}

		private static string GetDefaultTemplateABMicro800Serial()
		{
			string result = string.Empty;
			// Serial template with a baud of 38400 where the others use 19200, and link settings
			// keyed StationId. It also has Options and Database groups under
			// CustomDeviceProperties.
			result = "{\"CHMIDriverName\":\"Allen-Bradley CIP\",\"CHMIConnection\":\"Serial\",\"CHMINameAnsi\":\"true\",\"CHMIDefaultDevice\":\"PLC-1\",\"CHMIPort\":\"COM 1\",\"CHMIDLL\":\"allenbradley_micro800_serial_ce.dll\",\"KepwareDriverKey\":\"allenbradley_micro800_serial\",\"Project\":{\"Title\":\"Untitled\",\"Comments\":\"\",\"ChannelList\":{\"Channel\":{\"Name\":\"Channel1\",\"Driver\":\"Allen-Bradley Micro800 Serial\",\"CHMIDriverKey\":{\"noini\":\"true\",\"value\":\"allenbradley_micro800_serial\"},\"CHMIConnection\":{\"noini\":\"true\",\"value\":\"Serial\"},\"Serial\":{\"Port\":\"COM 1\",\"Baud\":\"38400\",\"DataBits\":\"8\",\"Parity\":\"None\",\"StopBits\":\"1\",\"FlowControl\":\"None\",\"ReportCommErrors\":\"true\"},\"WriteOptimizations\":{\"Method\":\"Write last value only\",\"WritesToRead\":\"10\"},\"Diagnostics\":{\"Enabled\":\"false\"},\"CustomChannelProperties\":{\"LinkSettings\":{\"StationId\":\"0\",\"Protocol\":{\"xs-choice\":{\"noini\":\"true\",\"value\":\"FullDuplex\"},\"FullDuplex\":{\"OnlyAcceptResponsesForStationId\":\"false\"}}}},\"DeviceList\":[{\"Device\":{\"Name\":\"PLC-1\",\"ModelInfo\":{\"Model\":\"Micro800\"},\"ID\":\"\",\"Timing\":{\"ResponseTimeoutMilliseconds\":\"1000\",\"FailAfter\":\"3\"},\"AutoDemotion\":{\"Enabled\":\"false\",\"DemoteAfter\":\"3\",\"DemoteForMilliseconds\":\"10000\",\"DiscardWrites\":\"false\"},\"CHMIDeviceDesc\":{\"noini\":\"true\",\"value\":\"\"},\"CustomDeviceProperties\":{\"Communications\":{\"ErrorDetection\":\"CRC\",\"Path\":\"\",\"InactivityWatchdogSeconds\":\"32\"},\"Options\":{\"DefaultDataType\":\"Float\",\"DataAccessMode\":\"Physical Non-Blocking\",\"ArrayBlockSize\":\"120\"},\"Database\":{\"xs-choice\":{\"noini\":\"true\",\"value\":\"ImportDevice\"},\"ImportDevice\":{\"TagHierarchy\":\"Expanded\",\"ImposeArrayElementCountLimit\":\"false\",\"ArrayElementCountLimit\":\"2000\"}}}}}]}}}}";
			return result;
		}

		private static string GetDefaultTemplateABMicro800Ethernet()
		{
			string result = string.Empty;
			// Ethernet counterpart of the serial template above, with no CustomChannelProperties
			// entry at all.
			result = "{\"CHMIDriverName\":\"Allen-Bradley CIP\",\"CHMIConnection\":\"Ethernet\",\"CHMINameAnsi\":\"true\",\"CHMIDefaultDevice\":\"PLC-1\",\"CHMIPort\":\"\",\"CHMIDLL\":\"allenbradley_micro800_ethernet_ce.dll\",\"KepwareDriverKey\":\"allenbradley_micro800_ethernet\",\"Project\":{\"Title\":\"Untitled\",\"Comments\":\"\",\"ChannelList\":{\"Channel\":{\"Name\":\"Channel1\",\"Driver\":\"Allen-Bradley Micro800 Ethernet\",\"CHMIDriverKey\":{\"noini\":\"true\",\"value\":\"allenbradley_micro800_ethernet\"},\"CHMIConnection\":{\"noini\":\"true\",\"value\":\"Ethernet\"},\"Ethernet\":{\"NetworkAdapter\":\"Default\"},\"WriteOptimizations\":{\"Method\":\"Write last value only\",\"WritesToRead\":\"10\"},\"Diagnostics\":{\"Enabled\":\"false\"},\"DeviceList\":[{\"Device\":{\"Name\":\"PLC-1\",\"ModelInfo\":{\"Model\":\"Micro800\"},\"ID\":\"\",\"Timing\":{\"ConnectionTimeoutSeconds\":\"3\",\"ResponseTimeoutMilliseconds\":\"1000\",\"FailAfter\":\"3\"},\"AutoDemotion\":{\"Enabled\":\"false\",\"DemoteAfter\":\"3\",\"DemoteForMilliseconds\":\"10000\",\"DiscardWrites\":\"false\"},\"CHMIDeviceDesc\":{\"noini\":\"true\",\"value\":\"\"},\"CustomDeviceProperties\":{\"Communications\":{\"Port\":\"44818\",\"Path\":\"\",\"InactivityWatchdogSeconds\":\"32\"},\"Options\":{\"DefaultDataType\":\"Float\",\"DataAccessMode\":\"Physical Non-Blocking\",\"ArrayBlockSize\":\"120\"},\"Database\":{\"xs-choice\":{\"noini\":\"true\",\"value\":\"ImportDevice\"},\"ImportDevice\":{\"TagHierarchy\":\"Expanded\",\"ImposeArrayElementCountLimit\":\"false\",\"ArrayElementCountLimit\":\"2000\"}}}}}]}}}}";
			return result;
		}

		/// <summary>
		/// Chooses a template by substring tests in a fixed order, so the order matters. The plain
		/// modbus key uses Equals because "modbus_ascii", "modbus_unsolicited" and
		/// "modbus_ethernet" all contain "modbus". For example, "modbus_ethernet" fails
		/// Equals("modbus") and the ascii and unsolicited tests, then lands on
		/// GetDefaultTemplateModbusEthernet. An unmatched key, empty included, gets the df1
		/// template; a null key throws at the first Contains.
		/// </summary>
		public static void InitializeCommsConfig(string driverKey)
		{
			if (driverKey.Contains("df1"))
			{
				CurCommsconfig = GetDefaultTemplateDf1();
			}
			else if (driverKey.Contains("allenbradley_dh485"))
			{
				CurCommsconfig = GetDefaultTemplateDH485();
			}
			else if (driverKey.Contains("allenbradley_ethernet"))
			{
				CurCommsconfig = GetDefaultTemplateABEthernet();
			}
			else if (driverKey.Contains("controllogix_ethernet"))
			{
				CurCommsconfig = GetDefaultTemplateControlLogixEthernet();
			}
			else if (driverKey.Equals("modbus"))
			{
				CurCommsconfig = GetDefaultTemplateModbus();
			}
			else if (driverKey.Contains("modbus_ascii"))
			{
				CurCommsconfig = GetDefaultTemplateModbusASCII();
			}
			else if (driverKey.Contains("modbus_unsolicited"))
			{
				CurCommsconfig = GetDefaultTemplateModbusUNSOLICITED();
			}
			else if (driverKey.Contains("modbus_ethernet"))
			{
				CurCommsconfig = GetDefaultTemplateModbusEthernet();
			}
			else if (driverKey.Contains("allenbradley_micro800_serial"))
			{
				CurCommsconfig = GetDefaultTemplateABMicro800Serial();
			}
			else if (driverKey.Contains("allenbradley_micro800_ethernet"))
			{
				CurCommsconfig = GetDefaultTemplateABMicro800Ethernet();
			}
			else
			{
				CurCommsconfig = GetDefaultTemplateDf1();
			}
			// Forced after the assignment, so a fresh template counts as changed even when the
			// setter stored it silently from empty. Later edits through the setter do not report
			// again until the flag is cleared.
			_isDirtyChanged = true;
		}

		/// <summary>
		/// Writes a top-level key of curComms in place; the object itself is mutated and never
		/// reassigned. A JObject value replaces the token whole and needs the key to exist. Any
		/// other value is stored as a JSON string via GetStringValueByObj, and a missing key is
		/// then skipped. A null value throws at GetType.
		/// </summary>
		public static void SetValueByPropertyName(string propName, ref JObject curComms, object value)
		{
			_ = string.Empty;
			JToken jToken = curComms[propName];
			if (value.GetType() == typeof(JObject))
			{
				jToken.Replace((JObject)value);
				return;
			}
			string stringValueByObj = GetStringValueByObj(value);
			jToken?.Replace(stringValueByObj);
		}

		/// <summary>
		/// Converts a value to the string form the templates use for every scalar. bool is
		/// special-cased because bool.ToString gives "True"/"False" while the JSON uses lowercase;
		/// true becomes "true". The uint branch yields the same text as the default ToString. Other
		/// types, strings included, use ToString as is.
		/// </summary>
		public static string GetStringValueByObj(object value)
		{
			string result = value.ToString();
			if (value.GetType() == typeof(bool))
			{
				bool flag = (bool)value;
				result = (flag ? "true" : "false");
			}
			else if (value.GetType() == typeof(uint))
			{
				result = ((uint)value).ToString();
			}
			return result;
		}

		/// <summary>
		/// Walks a semicolon-separated key path from the root, trimming each segment and skipping
		/// empty ones after the first. For example, "Project; ChannelList ;;Channel;Driver" reaches
		/// the channel's Driver. An empty first segment or any missing key leaves the object
		/// unchanged. Segments index by name only, so no array element can be reached. Values are
		/// written as in SetValueByPropertyName.
		/// </summary>
		public static void SetValueByPropertyPath(string propPath, ref JObject curCommJobj, object value)
		{
			string[] array = propPath.Split(';');
			if (array.Length <= 0 || string.IsNullOrEmpty(array[0].Trim()))
			{
				return;
			}
			JToken jToken = curCommJobj[array[0].Trim()];
			for (int i = 1; i < array.Length; i++)
			{
				string text = array[i].Trim();
				// Once a key is missing the token stays null and the remaining segments are
				// ignored.
				if (!string.IsNullOrEmpty(text) && jToken != null)
				{
					jToken = jToken[text];
				}
			}
			if (jToken == null)
			{
				return;
			}
			if (value.GetType() == typeof(JObject))
			{
				jToken.Replace((JObject)value);
				return;
			}
			string stringValueByObj = GetStringValueByObj(value);
			jToken?.Replace(stringValueByObj);
		}

		/// <summary>
		/// devJson is a device object itself, so a full path from the project root is accepted and
		/// every segment up to and including the first exact "Device" is skipped. For example,
		/// "Project;ChannelList;Channel;DeviceList;Device;Timing;FailAfter" reaches
		/// devJson["Timing"]["FailAfter"]. If no segment is "Device", nothing is descended and
		/// devJson itself is the token replaced.
		/// </summary>
		public static void SetDevPropValueByPath(string propPath, JToken devJson, object value)
		{
			string[] array = propPath.Split(';');
			JToken jToken = devJson;
			bool flag = false;
			for (int i = 0; i < array.Length; i++)
			{
				string text = array[i].Trim();
				if (flag && !string.IsNullOrEmpty(text) && jToken != null)
				{
					jToken = jToken[text];
				}
				// The flag is raised after the descent check, so the "Device" segment itself is
				// never used as a key.
				if (text.Equals("Device"))
				{
					flag = true;
				}
			}
			if (jToken == null)
			{
				return;
			}
			if (value.GetType() == typeof(JObject))
			{
				jToken.Replace((JObject)value);
				return;
			}
			string stringValueByObj = GetStringValueByObj(value);
			jToken?.Replace(stringValueByObj);
		}

		/// <summary>
		/// Same scheme as SetDevPropValueByPath, with "SLCModule" as the marker: segments after the
		/// first exact "SLCModule" are walked from slotModuleJson.
		/// </summary>
		public static void SetSlotModulePropValueByPath(string propPath, JToken slotModuleJson, object value)
		{
			string[] array = propPath.Split(';');
			JToken jToken = slotModuleJson;
			bool flag = false;
			for (int i = 0; i < array.Length; i++)
			{
				string text = array[i].Trim();
				if (flag && !string.IsNullOrEmpty(text) && jToken != null)
				{
					jToken = jToken[text];
				}
				if (text.Equals("SLCModule"))
				{
					flag = true;
				}
			}
			if (jToken == null)
			{
				return;
			}
			if (value.GetType() == typeof(JObject))
			{
				jToken.Replace((JObject)value);
				return;
			}
			string stringValueByObj = GetStringValueByObj(value);
			jToken?.Replace(stringValueByObj);
		}

		/// <summary>
		/// Refreshes the driver-derived fields before the configuration is stored. It finds the
		/// descriptor matching the stored driver key; with no match the configuration is left as
		/// is. Otherwise it writes the top-level CHMI keys, the driver key and the channel's
		/// Driver, CHMIDriverKey and CHMIConnection. The compact result is assigned back through
		/// CurCommsconfig, which reports a modification only if the text changed and none was
		/// reported yet.
		/// </summary>
		public static void UpdateSpecialPropertiesBeforeSave()
		{
			DriverPropDesc curDriver = new DriverPropDesc();
			bool isCorrectDriver = false;
			GetCurDriverPropDesc(ref curDriver, ref isCorrectDriver);
			if (isCorrectDriver)
			{
				// Edits apply to this parsed copy; CurCommsconfig keeps the old text until the
				// final assignment.
				JObject curComms = JObject.Parse(CurCommsconfig);
				SetValueByPropertyName("CHMIDriverName", ref curComms, curDriver.Text);
				// Written as a string value; a template without this top-level key, the df1 one,
				// keeps it absent.
				SetValueByPropertyName("CHMINameAnsi", ref curComms, "true");
				// The default device is the Name of the first device as read by CommsConfigReader;
				// with no device, an empty name is stored.
				string jsonStrOfDeviceByIndex = CommsConfigReader.GetJsonStrOfDeviceByIndex(0);
				string value = (string.IsNullOrEmpty(jsonStrOfDeviceByIndex) ? "" : CommsConfigReader.GetValueByPropertyName("Name", jsonStrOfDeviceByIndex));
				CommsConfigReader.RemoveDoubleQuotationFromJsonValue(ref value);
				SetValueByPropertyName("CHMIDefaultDevice", ref curComms, value);
				string curCHMIPort = GetCurCHMIPort(curDriver);
				SetValueByPropertyName("CHMIPort", ref curComms, curCHMIPort);
				SetValueByPropertyName("CHMIDLL", ref curComms, curDriver.Dll);
				SetValueByPropertyName("KepwareDriverKey", ref curComms, curDriver.Key);
				string propPath = "Project;ChannelList;Channel;Driver";
				SetValueByPropertyPath(propPath, ref curComms, curDriver.Value);
				propPath = "Project;ChannelList;Channel;CHMIDriverKey";
				// CHMIDriverKey and CHMIConnection are objects of the form
				// {"noini":"true","value":...}, so they are replaced whole. Where the channel
				// lacks the key, such as CHMIConnection in the DH485 template, the path setter
				// skips the write.
				JObject jObject = new JObject(new JProperty("noini", "true"));
				jObject.Add(new JProperty("value", curDriver.Key));
				SetValueByPropertyPath(propPath, ref curComms, jObject);
				propPath = "Project;ChannelList;Channel;CHMIConnection";
				jObject = new JObject(new JProperty("noini", "true"));
				jObject.Add(new JProperty("value", curDriver.Connection));
				SetValueByPropertyPath(propPath, ref curComms, jObject);
				CurCommsconfig = curComms.ToString(Formatting.None);
			}
		}

		/// <summary>
		/// Chooses the port text by connection type. A connection containing "Serial", the enum
		/// member name, takes Port from the channel's Serial block if the reader finds one. An
		/// empty connection, or one made only of two double-quote characters, takes
		/// CustomChannelProperties.PortName, for example "DHX2" in the DH485 template. Any other
		/// connection, such as Ethernet, gives an empty string. Surrounding quotes are stripped
		/// from the result.
		/// </summary>
		private static string GetCurCHMIPort(DriverPropDesc curDriver)
		{
			string text = "";
			if (curDriver.Connection.Contains(EnumChannelChoice.Serial.ToString()))
			{
				if (CommsConfigReader.SerialIsContainedInJson())
				{
					string serialJsonStr = CommsConfigReader.GetSerialJsonStr();
					text = CommsConfigReader.GetValueByPropertyName("Port", serialJsonStr);
				}
			}
			else if (string.IsNullOrEmpty(curDriver.Connection) || curDriver.Connection.Equals("\"\""))
			{
				string propertyPath = "Project;ChannelList;Channel;CustomChannelProperties;PortName";
				text = CommsConfigReader.GetValueByPropertyPath(propertyPath, CurCommsconfig);
			}
			CommsConfigReader.RemoveDoubleQuotationFromJsonValue(ref text);
			return text;
		}

		/// <summary>
		/// Looks up the stored driver key in both descriptor lists built by a fresh
		/// DriverInfoExtractor.Process call. The loops do not stop at a match, so the last match
		/// wins and a serial entry overrides an Ethernet one with the same key. isCorrectDriver is
		/// only ever set to true, so the caller must pass false in.
		/// </summary>
		private static void GetCurDriverPropDesc(ref DriverPropDesc curDriver, ref bool isCorrectDriver)
		{
			string value = CommsConfigReader.GetValueByPropertyName("KepwareDriverKey", CurCommsconfig);
			CommsConfigReader.RemoveDoubleQuotationFromJsonValue(ref value);
			DriverInfoExtractor driverInfoExtractor = new DriverInfoExtractor();
			driverInfoExtractor.Process();
			foreach (DriverPropDesc driversEthernet in driverInfoExtractor.DriversEthernet)
			{
				if (value.Equals(driversEthernet.Key))
				{
					isCorrectDriver = true;
					curDriver = driversEthernet;
				}
			}
			foreach (DriverPropDesc driversSerial in driverInfoExtractor.DriversSerial)
			{
				if (value.Equals(driversSerial.Key))
				{
					isCorrectDriver = true;
					curDriver = driversSerial;
				}
			}
		}

		/// <summary>
		/// Builds a property named after the descriptor whose object maps each sub-property name to
		/// its DefaultValue, in list order.
		/// </summary>
		internal static JProperty GetJObjectByCustPropDesc(CustPropDesc custPropDesc)
		{
			JObject content = new JObject();
			JProperty result = new JProperty(custPropDesc.Name, content);
			foreach (CustPropDesc subProperty in custPropDesc.SubProperties)
			{
				content.Add(new JProperty(subProperty.Name, subProperty.DefaultValue));
			}
			return result;
		}

		/// <summary>
		/// Builds a named property from a flat descriptor list using each item's Value, not
		/// DefaultValue. For an "EthernetEncapsulation" block the NetworkAdapter and
		/// ConnectionTimeoutSeconds items are left out; for any other name every item is kept.
		/// JObject.Add rejects a second property with the same name, so the list must not repeat a
		/// name.
		/// </summary>
		internal static JProperty GetJObjectByCustPropDesc(string propName, List<CustPropDesc> list)
		{
			JObject content = new JObject();
			JProperty result = new JProperty(propName, content);
			foreach (CustPropDesc item in list)
			{
				if (propName != "EthernetEncapsulation" || (item.Name != "NetworkAdapter" && item.Name != "ConnectionTimeoutSeconds"))
				{
					content.Add(new JProperty(item.Name, item.Value));
				}
			}
			return result;
		}
	}
}
