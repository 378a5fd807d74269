/*
 * Keeps one node-address parameter and a SingleByteAddress in step. StartUpdates subscribes the
 * parameter for write notifications and then reads it once, so the callback receives the current
 * address at start. Later notifications pass the parameter's last-read value on. Writing an
 * address sets a flag that mutes those notifications while the write runs.
 */
using System;
using System.Collections.Generic;
using BRIROTO.DataModel;
using BRIROTO.StdDrive.DPI.BasicParameters;
using BRIROTO.StdDrive.DPI.Parameters;
using ElnoVan;
using BRIROTO.BasicObjects;

namespace BRIROTO.StdDrive.DPI.Router
{
    class SingleByteParameterSync
    {
        private DirectUpdate m_timedUpdates;
        private DpiParameterInstance m_nodeAddress;
        private byte m_dataSize;
        private Func<SingleByteAddress, ResultInfo> m_callback;
        public SingleByteParameterSync(DpiParameterInstance nodeAddress, byte dataSize, Func<SingleByteAddress, ResultInfo> callback)
        {
            this.m_nodeAddress = nodeAddress;
            this.m_dataSize = dataSize;
            this.m_callback = callback;
            this.m_timedUpdates = new DirectUpdate();
            // Notifications are requested for written values, yet the handler builds the address
            // from the parameter's last read, not from the event data.
            this.m_timedUpdates.CallbackData = CallbackData.WroteValue;
            this.m_timedUpdates.Update += new EventHandler<ElnoVan.EventArgs<DirectUpdateInfo>>(m_timedUpdates_Update);
        }

        public void StartUpdates()
        {
            this.m_timedUpdates.Items.Add(m_nodeAddress.ScaledValue);
            ForceUpdate();
        }

        private bool synchronizing = false;
        void m_timedUpdates_Update(object sender, ElnoVan.EventArgs<DirectUpdateInfo> e)
        {
            // Set only by SynchronizeParametersWithObject, so this object's own write is not
            // reported back through the callback.
            if (this.synchronizing)
            {
                return;
            }

            SingleByteAddress address = new SingleByteAddress((byte)m_nodeAddress.ScaledValue.LastRead.Value_Integer);
            this.m_callback(address);
        }

        public ResultInfo SynchronizeParametersWithObject(BRIROTO.StdDrive.DPI.Router.SingleByteAddress address)
        {
            this.synchronizing = true;
            List<ResultInfo> results = new List<ResultInfo>();
            // The address is written in its string form, and the single result is wrapped in an
            // aggregate.
            results.Add(UpdateValue.SynchronousWrite(this.m_nodeAddress.ScaledValue, address.ToString(), MessagePriority.Polled).ResultInfo);
            this.synchronizing = false;
            return new AggregateResult(results);
        }


        internal void ForceUpdate()
        {
            ResponseMessage<KindredData<DpiParameterData>> read = this.m_nodeAddress.ScaledValue.SynchronousRead(MessagePriority.Polled);
            // A failed read leaves the callback uncalled.
            if (!read.ResultInfo.IsSuccess)
            {
                return;
            }
            SingleByteAddress address = new SingleByteAddress((byte)read.ResponseData.Value_Integer);
            this.m_callback(address);
        }
    }
}
