/*
 * Holds one feedback value of a DPI feedback object as a passive, read-only holder. Its LastRead
 * changes only when SetLastRead is called. Every read and write request is answered with a
 * canceled result, and CanRead and CanWrite report False. Initialize supplies the readable source
 * whose event source is reused. Parsing text goes through the DpiParameterData currently held in
 * LastRead, so the result follows the value type last stored.
 */
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.StdDrive.DPI.BasicParameters;
using ElnoVan;
using System;
using System.Diagnostics;

namespace BRIROTO.StdDrive.DPI.NetworkIo
{
	internal class DpiFeedbackValue : IDpiFeedbackValue, IDpiBasicParameterValue, IDpiBasicParameterOnOffInfo<DpiParameterData>
	{
		/// <summary>
		/// Exposed through the public Owner property, while both explicit interface Owner
		/// properties return null.
		/// </summary>
		private DpiFeedback m_owner;
		private bool m_isInternal;

		public IDpiFeedback Owner
		{
			[DebuggerStepThrough]
			get { return m_owner; }
		}

		public DpiFeedbackValue(DpiFeedback owner, bool isInternal)
		{
			m_owner = owner;
			m_isInternal = isInternal;
			// Placeholder until the first update: the DateTime.MinValue timestamp marks it as
			// never read, and the value is a zero DpiReal built with the isInternal flag, printed
			// as "0".
			LastRead = new KindredData<DpiParameterData>(DateTime.MinValue, new DpiReal(0, m_isInternal), 0.ToString(), 0, 0);
			DataUsage = DataUsage.ConfigurableOrReadable;
		}

		public void Initialize(IReadableValue readSource)
		{
			ReadSource = readSource;
		}

		public KindredData<DpiParameterData> LastRead { get; private set; }
		/// <summary>
		/// Gives callers that use the non-generic IChangingValue the same typed LastRead.
		/// </summary>
		KindredData IChangingValue.LastRead { [DebuggerStepThrough] get { return LastRead; } }

		public IEventSource EventSource
		{
			// Forwards to ReadSource, so Initialize must have been called before this is used.
			[DebuggerStepThrough]
			get { return ReadSource.EventSource; }
		}

		public string GetPrintedValue(double value)
		{
			return value.ToString();
		}

		public DataUsage DataUsage { get; internal set; }

		public IReadableValue ReadSource { get; private set; }

		public string GetPrintedValue(decimal value)
		{
			return value.ToString();
		}

		/// <summary>
		/// The only way LastRead changes after construction; being internal, updates come from code
		/// in this assembly.
		/// </summary>
		internal void SetLastRead(KindredData<DpiParameterData> lastRead)
		{
			LastRead = lastRead;
		}

		IDpiBasicParameterItem IDpiBasicParameterValue.Owner
		{
			get { return null; }
		}

		public void BeginRead(MessagePriority priority, object userToken, BRIROTO.BasicObjects.Response<KindredData<DpiParameterData>> callback)
		{
			// No device access takes place: the callback is handed to ThreadInvoker with a
			// canceled result, as in the other asynchronous read and write overloads.
			ThreadInvoker.BeginInvoke(callback, new ResponseMessage<KindredData<DpiParameterData>>(ResultInfo.GetCanceledResult()));
		}

		public ResponseMessage<KindredData<DpiParameterData>> SynchronousRead(MessagePriority priority)
		{
			return new ResponseMessage<KindredData<DpiParameterData>>(ResultInfo.GetCanceledResult());
		}

		public void BeginRead(MessagePriority priority, object userToken, BRIROTO.BasicObjects.Response callback)
		{
			ThreadInvoker.BeginInvoke(callback, new ResponseMessage<KindredData<DpiParameterData>>(ResultInfo.GetCanceledResult()));
		}

		public CanWorkResult CanRead()
		{
			// Reading is reported as impossible, with an empty ResultInfoErrorText; CanWrite does
			// the same for writing.
			return new CanWorkResult(CanWork.False, new ResultInfoErrorText());
		}

		ResponseMessage IReadableValue.SynchronousRead(MessagePriority priority)
		{
			return new ResponseMessage<KindredData<DpiParameterData>>(ResultInfo.GetCanceledResult());
		}

		public void BeginWrite(DpiParameterData data, MessagePriority priority, object userToken, BRIROTO.BasicObjects.Response<KindredData<DpiParameterData>> callback)
		{
			ThreadInvoker.BeginInvoke(callback, new ResponseMessage<KindredData<DpiParameterData>>(ResultInfo.GetCanceledResult()));
		}

		public CanWorkResult CanWrite()
		{
			return new CanWorkResult(CanWork.False, new ResultInfoErrorText());
		}

		public ResponseMessage<KindredData<DpiParameterData>> SynchronousWrite(DpiParameterData data, MessagePriority priority)
		{
			return new ResponseMessage<KindredData<DpiParameterData>>(ResultInfo.GetCanceledResult());
		}

		public ResultInfo TryParse(string strData, out KindredData<DpiParameterData> data)
		{
			data = null;
			DpiParameterData value;
			// Parses with the DpiParameterData held in LastRead, so the parsed type follows the
			// stored value. On failure, data stays null and the failing result is returned.
			ResultInfo result = LastRead.Value_Data.TryCreateFromString(strData, out value);
			if (!result.IsSuccess)
			{
				return result;
			}
			// The new sample is stamped with UtcNow and carries the text, real and integer forms
			// taken from the parsed value.
			data = new KindredData<DpiParameterData>(DateTime.UtcNow, value, value.ToString(), value.Value_Real, value.Value_Integer);
			return result;
		}

		public ValidateResponse<DpiParameterData> Validate(DpiParameterData data)
		{
			// Accepts any data unchanged.
			return new ValidateResponse<DpiParameterData>(data);
		}

		IDpiBasicParameterItem IDpiBasicParameterOnOffInfo<DpiParameterData>.Owner
		{
			get { return null; }
		}

		public object SaveValueAsConfigData(KindredData data)
		{
			// Nothing is saved as configuration data.
			return null;
		}
	}
}
