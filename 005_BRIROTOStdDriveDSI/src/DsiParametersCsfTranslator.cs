/*
 * Parameter translator for CSF file connections, where only the synchronous GetValue does work and
 * every other member throws NotSupportedException. GetValue turns the port number into CSF port
 * information, computes that port's parameter values and looks up the one asked for.
 */
using System;
using System.Collections.Generic;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.StdDrive.DPI;

namespace BRIROTO.StdDrive.DSI
{
	public class DsiParametersCsfTranslator : CsfTranslator, IDsiParametersTranslator
	{
		protected override Translator CloneWithoutData()
		{
			// The translator holds no fields of its own, so a fresh instance is a complete clone
			// without data.
			return new DsiParametersCsfTranslator();
		}

		public ResponseMessage<ushort> GetNumberOfParameters(byte portNumber)
		{
			throw new NotSupportedException();
		}

		public void GetValue(byte portNumber, ushort parameterNumber, object userToken, MessagePriority priority, Response<ushort> callback)
		{
			throw new NotSupportedException();
		}

		public ResponseMessage<ushort> GetValue(byte portNumber, ushort parameterNumber, MessagePriority priority)
		{
			var portInformation = CsfFileConnection.ParseCsfPort(portNumber);
			// Each failed step returns a response built from that step's failure, so the caller
			// sees where the lookup stopped.
			if (!portInformation.ResultInfo.IsSuccess)
			{
				return new ResponseMessage<ushort>(portInformation);
			}
			var calculated = portInformation.ResponseData.CalculateParameters();
			if (!calculated.ResultInfo.IsSuccess)
			{
				return new ResponseMessage<ushort>(calculated);
			}
			if (calculated.ResponseData.ContainsKey(parameterNumber))
			{
				// The computed value is narrowed to ushort and stamped with the current UTC time,
				// since it was calculated rather than received.
				return new ResponseMessage<ushort>((ushort)calculated.ResponseData[parameterNumber], DateTime.UtcNow);
			}
			else
			{
				// Unlike the found case, no value or timestamp is passed to this response.
				return new ResponseMessage<ushort>();
			}
		}

		public void SetValue(byte portNumber, ushort parameterNumber, ushort value, object userToken, MessagePriority priority, Response<ushort> callback)
		{
			throw new NotSupportedException();
		}

		public ResponseMessage<ushort> SetValue(byte portNumber, ushort parameterNumber, ushort value, MessagePriority priority)
		{
			throw new NotSupportedException();
		}

		public ResponseMessage<DsiParameterDescriptor> GetDefinitionData(byte portNumber, ushort parameterNumber, bool unicode, out string name, out string units, out ushort minimum, out ushort maximum, out ushort defaultVal)
		{
			throw new NotSupportedException();
		}

		public ResponseMessage<List<KeyValuePair<byte, string>>> GetEnumerations(byte portNumber, ushort parameterNumber, bool unicode, byte minimumValue, byte maximumValue, ProgressTask progressTask)
		{
			throw new NotSupportedException();
		}

		public void BeginReadOnlineFull(byte portNumber, ushort parameterNumber, object userToken, Response<DsiOnlineFull> callback)
		{
			throw new NotSupportedException();
		}
	}
}
