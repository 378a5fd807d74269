/*
 * Exposes a device's "language was selected" flag as a bool that travels as a byte. Reads and
 * writes go through the owner's translator and return through callbacks that rebuild KindredData
 * from that byte. Initialize must run before CanRead and CanWrite are meaningful, because they
 * refuse both when the device is a peripheral. DpiLanguageValue calls LanguageWasWritten after a
 * successful language write to set the flag locally without a device round trip, and the flag
 * contributes no config data.
 */
using System;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.StdDrive.DPI.Config;
using BRIROTO.StdDrive.DPI.Properties;
using ElnoVan;

namespace BRIROTO.StdDrive.DPI.DeviceLanguage
{
   internal class DpiLanguageWasSelectedValue : BasicReadWrite<bool>, IDpiLanguageWasSelectedValue
   {
      #region Fields

      private readonly DpiDeviceLanguageClass m_owner;

      /// <summary>
      /// Defaults to false, so CanRead and CanWrite refuse until Initialize runs on a
      /// non-peripheral device.
      /// </summary>
      private bool m_isSupported;
      #endregion

      #region Constructors

      public DpiLanguageWasSelectedValue(DpiDeviceLanguageClass owner)
         : base(owner)
      {
         m_owner = owner;
      }
      #endregion

      #region Interface Methods

      /// <summary>
      /// Sets the flag true with numeric form 1 at the given time. It returns a success datum so
      /// the language value can include it in its own change notification, and the setter reports a
      /// config change if the flag was false.
      /// </summary>
      internal DataChangingDatum LanguageWasWritten(DateTime timestamp)
      {
         KindredData<bool> lastRead = new KindredData<bool>(timestamp, true, true.ToString(), 1);
         LastRead = lastRead;
         return new DataChangingDatum(lastRead, this, ResultInfo.GetSuccessResult());
      }

      #endregion

      #region IDpiLanguageWasSelectedValue Members

      public void Initialize()
      {
         m_isSupported = !m_owner.DeviceInfo.SupportBits.IsPeripheral;
      }
      #endregion

      #region Read Overrides
      protected override void AsyncRead(MessagePriority priority, object userToken, Response<KindredData<bool>> callback)
      {
         m_owner.Translator.ReadLanguageWasSelected(m_owner.Port.Number, m_owner.IsVirtualDevice, new UpdateToken<bool>(userToken, callback), priority, ReadCallback);
      }

      /// <summary>
      /// The translator replies with the raw byte, which InterpretRead turns into a bool.
      /// </summary>
      private void ReadCallback(ResponseMessage<byte> response)
      {
         UpdateToken<bool> token = (UpdateToken<bool>)response.UserToken;

         ReadHandled(InterpretRead(token.UserToken, response), token.Callback);
      }
      #endregion

      #region Write Overrides
      protected override void AsyncWrite(bool data, MessagePriority priority, object userToken, Response<KindredData<bool>> callback)
      {
         // The bool goes to the device as 1 or 0.
         m_owner.Translator.WriteLanguageWasSelected(m_owner.Port.Number, m_owner.IsVirtualDevice, (byte)(data ? 1 : 0), new UpdateToken<bool>(userToken, callback), priority, WriteCallback);
      }

      private void WriteCallback(ResponseMessage<byte> response)
      {
         UpdateToken<bool> token = (UpdateToken<bool>)response.UserToken;

         WriteHandled(InterpretWrite(token.UserToken, response), token.Callback);
      }
      #endregion

      #region Intepretation Methods
      protected override KindredData<bool> GetFullData(bool data, DateTime timeStamp)
      {
         // The printed form is "True" or "False" and the numeric form is 1 or 0.
         return new KindredData<bool>(timeStamp, data, data.ToString(), data ? 1 : 0);
      }

      public override ResultInfo TryParse(string strData, out KindredData<bool> data)
      {
         bool passedData;
         // Boolean.TryParse accepts "true" or "false" in any case. Failing that, only the bytes 0
         // and 1 are accepted, so "2" is rejected.
         if (Boolean.TryParse(strData, out passedData))
         {
            data = GetFullData(passedData, DateTime.UtcNow);
            return ResultInfo.GetSuccessResult();
         }

         byte val;
         if (Byte.TryParse(strData, out val) && (val == 0 || val == 1))
         {
            passedData = val == 1;
            data = GetFullData(passedData, DateTime.UtcNow);
            return ResultInfo.GetSuccessResult();
         }

         data = null;
         return new ResultInfo(new ResultInfoErrorText(CommonStrings.Header_InvalidValue(), string.Format(Resources.ErrorParseLangWasSel_Msg, strData)));
      }

      public override ValidateResponse<bool> Validate(bool data)
      {
         // Every bool value is valid.
         return new ValidateResponse<bool>(data);
      }

      public override KindredData<bool> LastRead
      {
         get { return base.LastRead; }
         protected set
         {
            // As in the language value, the lock pairs the compare with the store, and
            // ConfigValueChanged fires only when the flag actually flips.
            lock (this)
            {
               if (base.LastRead.Value_Data != value.Value_Data)
               {
                  Owner.DeviceInfo.ConfigValueChanged(value.UtcTimeStamp);
               }
               base.LastRead = value;
            }
         }
      }
      public IDpiDeviceLanguageClass Owner
      {
         [System.Diagnostics.DebuggerStepThrough]
         get
         {
            return m_owner;
         }
      }

      public bool IsSupported
      {
         [System.Diagnostics.DebuggerStepThrough]
         get
         {
            return m_isSupported;
         }
      }

      public String GetPrintedValue(decimal value)
      {
         // A decimal 1.0 equals 1 and prints "True", 0 prints "False", and anything else, such as
         // 2 or 0.5, prints as the number.
         if (value == 1)
         {
            bool val = true;
            return val.ToString();
         }
         else if (value == 0)
         {
            return false.ToString();
         }
         return value.ToString();
      }

      public DataUsage DataUsage
      {
         [System.Diagnostics.DebuggerStepThrough]
         get
         {
            return DataUsage.Chart;
         }
      }

      public IReadableValue ReadSource
      {
         [System.Diagnostics.DebuggerStepThrough]
         get
         {
            return this;
         }
      }

      public override CanWorkResult CanRead()
      {
         if (!m_isSupported)
         {
            return new CanWorkResult(new ResultInfoErrorText(Resources.NotSupported_Header, Resources.LangWasSelNotSupport_Msg));
         }
         return base.CanRead();
      }

      public override CanWorkResult CanWrite()
      {
         if (!m_isSupported)
         {
            return new CanWorkResult(new ResultInfoErrorText(Resources.NotSupported_Header, Resources.LangWasSelNotSupport_Msg));
         }
         return base.CanWrite();
      }
      #region Interpretations

      private ResponseMessage<KindredData<bool>> InterpretRead(Object userToken, ResponseMessage<byte> response)
      {
         // Start with the data we were given, change the Response Data on it.
         ResponseMessage<KindredData<bool>> fullResponse = new ResponseMessage<KindredData<bool>>(response);
         fullResponse.UserToken = userToken;

         if (response.ResultInfo.IsSuccess)
         {
            // Any nonzero byte, for example 0xFF, reads as true, which is looser than TryParse's
            // 0-or-1 rule.
            bool passedData = (response.ResponseData != 0);
            fullResponse.ResponseData = GetFullData(passedData, response.ReceiveTimeStamp);
         }
         else
         {
            fullResponse.ResultInfo.ErrorMessage.Header = String.Format(Resources.CantGetLangWasSel_Header, m_owner.Port.Number);
         }

         return fullResponse;
      }

      private ResponseMessage<KindredData<bool>> InterpretWrite(Object userToken, ResponseMessage<byte> response)
      {
         // Start with the data we were given, change the Response Data on it.
         ResponseMessage<KindredData<bool>> fullResponse = new ResponseMessage<KindredData<bool>>(response);
         fullResponse.UserToken = userToken;

         if (response.ResultInfo.IsSuccess)
         {
            // The write reply is read the same way, so the returned flag reflects what the device
            // echoed back.
            bool passedData = (response.ResponseData != 0);
            fullResponse.ResponseData = GetFullData(passedData, response.ReceiveTimeStamp);
         }
         else
         {
            fullResponse.ResultInfo.ErrorMessage.Header = String.Format(Resources.CantSetLangWasSel_Header, m_owner.Port.Number);
         }

         return fullResponse;
      }

      #endregion

      #endregion

      public object SaveValueAsConfigData(KindredData data)
      {
         // The flag is never saved as config data.
         return null;
      }
   }
}
