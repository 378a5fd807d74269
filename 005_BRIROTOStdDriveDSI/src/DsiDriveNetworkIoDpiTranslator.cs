/*
 * Reads the reference and feedback definitions of the device on one port. It builds a DPI
 * electronic data sheet request, sends it either synchronously or through SendMessage with a
 * callback, and parses both through InterpretDefinitionMessage. Each 28-byte block holds a
 * descriptor, limits, scaling values and a 4-character unit string, and the parser turns it into a
 * DsiParameterDescriptor. Zero scaling values are forced to 1, and a minimum above its maximum is
 * clamped.
 */
using System;
using System.Text;
using BRIROTO.Comm.Message;
using ElnoVan;
using log4net;
using BRIROTO.StdDrive.DPI.BasicParameters;
using BRIROTO.BasicObjects;

namespace BRIROTO.StdDrive.DSI
{
	internal class DsiDriveNetworkIoDpiTranslator : DsiCommTranslator, IDsiDriveNetworkIoTranslator
	{
		//-----------------------------------------------------------------------------
		//	Online Functions
		//-----------------------------------------------------------------------------
		#region GetDefinitionData
		public void GetDefinitionData(byte portNumber, Object userToken, MessagePriority priority, Response<DsiRefFdbkDefinitionData> callback)
		{
			// SendMessage later routes the reply to GetDefinitionHndlr, which passes it back to
			// the caller's callback together with userToken.
			SendMessage(userToken, null, callback, GetDefinitionHndlr,
				GetDefinitionMessage(portNumber, priority));
		}
		public ResponseMessage<DsiRefFdbkDefinitionData> GetDefinitionData(byte portNumber, MessagePriority priority)
		{
			DpiMessage msg = GetDefinitionMessage(portNumber, priority);

			// Blocks until the reply arrives; the returned message carries a null user token
			// because no caller token exists on this path.
			OnlineResponseMessage response = SendSynchronous(msg);

			return InterpretDefinitionMessage(response, null);
		}
		protected override DataModel.Translator CloneWithoutData()
		{
			// Returns a fresh translator with no state copied.
			return new DsiDriveNetworkIoDpiTranslator();
		}
		#endregion
		//-----------------------------------------------------------------------------
		//	Online - GetDefinition
		//-----------------------------------------------------------------------------
		#region Online - GetDefinition
		private DpiMessage GetDefinitionMessage(byte portNumber, MessagePriority priority)
		{
			DpiMessage msg = new DpiMessage();
			// The port number becomes the path segment, so the same class, instance and attribute
			// numbers are addressed on whichever port is given.
			msg.Path = DpiMessage.GetDpiPathSegment(PathSegmentType.PortNumber, true, portNumber);
			msg.ServiceType = DpiService.GetElectronicDataSheet;
			msg.ClassNumber = 0x02;
			msg.InstanceNumber = 0x00;
			msg.AttributeNumber = DpiAttribute.MotorData;
			msg.Priority = priority;

			return msg;
		}
		private ResponseMessage<DsiRefFdbkDefinitionData> InterpretDefinitionMessage(OnlineResponseMessage response, Object userToken)
		{
			DsiRefFdbkDefinitionData data = new DsiRefFdbkDefinitionData();

			int currentIndex = 0;

			// The 52 passed here matches the bytes read below, since the feedback unit string ends
			// at offset 48 + 4 = 52; a failed base check returns before any byte is read.
			ResultInfo result = InterpretBaseDpi<int>(response, null, 52, ref currentIndex).ResultInfo;
			if(!result.IsSuccess)
				return new ResponseMessage<DsiRefFdbkDefinitionData>(userToken, result);

			// The reference block sits at offsets 0–27 from currentIndex: descriptor 0, default 4,
			// maximum 8, minimum 12, multiplier 16, divisor 18, base 20, offset 22, units 24.
			DpiParameterDescriptor desc = (DpiParameterDescriptor)BitConverter.ToUInt32(response.ResponseData, currentIndex);
			data.ReferenceUnits = OtherEncoding.WestEurope.GetString(response.ResponseData, currentIndex+24, 4);
			data.ReferenceMinimum = BitConverter.ToUInt16(response.ResponseData, currentIndex + 12);
			data.ReferenceMaximum = BitConverter.ToUInt16(response.ResponseData, currentIndex + 8);
			data.ReferenceDefault = BitConverter.ToUInt16(response.ResponseData, currentIndex + 4);

			// The NvParamIsMELVIZA flag is set on the local copy before the type is taken from the
			// descriptor.
			desc |= DpiParameterDescriptor.NvParamIsMELVIZA;
			DpiParameterType type = desc.ParameterType();
			DsiParameterType dsiType;
			switch(type)
			{
				case DpiParameterType.Int16:
					if(desc.IsBitSetUInt32(DpiParameterDescriptor.AttributeIsSigned))
						dsiType = DsiParameterType.SignedShort;
					else
						dsiType = DsiParameterType.UnsignedShort;
					break;
				// Any type other than Int16 is logged and treated as unsigned 16-bit, so parsing
				// continues.
				default:
					if (logger.IsWarnEnabled)
						logger.Warn("Invalid Reference Descriptor");
					dsiType = DsiParameterType.UnsignedShort;
					break;
			}

			ushort baseValue = BitConverter.ToUInt16(response.ResponseData, currentIndex+20);
			ushort multiplier = BitConverter.ToUInt16(response.ResponseData, currentIndex + 16);
			ushort divisor = BitConverter.ToUInt16(response.ResponseData, currentIndex + 18);
			short offset = BitConverter.ToInt16(response.ResponseData, currentIndex + 22);

			// A zero base or multiplier is replaced by 1 so that scaling never multiplies by zero.
			if (baseValue == 0)
			{
				if (logger.IsWarnEnabled)
					logger.Warn("Base of 0");
				baseValue = 1;
			}
			if (multiplier == 0)
			{
				if (logger.IsWarnEnabled)
					logger.Warn("Multiplier of 0");
				multiplier = 1;
			}
			if (divisor != 1)
			{
				if (logger.IsWarnEnabled)
					logger.Warn("Divisor is not 1.  Divisor should be 1, 10, 100, 1000; but stored in 'Decimal Places'");
				divisor = 1;
			}

			// The stored divisor is discarded; the descriptor's decimal places set it instead,
			// e.g. 2 decimal places gives 10^2 = 100.
			divisor = (ushort)Math.Pow(10, desc.GetDecimalPlaces());
				
			data.ReferenceDescriptor = new DsiParameterDescriptor(true, true, false, dsiType, EnumHelper.IsBitSetUInt32(desc, DpiParameterDescriptor.AttributeIsReadOnly), multiplier, baseValue, divisor, offset);

			// Clamping keeps the range usable, e.g. minimum 500 with maximum 300 becomes 300..300.
			if (data.ReferenceMinimum > data.ReferenceMaximum)
			{
				if (logger.IsWarnEnabled)
					logger.Warn("minimum value > maximum for reference");
				data.ReferenceMinimum = data.ReferenceMaximum;
			}
			//FeedbackDescriptor
			desc = (DpiParameterDescriptor)BitConverter.ToUInt32(response.ResponseData, currentIndex + 28);
			data.FeedbackUnits = OtherEncoding.WestEurope.GetString(response.ResponseData, currentIndex + 48, 4);
			data.FeedbackMinimum = BitConverter.ToUInt16(response.ResponseData, currentIndex + 36);
			data.FeedbackMaximum = BitConverter.ToUInt16(response.ResponseData, currentIndex + 32);
			// No feedback default is read from the reply, so the minimum serves as the default.
			data.FeedbackDefault = data.FeedbackMinimum;

			desc |= DpiParameterDescriptor.NvParamIsMELVIZA;
			type = desc.ParameterType();
			switch (type)
			{
				case DpiParameterType.Int16:
					if (desc.IsBitSetUInt32(DpiParameterDescriptor.AttributeIsSigned))
						dsiType = DsiParameterType.SignedShort;
					else
						dsiType = DsiParameterType.UnsignedShort;
					break;
				default:
					if (logger.IsWarnEnabled)
						logger.Warn("Invalid Feedback Descriptor");
					dsiType = DsiParameterType.UnsignedShort;
					break;
			}

			baseValue = BitConverter.ToUInt16(response.ResponseData, currentIndex + 44);
			multiplier = BitConverter.ToUInt16(response.ResponseData, currentIndex + 40);
			divisor = BitConverter.ToUInt16(response.ResponseData, currentIndex + 42);
			offset = BitConverter.ToInt16(response.ResponseData, currentIndex+46);

			if (baseValue == 0)
			{
				if (logger.IsWarnEnabled)
					logger.Warn("Base of 0");
				baseValue = 1;
			}
			if (multiplier == 0)
			{
				if (logger.IsWarnEnabled)
					logger.Warn("Multiplier of 0");
				multiplier = 1;
			}
			if (divisor == 0)
			{
				if (logger.IsWarnEnabled)
					logger.Warn("Divisor is not 1.  Divisor should be 1, 10, 100, 1000; but stored in 'Decimal Places'");
				divisor = 1;
			}

			// As for the reference, decimal places override the divisor read at offset 42.
			divisor = (ushort)Math.Pow(10, desc.GetDecimalPlaces());

			data.FeedbackDescriptor = new DsiParameterDescriptor(true, true, false, dsiType, EnumHelper.IsBitSetUInt32(desc, DpiParameterDescriptor.AttributeIsReadOnly), multiplier, baseValue, divisor, offset);

			if (data.FeedbackMinimum > data.FeedbackMaximum)
			{
				if (logger.IsWarnEnabled)
					logger.Warn("minimum value > maximum for feedback");
				data.FeedbackMinimum = data.FeedbackMaximum;
			}

			return new ResponseMessage<DsiRefFdbkDefinitionData>(userToken, ResultInfo.GetSuccessResult(), data, response.ReceiveTimeStamp);
		}
		private void GetDefinitionHndlr(OnlineResponseMessage response, Object clientToken, Response<DsiRefFdbkDefinitionData> callback)
		{
			// With no callback the reply is dropped without being parsed.
			if (callback.IsNotNull())
			{
				callback(InterpretDefinitionMessage(response, clientToken));
			}
		}
		#endregion
		/// <summary>
		/// Shared by all instances for the warnings raised while parsing definitions.
		/// </summary>
		private static log4net.ILog logger = log4net.LogManager.GetLogger(typeof(DsiDriveNetworkIoDpiTranslator));
	}
}
