/*
 * Presents one enum drive parameter as a typed peer I/O enable value owned by a peer I/O object.
 * Reads, writes, parsing and validation are forwarded to the parameter, and every raw result is
 * rebuilt by GetFullData as a KindredData<DpiTorrozaPeerIoEnable>. Asynchronous calls carry the
 * caller's token and callback inside an UpdateToken, which ReadWriteCallback unpacks after
 * converting the response. Events go to the owner's owner, the comm I/O class: it receives the
 * data-read event when UpdateValue replaces LastRead, and it serves as the EventSource.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Security.Cryptography;
using System.Xml.XPath;

using Microsoft.Win32;
using log4net.Config;

using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.StdDrive;
using BRIROTO.StdDrive.DPI.BasicParameters;
using BRIROTO.StdDrive.DPI.Parameters;
using BRIROTO.GUI.Utilities;
using BRIROTO.DataModel.AddIns;
using BRIROTO.Cip.Basic;
using ElnoVan;

namespace BRIROTO.StdDrive.DPI.CommIo
   {
   /// <summary>
   /// Wraps one enum-typed drive parameter as a peer I/O enable value. Reads, writes, parsing and
   /// validation go to the parameter's internal value, and results are cast to DpiTorrozaPeerIoEnable.
   /// </summary>
   internal class DpiTorrozaPeerIoEnableValue : IDpiTorrozaPeerIoEnableValue
      {
      public IDpiTorrozaPeerIo Owner { get; private set; }
      public IDpiParameterInstanceEnum Parameter { get; private set; }
   

      /// <summary>
      /// Owner is set before UpdateValue runs because UpdateValue reaches the comm I/O class
      /// through Owner.Owner, so the peer I/O owner must already return its owner at this point.
      /// Building the wrapper therefore fires one data-read event with the parameter's last read
      /// value.
      /// </summary>
      public DpiTorrozaPeerIoEnableValue(IDpiTorrozaPeerIo owner, IDpiParameterInstanceEnum parameter)
         {
         Owner = owner;
         Parameter = parameter;


         //set up updatable info from parameter's last read
         KindredData<DpiParameterData> raw = parameter.InternalValue.LastRead;
         UpdateValue(raw.Value_Data.GetUIntToWrite(), raw.UtcTimeStamp);
         }



      //component-specific functions
      public void UpdateValue(uint value, DateTime timestamp)
         {
         // Raw numbers are cast straight to the enum, so a value with no named member is kept
         // rather than rejected.
         KindredData<DpiTorrozaPeerIoEnable> newdata = GetFullData((DpiTorrozaPeerIoEnable)value, timestamp);
         // LastRead is set before the event so handlers see the new value. Owner.Owner must be a
         // ModuleData or the cast below throws InvalidCastException.
         LastRead = newdata;
         ((ModuleData)Owner.Owner).FireDataRead(new DataChangingDatum(newdata, this, ResultInfo.GetSuccessResult()));
         }


      //ayuda utilities
      private ResponseMessage<KindredData<DpiTorrozaPeerIoEnable>> InterpretResponse(ResponseMessage<KindredData<DpiParameterData>> response)
         {
         KindredData<DpiTorrozaPeerIoEnable> parsedData = null;
         // Only a successful response is converted. Otherwise data is null and result, token and
         // timestamp pass through unchanged, and the token stays the UpdateToken until
         // ReadWriteCallback replaces it.
         if (response.ResultInfo.IsSuccess)
            {  //deal with value-specific information
            parsedData = GetFullData((DpiTorrozaPeerIoEnable)response.ResponseData.Value_Data.GetUIntToWrite(), response.ReceiveTimeStamp);
            }
         return new ResponseMessage<KindredData<DpiTorrozaPeerIoEnable>>(response.UserToken, response.ResultInfo,
                                                                  parsedData, response.ReceiveTimeStamp);
         }



      /// <summary>
      /// Text comes from the parameter's enum label for the value narrowed to a byte, falling back
      /// to the enum's ToString. For example, an unlabelled value 2 that the enum does not name
      /// shows as "2". The real and decimal forms are the plain number.
      /// </summary>
      private KindredData<DpiTorrozaPeerIoEnable> GetFullData(DpiTorrozaPeerIoEnable value, DateTime timestamp)
         {
         string strVal;
         if (!(Parameter.EnumValues.TryGetValue((byte)value, out strVal)))
            strVal = value.ToString();
         return new KindredData<DpiTorrozaPeerIoEnable>(timestamp, value, strVal, (double)value, (decimal)value);
         }


      /// <summary>
      /// Shared completion for BeginRead and BeginWrite. The user token must be the UpdateToken
      /// they created, or the cast throws. The caller's own token is put back before the caller's
      /// callback, if any, is invoked.
      /// </summary>
      private void ReadWriteCallback(ResponseMessage<KindredData<DpiParameterData>> response)
         {
         ResponseMessage<KindredData<DpiTorrozaPeerIoEnable>> newResponse = InterpretResponse(response);
         var token = ((UpdateToken<DpiTorrozaPeerIoEnable>)response.UserToken);
         newResponse.UserToken = token.UserToken;
         if (token.Callback.IsNotNull())
            token.Callback(newResponse);
         }



      //**************************** IChangingValue
      public void BeginRead(MessagePriority priority, object userToken, Response<KindredData<DpiTorrozaPeerIoEnable>> callback)
         {
         // Wrapping the caller's token and callback lets the single ReadWriteCallback serve every
         // caller.
         Parameter.InternalValue.BeginRead(priority, new UpdateToken<DpiTorrozaPeerIoEnable>(userToken, callback),
            new Response<KindredData<DpiParameterData>>(ReadWriteCallback));
         }


      public ResponseMessage<KindredData<DpiTorrozaPeerIoEnable>> SynchronousRead(MessagePriority priority)
         {
         ResponseMessage<KindredData<DpiParameterData>> raw = Parameter.InternalValue.SynchronousRead(priority);
         return InterpretResponse(raw);
         }


      public KindredData<DpiTorrozaPeerIoEnable> LastRead { get; private set; }
      KindredData IChangingValue.LastRead { get { return LastRead; } }
      public IEventSource EventSource { get { return Owner.Owner; } }

      /// <summary>
      /// A null untyped callback stays null, so no callback runs. Otherwise the lambda adapts the
      /// typed message to the non-generic Response.
      /// </summary>
      public void BeginRead(MessagePriority priority, object userToken, Response callback)
         {
         BeginRead(priority, userToken,
            callback.IsNull() ? null : new Response<KindredData<DpiTorrozaPeerIoEnable>>((r) => callback(r)));  //allow type conversion
         }

      public CanWorkResult CanRead()
         {
         return Parameter.InternalValue.CanRead();
         }


      ResponseMessage IReadableValue.SynchronousRead(MessagePriority priority)
         {
         return SynchronousRead(priority);
         }


      //************************************** IWritableValue
      public void BeginWrite(DpiTorrozaPeerIoEnable data, MessagePriority priority, object userToken, Response<KindredData<DpiTorrozaPeerIoEnable>> callback)
         {
         // The enum goes to the drive as its uint value, packed with the parameter's descriptor.
         DpiParameterData rawData = DpiParameterData.Create((uint)data, Parameter.Descriptor);
         Parameter.InternalValue.BeginWrite(rawData, priority, new UpdateToken<DpiTorrozaPeerIoEnable>(userToken, callback),
            new Response<KindredData<DpiParameterData>>(ReadWriteCallback));
         }

      
      public CanWorkResult CanWrite()
         {
         return Parameter.InternalValue.CanWrite();
         }

      /// <summary>
      /// Blocking write; a failure comes back with null data and the parameter's result info.
      /// </summary>
      public ResponseMessage<KindredData<DpiTorrozaPeerIoEnable>> SynchronousWrite(DpiTorrozaPeerIoEnable data, MessagePriority priority)
         {
         DpiParameterData rawData = DpiParameterData.Create((uint)data, Parameter.Descriptor);
         ResponseMessage<KindredData<DpiParameterData>> response = Parameter.InternalValue.SynchronousWrite(rawData, priority);
         return InterpretResponse(response);
         }

      /// <summary>
      /// Uses the parameter's scaled value for parsing and takes the enum from the parsed integer.
      /// Data remains null when parsing fails.
      /// </summary>
      public ResultInfo TryParse(string strData, out KindredData<DpiTorrozaPeerIoEnable> data)
         {
         data = null;
         KindredData<DpiParameterData> raw;
         var info = Parameter.ScaledValue.TryParse(strData, out raw);
         if (info.IsSuccess)
            {
            DpiTorrozaPeerIoEnable value = (DpiTorrozaPeerIoEnable)raw.Value_Integer;
            data = new KindredData<DpiTorrozaPeerIoEnable>(raw.UtcTimeStamp, value, raw.Value_String, 
                                                    raw.Value_Real, raw.Value_Integer); 
            }
         return info;
         }


      public ValidateResponse<DpiTorrozaPeerIoEnable> Validate(DpiTorrozaPeerIoEnable data)
         {
         // The result carries the validator's returned value converted to the enum, which may
         // differ from the input, plus the validator's token, timestamp and result info.
         ValidateResponse<DpiParameterData> response = Parameter.InternalValue.Validate(
                                                         DpiParameterData.Create((uint)data, Parameter.Descriptor));
         return new ValidateResponse<DpiTorrozaPeerIoEnable>((DpiTorrozaPeerIoEnable)response.ResponseData.GetUIntToWrite())
            {
            UserToken = response.UserToken, ReceiveTimeStamp = response.ReceiveTimeStamp, ResultInfo = response.ResultInfo
            };
         }
      }
   }
