using System;
using BRIROTO.DataModel;
using BRIROTO.BasicObjects;
using ElnoVan;

namespace BRIROTO.StdDrive.DSI.Router
{
    /// <summary>
    /// Synchronizes parameter values
    /// </summary>
    internal class DhcpParameterSync
    {
        DirectUpdate m_timedUpdates;
        DsiParameterItem m_dhcp;
        Func<DHCPSelection, ResultInfo> m_callback;
        /// <summary>
        /// Each DHCPSelection is linked to the raw parameter value given at construction. Raw
        /// values that match none of them are ignored, never reported.
        /// </summary>
        int m_paramtersValue;
        int m_bootPValue;
        int m_dhcpValue;
        bool synchronizing = false;
        DsiRouter m_owner;

        public DhcpParameterSync(DsiParameterItem nodeAddress, int paramVal, int bootPVal, int dhcpVal, Func<DHCPSelection, ResultInfo> callback, DsiRouter owner)
        {
            this.m_owner = owner;
            this.m_paramtersValue = paramVal;
            this.m_bootPValue = bootPVal;
            this.m_dhcpValue = dhcpVal;
            this.m_dhcp = nodeAddress;
            this.m_callback = callback;
            m_timedUpdates = new DirectUpdate();
            m_timedUpdates.CallbackData = CallbackData.Informational;
            m_timedUpdates.Update += new EventHandler<EventArgs<DirectUpdateInfo>>(m_timedUpdates_Update);
        }

        public int ParamtersValue
        {
            get { return m_paramtersValue; }
        }

        public int BootPValue
        {
            get { return m_bootPValue; }
        }

        public int DHCPValue
        {
            get { return m_dhcpValue; }
        }

        public DsiParameterItem Parameter
        {
            get { return m_dhcp; }
        }

        public void StartUpdates()
        {
            m_timedUpdates.Items.Add(this.m_dhcp.ScaledValue);
            this.ForceUpdate();
        }

        void m_timedUpdates_Update(object sender, EventArgs<DirectUpdateInfo> e)
        {
            if (synchronizing)
            {
                return;
            }
            int val = (int)m_dhcp.InternalValue.LastRead.Value_Integer;
            // If two of the configured values are the same, the first match in the order
            // Parameters, BootP, DHCP wins. For example, if the BootP and DHCP values are both 2,
            // then 2 reads back as BootP.
            DHCPSelection retVal = DHCPSelection.Parameters;
            if (val == m_paramtersValue)
            {
                retVal = DHCPSelection.Parameters;
            }
            else if (val == m_bootPValue)
            {
                retVal = DHCPSelection.BootP;
            }
            else if (val == m_dhcpValue)
            {
                retVal = DHCPSelection.DHCP;
            }
            else
            {
                //not valid
                return;
            }
            // The callback runs only for a recognised value. An unknown value leaves the caller
            // showing its last selection.
            m_callback.Invoke(retVal);
        }


        internal void ForceUpdate()
        {
            DHCPSelection retVal = DHCPSelection.Parameters;
            // The value is read as a byte, unlike the update handler's int. A raw value of 256
            // truncates to 0 and can then match the Parameters value instead of being rejected.
            byte val = 0;
            if (m_owner.Connection.IsOnline)
            {
                var response = this.m_dhcp.InternalValue.SynchronousRead();
                if (!response.ResultInfo.IsSuccess)
                {
                    // If the read fails, the method returns without a callback and does not fall
                    // back to the cached value.
                    return;
                }
                val = (byte)response.ResponseData.Value_Integer;
            }
            else
            {
                val = (byte)m_dhcp.InternalValue.LastRead.Value_Integer;
            }

            if (val == m_paramtersValue)
            {
                retVal = DHCPSelection.Parameters;
            }
            else if (val == m_bootPValue)
            {
                retVal = DHCPSelection.BootP;
            }
            else if (val == m_dhcpValue)
            {
                retVal = DHCPSelection.DHCP;
            }
            else
            {
                //not valid
                return;
            }
            m_callback.Invoke(retVal);
        }

        /// <summary>
        /// Sets the values of the parameters in the object using the UI values
        /// This may cause an value changed event if the value is different than
        /// the cached value.
        /// </summary>
        public ResultInfo SynchronizeParametersWithObject(DHCPSelection selection)
        {
            // -1 marks a selection with no mapped value. The write is then skipped and success is
            // still returned.
            int val = -1;
            switch (selection)
            {
                case DHCPSelection.DHCP:
                    val = this.m_dhcpValue;
                    break;
                case DHCPSelection.BootP:
                    val = this.m_bootPValue;
                    break;
                case DHCPSelection.Parameters:
                    val = this.m_paramtersValue;
                    break;

            }
            var retVal = ResultInfo.GetSuccessResult();

            if (val != -1)
            {
                //Prevent the callback during this process as the data changes first and then the type is updated
                synchronizing = true;
                // The selection is written as its decimal text through the scaled value, the same
                // path the update handler reads back.
                retVal = this.m_dhcp.ScaledValue.SynchronousWrite(val.ToString()).ResultInfo;
                synchronizing = false;
            }
            return retVal;
        }

        /// <summary>
        /// Sets the values of the parameters in the object using the UI values
        /// without actually doing a write. This will raise a value changed event
        /// if the new cached values are different than the passed.
        /// </summary>
        public void SynchParametersWithObjectNoWrite(DHCPSelection selection, DateTime utcTimeStamp)
        {
            //Prevent the callback during this process as the data changes first and then the type is updated
            synchronizing = true;
            //convert from DSI address value to the actual internal data
            int val = -1;
            // An unmapped selection leaves val at -1. The ushort cast below then caches 65535.
            switch (selection)
            {
                case DHCPSelection.DHCP:
                    val = this.m_dhcpValue;
                    break;
                case DHCPSelection.BootP:
                    val = this.m_bootPValue;
                    break;
                case DHCPSelection.Parameters:
                    val = this.m_paramtersValue;
                    break;

            }
            DsiParameterInternalValue internalValue = (DsiParameterInternalValue)this.m_dhcp.InternalValue;
            internalValue.LastRead = this.m_dhcp.GetFullInternalData((ushort)val, utcTimeStamp);
            synchronizing = false;
        }
    }
}
