using System;
using System.Collections.Generic;

using ElnoVan;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.Comm;
using BRIROTO.DataModel.UseComm;
using BRIROTO.DataModel.UseFile;
using BRIROTO.DataModel.AddIns;
using BRIROTO.StdDrive.DSI.Properties;
using BRIROTO.StdDrive.DPI;
using BRIROTO.Cip.Basic;

namespace BRIROTO.StdDrive.DSI
{
  /// <summary>
  /// This is the DSI implementation of <see cref="IUploadPort"/>.
  /// </summary>
  internal class DsiUploadPort : IDsiUploadPort
  {
    #region Local types
    private class UploadData
    {
      /// <summary>Data received from the drive for current operation.</summary>
      public LongTaskData TaskData { get; set; }
      /// <summary>Callback after the data is loaded.</summary>
      public Response Callback { get; set; }
      /// <summary>If the data received should be pushed to the base settings cache.</summary>
      public bool PushToBaseCache { get; set; }
      /// <summary>Sections to upload.</summary>
      public DsiUploadDataOptions Options { get; set; }
    }
    #endregion

    #region Construction

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="owner"></param>
    public DsiUploadPort(DsiDeviceInfo owner)
    {
      m_owner = owner;
      m_lastRead = new KindredData(DateTime.MinValue);
    }

    #endregion

    #region IUploadPort implementation

    /// <summary>
    /// See <see cref="IDsiUploadPort.Owner"/>
    /// </summary>
    public IDsiDeviceInfo Owner { get { return m_owner; } }

    /// <summary>
    /// See <see cref="IDsiUploadPort.BeginRead"/>
    /// </summary>
    public void BeginRead(LongTaskData taskData, Response callback, DsiUploadDataOptions options, bool pushToBaseCache)
    {
      CanWorkResult canWorkResult = TestRead(taskData.UserToken, callback);

      if (canWorkResult.IsSuccess)
      {
        var uploadData = new UploadData
          {
            TaskData = taskData,
            Callback = callback,
            PushToBaseCache = pushToBaseCache,
            Options = options,
          };
        ThreadInvoker.BeginInvoke(PerformUpload, uploadData);
      }
    }

    /// <summary>
    /// See <see cref="IUploadPort.SynchronousRead"/>
    /// </summary>
    public ResponseMessage SynchronousRead(LongTaskData taskData, DsiUploadDataOptions options, bool pushToBaseCache)
    {
      CanWorkResult canWorkResult = TestRead(null, null);

      if (canWorkResult.IsSuccess)
      {
        var uploadData = new UploadData
          {
            TaskData = taskData,
            Callback = null,
            PushToBaseCache = pushToBaseCache,
            Options = options,
          };
        return PerformUpload(uploadData);
      }
      else
        return new ResponseMessage(null, canWorkResult, DateTime.UtcNow);
    }

    /// <summary>
    /// See <see cref="IUploadPort.BeginRead"/>
    /// </summary>
    /// <param name="priority"></param>
    /// <param name="userToken"></param>
    /// <param name="callback"></param>
    public void BeginRead(MessagePriority priority,
                            object userToken,
                            Response callback)
    {
      BeginRead(new LongTaskData(userToken), callback, DsiUploadDataOptions.ConfigData, false);
    }

    /// <summary>
    /// See <see cref="IUploadPort.SynchronousRead"/>
    /// </summary>
    /// <param name="priority"></param>
    /// <returns><see cref="ResponseMessage"/></returns>
    public ResponseMessage SynchronousRead(MessagePriority priority)
    {
      return SynchronousRead(LongTaskData.GetDefault(), DsiUploadDataOptions.ConfigData, false);
    }

    /// <summary>
    /// See <see cref="IReadableValue.LastRead"/>
    /// </summary>
    public KindredData LastRead
    {
      get { return m_lastRead; }
      set
      {
        lock (this)
          m_lastRead = value;
      }
    }

    /// <summary>
    /// See <see cref="IReadableValue.EventSource"/>
    /// </summary>
    public IEventSource EventSource { get { return m_owner; } }

    /// <summary>
    /// See <see cref="IReadableValue.Connection"/>
    /// </summary>
    public IConnection Connection { get { return EventSource.Connection; } }
    
    #endregion

    #region Methods

    /// <summary>
    /// Read (Response callback) all needed data from teh drive and hand back.
    /// </summary>
    /// <param name="uploadData"></param>
    /// <returns><see cref="ResponseMessage"/></returns>
    private ResponseMessage PerformUpload(UploadData uploadData)
    {
      // The checksum is read before the modules are uploaded, so the device can be checked for
      // changes once the upload ends.
      ResultInfo finalResults = ResultInfo.GetSuccessResult();
      var loadDurations = new System.Collections.Generic.List<uint>();
      List<IDsiConfigModuleData> daughterBoardModules;
      m_owner.Owner.Data_GetAllOfInterface<IDsiConfigModuleData>(out daughterBoardModules);

      DsiUploadDataOptions options = uploadData.Options;

      // Either flag, or both, can be set. Each module's progress weight is the sum of the ratios
      // for the sections that are selected.
      bool configData = EnumHelper.IsBitSetUInt32(options, DsiUploadDataOptions.ConfigData);
      bool nonConfigData = EnumHelper.IsBitSetUInt32(options, DsiUploadDataOptions.NonConfigData);

      uint? crc = null;
      // The result of this first checksum read is overwritten by the module loop. A failure here
      // does not stop the upload.
      finalResults = UploadCrc(uploadData, out crc);

      //Build weighted array of load times.
      foreach (var component in daughterBoardModules)
      {
        uint weightedLoadTime = 0;

        if (configData)
          weightedLoadTime += component.ConfigLoadRatio;
        if (nonConfigData)
          weightedLoadTime += component.NonConfigLoadRatio;

        // If neither flag is set, every weight is zero.
        loadDurations.Add(weightedLoadTime);
      }

      //Starting upload.
      uploadData.TaskData.ProgressTask.UpdateCompletion(
        String.Format(Resources.UploadPortX,
          Owner.Port,
          Owner.DeviceDescription));
      var subTasks = uploadData.TaskData.ProgressTask.CreateSubTasks(loadDurations);

      int i = 0;
      foreach (var component in daughterBoardModules)
      {
        //Check for cancel on read each.
        if (uploadData.TaskData.ProgressTask.Cancel)
        {
          finalResults = ResultInfo.GetCanceledResult();
          break;
        }

        //Uploading Time.
        finalResults = component.UploadConfigData(new LongTaskData(subTasks[i], uploadData.TaskData), uploadData.Options).ResultInfo;
        i++;
        if (!finalResults.IsSuccess)
          break;
      }

      // LastRead moves forward only when all modules uploaded successfully.
      var timeStamp = new KindredData(DateTime.UtcNow, string.Empty);
      if (finalResults.IsSuccess)
        LastRead = timeStamp;

      var response = new ResponseMessage<KindredData>(uploadData.TaskData.UserToken,
        finalResults, timeStamp, timeStamp.UtcTimeStamp);

      //Do a check with no progreses aftet upload.
      uint? crcAfter = null;
      // This checksum read's result goes to the data-read event only when the modules uploaded
      // successfully, and never to the response, which was built with the module result.
      ResultInfo crcResults = UploadCrc(uploadData, out crcAfter);
      if (finalResults.IsSuccess)
        finalResults = crcResults;
      // If the checksum before or after the upload differs, the configuration changed during the
      // read. The stored checksum is then marked invalid. A missing first checksum skips this
      // check.
      if (crc != null && crc != crcAfter)
      {
        m_owner.NVSCRC.SetInvalidChecksum();
      }

      //Upload to base setting cache if all went well.
      if (uploadData.PushToBaseCache && response.ResultInfo.IsSuccess && m_owner.BaseCache != null)
        m_owner.PushConfigDataToBaseCache(LoadConfigOptions.FirstLoad | LoadConfigOptions.ForceOverwriteLoad | LoadConfigOptions.ForceOverwriteChanged);

            m_owner.FireDataRead(new DataChangingInfo(
        new DataChangingDatum(timeStamp, this, finalResults)));

      //Call back the user.
      if (uploadData.Callback != null)
        uploadData.Callback(response);

      return response;
    }

    /// <summary>
    /// Perform a quick nvs crc read to check that everything went ok after an upload.
    /// </summary>
    /// <param name="uploadData">interfaces to begin tasks with</param>
    /// <param name="checksum">created checksum retured</param>
    /// <returns>result of the readback</returns>
    private ResultInfo UploadCrc(UploadData uploadData, out uint? checksum)
    {
      checksum = null;

      if (m_owner.NVSCRC.IsSupported)
      {
        var responseMessage = uploadData.TaskData.TryTask(()=>
        {
          return m_owner.NVSCRC.SynchronousRead(MessagePriority.Low);
        });
        // A checksum is returned only if the read succeeded and produced typed data. Otherwise it
        // stays null, which turns off the change check.
        if (responseMessage.ResultInfo.IsSuccess &&
          responseMessage is ResponseMessage<KindredData<uint>> &&
          responseMessage.ResponseData.IsNotNull())
        {
          checksum = responseMessage.ResponseData.Value_Data;
        }
        if (uploadData.TaskData.ProgressTask.Cancel)
          return ResultInfo.GetCanceledResult();
      }
      // Any failure other than a cancel is ignored here and reported as success.
      return ResultInfo.GetSuccessResult();
    }

    #endregion

    #region Internal methods

    /// <summary>
    /// See <see cref="IReadableValue.CanRead"/>
    /// </summary>
    /// <returns><see cref="ResultInfo"/></returns>
    private CanWorkResult TestRead(object userToken,
                                            Response callback)
    {
      // A refused read still raises a data-read event with no data, so listeners learn about the
      // failure.
      CanWorkResult result = CanRead();
      if (!result.IsSuccess)
      {
                m_owner.FireDataRead(new DataChangingInfo(
          new DataChangingDatum(null, this, result)));

        if (callback != null)
          ThreadInvoker.BeginInvoke(callback,
          new ResponseMessage(userToken, result, DateTime.UtcNow));
      }

      return result;
    }

    /// <summary>
    /// See <see cref="IReadableValue.CanRead"/>
    /// </summary>
    /// <returns><see cref="ResultInfo"/></returns>
    public CanWorkResult CanRead()
    {
      // A device whose configuration is offline only is refused with the offline upload error.
      var result = m_owner.CanRead();
      //Uploads cannot progress to offline status, so it is overriden here.
      if (result.CanWork == CanWork.OfflineOnly)
        return new CanWorkResult(CommonStrings.OfflineUploadError());
      else
        return result;
    }

    #endregion

    #region Data members

    /// <summary>
    ///  See <see cref="IReadableValue.LastRead"/>
    /// </summary>
    private KindredData m_lastRead;

    /// <summary>The DeviceInfo that owns this port.</summary>
    private DsiDeviceInfo m_owner;

    #endregion
  }

  /// <summary>
  /// The DSI protocol program checksum.
  /// </summary>
  internal class DsiProgramChecksum : BasicReadableValue<UInt16>, IDsiProgramChecksum
  {
    #region Construction

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="owner">see <see cref="Owner"/></param>
    public DsiProgramChecksum(DsiDeviceInfo owner)
      : base(owner)
    {
      m_owner = owner;
    }

    /// <summary>
    /// See <see cref="IDsiProgramChecksum.Owner"/>
    /// </summary>
    public IDsiDeviceInfo Owner { get { return m_owner; } }

    #endregion

    #region BasicReadableValue implementation

    /// <summary>
    /// See <see cref="BasicReadableValue.AsyncRead"/>
    /// </summary>
    /// <param name="priority"></param>
    /// <param name="userToken"></param>
    /// <param name="callback"></param>
    protected override void AsyncRead(MessagePriority priority,
      object userToken,
      Response<KindredData<UInt16>> callback)
    {
      m_owner.DevInfoTranslator.ReadProgramChecksum(m_owner.Port,
        new ValuePair<object, Response<KindredData<UInt16>>>(userToken, callback),
        priority,
        this.ReadCallback);
    }

    /// <summary>
    /// Read callback to handle ushorts as the checksums.
    /// </summary>
    /// <param name="response"></param>
    private void ReadCallback(ResponseMessage<UInt16> response)
    {
      // The token was packed as a pair in AsyncRead. The original token is restored before the
      // result goes back to the base class.
      ValuePair<object,Response<KindredData<UInt16>>> vp = (ValuePair<object,Response<KindredData<UInt16>>>)response.UserToken;
      ResponseMessage<KindredData<UInt16>> newResponse = new ResponseMessage<KindredData<UInt16>>(response);
      newResponse.UserToken = vp.Value1;

      if (response.ResultInfo.IsSuccess)
      {
        // The checksum is stored as both the raw value and its decimal text.
        newResponse.ResponseData = new KindredData<UInt16>(
          response.ReceiveTimeStamp,
          response.ResponseData,
          response.ResponseData.ToString(),
          response.ResponseData);
      }
      base.ReadHandled(newResponse, vp.Value2);
    }

    /// <summary>
    /// See <see cref="BasicReadableValue.GetFullData"/>
    /// </summary>
    /// <param name="data"></param>
    /// <param name="timeStamp"></param>
    /// <returns><see cref="KindredData"/></returns>
    protected override KindredData<UInt16> GetFullData(UInt16 data,
      DateTime timeStamp)
    {
      return new KindredData<UInt16>(timeStamp, data, data.ToString(), data);
    }

    /// <summary>
    /// See <see cref="IGraphableInteger.GetPrintedValue"/>
    /// </summary>
    public string GetPrintedValue(decimal value)
    {
      return value.ToString();
    }

    /// <summary>
    /// See <see cref="IReadableValue.DataUsage"/>
    /// </summary>
    public DataUsage DataUsage { get { return DataUsage.Status; } }

    /// <summary>
    /// See <see cref="ITrendable.ReadSource"/>
    /// </summary>
    public IReadableValue ReadSource { get { return this; } }

    #endregion

    #region Data members

    private DsiDeviceInfo m_owner;

    #endregion
  }
  /// <summary>
  /// The configuration blob crc
  /// </summary>
  internal class DsiNVSCRC : BasicReadableValue<UInt32>, IDsiNVSCRC
  {
    #region Construction

    /// <summary>
    /// Constructor.
    /// </summary>
    /// <param name="owner">see <see cref="Owner"/></param>
    public DsiNVSCRC(DsiDeviceInfo owner)
      : base(owner)
    {
      m_owner = owner;
      // The checksum stays invalid until the first LastRead is assigned.
      IsValid = false;
    }

    /// <summary>
    /// See <see cref="IDsiNVSCRC.IsSupported"/>
    /// </summary>
    public bool IsSupported
    {
      get
      {
        // Both support bits have to be set. The extended bits are only checked when the basic
        // support bit announces them.
        return
          EnumHelper.IsBitSetUInt16(m_owner.SupportBits.LastRead.Value_Data, DsiSupportBits.ExtendedSupportBits) &&
          EnumHelper.IsBitSetUInt16(m_owner.ExtendedSupportBits.LastRead.Value_Data, DsiExtendedSupportBits.ConfigurationCRC);
      }
    }

    /// <summary>
    /// See <see cref="IDsiNVSCRC.Owner"/>
    /// </summary>
    public IDsiDeviceInfo Owner { get { return m_owner; } }
    /// <summary>
    /// See <see cref="IDsiNVSCRC.IsValid"/>
    /// </summary>
    public bool IsValid { get; private set; }
    #endregion

    #region BasicReadableValue implementation

    /// <summary>
    /// See <see cref="BasicReadableValue.AsyncRead"/>
    /// </summary>
    /// <param name="priority"></param>
    /// <param name="userToken"></param>
    /// <param name="callback"></param>
    protected override void AsyncRead(MessagePriority priority,
      object userToken,
      Response<KindredData<UInt32>> callback)
    {
      m_owner.DevInfoTranslator.ReadNVSCRC(m_owner.Port,
        new ValuePair<object, Response<KindredData<UInt32>>>(userToken, callback),
        priority,
        this.ReadCallback);
    }

    /// <summary>
    /// Read callback to handle uints as the checksums.
    /// </summary>
    /// <param name="response"></param>
    private void ReadCallback(ResponseMessage<UInt32> response)
    {
      // The token was packed as a pair in AsyncRead. The original token is restored before the
      // result goes back to the base class.
      ValuePair<object, Response<KindredData<UInt32>>> vp = (ValuePair<object, Response<KindredData<UInt32>>>)response.UserToken;
      ResponseMessage<KindredData<UInt32>> newResponse = new ResponseMessage<KindredData<UInt32>>(response);
      newResponse.UserToken = vp.Value1;

      if (response.ResultInfo.IsSuccess)
      {
        newResponse.ResponseData = new KindredData<UInt32>(
          response.ReceiveTimeStamp,
          response.ResponseData,
          response.ResponseData.ToString(),
          response.ResponseData);
      }
      base.ReadHandled(newResponse, vp.Value2);
    }

    /// <summary>
    /// See <see cref="BasicReadableValue.LastRead"/>
    /// </summary>
    public override KindredData<UInt32> LastRead
    {
      get
      {
        return base.LastRead;
      }
      set
      {
        // The old value and validity are captured before the lock so that a change can be detected
        // afterwards.
        var oldWrite = base.LastRead;
        var prevValid = IsValid;
        lock (this)
        {
          base.LastRead = value;
          //Check that driver supports checksum.
          if (m_owner.DevInfoTranslator.IsNotNull() && !m_owner.DevInfoTranslator.SupportsChecksum)
          {
            // If the translator has no checksum support, the checksum is marked invalid and so is
            // the ADC config signature.
            IsValid = false;
            (m_owner.AdcConfigSignature as DsiAdcConfigSignatureValue).SetInvalidSignature();
          }
          else
            IsValid = true;
        }

        if (IsSupported)
        {
          // The node is marked dirty only when the checksum value or its validity actually
          // changed, and only on devices that support the checksum.
          if (oldWrite.Value_Data != (uint)value || IsValid!=prevValid)
            Owner.Node.IsDirty = true;
        }
      }
    }

    /// <summary>
    /// See <see cref="BasicReadableValue.GetFullData"/>
    /// </summary>
    /// <param name="data"></param>
    /// <param name="timeStamp"></param>
    /// <returns><see cref="KindredData"/></returns>
    protected override KindredData<UInt32> GetFullData(UInt32 data,
      DateTime timeStamp)
    {
      return new KindredData<UInt32>(timeStamp, data, data.ToString(), data);
    }

    /// <summary>
    /// See <see cref="IGraphableInteger.GetPrintedValue"/>
    /// </summary>
    public string GetPrintedValue(decimal value)
    {
      return value.ToString();
    }

    /// <summary>
    /// See <see cref="IReadableValue.DataUsage"/>
    /// </summary>
    public DataUsage DataUsage { get { return DataUsage.Status; } }

    /// <summary>
    /// See <see cref="ITrendable.ReadSource"/>
    /// </summary>
    public IReadableValue ReadSource { get { return this; } }

    /// <summary>
    /// sets the time stamp and value.
    /// this is usefull for syncing nvscrc values
    /// </summary>
    public void SetLastRead(uint crc, DateTime timestamp, bool isValid)
    {
      KindredData<UInt32> KD = GetFullData(crc, timestamp);
      // The LastRead setter always resets IsValid from translator support, so the caller's invalid
      // flag has to be applied after it.
      LastRead = KD;
      if (!isValid)
        IsValid=false;

            m_owner.FireDataRead(new DataChangingDatum(KD, this,ResultInfo.GetSuccessResult()));
    }

    /// <summary>
    /// Set value to invalid after its been read
    /// </summary>
    public void SetInvalidChecksum()
    {
    // The checksum can only be invalidated once InitDone is set. Before that, calls have no
    // effect.
    lock (this)
     { if (InitDone)
        IsValid=false;
      }
    }
    #endregion

    #region Data members

    private DsiDeviceInfo m_owner;

    internal bool InitDone;

    #endregion
  }

}
