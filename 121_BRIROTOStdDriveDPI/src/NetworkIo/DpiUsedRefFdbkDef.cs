/*
 * Decides whether the connected module uses a DPI or an SI reference/feedback definition, by
 * whether the node's port for that module has a Virtual entry, and reads through whichever
 * applies. UpdateForReadDone is the shared post-processing step, called by DpiSiRefFdbkDef after
 * its reads: it replaces one field of the read record with the diagnostic option word, stores the
 * rebuilt record, turns the reference preload/minimum/maximum and the feedback minimum/maximum
 * into internal and scaled values, appends them to the caller's update list and pushes each into
 * its value object's LastRead. Initialize must be called before EventSource is used.
 */
using System;
using System.Collections.Generic;
using EventSourceBase= BRIROTO.DataModel.Module;
using BRIROTO.DataModel;
using ElnoVan;
using BRIROTO.BasicObjects;
using BRIROTO.StdDrive.DPI.BasicParameters;
using BRIROTO.StdDrive.DPI.PeripheralPorts;
using BRIROTO.StdDrive.DPI.Properties;

namespace BRIROTO.StdDrive.DPI.NetworkIo
{
  // ---------- ---------- ---------- ---------- ---------- ----------
  internal class DpiUsedRefFdbkDef: IDpiUsedRefFdbkDef
  {
    /// <summary>
    /// Gives access to the node, the DPI and SI definitions and the Reference and Feedback value
    /// objects.
    /// </summary>
    private DpiNetworkIo m_owner;
    /// <summary>
    /// Set only by Initialize; EventSource returns null until then.
    /// </summary>
    private DpiPeripheralPortClass m_peripheralPorts;

    // ---------- ---------- ---------- ---------- ---------- ----------
    public DpiUsedRefFdbkDef(DpiNetworkIo owner)
    {
      // LastReadData is never null, but its value stays null until a successful UpdateForReadDone.
      m_owner= owner;
      // Null Initialize
      LastReadData= new KindredData<object>(DateTime.MinValue, (object)null);
    }

    // ---------- ---------- ---------- ---------- ---------- ----------
    public void Initialize(IDpiPeripheralPortClass peripheralPorts)
    { m_peripheralPorts= (DpiPeripheralPortClass) peripheralPorts; }

    /// <summary>
    /// Whether a read is possible is decided entirely by the network IO owner.
    /// </summary>
    public CanWorkResult CanRead()
    { return Owner.CanRead(); }

    // ---------- ---------- ---------- ---------- ---------- ----------
    public IDpiNetworkIo Owner
    { get { return m_owner; } }

    // ---------- ---------- ---------- ---------- ---------- ----------
    public void BeginRead(MessagePriority    priority
                        , object             userToken
                        , Response           callback)
    {
      // Queues ReadRefFdbkInfo on the invoker; its result reaches the caller only through the
      // callback.
      ThreadInvoker.BeginInvoke(new Func<MessagePriority
                                       , object
                                       , Response
                                       , ResponseMessage>
                                   (ReadRefFdbkInfo)
                              , priority, userToken, callback);
    }

    // ---------- ---------- ---------- ---------- ---------- ----------
    public ResponseMessage SynchronousRead(MessagePriority priority)
    { return ReadRefFdbkInfo(priority, null, null); }

    /// <summary>
    /// Non-generic view of LastReadData.
    /// </summary>
    public KindredData LastRead
    { get { return LastReadData; } }

    public IEventSource EventSource
    { get { return m_peripheralPorts; } }

    /// <summary>
    /// Holds a ReferenceAndFeedbackInformation or an SIReferenceAndFeedbackInformation, depending
    /// on which branch of UpdateForReadDone last succeeded.
    /// </summary>
    internal KindredData<object> LastReadData
    { get; private set; }

    // ---------- ---------- ---------- ---------- ---------- ----------
    private ResponseMessage ReadRefFdbkInfo(MessagePriority    priority
                                          , object             userToken
                                          , Response           callback)
    {
      // The port lookup is done again by each property, so the type can change between calls if
      // the connected module changes.
      ResponseMessage response= null;
      // Get the Raw Data
      if (IsDpiRefFdbk)
      {
        // The user token is set on the returned response rather than passed into the read.
        response= m_owner.DpiRefFdbkDefinition.SynchronousRead(priority);
        response.UserToken= userToken;
      }
      else if (IsSiRefFdbk)
      {
        // DpiSiRefFdbkDef.SynchronousRead fires its own data-read event and calls
        // UpdateForReadDone before returning here.
        response= m_owner.SiRefFdbkDefinition.SynchronousRead(priority);
        response.UserToken= userToken;
      }
      else
      {
        // With no port for the connected module, no device read happens and a failure response
        // with error text is returned, stamped with the current UTC time.
        response= new ResponseMessage(userToken
                                    , new ResultInfo(new ResultInfoErrorText(Resources.CantReadReferenceAndFeedbackInformation_Header
                                                                           , string.Empty
                                                                           , new string[] { Resources.NoRefFdbk_Cause2 }
                                                                           , null))
                                    , DateTime.UtcNow);
      }
      // Fire the callback
      if (!ReferenceEquals(callback, null))
      { callback(response); }

      return response;
    }

    // ---------- ---------- ---------- ---------- ---------- ----------
    public bool IsSiRefFdbk
    {
      // True only when a port is found and it has a Virtual entry; the portFlag output is ignored.
      get
      {
        bool portFlag;
        DpiPort port= m_owner.Node.GetPort(m_owner.Node.ConnectedModule, out portFlag);
        if (ReferenceEquals(port, null))
        { return false; }
        if (ReferenceEquals(port.Virtual, null))
        { return false; }
        return true;
      }
    }
    /// <summary>
    /// True only when a port is found without a Virtual entry, so this and IsSiRefFdbk are never
    /// both true, and both are false when there is no port.
    /// </summary>
    public bool IsDpiRefFdbk
    {
      get
      {
        bool portFlag;
        DpiPort port= m_owner.Node.GetPort(m_owner.Node.ConnectedModule, out portFlag);
        if (ReferenceEquals(port, null))
        { return false; }
        if (ReferenceEquals(port.Virtual, null))
        { return true; }
        return false;
      }
    }

    // ---------- ---------- ---------- ---------- ---------- ----------
    internal void UpdateForReadDone(ResponseMessage         response
                                  , List<DataChangingDatum> updateList)
    {
      // At most one of these casts succeeds; a response of any other type leaves both null.
      ResponseMessage<KindredData<ReferenceAndFeedbackInformation>>   responseDpi= response as ResponseMessage<KindredData<ReferenceAndFeedbackInformation>>;
      ResponseMessage<KindredData<SIReferenceAndFeedbackInformation>> responseSi = response as ResponseMessage<KindredData<SIReferenceAndFeedbackInformation>>;

      // If I have an SI reference Feedback Definition, but the one read was not, 
      // or if I have a DPI reference Feedback Definition and the one read was not, 
      // the don't do anything. If I have an SI but the one written was not, that's
      // okay because I use it for the Reference Definition, which the SI also contains
      // (that is, don't return if we're saving an SI but didn't just set one. All the
      // other scenarios will cause us to return.)
      if (!ReferenceEquals(responseDpi, null) && !IsDpiRefFdbk)
      { return; }//if
      if (!ReferenceEquals(responseSi, null) && !IsSiRefFdbk)
      { return; }//if
      // A response of neither typed kind adds nothing to the update list.
      if (ReferenceEquals(responseDpi, null) && ReferenceEquals(responseSi, null))
      { return; }//if

      // We only modify the reference normalization paramater if these are used with the Extended Diagnostics as its
      // reference normalization is held as an Option Word.
      EventSourceBase module= Owner.Node.ConnectedModule;
      // Default when the diagnostic item can't be read: an integer zero, so the substituted field
      // becomes zero.
      ResponseMessage<KindredData<DpiParameterData>> responseOptions= new ResponseMessage<KindredData<DpiParameterData>>(new KindredData<DpiParameterData>(new DpiInteger(0))
                                                                                                                        , DateTime.MinValue);
      IDpiDiagnosticClass dataDiagnostic;
      IDpiDiagnosticInstance dataInstanceReference; 
      
      // The checks short-circuit in order, each relying on the one before: a module, its
      // diagnostic class data, the DiagnosticObj support bit in the device's last read support
      // bits, and diagnostic item 3.
      if (module.IsNotNull()
          && module.Data_TryGetValue(out dataDiagnostic)
          && dataDiagnostic.DeviceInfo.SupportBits.LastRead.Value_Data.IsBitSetUInt64(DpiProductSupportOptions.DiagnosticObj)
          && dataDiagnostic.Items.TryGetValue(3, out dataInstanceReference))
      {
        // This synchronous read happens before the main response is checked, so it runs even when
        // that read failed.
        responseOptions= dataInstanceReference.InternalValue.SynchronousRead(MessagePriority.At_Or_Higher);
        // A failed option read falls back to the same zero default.
        if (!responseOptions.ResultInfo.IsSuccess)
        { responseOptions= new ResponseMessage<KindredData<DpiParameterData>>(new KindredData<DpiParameterData>(new DpiInteger(0))
                                                                            , DateTime.MinValue); }
      }

      // The raw datum is added even on failure, so listeners still see the error result; this
      // object is its source.
      updateList.Add(new DataChangingDatum(responseDpi?.ResponseData ?? (KindredData) responseSi?.ResponseData, this, response.ResultInfo));

      // On failure LastReadData and all the value objects keep their previous values.
      if (!response.ResultInfo.IsSuccess)
      { return; }//if

      if (!ReferenceEquals(responseDpi, null))
      {
        // Only the second constructor argument is replaced, by the option word's unsigned value;
        // every other field is copied from the read record.
        ReferenceAndFeedbackInformation lastRead = responseDpi.ResponseData.Value_Data;
        lastRead= new ReferenceAndFeedbackInformation(lastRead.ReferenceDescriptor
                                                    , responseOptions.ResponseData.Value_Data.GetUIntToWrite()
                                                    , lastRead.ReferenceMaximumValue
                                                    , lastRead.ReferenceMinimumValue
                                                    , lastRead.ReferenceMultiplier
                                                    , lastRead.ReferenceDivisor
                                                    , lastRead.ReferenceBase
                                                    , lastRead.ReferenceOffset
                                                    , lastRead.ReferenceUnits
                                                    , lastRead.FeedbackDescriptor
                                                    , lastRead.FeedbackMaximumValue
                                                    , lastRead.FeedbackMinimumValue
                                                    , lastRead.FeedbackMultiplier
                                                    , lastRead.FeedbackDivisor
                                                    , lastRead.FeedbackBase
                                                    , lastRead.FeedbackOffset
                                                    , lastRead.FeedbackUnits);
        // The stored record is the rebuilt one, stamped with the response's receive time.
        LastReadData= new KindredData<object>(response.ReceiveTimeStamp, lastRead);

        // The units string is used both as the value and as its display text.
        KindredData<string> valueReferenceUnits= new KindredData<string>(response.ReceiveTimeStamp
                                                                        , lastRead.ReferenceUnits
                                                                        , lastRead.ReferenceUnits);
        // GetReferenceValues runs once each for the preload, minimum and maximum values, giving an
        // unscaled and a scaled value for each, and is passed the rebuilt record.
        KindredData<DpiParameterData> unscaled_r, scaled_r, unscaled_rmin, scaled_rmin, unscaled_rmax, scaled_rmax;
        ((DpiReference) m_owner.Reference).GetReferenceValues(lastRead.ReferencePreloadValue, response.ReceiveTimeStamp, lastRead
                                           , out unscaled_r, out scaled_r);
        ((DpiReference) m_owner.Reference).GetReferenceValues(lastRead.ReferenceMinimumValue, response.ReceiveTimeStamp, lastRead
                                           , out unscaled_rmin, out scaled_rmin);
        ((DpiReference) m_owner.Reference).GetReferenceValues(lastRead.ReferenceMaximumValue, response.ReceiveTimeStamp, lastRead
                                           , out unscaled_rmax, out scaled_rmax);

        // Feedback units follow the same pattern as the reference units.
        KindredData<string> valueFeedbackUnits= new KindredData<string>(response.ReceiveTimeStamp
                                                                      , lastRead.FeedbackUnits
                                                                      , lastRead.FeedbackUnits);
        // Feedback has only minimum and maximum values; there is no feedback preload.
        KindredData<DpiParameterData> unscaled_minf, scaled_minf, unscaled_maxf, scaled_maxf;
        ((DpiFeedback) m_owner.Feedback).GetFeedbackValues(lastRead.FeedbackMinimumValue, response.ReceiveTimeStamp, lastRead
                                           , out unscaled_minf, out scaled_minf);
        ((DpiFeedback) m_owner.Feedback).GetFeedbackValues(lastRead.FeedbackMaximumValue, response.ReceiveTimeStamp, lastRead
                                           , out unscaled_maxf, out scaled_maxf);

        // Every derived datum carries the main response's result info.
        ResultInfo rInfo= response.ResultInfo;
        // Each datum names its target value object as the source, in the order units, preload,
        // minimum, maximum for the reference, then units, minimum, maximum for the feedback.
        updateList.Add(new DataChangingDatum(valueReferenceUnits      , m_owner.Reference.Units           , rInfo));
        updateList.Add(new DataChangingDatum(unscaled_r               , m_owner.Reference.PreloadInternalData  , rInfo));
        updateList.Add(new DataChangingDatum(scaled_r                 , m_owner.Reference.PreloadScaledData  , rInfo));
        updateList.Add(new DataChangingDatum(unscaled_rmin            , m_owner.Reference.MinimumInternalData  , rInfo));
        updateList.Add(new DataChangingDatum(scaled_rmin              , m_owner.Reference.MinimumScaledData  , rInfo));
        updateList.Add(new DataChangingDatum(unscaled_rmax            , m_owner.Reference.MaximumInternalData  , rInfo));
        updateList.Add(new DataChangingDatum(scaled_rmax              , m_owner.Reference.MaximumScaledData  , rInfo));
        updateList.Add(new DataChangingDatum(valueFeedbackUnits       , m_owner.Feedback.Units            , rInfo));
        updateList.Add(new DataChangingDatum(unscaled_minf            , m_owner.Feedback.MinimumInternalData   , rInfo));
        updateList.Add(new DataChangingDatum(scaled_minf              , m_owner.Feedback.MinimumScaledData   , rInfo));
        updateList.Add(new DataChangingDatum(unscaled_maxf            , m_owner.Feedback.MaximumInternalData   , rInfo));
        updateList.Add(new DataChangingDatum(scaled_maxf              , m_owner.Feedback.MaximumScaledData   , rInfo));
        // Also, update the value's last read
        ((DpiReferenceUnits) m_owner.Reference.Units).SetLastRead(valueReferenceUnits);
        ((DpiRefNumericInfo) m_owner.Reference.PreloadInternalData).SetLastRead(unscaled_r);
        ((DpiRefNumericInfo) m_owner.Reference.PreloadScaledData).SetLastRead(scaled_r);
        ((DpiRefNumericInfo) m_owner.Reference.MinimumInternalData).SetLastRead(unscaled_rmin);
        ((DpiRefNumericInfo) m_owner.Reference.MinimumScaledData).SetLastRead(scaled_rmin);
        ((DpiRefNumericInfo) m_owner.Reference.MaximumInternalData).SetLastRead(unscaled_rmax);
        ((DpiRefNumericInfo) m_owner.Reference.MaximumScaledData).SetLastRead(scaled_rmax);
        ((DpiFeedbackUnits) m_owner.Feedback.Units).SetLastRead(valueFeedbackUnits);
        ((DpiFeedbackValue) m_owner.Feedback.MinimumInternalData).SetLastRead(unscaled_minf);
        ((DpiFeedbackValue) m_owner.Feedback.MinimumScaledData).SetLastRead(scaled_minf);
        ((DpiFeedbackValue) m_owner.Feedback.MaximumInternalData).SetLastRead(unscaled_maxf);
        ((DpiFeedbackValue) m_owner.Feedback.MaximumScaledData).SetLastRead(scaled_maxf);
      }
      else
      {
        // responseSi is non-null here, because responseDpi is null and the case where both were
        // null returned earlier.
        SIReferenceAndFeedbackInformation lastRead = responseSi.ResponseData.Value_Data;
        // The fifth argument comes from the option word's unsigned value converted with
        // BitConvert.ToSingle; all other fields are copied from the read record.
        lastRead= new SIReferenceAndFeedbackInformation(lastRead.ReferenceSignificantDigits
                                                      , lastRead.ReferenceMaxDecimals
                                                      , lastRead.FeedbackSignificantDigits
                                                      , lastRead.FeedbackMaxDecimals
                                                      , BitConvert.ToSingle(responseOptions.ResponseData.Value_Data.GetUIntToWrite())
                                                      , lastRead.ReferenceMaximumValue
                                                      , lastRead.ReferenceMinimumValue
                                                      , lastRead.FeedbackMaximumValue
                                                      , lastRead.FeedbackMinimumValue
                                                      , lastRead.ReferenceUnits
                                                      , lastRead.FeedbackUnits);
        // As in the DPI branch, the rebuilt SI record becomes LastReadData with the response's
        // receive time.
        LastReadData= new KindredData<object>(response.ReceiveTimeStamp, lastRead);

        // Reference units are stored with the same string as value and display text.
        KindredData<string> valueReferenceUnits= new KindredData<string>(response.ReceiveTimeStamp
                                                                        , lastRead.ReferenceUnits
                                                                        , lastRead.ReferenceUnits);
        // The same preload, minimum and maximum conversions as the DPI branch, here given the SI
        // record.
        KindredData<DpiParameterData> unscaled_r, scaled_r, unscaled_rmin, scaled_rmin, unscaled_rmax, scaled_rmax;
        ((DpiReference) m_owner.Reference).GetReferenceValues(lastRead.ReferencePreloadValue, response.ReceiveTimeStamp, lastRead
                                           , out unscaled_r, out scaled_r);
        ((DpiReference) m_owner.Reference).GetReferenceValues(lastRead.ReferenceMinimumValue, response.ReceiveTimeStamp, lastRead
                                           , out unscaled_rmin, out scaled_rmin);
        ((DpiReference) m_owner.Reference).GetReferenceValues(lastRead.ReferenceMaximumValue, response.ReceiveTimeStamp, lastRead
                                           , out unscaled_rmax, out scaled_rmax);

        // Feedback units are stored with the same string as value and display text.
        KindredData<string> valueFeedbackUnits= new KindredData<string>(response.ReceiveTimeStamp
                                                                      , lastRead.FeedbackUnits
                                                                      , lastRead.FeedbackUnits);
        // Only feedback minimum and maximum are converted, as in the DPI branch.
        KindredData<DpiParameterData> unscaled_minf, scaled_minf, unscaled_maxf, scaled_maxf;
        ((DpiFeedback) m_owner.Feedback).GetFeedbackValues(lastRead.FeedbackMinimumValue, response.ReceiveTimeStamp, lastRead
                                           , out unscaled_minf, out scaled_minf);
        ((DpiFeedback) m_owner.Feedback).GetFeedbackValues(lastRead.FeedbackMaximumValue, response.ReceiveTimeStamp, lastRead
                                           , out unscaled_maxf, out scaled_maxf);

        // The SI branch adds the same twelve derived entries in the same order as the DPI branch
        // and then sets the same LastRead values, so list consumers see one layout for either
        // type.
        ResultInfo rInfo= response.ResultInfo;
        updateList.Add(new DataChangingDatum(valueReferenceUnits      , m_owner.Reference.Units           , rInfo));
        updateList.Add(new DataChangingDatum(unscaled_r               , m_owner.Reference.PreloadInternalData  , rInfo));
        updateList.Add(new DataChangingDatum(scaled_r                 , m_owner.Reference.PreloadScaledData  , rInfo));
        updateList.Add(new DataChangingDatum(unscaled_rmin            , m_owner.Reference.MinimumInternalData  , rInfo));
        updateList.Add(new DataChangingDatum(scaled_rmin              , m_owner.Reference.MinimumScaledData  , rInfo));
        updateList.Add(new DataChangingDatum(unscaled_rmax            , m_owner.Reference.MaximumInternalData  , rInfo));
        updateList.Add(new DataChangingDatum(scaled_rmax              , m_owner.Reference.MaximumScaledData  , rInfo));
        updateList.Add(new DataChangingDatum(valueFeedbackUnits       , m_owner.Feedback.Units            , rInfo));
        updateList.Add(new DataChangingDatum(unscaled_minf            , m_owner.Feedback.MinimumInternalData   , rInfo));
        updateList.Add(new DataChangingDatum(scaled_minf              , m_owner.Feedback.MinimumScaledData   , rInfo));
        updateList.Add(new DataChangingDatum(unscaled_maxf            , m_owner.Feedback.MaximumInternalData   , rInfo));
        updateList.Add(new DataChangingDatum(scaled_maxf              , m_owner.Feedback.MaximumScaledData   , rInfo));
        // Also, update the value's last read
        ((DpiReferenceUnits) m_owner.Reference.Units).SetLastRead(valueReferenceUnits);
        ((DpiRefNumericInfo) m_owner.Reference.PreloadInternalData).SetLastRead(unscaled_r);
        ((DpiRefNumericInfo) m_owner.Reference.PreloadScaledData).SetLastRead(scaled_r);
        ((DpiRefNumericInfo) m_owner.Reference.MinimumInternalData).SetLastRead(unscaled_rmin);
        ((DpiRefNumericInfo) m_owner.Reference.MinimumScaledData).SetLastRead(scaled_rmin);
        ((DpiRefNumericInfo) m_owner.Reference.MaximumInternalData).SetLastRead(unscaled_rmax);
        ((DpiRefNumericInfo) m_owner.Reference.MaximumScaledData).SetLastRead(scaled_rmax);
        ((DpiFeedbackUnits) m_owner.Feedback.Units).SetLastRead(valueFeedbackUnits);
        ((DpiFeedbackValue) m_owner.Feedback.MinimumInternalData).SetLastRead(unscaled_minf);
        ((DpiFeedbackValue) m_owner.Feedback.MinimumScaledData).SetLastRead(scaled_minf);
        ((DpiFeedbackValue) m_owner.Feedback.MaximumInternalData).SetLastRead(unscaled_maxf);
        ((DpiFeedbackValue) m_owner.Feedback.MaximumScaledData).SetLastRead(scaled_maxf);      
      }
    }
  } // class DpiUsedRefFdbkDef
}
