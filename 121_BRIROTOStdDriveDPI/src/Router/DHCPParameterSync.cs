/*
 * Keeps a DPI parameter that selects the address source in step with a DHCPSelection value, in
 * both directions. Three configured integers map the parameter's raw value to Parameters, BootP or
 * DHCP. Values read by the periodic DirectUpdate feed or by ForceUpdate are mapped and passed to
 * the callback, and unmatched values are dropped. StartUpdates must be called to register the
 * parameter with the feed. SynchronizeParametersWithObject writes in the other direction and sets
 * the shared synchronizing flag, so the update handler ignores notifications that arrive during
 * the write.
 */
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using System;
using BRIROTO.StdDrive.DPI.Parameters;
using BRIROTO.StdDrive.DPI.BasicParameters;

namespace BRIROTO.StdDrive.DPI.Router
{
    class DHCPParameterSync
    {
        /// <summary>
        /// The feed is created in the constructor but watches nothing until StartUpdates adds the
        /// parameter's ScaledValue to its Items.
        /// </summary>
        DirectUpdate m_timedUpdates;
        DpiParameterInstance m_dhcp;
        Func<DHCPSelection, ResultInfo> m_callback;
        /// <summary>
        /// Raw values for each selection are checked in the order parameters, BootP, DHCP, so if
        /// two are equal the earlier one wins.
        /// </summary>
        int m_paramtersValue;
        int m_bootPValue;
        int m_dhcpValue;

        public DHCPParameterSync(
            DpiParameterInstance dhcpParameter, 
            int paramVal, int bootPVal, int dhcpVal, 
            Func<DHCPSelection, ResultInfo> callback
            )
        {
            m_paramtersValue = paramVal;
            m_bootPValue = bootPVal;
            m_dhcpValue = dhcpVal;
            m_dhcp = dhcpParameter;
            m_callback = callback;
            m_timedUpdates = new DirectUpdate();
            m_timedUpdates.CallbackData = CallbackData.Value;
            m_timedUpdates.Update += new EventHandler<ElnoVan.EventArgs<DirectUpdateInfo>>(m_timedUpdates_Update);
        }

        /// <summary>
        /// Runs on each DirectUpdate tick and reads InternalValue.LastRead rather than the event
        /// args, then maps the value the same way ForceUpdate does.
        /// </summary>
        void m_timedUpdates_Update(object sender, ElnoVan.EventArgs<DirectUpdateInfo> e)
        {
            // This flag is set only while SynchronizeParametersWithObject is writing, so ticks
            // that arrive mid-write report nothing.
            if(synchronizing)
            {
                return;
            }
            // The value is compared as a byte: with 0, 1 and 2 configured, a read of 2 yields DHCP
            // and a read of 7 produces no callback.
            byte val 
                = (byte) (m_dhcp.InternalValue.LastRead).Value_Integer;
            DHCPSelection selection = DHCPSelection.Parameters;
            if (val == m_paramtersValue)
            {
                selection = DHCPSelection.Parameters;
            }
            else if (val == m_bootPValue)
            {
                selection = DHCPSelection.BootP;
            }
            else if (val == m_dhcpValue)
            {
                selection = DHCPSelection.DHCP;
            }
            else
            {
                return;
            }
            m_callback(selection);
        }
        public int ParamtersValue { get { return m_paramtersValue; } }
        public int BootPValue { get { return m_bootPValue; } }
        public int DHCPValue { get { return m_dhcpValue; } }
        /// <summary>
        /// The parameter is added to the feed first, then one synchronous read reports the current
        /// value at once instead of waiting for the first tick.
        /// </summary>
        public void StartUpdates()
        {
            m_timedUpdates.Items.Add(m_dhcp.ScaledValue);
            ForceUpdate();
        }
        bool synchronizing = false;
        /// <summary>
        /// Maps the selection to its configured raw value and writes it synchronously as a string
        /// through ScaledValue, returning that write's result.
        /// </summary>
        public ResultInfo SynchronizeParametersWithObject(DHCPSelection selection)
        {
            int val ;
            switch (selection)
            {
                case DHCPSelection.DHCP:
                    val = m_dhcpValue;
                    break;
                case DHCPSelection.BootP:
                    val = m_bootPValue;
                    break;
                case DHCPSelection.Parameters:
                    val = m_paramtersValue;
                    break;
                default:
                    // -1 marks an unrecognised selection, so the write is skipped and a success
                    // result is returned.
                    val = -1;
                    break;
            }
            ResultInfo res = ResultInfo.GetSuccessResult();
            if (val != -1)
            {
                synchronizing = true;
                res = m_dhcp.ScaledValue.SynchronousWrite(val.ToString(), MessagePriority.User).ResultInfo;
                synchronizing = false;
            }
            return res;
           
        }
        /// <summary>
        /// Makes one synchronous read of InternalValue; if the read fails it returns silently
        /// without calling the callback.
        /// </summary>
        internal void ForceUpdate()
        {
            ResponseMessage<KindredData<DpiParameterData>> response 
                = m_dhcp.InternalValue.SynchronousRead(MessagePriority.User);
            if (!response.ResultInfo.IsSuccess)
            {
                return;
            }
            DHCPSelection selection = DHCPSelection.Parameters;
            byte val = (byte) response.ResponseData.Value_Integer;
            if (val == m_paramtersValue)
            {
                selection = DHCPSelection.Parameters;
            }
            else if (val == m_bootPValue)
            {
                selection = DHCPSelection.BootP;
            }
            else if (val == m_dhcpValue)
            {
                selection = DHCPSelection.DHCP;
            }
            else
            {
                return;
            }
            m_callback(selection);

        }
    }
}
