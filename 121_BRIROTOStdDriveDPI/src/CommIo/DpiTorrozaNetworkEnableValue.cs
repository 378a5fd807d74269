/*
 * Presents one enum drive parameter as a typed network enable value. Every read, write, parse and
 * validate is forwarded to the parameter, and each raw result comes back as a
 * KindredData<DpiTorrozaIoEnable> built by GetFullData. Asynchronous calls wrap the caller's token
 * and callback in an UpdateToken, so ReadWriteCallback can convert the raw response and return it
 * with the caller's own token. LastRead is seeded at construction and replaced only through
 * UpdateValue, which also raises a data-read event on the owner; reads and writes here do not
 * change LastRead.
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
   /// Wraps one enum-typed drive parameter as the network enable value. Reads, writes, parsing and
   /// validation go to the parameter's internal value, and the raw uint is cast to DpiTorrozaIoEnable
   /// on the way back.
   /// </summary>
   internal class DpiTorrozaNetworkEnableValue : IDpiTorrozaNetworkEnableValue
      {
      public IDpiCommIoTorrozaClass Owner { get; private set; }
      public IDpiParameterInstanceEnum Parameter { get; private set; }


      /// <summary>
      /// Owner must be assigned before UpdateValue runs, because UpdateValue casts Owner to
      /// ModuleData to raise its event. So constructing the wrapper already fires one data-read
      /// event carrying the parameter's last read value and timestamp.
      /// </summary>
      public DpiTorrozaNetworkEnableValue(IDpiCommIoTorrozaClass owner, IDpiParameterInstanceEnum parameter)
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
         // The raw number is cast straight to the enum, so a value with no named member is kept
         // rather than rejected.
         KindredData<DpiTorrozaIoEnable> newdata = GetFullData((DpiTorrozaIoEnable)value, timestamp);
         // LastRead is set before the event is raised, so a handler that reads LastRead sees the
         // new value. Owner has to be a ModuleData or the cast below throws InvalidCastException.
         LastRead = newdata;
         ((ModuleData)Owner).FireDataRead(new DataChangingDatum(newdata, this, ResultInfo.GetSuccessResult()));
         }


      //ayuda utilities
      private ResponseMessage<KindredData<DpiTorrozaIoEnable>> InterpretResponse(ResponseMessage<KindredData<DpiParameterData>> response)
         {
         KindredData<DpiTorrozaIoEnable> parsedData = null;
         // On a failed response ResponseData is not touched. The converted message carries null
         // data, with the original result, token and timestamp passed through.
         if (response.ResultInfo.IsSuccess)
            {  //deal with value-specific information
            parsedData = GetFullData((DpiTorrozaIoEnable)response.ResponseData.Value_Data.GetUIntToWrite(), response.ReceiveTimeStamp);
            }
         // The token here is still the raw UpdateToken; ReadWriteCallback swaps in the caller's
         // token afterwards.
         return new ResponseMessage<KindredData<DpiTorrozaIoEnable>>(response.UserToken, response.ResultInfo,
                                                                  parsedData, response.ReceiveTimeStamp);
         }



      /// <summary>
      /// Builds the full value record. The text is the parameter's own enum label for the value
      /// narrowed to a byte, otherwise the enum's ToString, which gives the number for an undefined
      /// value. For example, a value of 3 with no label in EnumValues and no enum member 3 gets the
      /// text "3". The real and decimal forms are the same number.
      /// </summary>
      private KindredData<DpiTorrozaIoEnable> GetFullData(DpiTorrozaIoEnable value, DateTime timestamp)
         {
         string strVal;
         if (!(Parameter.EnumValues.TryGetValue((byte)value, out strVal)))
            strVal = value.ToString();
         return new KindredData<DpiTorrozaIoEnable>(timestamp, value, strVal, (double)value, (decimal)value);
         }


      /// <summary>
      /// Completion handler shared by BeginRead and BeginWrite. It relies on the user token being
      /// the UpdateToken those methods created, or the cast throws. It restores the caller's
      /// original token before invoking the caller's callback, which may be null.
      /// </summary>
      private void ReadWriteCallback(ResponseMessage<KindredData<DpiParameterData>> response)
         {
         ResponseMessage<KindredData<DpiTorrozaIoEnable>> newResponse = InterpretResponse(response);
         var token = ((UpdateToken<DpiTorrozaIoEnable>)response.UserToken);
         newResponse.UserToken = token.UserToken;
         if (token.Callback.IsNotNull())
            token.Callback(newResponse);
         }



      //**************************** IChangingValue
      public void BeginRead(MessagePriority priority, object userToken, Response<KindredData<DpiTorrozaIoEnable>> callback)
         {
         // The caller's token and callback travel inside the UpdateToken so ReadWriteCallback can
         // find them again when the parameter completes.
         Parameter.InternalValue.BeginRead(priority, new UpdateToken<DpiTorrozaIoEnable>(userToken, callback),
            new Response<KindredData<DpiParameterData>>(ReadWriteCallback));
         }


      public ResponseMessage<KindredData<DpiTorrozaIoEnable>> SynchronousRead(MessagePriority priority)
         {
         ResponseMessage<KindredData<DpiParameterData>> raw = Parameter.InternalValue.SynchronousRead(priority);
         return InterpretResponse(raw);
         }


      public KindredData<DpiTorrozaIoEnable> LastRead { get; private set; }
      KindredData IChangingValue.LastRead { get { return LastRead; } }
      public IEventSource EventSource { get { return Owner; } }

      /// <summary>
      /// Untyped overload: a null callback stays null so ReadWriteCallback skips it. Otherwise the
      /// lambda lets the non-generic Response receive the typed message.
      /// </summary>
      public void BeginRead(MessagePriority priority, object userToken, Response callback)
         {
         BeginRead(priority, userToken,
            callback.IsNull() ? null : new Response<KindredData<DpiTorrozaIoEnable>>((r) => callback(r)));  //allow type conversion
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
      public void BeginWrite(DpiTorrozaIoEnable data, MessagePriority priority, object userToken, Response<KindredData<DpiTorrozaIoEnable>> callback)
         {
         // The enum is sent as its uint value, packed using the parameter's descriptor.
         DpiParameterData rawData = DpiParameterData.Create((uint)data, Parameter.Descriptor);
         Parameter.InternalValue.BeginWrite(rawData, priority, new UpdateToken<DpiTorrozaIoEnable>(userToken, callback),
            new Response<KindredData<DpiParameterData>>(ReadWriteCallback));
         }

      
      public CanWorkResult CanWrite()
         {
         return Parameter.InternalValue.CanWrite();
         }

      /// <summary>
      /// Blocking write; a failure comes back with null data and the parameter's result info.
      /// </summary>
      public ResponseMessage<KindredData<DpiTorrozaIoEnable>> SynchronousWrite(DpiTorrozaIoEnable data, MessagePriority priority)
         {
         DpiParameterData rawData = DpiParameterData.Create((uint)data, Parameter.Descriptor);
         ResponseMessage<KindredData<DpiParameterData>> response = Parameter.InternalValue.SynchronousWrite(rawData, priority);
         return InterpretResponse(response);
         }

      /// <summary>
      /// Parsing goes through the parameter's scaled value, not the internal one, and the enum is
      /// taken from the parsed integer form. On failure data stays null and only the result info is
      /// returned.
      /// </summary>
      public ResultInfo TryParse(string strData, out KindredData<DpiTorrozaIoEnable> data)
         {
         data = null;
         KindredData<DpiParameterData> raw;
         var info = Parameter.ScaledValue.TryParse(strData, out raw);
         if (info.IsSuccess)
            {
            DpiTorrozaIoEnable value = (DpiTorrozaIoEnable)raw.Value_Integer;
            data = new KindredData<DpiTorrozaIoEnable>(raw.UtcTimeStamp, value, raw.Value_String, 
                                                    raw.Value_Real, raw.Value_Integer); 
            }
         return info;
         }


      public ValidateResponse<DpiTorrozaIoEnable> Validate(DpiTorrozaIoEnable data)
         {
         // The returned value is whatever the parameter's validator hands back, converted to the
         // enum, so an adjusted value reaches the caller. The validator's token, timestamp and
         // result are copied over.
         ValidateResponse<DpiParameterData> response = Parameter.InternalValue.Validate(
                                                         DpiParameterData.Create((uint)data, Parameter.Descriptor));
         return new ValidateResponse<DpiTorrozaIoEnable>((DpiTorrozaIoEnable)response.ResponseData.GetUIntToWrite())
            {
            UserToken = response.UserToken, ReceiveTimeStamp = response.ReceiveTimeStamp, ResultInfo = response.ResultInfo
            };
         }
      }
   }
