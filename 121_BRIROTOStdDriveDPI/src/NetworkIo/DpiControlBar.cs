/*
 * Handles control-bar buttons and reads which control-bar layout applies to the device. A press or
 * release rewrites only the bits under the button's LogicCommandMask in the last written command
 * word, then writes that word synchronously. For a press, the value written depends on whether the
 * button's status bits are set in the last status read. A read looks up the layout for the product
 * series and falls back to the default if none is found. It then stores the layout in LastRead,
 * raises a data-read event on the owner, and queues the callback.
 */
using BRIROTO.BasicObjects;
using System;
using ElnoVan;


namespace BRIROTO.StdDrive.DPI.NetworkIo
{
    internal class DpiControlBar : IDpiControlBar
    {
        private readonly DpiNetworkIo m_owner;

        public DpiControlBar(DpiNetworkIo owner)
        {
            m_owner = owner;
            // Until the first read, LastRead holds the default layout with a MinValue timestamp.
            LastRead = new KindredData<IStdDrvControlBarInfo>(DateTime.MinValue, StdDrvControlBarInfo.DefaultDpiControlBar);
        }

        public CanWorkResult CanRead()
        {
            return Owner.CanRead();
        }

        public IDpiNetworkIo Owner
        {
            get { return m_owner; }
        }

        public IStdDrvControlBarInfo DefaultControlBar
        {
            get { return StdDrvControlBarInfo.DefaultDpiControlBar; }
        }

        public ResponseMessage SetCommandButtonPressed(IStdDrvControlBarButtonInfo buttonPressed)
        {
            // Both words are cached values, so no read or write is issued before the new command
            // is built.
            uint status = m_owner.StatusBits.LastRead.Value_Data;
            uint commandWrite = m_owner.CommandBits.LastWritten.Value_Data;
            // Any overlap counts: with status 0x0005 and LogicStatusMask 0x0004 the result is
            // nonzero, so PressedTrueCommand is used.
            if ((status & buttonPressed.LogicStatusMask) > 0)
            {
                // Example: with command 0x00F3, mask 0x0030 and PressedTrueCommand 0x0010,
                // clearing the mask gives 0x00C3 and OR-ing gives 0x00D3. Bits outside the mask
                // keep their last written state.
                commandWrite = (uint)((commandWrite & ~buttonPressed.LogicCommandMask) | buttonPressed.PressedTrueCommand);
            }
            else
            {
                commandWrite = (uint)((commandWrite & ~buttonPressed.LogicCommandMask) | buttonPressed.PressedFalseCommand);
            }
            
            return m_owner.CommandBits.SynchronousWrite(commandWrite, MessagePriority.User);
        }

        public ResponseMessage SetCommandButtonReleased(IStdDrvControlBarButtonInfo buttonReleased)
        {
            uint commandWrite = Owner.CommandBits.LastWritten.Value_Data;
            // A release uses the same mask-then-OR step but does not depend on status.
            commandWrite = (uint)((commandWrite & ~buttonReleased.LogicCommandMask) | buttonReleased.ReleasedCommand);

            return m_owner.CommandBits.SynchronousWrite(commandWrite, MessagePriority.User);
        }

        public void BeginRead(MessagePriority priority, object userToken, Response<KindredData<IStdDrvControlBarInfo>> callback)
        {
            // PerformRead runs through ThreadInvoker, and the priority argument is not passed on.
            ThreadInvoker.BeginInvoke(PerformRead, userToken, callback);
        }

        public ResponseMessage<KindredData<IStdDrvControlBarInfo>> SynchronousRead(MessagePriority priority)
        {
            // Runs PerformRead on the calling thread with no callback, but the data-read event is
            // still raised.
            return PerformRead(null, null);
        }

        public KindredData<IStdDrvControlBarInfo> LastRead { get; private set; }
        KindredData IChangingValue.LastRead { get { return LastRead; } }

        public IEventSource EventSource { get { return m_owner; } }
        public void BeginRead(MessagePriority priority, object userToken, Response callback)
        {
            // The untyped callback is wrapped in a typed delegate. A null callback stays null, so
            // PerformRead skips it.
            ThreadInvoker.BeginInvoke(PerformRead, userToken,
                callback == null ? null : new Response<KindredData<IStdDrvControlBarInfo>>(response => callback(response))
                );
        }

        ResponseMessage IReadableValue.SynchronousRead(MessagePriority priority)
        {
            return SynchronousRead(priority);
        }

        private ResponseMessage<KindredData<IStdDrvControlBarInfo>> PerformRead(object userToken, Response<KindredData<IStdDrvControlBarInfo>> callback)
        {
            StdDrvControlBarInfo cbInfo = StdDrvControlBarInfo.GetControlBarInfo(Owner.Owner, Owner.DeviceInfo.ProductSeriesNumber);
            if (ReferenceEquals(cbInfo, null))
            {
                cbInfo = StdDrvControlBarInfo.DefaultDpiControlBar;
            }
            var data = new KindredData<IStdDrvControlBarInfo>(System.DateTime.UtcNow, cbInfo);
            LastRead = data;
            var response = new ResponseMessage<KindredData<IStdDrvControlBarInfo>>(data, data.UtcTimeStamp);

            // The event is raised before the callback is queued. The callback goes through
            // ThreadInvoker, so it runs asynchronously even on this path.
            m_owner.FireDataRead(new DataChangingInfo(new DataChangingDatum(response.ResponseData, this, response.ResultInfo)));

            if (callback != null)
                ThreadInvoker.BeginInvoke(callback, response);

            return response;
        }
    }
}
