/*
 * Keeps four byte-sized drive parameters and a DpiIPv4Address in step. StartUpdates subscribes the
 * four scaled values for read notifications, and each notification rebuilds the whole address and
 * passes it to the callback. SynchronizeParametersWithObject writes an address back, one byte per
 * parameter. Both paths share an interlocked flag, so whichever starts second is dropped or
 * canceled rather than run.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using BRIROTO.DataModel;
using BRIROTO.StdDrive.DPI.BasicParameters;
using BRIROTO.StdDrive.DPI.Parameters;
using ElnoVan;
using BRIROTO.BasicObjects;

namespace BRIROTO.StdDrive.DPI.Router
{
    class IPAddressParameterSync
    {
        private DirectUpdate m_timedUpdates;
        /// <summary>
        /// IP1 to IP4 hold address bytes 0 to 3 in that order.
        /// </summary>
        private DpiParameterInstance IP1, IP2, IP3, IP4;
        private byte m_dataSize;
        private Func<DpiIPv4Address, ResultInfo> m_callback;
        public IPAddressParameterSync(DpiParameterInstance ip1, DpiParameterInstance ip2, DpiParameterInstance ip3, DpiParameterInstance ip4, byte dataSize, Func<DpiIPv4Address, ResultInfo> callback)
        {
            this.IP1 = ip1;
            this.IP2 = ip2;
            this.IP3 = ip3;
            this.IP4 = ip4;
            this.m_dataSize = dataSize;
            this.m_callback = callback;
            this.m_timedUpdates = new DirectUpdate();
            this.m_timedUpdates.CallbackData = CallbackData.ReadValue;
            this.m_timedUpdates.Update += new EventHandler<ElnoVan.EventArgs<DirectUpdateInfo>>(m_timedUpdates_Update);
        }
        
        /// <summary>
        /// Notifications are raised only after this registers the four values, because the
        /// constructor alone subscribes nothing.
        /// </summary>
        public void StartUpdates()
        {
            this.m_timedUpdates.Items.Add(IP1.ScaledValue);
            this.m_timedUpdates.Items.Add(IP2.ScaledValue);
            this.m_timedUpdates.Items.Add(IP3.ScaledValue);
            this.m_timedUpdates.Items.Add(IP4.ScaledValue);
            ForceUpdate();
        }

        private int synchronizing = 0;
        void m_timedUpdates_Update(object sender, ElnoVan.EventArgs<DirectUpdateInfo> e)
        {
            // Interlocked.Exchange sets the flag and returns its old value atomically, so a
            // notification arriving while a write or another notification runs is dropped, not
            // queued.
            if (Interlocked.Exchange(ref synchronizing, 1) == 1)
            {
                return;
            }

            try
            {
                // Each byte starts as its parameter's last-read value cast to byte, so the
                // callback always receives a complete address rather than only the changed byte.
                DpiIPv4Address u32 = new DpiIPv4Address(
                    (byte)IP1.ScaledValue.LastRead.Value_Integer,
                    (byte)IP2.ScaledValue.LastRead.Value_Integer,
                    (byte)IP3.ScaledValue.LastRead.Value_Integer,
                    (byte)IP4.ScaledValue.LastRead.Value_Integer,
                    m_dataSize);

                // For the parameter that raised the event, the byte is taken from the event data
                // instead of from its last read.
                if (object.ReferenceEquals(e.Value.DataSource, IP1.ScaledValue))
                {
                    u32.IPAddressByte0 = (byte)e.Value.Data.Value_Integer;
                }

                if (object.ReferenceEquals(e.Value.DataSource, IP2.ScaledValue))
                {
                    u32.IPAddressByte1 = (byte)e.Value.Data.Value_Integer;
                }

                if (object.ReferenceEquals(e.Value.DataSource, IP3.ScaledValue))
                {
                    u32.IPAddressByte2 = (byte)e.Value.Data.Value_Integer;
                }

                if (object.ReferenceEquals(e.Value.DataSource, IP4.ScaledValue))
                {
                    u32.IPAddressByte3 = (byte)e.Value.Data.Value_Integer;
                }

                this.m_callback(u32);
            }
            finally
            {
                Interlocked.Exchange(ref synchronizing, 0);
            }
        }

        public ResultInfo SynchronizeParametersWithObject(BRIROTO.StdDrive.DPI.Router.DpiIPv4Address address)
        {
            // While a notification is being handled, the write is canceled instead of waiting for
            // it to finish.
            if (Interlocked.Exchange(ref synchronizing, 1) == 1)
            {
                return ResultInfo.GetCanceledResult();
            }

            ResultInfo result;
            try
            {
                // All four writes run in order even if an earlier one fails, and their results are
                // combined into one aggregate. Each byte is written as its decimal string.
                result = new AggregateResult(new List<ResultInfo> {				
					UpdateValue.SynchronousWrite(this.IP1.ScaledValue, address.IPAddressByte0.ToString(), MessagePriority.Polled).ResultInfo,
					UpdateValue.SynchronousWrite(this.IP2.ScaledValue, address.IPAddressByte1.ToString(), MessagePriority.Polled).ResultInfo,
					UpdateValue.SynchronousWrite(this.IP3.ScaledValue, address.IPAddressByte2.ToString(), MessagePriority.Polled).ResultInfo,
					UpdateValue.SynchronousWrite(this.IP4.ScaledValue, address.IPAddressByte3.ToString(), MessagePriority.Polled).ResultInfo});
            }
            finally
            {
                Interlocked.Exchange(ref synchronizing, 0);
            }
            
            return result;
        }
        
        internal void ForceUpdate()
        {
        }
    }
}
