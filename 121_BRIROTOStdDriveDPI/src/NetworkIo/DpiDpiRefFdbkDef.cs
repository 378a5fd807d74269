/*
 * Reads a drive's reference and feedback information and keeps the last successful result. The
 * read comes from the connected module's own peripheral port or from the peripheral-port class as
 * a whole. A port that cannot be found yields an error response instead. Every read, successful or
 * not, goes through the same steps in order: set the caller's token, update the cached value,
 * update the owner's used definition, fire the data-read event and run any callback. Initialize
 * must be called before reading, because the read path and EventSource use the stored
 * peripheral-port class without a null check.
 */
using System;
using System.Collections.Generic;
using BRIROTO.StdDrive.DPI.PeripheralPorts;
using BRIROTO.StdDrive.DPI.BasicParameters;
using BRIROTO.BasicObjects;
using ElnoVan;
using BRIROTO.DataModel;
using BRIROTO.StdDrive.DPI.Properties;

namespace BRIROTO.StdDrive.DPI.NetworkIo
{
  internal class DpiDpiRefFdbkDef : IDpiDpiRefFdbkDef
  {
    private DpiNetworkIo m_owner;
    private DpiPeripheralPortClass m_peripheralPorts;

    public DpiDpiRefFdbkDef(DpiNetworkIo owner) { m_owner = owner;
    // Placeholder with a DateTime.MinValue timestamp, so LastRead has a value before the first
    // successful read replaces it.
    LastRead = new KindredData<ReferenceAndFeedbackInformation>(DateTime.MinValue, new ReferenceAndFeedbackInformation(ReferenceDescriptorFlags.None, 0, 0, 0, 1, 1, 1, 0, string.Empty, FeedbackDescriptorFlags.None, 0, 0, 1, 1, 1, 0, string.Empty)); }

    public IDpiNetworkIo Owner { get { return m_owner; } }

    // Methods

    public CanWorkResult CanRead() { return Owner.CanRead(); }

    public void Initialize(BRIROTO.StdDrive.DPI.PeripheralPorts.IDpiPeripheralPortClass peripheralPorts)
    {
      // The cast needs the concrete DpiPeripheralPortClass; any other implementation throws
      // InvalidCastException.
      m_peripheralPorts = (DpiPeripheralPortClass)peripheralPorts;
    }

    private ResponseMessage<KindredData<ReferenceAndFeedbackInformation>> ReadRefFdbkInfo(MessagePriority priority, object userToken, Response<KindredData<ReferenceAndFeedbackInformation>> callback)
    {
      ResponseMessage<KindredData<ReferenceAndFeedbackInformation>> readMessage = null;
      bool found = false;
      // A per-port read is tried only when the device reports the PeriphClassReference support
      // bit.
      bool portModule = EnumHelper.IsBitSetUInt64(m_owner.DeviceInfo.SupportBits.ConstantOptions, DpiProductSupportOptions.PeriphClassReference);
      DpiPort devicePort;
      {
        bool convert;
        devicePort = m_owner.Node.GetPort(m_owner.Node.ConnectedModule, out convert);
      }
      // Port number 0 switches to the class-level read even when the support bit is set.
      if (devicePort.IsNotNull() && (devicePort.Number == 0))
      {
        portModule = false;
      }
      if (portModule)
      {
        IDpiPeripheralPortInstance peripheralPort = null;
        // A null port, or a port number missing from the dictionary, leaves found false and leads
        // to the error response below.
        if (devicePort.IsNotNull() && m_peripheralPorts.PeripheralPorts.TryGetValue(devicePort.Number, out peripheralPort))
        {
          readMessage = peripheralPort.ReferenceAndFeedbackInformation.SynchronousRead(priority);
          found = true;
        }
      }
      else
      {
        readMessage = m_peripheralPorts.ReferenceAndFeedbackInfo.SynchronousRead(priority);
        found = true;
      }
      if (!found)
      {
        // The error response carries null data, so LastRead keeps its previous value.
        readMessage = new ResponseMessage<KindredData<ReferenceAndFeedbackInformation>>(userToken, new ResultInfo(new ResultInfoErrorText(Resources.CantReadReferenceAndFeedbackInformation_Header, string.Empty, new String[] { Resources.NoRefFdbk_Cause2 }, null)), null, DateTime.UtcNow);
      }
      readMessage.UserToken = userToken;
      // Only successful reads replace the cache; a failed read keeps the older data in LastRead.
      if (readMessage.ResultInfo.IsSuccess)
      {
        LastRead = readMessage.ResponseData;
      }
      List<DataChangingDatum> changingData = new List<DataChangingDatum>();
      changingData.Add(new DataChangingDatum(readMessage.ResponseData, this, readMessage.ResultInfo));
      ((DpiUsedRefFdbkDef)m_owner.RefFdbkDefinition).UpdateForReadDone(readMessage, changingData);
      m_peripheralPorts.FireDataRead(new DataChangingInfo(changingData));
      if (null != callback)
      {
        readMessage.UserToken = userToken;
        callback(readMessage);
      }
      return readMessage;
    }

    // IReadableValue<ReferenceAndFeedbackInformation> Members

    public void BeginRead(MessagePriority priority, object userToken, Response<KindredData<ReferenceAndFeedbackInformation>> callback)
    {
      // Asynchronous variant: the result reaches the caller only through the callback, and the
      // return value of ReadRefFdbkInfo is dropped.
      ThreadInvoker.BeginInvoke(new Func<MessagePriority, object, Response<KindredData<ReferenceAndFeedbackInformation>>, ResponseMessage<KindredData<ReferenceAndFeedbackInformation>>>(ReadRefFdbkInfo), new object[] { priority, userToken, callback });
    }

    public ResponseMessage<KindredData<ReferenceAndFeedbackInformation>> SynchronousRead(MessagePriority priority)
    {
      return ReadRefFdbkInfo(priority, null, null);
    }
    #region IChangingValue<KindredData<ReferenceAndFeedbackInformation>> Members

    public KindredData<ReferenceAndFeedbackInformation> LastRead { get; private set; }

    KindredData IChangingValue.LastRead { get { return this.LastRead; } }

    public IEventSource EventSource
    {
      get { return m_peripheralPorts; }

    }


    #endregion

    #region IReadableValue Members

    public void BeginRead(MessagePriority priority, object userToken, Response callback)
    {
      // A null callback stays null, so ReadRefFdbkInfo skips the callback step; otherwise the
      // typed response is passed on unchanged.
      this.BeginRead(priority, userToken, callback == null ? null : new Response<KindredData<ReferenceAndFeedbackInformation>>(r => callback(r)));
    }
    ResponseMessage IReadableValue.SynchronousRead(MessagePriority priority)
    {
      return ReadRefFdbkInfo(priority, null, null);
    }
    #endregion
  }
}
