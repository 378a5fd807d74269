/*
 * Answers the DSI device-info translator interface for a CSF connection without any exchange with
 * a device. Checksum support is reported as false and TestConnection returns success; support
 * bits, program and NVS checksums, NVS CRC and the ADC configuration signature each reply with a
 * default-constructed response carrying the caller's token, handed to ThreadInvoker.BeginInvoke;
 * the remaining members throw.
 */
using System;
using System.Collections.Generic;

using ElnoVan;
using BRIROTO.BasicObjects;
using BRIROTO.Comm;
using BRIROTO.StdDrive.DPI;

namespace BRIROTO.StdDrive.DSI
{
	public class DsiDeviceInfoCsfTranslator : CsfTranslator, IDsiDeviceInfoTranslator
	{
		#region Constructors

		#endregion Constructors

		#region DataModel override members

		/// <summary>
		/// Creates a new translator; this class has no fields to copy.
		/// </summary>
		protected override BRIROTO.DataModel.Translator CloneWithoutData()
		{ return new DsiDeviceInfoCsfTranslator(); }

		#endregion

		#region IDsiDeviceInfoTranslator members

		/// <summary>
		/// Reported as false while the checksum reads below still answer, with default-constructed
		/// responses.
		/// </summary>
		public Boolean SupportsChecksum
		{ get { return false; } }

		/// <summary>
		/// Synchronous text and number reads are not supported by this translator and throw
		/// NotSupportedException.
		/// </summary>
		public ResponseMessage<String> ReadFamilyText(Byte portNumber)
		{
			throw new NotSupportedException();
		}

		public ResponseMessage<String> ReadConfigurationText(Byte portNumber)
		{
			throw new NotSupportedException();
		}

		public ResponseMessage<Byte> ReadSeriesNumber(Byte portNumber)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// The response is left default-constructed, so the callback gets no support bits read from
		/// a device, only the caller's token; the port number and priority are not used.
		/// </summary>
		public void ReadSupportBits(Byte portNumber, Object userToken, MessagePriority priority, Response<DsiSupportBits> callback)
		{
			ResponseMessage<DsiSupportBits> response = new ResponseMessage<DsiSupportBits>();

			response.UserToken = userToken;

			ThreadInvoker.BeginInvoke(callback, response);
		}

		public void ReadStatusText(Byte portNumber, Object userToken, MessagePriority priority, Response<String> callback)
		{
			throw new NotSupportedException(); 
		}

		public void ReadInternationalStatusText(Byte portNumber, Object userToken, MessagePriority priority, Response<String> callback)
		{
			throw new NotImplementedException();
		}

		public void ReadPassword(Byte portNumber, Object userToken, MessagePriority priority, Response<UInt16> callback)
		{ throw new NotSupportedException(); }

		public ResponseMessage ResetToDefaults(Byte portNumber, MessagePriority priority)
		{
			throw new NotSupportedException();
		}

		public void ResetToDefaults(Byte portNumber, Object userToken, MessagePriority priority, Response callback)
		{
			throw new NotSupportedException();
		}

		public void ReadApplicationProgramName(Byte portNumber, Object userToken, MessagePriority priority, Response<String> callback)
		{ throw new NotSupportedException(); }

		public void ReadInternationalApplicationProgramName(Byte portNumber, Object userToken, MessagePriority priority, Response<String> callback)
		{ throw new NotImplementedException(); }

		public void ReadFirmwareBuildNumber(Byte portNumber, Object userToken, MessagePriority priority, Response<UInt16> callback)
		{ throw new NotSupportedException(); }

		/// <summary>
		/// Same pattern as ReadSupportBits: a default UInt16 response carrying only the user token.
		/// </summary>
		public void ReadProgramChecksum(Byte portNumber, Object userToken, MessagePriority priority, Response<UInt16> callback)
		{
			ResponseMessage<UInt16> response = new ResponseMessage<UInt16>();
			response.UserToken = userToken;

			ThreadInvoker.BeginInvoke(callback, response);
		}

		public void ReadNVSChecksum(Byte portNumber, Object userToken, MessagePriority priority, Response<UInt16> callback)
		{
			ResponseMessage<UInt16> response = new ResponseMessage<UInt16>();
			response.UserToken = userToken;

			ThreadInvoker.BeginInvoke(callback, response);
		}

		/// <summary>
		/// Same pattern with a UInt32 response.
		/// </summary>
		public void ReadNVSCRC(Byte portNumber, Object userToken, MessagePriority priority, Response<UInt32> callback)
		{
			ResponseMessage<UInt32> response = new ResponseMessage<UInt32>();
			response.UserToken = userToken;

			ThreadInvoker.BeginInvoke(callback, response);
		}

		public void ReadLanguage(Byte portNumber, Object userToken, MessagePriority priority, Response<StdDrvLanguage> callback)
		{ throw new NotSupportedException(); }

		public void WriteLanguage(StdDrvLanguage language, Byte portNumber, Object userToken, MessagePriority priority, Response<StdDrvLanguage> callback)
		{ throw new NotSupportedException(); }

		public void ReadExtendedSupportBits(Byte portNumber, Object userToken, MessagePriority priority, Response<DsiExtendedSupportBits> callback)
		{ throw new NotSupportedException(); }

		public void ReadSupportedLanguageList(Byte portNumber, Object userToken, MessagePriority priority, Response<List<StdDrvLanguage>> callback)
		{ throw new NotImplementedException(); }

		/// <summary>
		/// Returns success without any exchange, so a connection test through this translator does
		/// not fail.
		/// </summary>
		public ResultInfo TestConnection(Byte portNumber)
		{ return ResultInfo.GetSuccessResult(); }

		/// <summary>
		/// Same pattern with a Guid response.
		/// </summary>
		public void ReadAdcCfgSig(Byte portNumber, Object userToken, MessagePriority priority, Response<Guid> callback)
		{
			ResponseMessage<Guid> response = new ResponseMessage<Guid>();
			response.UserToken = userToken;

			ThreadInvoker.BeginInvoke(callback, response);
		}

		#endregion
	}
}
