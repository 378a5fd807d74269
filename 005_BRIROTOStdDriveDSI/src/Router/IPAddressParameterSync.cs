/*
 * Keeps four byte-sized DSI parameters, one per octet of an IPv4 address, in step with an address
 * value held elsewhere, and reports changes through the callback passed in. StartUpdates registers
 * the four scaled values with a DirectUpdate and then calls ForceUpdate once, so the callback gets
 * an address before any timed update arrives. Timed updates and ForceUpdate both build an address
 * from the four parameters and hand it to the callback. The two synchronize methods push an
 * address the other way, by writing to the device or by replacing cached reads, while the
 * synchronizing flag makes the update handler ignore events raised meanwhile. IsValid and
 * AddressError check the cached strings of the four octets.
 */
using System;
using System.Collections.Generic;
using System.Text;
using BRIROTO.DataModel;
using BRIROTO.BasicObjects;
using ElnoVan;
using BRIROTO.StdDrive.DSI.Properties;

namespace BRIROTO.StdDrive.DSI.Router
{
    /// <summary>
    /// Synchronizes parameter values
    /// </summary>
    internal class IPAddressParameterSync
    {
        /// <summary>
        /// Raises Update for the four scaled values once StartUpdates has added them; until then it
        /// holds no items.
        /// </summary>
        DirectUpdate m_timedUpdates;
        /// <summary>
        /// IP1 to IP4 hold the first to fourth octet in order; every method maps IP1 to
        /// IPAddressByte0 and IP4 to IPAddressByte3.
        /// </summary>
        DsiParameterItem IP1;
        DsiParameterItem IP2;
        DsiParameterItem IP3;
        DsiParameterItem IP4;
        Func<IPv4Address, ResultInfo> m_callback;
        DsiRouter m_owner;
        /// <summary>
        /// Set while a synchronize method is changing parameter values, so m_timedUpdates_Update
        /// returns without calling the callback for partly updated addresses.
        /// </summary>
        bool synchronizing = false;

        public IPAddressParameterSync(DsiParameterItem ip1, DsiParameterItem ip2, DsiParameterItem ip3, DsiParameterItem ip4, Func<IPv4Address, ResultInfo> callback, DsiRouter owner)
        {
            this.m_owner = owner;
            IP1 = ip1;
            IP2 = ip2;
            IP3 = ip3;
            IP4 = ip4;
            this.m_callback = callback;

            m_timedUpdates = new DirectUpdate();

            m_timedUpdates.CallbackData = CallbackData.Informational;
            // The handler uses e.Value.DataSource and e.Value.Data to pick up the value that
            // raised the event.
            m_timedUpdates.Update += new EventHandler<EventArgs<DirectUpdateInfo>>(m_timedUpdates_Update);
        }


        /// <summary>
        /// Dotted address built from each parameter's default internal data; each value is cast to
        /// byte, so a default of 300 would become 44.
        /// </summary>
        public string Default
        {
            get
            {
                IPv4Address adrs = new IPv4Address((byte)this.IP1.DefaultInternalData.Value_Integer,
                    (byte)this.IP2.DefaultInternalData.Value_Integer,
                    (byte)this.IP3.DefaultInternalData.Value_Integer,
                    (byte)this.IP4.DefaultInternalData.Value_Integer);
                return adrs.ToString();
            }
        }


        /// <summary>
        /// Items are registered before ForceUpdate so later changes are reported, while ForceUpdate
        /// delivers the current address at once.
        /// </summary>
        public void StartUpdates()
        {
            m_timedUpdates.Items.Add(this.IP1.ScaledValue);
            m_timedUpdates.Items.Add(this.IP2.ScaledValue);
            m_timedUpdates.Items.Add(this.IP3.ScaledValue);
            m_timedUpdates.Items.Add(this.IP4.ScaledValue);
            this.ForceUpdate();
        }

        void m_timedUpdates_Update(object sender, EventArgs<DirectUpdateInfo> e)
        {
            if (synchronizing)
            {
                return;
            }

            IPv4Address adrs = new IPv4Address(0, 0, 0, 0);
            try
            {
                byte res;
                // A cached string that is not an integer from 0 to 255, such as "256" or an empty
                // string, gives 0 for that octet.
                adrs.IPAddressByte0 = (byte.TryParse(this.IP1.ScaledValue.LastRead.Value_String, out res)) ? res : (byte)0;
                adrs.IPAddressByte1 = (byte.TryParse(this.IP2.ScaledValue.LastRead.Value_String, out res)) ? res : (byte)0;
                adrs.IPAddressByte2 = (byte.TryParse(this.IP3.ScaledValue.LastRead.Value_String, out res)) ? res : (byte)0;
                adrs.IPAddressByte3 = (byte.TryParse(this.IP4.ScaledValue.LastRead.Value_String, out res)) ? res : (byte)0;

                //change the data value if the value was provided
                if (object.ReferenceEquals(e.Value.DataSource, this.IP1.ScaledValue) && byte.TryParse(e.Value.Data.Value_String, out res))
                {
                    // Only the octet whose scaled value raised this event is replaced, using the
                    // data carried by the event; for example, if IP3 reports 20, byte 2 becomes 20
                    // while the other octets keep their cached values.
                    adrs.IPAddressByte0 = res;
                }
                if (object.ReferenceEquals(e.Value.DataSource, this.IP2.ScaledValue) && byte.TryParse(e.Value.Data.Value_String, out res))
                {
                    adrs.IPAddressByte1 = res;
                }
                if (object.ReferenceEquals(e.Value.DataSource, this.IP3.ScaledValue) && byte.TryParse(e.Value.Data.Value_String, out res))
                {
                    adrs.IPAddressByte2 = res;
                }
                if (object.ReferenceEquals(e.Value.DataSource, this.IP4.ScaledValue) && byte.TryParse(e.Value.Data.Value_String, out res))
                {
                    adrs.IPAddressByte3 = res;
                }
            }
            finally
            {
                // Runs even if an exception leaves the try block, so the callback then receives
                // the octets set so far with the rest 0, and the exception still propagates
                // afterwards.
                m_callback.Invoke(adrs);
            }
        }

        /// <summary>
        /// Sets the values of the parameters in the object using the UI values
        /// This may cause an value changed event if the value is different than
        /// the cached value.
        /// </summary>
        public ResultInfo SynchronizeParametersWithObject(IPv4Address address)
        {
            synchronizing = true; //prevent the callback during this process as the data changes first and then the type is updated
            // Every octet is written even if an earlier write fails; the four results are combined
            // into one AggregateResult in IP1 to IP4 order.
            List<ResultInfo> resultInfos = new List<ResultInfo>();
            resultInfos.Add(this.IP1.ScaledValue.SynchronousWrite(address.IPAddressByte0.ToString()).ResultInfo);
            resultInfos.Add(this.IP2.ScaledValue.SynchronousWrite(address.IPAddressByte1.ToString()).ResultInfo);
            resultInfos.Add(this.IP3.ScaledValue.SynchronousWrite(address.IPAddressByte2.ToString()).ResultInfo);
            resultInfos.Add(this.IP4.ScaledValue.SynchronousWrite(address.IPAddressByte3.ToString()).ResultInfo);
            synchronizing = false;
            return new AggregateResult(resultInfos);
        }

        /// <summary>
        /// Sets the values of the parameters in the object using the UI values
        /// without actually doing a write. This will raise a value changed event
        /// if the new cached values are different than the passed.
        /// </summary>
        public void SynchParametersWithObjectNoWrite(IPv4Address address, DateTime utcTimeStamp)
        {
            // Replaces each parameter's cached LastRead with the given octet and timestamp,
            // converting each byte through GetFullInternalData, with no device write.
            synchronizing = true;
            //convert from DSI address value to the actual internal data
            DsiParameterInternalValue internalValue = (DsiParameterInternalValue)this.IP1.InternalValue;
            internalValue.LastRead = this.IP1.GetFullInternalData(address.IPAddressByte0, utcTimeStamp);
            internalValue = (DsiParameterInternalValue)this.IP2.InternalValue;
            internalValue.LastRead = this.IP2.GetFullInternalData(address.IPAddressByte1, utcTimeStamp);
            internalValue = (DsiParameterInternalValue)this.IP3.InternalValue;
            internalValue.LastRead = this.IP3.GetFullInternalData(address.IPAddressByte2, utcTimeStamp);
            internalValue = (DsiParameterInternalValue)this.IP4.InternalValue;
            internalValue.LastRead = this.IP4.GetFullInternalData(address.IPAddressByte3, utcTimeStamp);
            synchronizing = false;
        }


        /// <summary>
        /// Reads the four octets from the device when online, otherwise uses the cached values; the
        /// address is first built from the cached values, which become the offline result.
        /// </summary>
        internal void ForceUpdate()
        {
            //default the values in case we aren't online when forcing the update
            IPv4Address address = new IPv4Address((byte)this.IP1.ScaledValue.LastRead.Value_Integer,
                   (byte)this.IP2.ScaledValue.LastRead.Value_Integer,
                    (byte)this.IP3.ScaledValue.LastRead.Value_Integer,
                    (byte)this.IP4.ScaledValue.LastRead.Value_Integer);


            if (m_owner.Connection.IsOnline)
            {
                // Reads go in order IP1 to IP4; the first failed read returns at once without
                // invoking the callback, so octets already read are dropped.
                var response = this.IP1.ScaledValue.SynchronousRead();
                if (!response.ResultInfo.IsSuccess)
                {
                    return;
                }
                address.IPAddressByte0 = (byte)response.ResponseData.Value_Integer;

                response = this.IP2.ScaledValue.SynchronousRead();
                if (!response.ResultInfo.IsSuccess)
                {
                    return;
                }
                address.IPAddressByte1 = (byte)response.ResponseData.Value_Integer;

                response = this.IP3.ScaledValue.SynchronousRead();
                if (!response.ResultInfo.IsSuccess)
                {
                    return;
                }
                address.IPAddressByte2 = (byte)response.ResponseData.Value_Integer;

                response = this.IP4.ScaledValue.SynchronousRead();
                if (!response.ResultInfo.IsSuccess)
                {
                    return;
                }
                address.IPAddressByte3 = (byte)response.ResponseData.Value_Integer;
            }
            // Reached offline with cached octets, or online only after all four reads succeed.
            m_callback.Invoke(address);
        }




        /// <summary>
        /// True only when all four cached strings parse as bytes; every octet is checked rather
        /// than stopping at the first failure.
        /// </summary>
        internal bool IsValid()
        {
            bool retVal = true;
            byte res;
            if (!byte.TryParse(this.IP1.ScaledValue.LastRead.Value_String, out res))
            {
                retVal = false;
            }
            if (!byte.TryParse(this.IP2.ScaledValue.LastRead.Value_String, out res))
            {
                retVal = false;
            }
            if (!byte.TryParse(this.IP3.ScaledValue.LastRead.Value_String, out res))
            {
                retVal = false;
            }
            if (!byte.TryParse(this.IP4.ScaledValue.LastRead.Value_String, out res))
            {
                retVal = false;
            }
            return retVal;
        }

        /// <summary>
        /// One line per octet whose cached string is not a byte, giving the octet number from 1 to
        /// 4 and the offending string; empty when IsValid would return true.
        /// </summary>
        public string AddressError
        {
            get
            {
                StringBuilder errorMessage = new StringBuilder();
                byte res;
                if (!byte.TryParse(this.IP1.ScaledValue.LastRead.Value_String, out res))
                {
                    errorMessage.AppendLine(string.Format(Resources.ByteOutOfRange, 1, this.IP1.ScaledValue.LastRead.Value_String));
                }
                if (!byte.TryParse(this.IP2.ScaledValue.LastRead.Value_String, out res))
                {
                    errorMessage.AppendLine(string.Format(Resources.ByteOutOfRange, 2, this.IP2.ScaledValue.LastRead.Value_String));
                }
                if (!byte.TryParse(this.IP3.ScaledValue.LastRead.Value_String, out res))
                {
                    errorMessage.AppendLine(string.Format(Resources.ByteOutOfRange, 3, this.IP3.ScaledValue.LastRead.Value_String));
                }
                if (!byte.TryParse(this.IP4.ScaledValue.LastRead.Value_String, out res))
                {
                    errorMessage.AppendLine(string.Format(Resources.ByteOutOfRange, 4, this.IP4.ScaledValue.LastRead.Value_String));
                }
                return errorMessage.ToString();
            }
        }
    }
}
