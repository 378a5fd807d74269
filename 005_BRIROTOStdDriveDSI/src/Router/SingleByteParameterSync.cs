using System;
using System.Collections.Generic;
using BRIROTO.DataModel;
using BRIROTO.BasicObjects;
using ElnoVan;

namespace BRIROTO.StdDrive.DSI.Router
{
    /// <summary>
    /// Used to synch paremeters with a single byte
    /// </summary>
    internal class SingleByteParameterSync
    {
        /// <summary>
        /// This reports a single parameter as a byte, such as a node address, to the callback.
        /// </summary>
        DirectUpdate m_timedUpdates;
        DsiParameterItem m_nodeAddress;
        Func<byte, ResultInfo> m_callback;
        bool synchronizing;
        DsiRouter m_owner;

        /// <summary>
        /// Constructor
        /// </summary>
        public SingleByteParameterSync(DsiParameterItem nodeAddress, Func<byte, ResultInfo> callback, DsiRouter owner)
        {
            this.m_owner = owner;
            this.m_nodeAddress = nodeAddress;
            this.m_callback = callback;
            m_timedUpdates = new DirectUpdate();
            m_timedUpdates.CallbackData = CallbackData.Informational;
            m_timedUpdates.Update += new EventHandler<EventArgs<DirectUpdateInfo>>(m_timedUpdates_Update);
        }

        public DsiParameterItem Parameter
        {
            get { return m_nodeAddress; }
        }


        public void StartUpdates()
        {
            m_timedUpdates.Items.Add(this.m_nodeAddress.ScaledValue);
            this.ForceUpdate();
        }

        void m_timedUpdates_Update(object sender, EventArgs<DirectUpdateInfo> e)
        {
            if (synchronizing)
            {
                return;
            }
            // The value is truncated to a byte, not range-checked. For example, 258 is reported as
            // 2.
            byte address = (byte)m_nodeAddress.ScaledValue.LastRead.Value_Integer;
            m_callback.Invoke(address);
        }

        internal void ForceUpdate()
        {
            // If an online read fails, the method returns without a callback and leaves the cached
            // value unused.
            byte address = 0;
            if (m_owner.Connection.IsOnline)
            {
                var response = this.m_nodeAddress.ScaledValue.SynchronousRead();
                if (!response.ResultInfo.IsSuccess)
                {
                    return;
                }
                address = (byte)response.ResponseData.Value_Integer;
            }
            else
            {
                // Offline, the last cached value is reported, with the same byte truncation as the
                // update handler.
                address = (byte)m_nodeAddress.ScaledValue.LastRead.Value_Integer;
            }
            m_callback.Invoke(address);
        }

        /// <summary>
        /// Sets the values of the parameters in the object using the UI values
        /// This may cause an value changed event if the value is different than
        /// the cached value.
        /// </summary>
        public ResultInfo SynchronizeParametersWithObject(byte address)
        {
            synchronizing = true; //prevent the callback during this process as the data changes first and then the type is updated
            List<ResultInfo> resultInfos = new List<ResultInfo>();
            //This writes the matching DSI Address which sets the internal values.
            resultInfos.Add(this.m_nodeAddress.ScaledValue.SynchronousWrite(address.ToString()).ResultInfo);
            synchronizing = false;
            return new AggregateResult(resultInfos);
        }

        /// <summary>
        /// Sets the values of the parameters in the object using the UI values
        /// without actually doing a write. This will raise a value changed event
        /// if the new cached values are different than the passed.
        /// </summary>
        public void SynchParametersWithObjectNoWrite(byte address, DateTime utcTimeStamp)
        {
            // Only the cache is replaced here. The byte widens to ushort with no loss, so any
            // address from 0 to 255 is stored unchanged.
            synchronizing = true;
            //convert from DSI address value to the actual internal data
            DsiParameterInternalValue internalValue = (DsiParameterInternalValue)this.m_nodeAddress.InternalValue;
            internalValue.LastRead = this.m_nodeAddress.GetFullInternalData(address, utcTimeStamp);
            synchronizing = false;
        }



    }
}
