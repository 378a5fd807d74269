using BRIROTO.BasicObjects;
using ElnoVan;

namespace BRIROTO.StdDrive.DSI
{
  using System;
  using System.Collections.Generic;
  using System.Diagnostics;
  using System.Threading;
  using BRIROTO.DataModel;

  /// <summary>
  ///   Arguments used to inform the user that a <see cref="IDsiNode" /> is reconnecting.
  /// </summary>
  public class DsiReconnecting : EventArgs
  {
    /// <summary>
    /// This field is internal, so subscribers cannot set it; only code in the same assembly can.
    /// </summary>
    internal bool Handled;

    internal DsiReconnecting(IDsiNode node)
    {
      Node = node;
      // An exact-match reconnect carries no mismatch text, so ResultText stays null.
      Type = DsiReconnectType.ExactMatch;
    }

    internal DsiReconnecting(IDsiNode node, ResultInfoErrorText differenceText, DsiReconnectType type)
    {
      Node = node;
      Type = type;
      ResultText = differenceText;
    }

    /// <summary>
    ///   Gets the type of reconnecting event.
    /// </summary>
    public DsiReconnectType Type
    {
      get;
      private set;
    }

    /// <summary>
    ///   Gets or sets a value indicating whether the user wants to cancel reconnecting
    ///   and close the connection.
    /// </summary>
    public bool Cancel
    {
      get;
      set;
    }

    /// <summary>
    ///   Gets the text describing the mismatch.
    /// </summary>
    /// <value>
    ///   The ResultInfoErrorText. This will be null unless <see cref="Type" /> is
    ///   <see cref="DsiReconnectType.Mismatch" />.
    /// </value>
    public ResultInfoErrorText ResultText
    {
      get;
      private set;
    }

    /// <summary>
    ///   Gets the DSI node.
    /// </summary>
    public IDsiNode Node
    {
      get;
      private set;
    }
  }

  /// <summary>
  ///   The internal implementation of <see cref="IDsiNode.Control" />
  /// </summary>
  internal class DsiControl : IDsiControl
  {
    private DsiNode m_owner;
    private Timer m_timer;
    private bool m_bControlling;
    private WeakEvent<ResponseMessage<Node>> m_lostControl = new WeakEvent<ResponseMessage<Node>>();
    private WeakEvent<EventArgs<bool>> m_controllingChanged = new WeakEvent<EventArgs<bool>>();

    /// <summary>
    ///   Initializes a new instance of the <see cref="DsiControl" /> class.
    /// </summary>
    /// <param name="owner">
    ///   The <see cref="DsiNode" /> to control.
    /// </param>
    public DsiControl(DsiNode owner)
    {
      m_owner = owner;
      this.Controlling = false;
      // The timer holds only a weak reference to this object, so a pending timer does not keep the
      // control object alive. It is created disabled and is started by StartProcess.
      m_timer = new Timer(TimerCallback, new WeakReference(this), Timeout.Infinite, Timeout.Infinite);
    }

    private static void TimerCallback(object o)
    {
      // The target can already have been collected while the timer still runs. In that case the
      // tick does nothing.
      DsiControl d = ((WeakReference)o).Target as DsiControl;
      if (object.ReferenceEquals(d, null))
      {
        return;
      }

      // Each tick rewrites the last command and reference values to every drive, which keeps
      // control alive on the network.
      d.m_owner.CommandReference.BeginWriteLastWritten(MessagePriority.Synchronous, null, null);
    }

    /// <summary>
    ///   Gets the device for which this is for.
    /// </summary>
    public IDsiNode Owner
    {
      [DebuggerStepThrough]
      get
      {
        return m_owner;
      }
    }

    /// <summary>
    ///   Implements <see cref="IDsiNode.Control" /> <see cref="IDsiControl.StartControl()" />
    /// </summary>
    /// <returns>
    ///   The <see cref="ResponseMessage{T}" /> indicating the result of the operation.
    /// </returns>
    public ResponseMessage StartControl()
    {
      return StartProcess(new TimeSpan(0, 0, 5), null, null);
    }

    /// <summary>
    ///   Implements <see cref="IDsiNode.Control" />
    ///   <see cref="IDsiControl.StartControl(TimeSpan)" />
    /// </summary>
    /// <param name="timeout">
    ///   The <see cref="TimeSpan" /> of time. Must be less than or equal to 65535 seconds.
    /// </param>
    /// <returns>
    ///   The <see cref="ResponseMessage{T}" /> indicating the result of the operation.
    /// </returns>
    public ResponseMessage StartControl(TimeSpan timeout)
    {
      double time = timeout.TotalSeconds;
      if (time < 1.0 ||
          time > ushort.MaxValue)
      {
        // The timeout is limited to the range a 16-bit count of seconds can hold.
        throw new ArgumentNullException("timeout", "timeout must be between 1 and 65535 seconds");
      }
      return StartProcess(timeout, null, null);
    }

    /// <summary>
    ///   Implements <see cref="IDsiNode.Control" />
    ///   <see cref="IDsiControl.BeginStartControl(object, Response)" />
    /// </summary>
    /// <param name="userToken">
    ///   The token to identify this message on <paramref name="callback" /> invocation.
    /// </param>
    /// <param name="callback">
    ///   The method to be invoked when the operation is completed. May be null.
    /// </param>
    public void BeginStartControl(object userToken, Response callback)
    {
      ThreadInvoker.BeginInvoke(new Func<TimeSpan, object, Response, ResponseMessage>(StartProcess), new TimeSpan(0, 0, 5), userToken, callback);
    }

    /// <summary>
    ///   Implements <see cref="IDsiNode.Control" />
    ///   <see cref="IDsiControl.BeginStartControl(TimeSpan, object, Response)" />
    /// </summary>
    /// <param name="timeout">
    ///   The <see cref="TimeSpan" /> of time. Must be less than or equal to 65535 seconds.
    /// </param>
    /// <param name="userToken">
    ///   The token to identify this message on <paramref name="callback" /> invocation.
    /// </param>
    /// <param name="callback">
    ///   The method to be invoked when the operation is completed. May be null.
    /// </param>
    public void BeginStartControl(TimeSpan timeout, object userToken, Response callback)
    {
      double time = timeout.TotalSeconds;
      if (time < 1.0 ||
          time > ushort.MaxValue)
      {
        // This applies the same range rule as StartControl(TimeSpan). It is checked on the
        // caller's thread, before any asynchronous work is queued.
        throw new ArgumentNullException("timeout", "timeout must be between 1 and 65535 seconds");
      }
      ThreadInvoker.BeginInvoke(new Func<TimeSpan, object, Response, ResponseMessage>(StartProcess), timeout, userToken, callback);
    }

    /// <summary>
    ///   Implements <see cref="IDsiNode.Control" /> <see cref="IDsiControl.StopControl()" />
    /// </summary>
    /// <returns>
    ///   The <see cref="ResponseMessage{T}" /> indicating the result of the operation.
    /// </returns>
    public ResponseMessage StopControl()
    {
      return StopProcess(null, null);
    }

    /// <summary>
    ///   Implements <see cref="IDsiNode.Control" />
    ///   <see cref="IDsiControl.BeginStopControl(object, Response)" />
    /// </summary>
    /// <param name="userToken">
    ///   The token to identify this message on <paramref name="callback" /> invocation.
    /// </param>
    /// <param name="callback">
    ///   The method to be invoked when the operation is completed. May be null.
    /// </param>
    public void BeginStopControl(object userToken, Response callback)
    {
      ThreadInvoker.BeginInvoke(new Func<object, Response, ResponseMessage>(StopProcess), userToken, callback);
    }

    /// <summary>
    ///   Starts the start control process, preloading the command/reference for a refwrite, etc.
    /// </summary>
    /// <param name="timeout">
    ///   The requested control timeout.
    /// </param>
    /// <param name="userToken">
    ///   The user token.
    /// </param>
    /// <param name="callback">
    ///   The callback.
    /// </param>
    /// <returns>
    ///   The <see cref="ResponseMessage" />
    /// </returns>
    private ResponseMessage StartProcess(TimeSpan timeout, object userToken, Response callback)
    {
      lock (this)
      {
        ResponseMessage response = new ResponseMessage(userToken, ResultInfo.GetSuccessResult(), DateTime.UtcNow);
        DsiCommandReference reference = m_owner.CommandReference as DsiCommandReference;
        try
        {
          if (this.Controlling)
          {
            response.ResultInfo = ResultInfo.GetSuccessResult();
            return response;
          }

          IDsiDriveNetworkIo networkIo = null;
          // Every drive port that has network I/O gets its reference feedback definition read
          // first. The preload reference values are then seeded into LastWrittenData, so the first
          // keep-alive write sends a None command with the drive's current preload reference
          // rather than stale or zero values.
          foreach (var item in m_owner.Ports)
          {
            if (m_owner.IsDrive(item.Value.ModuleID))
            {
              if (item.Value.Data_TryGetValue(out networkIo))
              {
                response.ResultInfo = networkIo.RefFdbkDefinition.SynchronousRead(MessagePriority.Synchronous).ResultInfo;
                // If any single drive read fails, control is never requested, and the node timeout
                // is left untouched.
                if (!response.ResultInfo.IsSuccess)
                {
                  return response;
                }
                reference.LastWrittenData[item.Key] = new DsiCmdRefData
                {
                  Command = new KindredData<DsiNetworkCommands>(DsiNetworkCommands.None),
                  InternalRef = networkIo.Reference.PreloadInternalValue.LastRead,
                  ScaledRef = networkIo.Reference.PreloadScaledValue.LastRead
                };
              }
            }
          }

          // The node is given its control timeout only after all drives have been seeded. A
          // failure here returns before Controlling is set.
          response = m_owner.NodeMgrTranslator.SetControlTimeout(timeout);
          if (!response.ResultInfo.IsSuccess)
          {
            return response;
          }

          // Controlling is set before the timer starts. This lets the first immediate tick pass
          // the Controlling check in CanWrite, which would otherwise report InternalOnly.
          this.Controlling = true;

          try
          {
            // Fires immediately, then repeats at three fifths of the control timeout so the drive
            // sees a refresh well before it times out. For example, a 5 second timeout gives a
            // period of 3000 ms, leaving 2000 ms of margin for one late or slow write.
            m_timer.Change(0, (int)(timeout.TotalMilliseconds * 3 / 5));
          }
          catch
          {
            // If the timer cannot be started, control is released again so the node does not stay
            // under control with nothing refreshing it. The original exception is then rethrown
            // and reported through the outer catch.
            try
            {
              StopProcess(null, null);
            }
            catch
            {
              // If it doesn't work... what can we do?
            }
            throw;
          }
        }
        catch (Exception exc)
        {
          // The user token is dropped here, so the callback of a failed start receives null as its
          // token.
          response = new ResponseMessage(null, new ExceptionResult(exc), DateTime.UtcNow);
        }
        finally
        {
          // The callback runs inside the lock on every path, including the early success return
          // when already controlling.
          if (!object.ReferenceEquals(callback, null))
          {
            callback(response);
          }
        }
        return response;
      }
    }

    /// <summary>
    ///   Starts the stop control process, stopping the messages to the command/reference task, etc.
    /// </summary>
    /// <param name="userToken">
    ///   The user token.
    /// </param>
    /// <param name="callback">
    ///   The callback.
    /// </param>
    /// <returns>
    ///   The <see cref="ResponseMessage" />
    /// </returns>
    private ResponseMessage StopProcess(object userToken, Response callback)
    {
      lock (this)
      {
        ResponseMessage response;
        // Stopping when not controlling is reported as canceled rather than as an error, and
        // nothing is sent to the node.
        if (!Controlling)
        {
          response = new ResponseMessage(userToken, ResultInfo.GetCanceledResult(), DateTime.UtcNow);
          if (!object.ReferenceEquals(callback, null))
          {
            callback(response);
          }
          return response;
        }

        // Stopping the timer first prevents further keep-alive writes from racing the zero-timeout
        // request below.
        m_timer.Change(Timeout.Infinite, Timeout.Infinite);

        // This short pause lets a tick that is already in flight finish before the timeout is
        // cleared.
        Thread.Sleep(50);

        // A zero timeout gives control back on the node side. Its result is reported, but
        // Controlling is cleared whether it succeeds or not.
        response = m_owner.NodeMgrTranslator.SetControlTimeout(new TimeSpan(0));

        this.Controlling = false;
        // The response is rebuilt so that it carries the caller's token while keeping the
        // translator's result and receive time.
        response = new ResponseMessage(userToken, response.ResultInfo, response.ReceiveTimeStamp);
        m_owner.NodeMgrTranslator.GetID(0);
        if (!object.ReferenceEquals(callback, null))
        {
          callback(response);
        }
        return response;
      }
    }

    /// <summary>
    ///   Implements <see cref="IDsiNode.Control" /> <see cref="IDsiControl.LostControl" />
    /// </summary>
    public event EventHandler<ResponseMessage<Node>> LostControl
    {
      [DebuggerStepThrough]
      add
      {
        m_lostControl.Add(value);
      }

      [DebuggerStepThrough]
      remove
      {
        m_lostControl.Remove(value);
      }
    }

    /// <summary>
    ///   Implements <see cref="IDsiNode.Control" />
    ///   <see cref="IDsiControl.ControllingChanged" />
    /// </summary>
    public event EventHandler<EventArgs<bool>> ControllingChanged
    {
      [DebuggerStepThrough]
      add
      {
        m_controllingChanged.Add(value);
      }

      [DebuggerStepThrough]
      remove
      {
        m_controllingChanged.Remove(value);
      }
    }

    /// <summary>
    ///   Implements <see cref="IDsiNode.Control" /> <see cref="IDsiControl.Controlling" />
    /// </summary>
    public bool Controlling
    {
      get
      {
        return m_bControlling;
      }
      private set
      {
        // The changed event is raised only on a real transition, and it runs while the lock is
        // held. Handlers that call back into this object on another thread can therefore block.
        lock (this)
        {
          if (m_bControlling != value)
          {
            m_bControlling = value;
            m_controllingChanged.Invoke(this, new EventArgs<bool>(m_bControlling));
          }
        }
      }
    }

    /// <summary>
    ///   Internal function to stop control if writing to the CmdRef fails.
    /// </summary>
    /// <param name="result">
    ///   The result to inform the user of <see cref="IDsiNode.Control" />
    ///   <see cref="IDsiControl.LostControl" />
    /// </param>
    internal void CmdRefWriteFailed(ResultInfo result)
    {
      // Controlling is cleared first, so CanWrite reports InternalOnly for any write racing this
      // call. The timer is then stopped and LostControl is raised.
      lock (this)
      {
        Controlling = false;
        m_timer.Change(Timeout.Infinite, Timeout.Infinite);
        m_lostControl.Invoke(this, new ResponseMessage<Node>(null, result, m_owner, DateTime.UtcNow));
      }
    }
  }

  /// <summary>
  ///   Represents the Command and References values for a given drive.
  /// </summary>
  public class DsiCmdRefData
  {
    /// <summary>
    ///   The Command value.
    /// </summary>
    public KindredData<DsiNetworkCommands> Command;

    /// <summary>
    ///   The Internal Reference value
    /// </summary>
    public KindredData<DsiInternalValue> InternalRef;

    /// <summary>
    ///   The Scaled Reference value
    /// </summary>
    public KindredData<DsiScaledValue> ScaledRef;
  }

  /// <summary>
  ///   The token used for the asynchronous response from the command/reference.
  /// </summary>
  internal class RefWriteToken
  {
    /// <summary>
    ///   Gets or sets the WriteSource from DsiDrive method.
    /// </summary>
    public KindredData WriteSourceData;

    /// <summary>
    ///   The user token passed into the calling method
    /// </summary>
    public object UserToken;

    /// <summary>
    ///   The callback invoked on completion
    /// </summary>
    public Response CmdRefCallback;

    /// <summary>
    ///   <see cref="CmdRefCallback" /> for submission of Command values
    /// </summary>
    public Response<KindredData<DsiNetworkCommands>> CommandCallback;

    /// <summary>
    ///   <see cref="CmdRefCallback" /> for submission of Internal Reference values
    /// </summary>
    public Response<KindredData<DsiInternalValue>> InternalCallback;

    /// <summary>
    ///   <see cref="CmdRefCallback" /> for submission of Scaled Reference values
    /// </summary>
    public Response<KindredData<DsiScaledValue>> ScaledCallback;

    /// <summary>
    ///   The Command and Reference data for the write
    /// </summary>
    public DsiCmdRefData Data;

    /// <summary>
    ///   Gets or sets the NetworkIo the write is for.
    /// </summary>
    public DsiDriveNetworkIo NetworkIo;
  }

  /// <summary>
  ///   Object for pre-loading the command/reference values.
  /// </summary>
  internal class DsiCommandReference : IDsiCommandReference
  {
    internal DsiCmdRefData GetData_Unlocked(IDsiDriveNetworkIo networkIo)
    {
      DsiCmdRefData d;
      // A port with no stored entry gets a None command stamped with DateTime.MinValue and its
      // current preload references. That entry is not stored here.
      if (!this.LastWrittenData.TryGetValue(networkIo.Port, out d))
      {
        d = new DsiCmdRefData
        {
          Command = new KindredData<DsiNetworkCommands>(DateTime.MinValue, DsiNetworkCommands.None),
          InternalRef = networkIo.Reference.PreloadInternalValue.LastRead,
          ScaledRef = networkIo.Reference.PreloadScaledValue.LastRead
        };
      }
      return d;
    }

    /// <summary>
    /// Only the port's stored entry is removed. The parameter type and scale divisor are not used.
    /// </summary>
    internal void ClearRef_Unlocked(byte port, DsiParameterType parameterType, ushort scaleDivisor)
    {
      this.LastWrittenData.Remove(port);
    }

    internal void ClearLastWritten()
    {
      lock (this)
      {
        LastWrittenData.Clear();
      }
    }

    internal SortedList<byte, DsiCmdRefData> LastWrittenData = new SortedList<byte, DsiCmdRefData>();

    /// <summary>
    ///   Initializes a new instance of the <see cref="DsiCommandReference" /> class.
    /// </summary>
    /// <param name="owner">
    ///   The owning <see cref="DsiNode" />.
    /// </param>
    public DsiCommandReference(DsiNode owner)
    {
      m_owner = owner;
      m_control = owner.Control as DsiControl;
      this.LastWritten = new KindredData(DateTime.MinValue);
    }

    private DsiNode m_owner;
    private DsiControl m_control;
    #region IDsiCommandReference Members
    /// <summary>
    ///   Gets the owning <see cref="IDsiNode" />.
    /// </summary>
    public IDsiNode Owner
    {
      [DebuggerStepThrough]
      get
      {
        return m_owner;
      }
    }

    /// <summary>
    ///   Implements <see cref="IDsiNode.CommandReference" />
    ///   <see cref="IDsiCommandReference.BeginWriteLastWritten(MessagePriority, object, Response)" />
    /// </summary>
    public void BeginWriteLastWritten(MessagePriority priority, object userToken, Response callback)
    {
      lock (this)
      {
        RefWriteToken token = new RefWriteToken();
        token.UserToken = userToken;
        token.CmdRefCallback = callback;
        BeginWrite(token, priority);
      }
    }

    /// <summary>
    ///   Gets the last <see cref="IDsiCommandReference.BeginWrite" />
    /// </summary>
    public KindredData LastWritten
    {
      get;
      private set;
    }

    /// <summary>
    ///   Implements <see cref="IDsiNode.CommandReference" /> <see cref="IDsiCommandReference.Connection" />
    /// </summary>
    public IConnection Connection
    {
      [DebuggerStepThrough]
      get
      {
        return m_owner.Connection;
      }
    }

    /// <summary>
    ///   Implements <see cref="IDsiNode.CommandReference" /> <see cref="IDsiCommandReference.EventSource" />
    /// </summary>
    public IEventSource EventSource
    {
      [DebuggerStepThrough]
      get
      {
        return m_owner;
      }
    }
    #endregion

    private SortedList<byte, DsiCmdRefData> GetWriteData(RefWriteToken token, DateTime timestamp)
    {
      SortedList<byte, DsiCmdRefData> d = new SortedList<byte, DsiCmdRefData>();
      lock (this)
      {
        // Values the caller left null are filled from the port's previous data. The internal and
        // scaled references are always replaced together, so the two stay consistent.
        if (!object.ReferenceEquals(token.NetworkIo, null))
        {
          DsiCmdRefData oldData = GetData_Unlocked(token.NetworkIo);
          if (object.ReferenceEquals(token.Data.Command, null))
          {
            token.Data.Command = oldData.Command;
          }
          if (object.ReferenceEquals(token.Data.InternalRef, null))
          {
            token.Data.InternalRef = oldData.InternalRef;
            token.Data.ScaledRef = oldData.ScaledRef;
          }
          // The token's data replaces that port's entry and becomes what later keep-alive ticks
          // resend.
          this.LastWrittenData[token.NetworkIo.Port] = token.Data;
        }
        foreach (var item in Owner.Ports)
        {
          if (Owner.IsDrive(item.Value.ModuleID))
          {
            DsiCmdRefData data;
            if (LastWrittenData.TryGetValue(item.Key, out data))
            {
              // Stored entries are restamped in place, so LastWrittenData and the returned list
              // share the same objects.
              data.Command = data.Command.ChangeTime(timestamp);
              data.InternalRef = data.InternalRef.ChangeTime(timestamp);
              data.ScaledRef = data.ScaledRef.ChangeTime(timestamp);
              d.Add(item.Key, data);
            }
            else
            {
              IDsiDriveNetworkIo networkIo;
              if (item.Value.Data_TryGetValue(out networkIo))
              {
                // A drive with no stored entry gets a None command and its preload references. The
                // entry is stored so later writes reuse it.
                d[item.Key] = new DsiCmdRefData
                {
                  Command = new KindredData<DsiNetworkCommands>(timestamp, DsiNetworkCommands.None, string.Empty, 0),
                  InternalRef = networkIo.Reference.PreloadInternalValue.LastRead,
                  ScaledRef = networkIo.Reference.PreloadScaledValue.LastRead
                };
                this.LastWrittenData[item.Key] = d[item.Key];
              }
            }
          }
        }
      }
      return d;
    }

    protected CanWorkResult CanWrite()
    {
      // When control is not held, writes are accepted only internally, which routes them to
      // OfflineWrite.
      if (!m_owner.Control.Controlling)
      {
        return CanWorkResult.InternalOnly;
      }
      return this.Owner.CanWrite();
    }

    private CanWorkResult TestWrite(RefWriteToken token)
    {
      // Check if write is possible. If it's not, return unsuccessful
      CanWorkResult can = CanWrite();
      if (!can.IsSuccess)
      {
        // Callbacks are posted to another thread rather than invoked directly, so a caller holding
        // the network lock cannot deadlock.
        BeginInvokeCallbacks(token, can, DateTime.UtcNow);
      }

      return can;
    }

    private void BeginInvokeCallbacks(RefWriteToken token, ResultInfo result, DateTime timestamp)
    {
      // Callback with the can_write status to avoid deadlock with the network
      if (!object.ReferenceEquals(token.CmdRefCallback, null))
      {
        ThreadInvoker.BeginInvoke(token.CmdRefCallback, new ResponseMessage(token.UserToken, result, timestamp));
      }
      if (!object.ReferenceEquals(token.CommandCallback, null))
      {
        ThreadInvoker.BeginInvoke(token.CommandCallback, new ResponseMessage<KindredData<DsiNetworkCommands>>(token.UserToken, result, token.Data.Command, timestamp));
      }
      if (!object.ReferenceEquals(token.InternalCallback, null))
      {
        ThreadInvoker.BeginInvoke(token.InternalCallback, new ResponseMessage<KindredData<DsiInternalValue>>(token.UserToken, result, token.Data.InternalRef, timestamp));
      }
      if (!object.ReferenceEquals(token.ScaledCallback, null))
      {
        ThreadInvoker.BeginInvoke(token.ScaledCallback, new ResponseMessage<KindredData<DsiScaledValue>>(token.UserToken, result, token.Data.ScaledRef, timestamp));
      }
    }

    internal void BeginWrite(RefWriteToken token, MessagePriority priority)
    {
      DateTime timestamp = DateTime.UtcNow;

      // The data is merged and stored before the write check, so it is kept even when the write is
      // refused.
      SortedList<byte, DsiCmdRefData> dataToWrite = GetWriteData(token, timestamp);

      // Check if write is possible. If it's not, return unsuccessful
      CanWorkResult can = TestWrite(token);
      if (!can.IsSuccess)
      {
        return;
      }

      lock (this)
      {
        // Update the LastWritten
        LastWritten = new KindredData(timestamp);
      }
      // If CanWork is not True but the check succeeded, there is no network, and the write
      // completes locally as a success.
      if (can.CanWork == CanWork.True)
      {
        // Perform the write in the network
        m_owner.NodeMgrTranslator.SetCommandReference(dataToWrite,
          new ValuePair<RefWriteToken, SortedList<byte, DsiCmdRefData>>(token, dataToWrite), priority, WriteHandled);
      }
      else
      {
        OfflineWrite(token, dataToWrite, timestamp);
      }
    }

    private void WriteHandled(ResponseMessage response)
    {
      ValuePair<RefWriteToken, SortedList<byte, DsiCmdRefData>> v = (ValuePair<RefWriteToken, SortedList<byte, DsiCmdRefData>>)response.UserToken;
      BeginInvokeCallbacks(v.Value1, response.ResultInfo, response.ReceiveTimeStamp);

      // If failed, stop control
      if (!response.ResultInfo.IsSuccess)
      {
        // Losing control is posted to another thread so that the network completion thread does
        // not take the control lock.
        ThreadInvoker.BeginInvoke(new Action<ResultInfo>(m_control.CmdRefWriteFailed), response.ResultInfo);
      }
    }

    private ResponseMessage OfflineWrite(RefWriteToken token, SortedList<byte, DsiCmdRefData> toWrite, DateTime timestamp)
    {
      BeginInvokeCallbacks(token, ResultInfo.GetSuccessResult(), timestamp);

      // Non-networked write result
      return new ResponseMessage(token.UserToken, ResultInfo.GetSuccessResult(), timestamp);
    }

    internal ResponseMessage SynchronousWrite(RefWriteToken token, bool write0s, MessagePriority priority)
    {
      DateTime timestamp = DateTime.UtcNow;

      SortedList<byte, DsiCmdRefData> dataToWrite = GetWriteData(token, timestamp);

      // Check if write is possible. If it's not, return unsuccessful
      CanWorkResult can = TestWrite(token);

      // The zeros overwrite the shared objects in LastWrittenData as well, so later keep-alive
      // ticks resend zeros.
      if (write0s)
      {
        foreach (var item in dataToWrite.Values)
        {
          item.Command = new KindredData<DsiNetworkCommands>(item.Command.UtcTimeStamp, DsiNetworkCommands.None, string.Empty, 0);
          item.InternalRef = new KindredData<DsiInternalValue>(item.InternalRef.UtcTimeStamp, new DsiInternalValue(0, item.InternalRef.Value_Data.DataType), (0).ToString(), 0);
          // The scaled reference is rebuilt without the original timestamp and with a divisor of
          // 1.
          item.ScaledRef = new KindredData<DsiScaledValue>(new DsiScaledValue(0, item.ScaledRef.Value_Data.DataType, 1), (0).ToString(), 0.0, 0);
        }
      }
      if (!can.IsSuccess)
      {
        // The callbacks were already posted by TestWrite. This return also drops the caller's
        // token.
        return new ResponseMessage(null, can, timestamp);
      }

      lock (this)
      {
        // Update the LastWritten
        LastWritten = new KindredData(timestamp);
      }
      if (can.CanWork == CanWork.True)
      {
        // Perform the write in the network
        ResponseMessage ret = m_owner.NodeMgrTranslator.SetCommandReference(dataToWrite, priority);
        BeginInvokeCallbacks(token, ret.ResultInfo, timestamp);

        // If failed, stop control
        if (!ret.ResultInfo.IsSuccess)
        {
          // This runs on the calling thread, so the caller's thread raises LostControl.
          m_control.CmdRefWriteFailed(ret.ResultInfo);
        }
        return ret;
      }
      else
      {
        return OfflineWrite(token, dataToWrite, timestamp);
      }
    }

    internal ResponseMessage SynchronousClear(MessagePriority priority)
    {
      // The empty token has no network I/O, so every drive gets its stored or preload data, which
      // is then zeroed.
      return SynchronousWrite(new RefWriteToken(), true, priority);
    }
  }
}
