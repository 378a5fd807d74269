/*
 * Reads the SI reference and feedback information from the peripheral ports and spreads the result
 * to dependent values. Initialize must be called with the peripheral port class before any read or
 * EventSource use, since both rely on m_peripheralPorts. Both the synchronous and the asynchronous
 * paths go through ReadRefFdbkInfo: it reads synchronously, caches a successful result, lets the
 * owner's DpiUsedRefFdbkDef add derived reference and feedback values to the same update list,
 * fires one data-read event with the whole list, and then calls any callback. BeginRead runs that
 * same path through ThreadInvoker.
 */
using System;
using System.Collections.Generic;
using EventSourceBase= BRIROTO.DataModel.Module;
using BRIROTO.DataModel;
using ElnoVan;
using BRIROTO.BasicObjects;
using BRIROTO.StdDrive.DPI.PeripheralPorts;
using BRIROTO.StdDrive.DPI.Properties;

namespace BRIROTO.StdDrive.DPI.NetworkIo
{
  // ---------- ---------- ---------- ---------- ---------- ----------
  internal class DpiSiRefFdbkDef: IDpiSiRefFdbkDef
  {
    // ---------- ---------- ---------- ---------- ---------- ----------
    public DpiSiRefFdbkDef(DpiNetworkIo owner)
    {
      // The zero placeholder stamped DateTime.MinValue keeps LastRead non-null before the first
      // read.
      m_owner= owner;
      // Null Initialize
      LastRead= new KindredData<SIReferenceAndFeedbackInformation>(DateTime.MinValue
                                                                 , new SIReferenceAndFeedbackInformation(0, 0, 0, 0
                                                                                                       , 0.0F
                                                                                                       , 0.0F, 0.0F
                                                                                                       , 0.0F, 0.0F
                                                                                                       , string.Empty, string.Empty));
    }
    private DpiNetworkIo m_owner;
    /// <summary>
    /// Set only by Initialize; null until then.
    /// </summary>
    private DpiPeripheralPortClass m_peripheralPorts;

    public IDpiNetworkIo Owner
    { get { return m_owner; } }

    // ---------- ---------- ---------- ---------- ---------- ----------
    public void Initialize(IDpiPeripheralPortClass peripheralPorts)
    { m_peripheralPorts= (DpiPeripheralPortClass) peripheralPorts; }

    // ---------- ---------- ---------- ---------- ---------- ----------
    public IEventSource EventSource
    { get { return m_peripheralPorts; } }
    /// <summary>
    /// Whether a read is possible is decided entirely by the network IO owner.
    /// </summary>
    public CanWorkResult CanRead()
    { return Owner.CanRead(); }

    // ---------- ---------- ---------- ---------- ---------- ----------
    private ResponseMessage<KindredData<SIReferenceAndFeedbackInformation>> ReadRefFdbkInfo(MessagePriority    priority
                                                                                          , object           userToken
                                                                                          , Response<KindredData<SIReferenceAndFeedbackInformation>> callback)
    {
      // Runs on the calling thread; when started from BeginRead this is the invoker's thread.
      ResponseMessage<KindredData<SIReferenceAndFeedbackInformation>> returnValue
        = m_peripheralPorts.SIReferenceAndFeedbackInfo.SynchronousRead(priority);
      // Only a successful read replaces LastRead; a failed one keeps the previous value but still
      // goes into the update list and the event.
      if (returnValue.ResultInfo.IsSuccess)
      { LastRead= returnValue.ResponseData; }

      List<DataChangingDatum> updateList
        = new List<DataChangingDatum>();
      // The raw datum, with this object as its source, is added before UpdateForReadDone appends
      // the derived entries.
      updateList.Add(new DataChangingDatum(returnValue.ResponseData, this, returnValue.ResultInfo));

      ((DpiUsedRefFdbkDef) m_owner.RefFdbkDefinition).UpdateForReadDone(returnValue
                                                                      , updateList);
      // Fired after UpdateForReadDone so listeners get the raw and derived values in one
      // notification.
      m_peripheralPorts.FireDataRead(new DataChangingInfo(updateList));

      if (!ReferenceEquals(callback, null))
      {
        // The user token is attached only when there is a callback; the synchronous entry points
        // pass null for both.
        returnValue.UserToken= userToken;
        // The callback runs after the event, on the same thread as the read.
        callback(returnValue);
      }
      return returnValue;
    }

    public void BeginRead(MessagePriority priority
                        , object userToken
                        , Response<KindredData<SIReferenceAndFeedbackInformation>> callback)
    {
      // The return value of ReadRefFdbkInfo is discarded here; the result reaches the caller only
      // through the callback.
      ThreadInvoker.BeginInvoke(new Func<MessagePriority
                                       , object
                                       , Response<KindredData<SIReferenceAndFeedbackInformation>>
                                       , ResponseMessage<KindredData<SIReferenceAndFeedbackInformation>>>
                                     (ReadRefFdbkInfo)
                              , priority, userToken, callback);
    }

    public ResponseMessage<KindredData<SIReferenceAndFeedbackInformation>> SynchronousRead(MessagePriority priority)
    { return ReadRefFdbkInfo(priority, null, null); }

    public KindredData<SIReferenceAndFeedbackInformation> LastRead
    { get; private set; }
    KindredData IChangingValue.LastRead
    { get { return LastRead; } }

    // ---------- ---------- ---------- ---------- ---------- ----------
    public void BeginRead(MessagePriority priority
                        , object userToken
                        , Response callback)
    {
      // Adapts a non-generic callback; a null callback stays null, so no wrapper is called.
      BeginRead(priority, userToken
              , (callback == null) ? null
                                   : delegate(ResponseMessage<KindredData<SIReferenceAndFeedbackInformation>> responseMessage)
                                     {
                                       callback(responseMessage);
                                     });
    }
    /// <summary>
    /// Same path as the typed SynchronousRead, returned as the non-generic response.
    /// </summary>
    ResponseMessage IReadableValue.SynchronousRead(MessagePriority priority)
    { return ReadRefFdbkInfo(priority, null, null); }
  } // class DpiSiRefFdbkDef
}
