/*
 * Takes and keeps control of a drive through the command/reference value. StartProcess reads the
 * reference/feedback definition from port 0 and takes the preloaded reference. It then writes the
 * drive's control timeout, writes command 0 with that reference, and arms a timer. Each time the
 * timer fires, it resends the last written command/reference, so the drive keeps hearing from the
 * owner before the timeout runs out. StopProcess stops the timer and writes a zero timeout. A
 * failed command/reference write reaches CmdRefWriteFailed, which clears Controlling and raises
 * LostControl. Every change to Controlling and every timer change from these methods happens under
 * lock(this).
 */
using System;
using System.Collections.Generic;
using System.Threading;

using ElnoVan;
using BRIROTO.BasicObjects;

using BRIROTO.StdDrive.DPI.NetworkIo;

namespace BRIROTO.StdDrive.DPI.Node
{
    internal class DpiControl : IDpiControl
    {
        private DpiNode m_owner;

        /// <summary>
        /// Created disabled; StartProcess arms it, while StopProcess, CmdRefWriteFailed and Dispose
        /// disable it.
        /// </summary>
        private ElnoVan.Timer m_timer;
      
        private WeakEvent<ResponseMessage<BRIROTO.DataModel.Node>> m_lostControl = new WeakEvent<ResponseMessage<BRIROTO.DataModel.Node>>();

        #region Constructor
        public DpiControl(DpiNode owner)
        {
            m_owner = owner;
            this.Controlling = false;

            // The timer holds only a weak reference to this object, so once it is collected the
            // static callback does nothing.
            m_timer = new ElnoVan.Timer(
                new EventHandler<TimerEventArgs>(TimerCallback),
                new WeakReference(this),
                ThreadInvoker.InfiniteTimeout,
                ThreadInvoker.InfiniteTimeout);
        }

        public void Initialize()
        {

        }
        #endregion

        private static void TimerCallback(object sender, TimerEventArgs o)
        {
            DpiControl owner = ((WeakReference)o.UserToken).Target as DpiControl;
            if(owner == null)
            {
                return;
            }

            // Keep-alive: resends whatever DpiCommandReferenceValue last wrote, with null token
            // and callback.
            owner.m_owner.CommandReference.BeginWriteLastWritten(MessagePriority.User, null, null);
        }

        #region IDpiControl Members

        public IDpiNode Owner { get { return m_owner; } }

        public bool Controlling { get; private set; }

        public ResponseMessage StartControl()
        {
            // Uses a 5 second timeout, which lies inside the range the other overload checks.
            return this.StartProcess(new TimeSpan(0, 0, 5), null, null);
        }

        public ResponseMessage StartControl(TimeSpan timeout)
        {
            double seconds = timeout.TotalSeconds;
            // Checked before any drive I/O; 1 and 65535 seconds are both accepted, while 0.5 s or
            // 70000 s throw.
            if(seconds < 1 || seconds > 65535)
            {
                throw new ArgumentNullException("timeout", "timeout must be between 1 and 65535 seconds");
            }

            return this.StartProcess(timeout, null, null);
        }


        public void BeginStartControl(object userToken, Response callback)
        {
            // StartProcess runs on another thread, so the result is only available through the
            // callback.
            ThreadInvoker.BeginInvoke(
                new Func<TimeSpan, object, Response, ResponseMessage>(StartProcess),
                new TimeSpan(0, 0, 5),
                userToken,
                callback);
        }

        public void BeginStartControl(TimeSpan timeout, object userToken, Response callback)
        {
            double seconds = timeout.TotalSeconds;
            if (seconds < 1 || seconds > 65535)
            {
                // Thrown on the caller's thread before anything is queued.
                throw new ArgumentNullException("timeout", "timeout must be between 1 and 65535 seconds");
            }
            
            ThreadInvoker.BeginInvoke(
                new Func<TimeSpan, object, Response, ResponseMessage>(StartProcess),
                timeout,
                userToken,
                callback);
        }

        public ResponseMessage StopControl()
        {
            return this.StopProcess(null, null);
        }

        public void BeginStopControl(object userToken, Response callback)
        {
            ThreadInvoker.BeginInvoke(
                new Func<object, Response, ResponseMessage>(this.StopProcess),
                userToken,
                callback);
        }
        #endregion

        public event EventHandler<ResponseMessage<BRIROTO.DataModel.Node>> LostControl
        {
            add
            {
                m_lostControl.Add(value);
            }
            remove
            {
                m_lostControl.Remove(value);
            }
        }

        internal void CmdRefWriteFailed(ResultInfo result)
        {
            lock (this)
            {
                // Only a failure while controlling raises LostControl; later failures find
                // Controlling false and are ignored.
                if (this.Controlling == true)
                {
                    this.Controlling = false;
                    m_timer.Change(ThreadInvoker.InfiniteTimeout, ThreadInvoker.InfiniteTimeout);

                    // The event carries the node as data, with no user token.
                    m_lostControl.Invoke(this, new ResponseMessage<BRIROTO.DataModel.Node>(null, result, m_owner, DateTime.UtcNow));
                }
            }
        }

        private ResponseMessage StartProcess(TimeSpan timeout, object userToken, Response callback)
        {
            lock (this)
            {
                ResponseMessage response = new ResponseMessage(userToken, ResultInfo.GetSuccessResult(), DateTime.UtcNow);
                try
                {
                    // A second start while already controlling writes nothing and returns
                    // canceled.
                    if(this.Controlling == true)
                    {
                        response.ResultInfo = ResultInfo.GetCanceledResult();
                        return response;
                    }

                    uint reference = 0;

                    DpiPort port;
                    IDpiNetworkIo network;
                    // Port 0 must exist and carry network I/O; otherwise the NoRefFdbk error is
                    // returned.
                    if (this.Owner.Ports.TryGetValue(0, out port) == true && port.Real.Data_TryGetValue<IDpiNetworkIo>(out network))
                    {
                        // The definition has to read successfully before the preloaded reference
                        // is used.
                        response.ResultInfo = network.RefFdbkDefinition.SynchronousRead(MessagePriority.User).ResultInfo;
                        if (response.ResultInfo.IsSuccess == false)
                        {
                            return response;
                        }

                        reference = network.Reference.PreloadInternalData.LastRead.Value_Data.GetUIntToWrite();
                    }
                    else
                    {
                        response.ResultInfo = new ResultInfo(
                            new ResultInfoErrorText(
                                Properties.Resources.NoRefFdbk_Header,
                                Properties.Resources.NoRefFdbk_Message));
                        return response;
                    }

                    // This response replaces the one built above.
                    response = m_owner.Translator.WriteControlTimeout(timeout);
                    if (response.ResultInfo.IsSuccess == false)
                    {
                        return response;
                    }

                    // Set before the first write. If that write fails, the flag is cleared below
                    // while the lock is still held, so a queued CmdRefWriteFailed, which needs the
                    // same lock, finds it false and raises no event.
                    Controlling = true;
                    try
                    {
                        // Takes control with command 0 and the drive's preloaded reference.
                        response = (m_owner.CommandReference as DpiCommandReferenceValue).SynchronousWrite(new CommandReference(0, reference), MessagePriority.User);
                        if (response.ResultInfo.IsSuccess == false)
                        {
                            Controlling = false;
                            return response;
                        }

                        m_owner.CommandReference.BeginWriteLastWritten(MessagePriority.User, null, null);

                        // Fires at once, then every three fifths of the timeout. Example: 5 s
                        // gives 5000 * 3 / 5 = 3000 ms, and 3000 * 10000 = 30,000,000 ticks.
                        m_timer.Change(
                            TimeSpan.Zero,
                            new TimeSpan((long)(timeout.TotalMilliseconds * 3.0 / 5.0) * 10000));
                    }
                    catch
                    {
                        // On an exception after Controlling was set, StopProcess tries to release
                        // the drive. Its own errors are dropped, and the original exception is
                        // rethrown to the outer catch.
                        try
                        {
                            this.StopProcess(null, null);
                        }
                        catch
                        {
                            //swallow this
                        }

                        throw;
                    }

                }
                catch (Exception e)
                {
                    // The exception result drops the user token; the finally block still passes
                    // userToken to the callback.
                    response = new ResponseMessage(null, new ExceptionResult(e), DateTime.UtcNow);
                }
                finally
                {
                    // Because this is in finally, the callback runs on every path, including the
                    // early returns.
                    if (callback != null)
                    {
                        callback(new ResponseMessage(userToken, response.ResultInfo, response.ReceiveTimeStamp));
                    }
                }

                return response;
            }
        }

        private ResponseMessage StopProcess(object userToken, Response callback)
        {
            lock (this)
            {
                ResponseMessage response;

                // Not controlling: nothing is written and the result is canceled.
                if (this.Controlling == false)
                {
                    response = new ResponseMessage(userToken, ResultInfo.GetCanceledResult(), DateTime.UtcNow);

                    if (callback != null)
                    {
                        callback(response);
                    }

                    return response;
                }

                // The keep-alive is stopped before the zero timeout is written.
                m_timer.Change(ThreadInvoker.InfiniteTimeout, ThreadInvoker.InfiniteTimeout);

                Thread.Sleep(50);

                response = m_owner.Translator.WriteControlTimeout(new TimeSpan(0));

                // Controlling is cleared even if the zero-timeout write failed; that write's
                // result is what gets returned.
                this.Controlling = false;

                response = new ResponseMessage(userToken, response.ResultInfo, response.ReceiveTimeStamp);

                if (callback != null)
                {
                    callback(response);
                }

                return response;
            }
        }

        /// <summary>
        /// Releases event handlers and disables the timer without writing anything to the drive.
        /// </summary>
        internal void Dispose()
        {
            m_lostControl.Dispose();
            m_timer.Change(ThreadInvoker.InfiniteTimeout, ThreadInvoker.InfiniteTimeout);
        }
    }
}
