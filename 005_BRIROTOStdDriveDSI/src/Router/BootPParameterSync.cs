using System;
using BRIROTO.DataModel;
using BRIROTO.BasicObjects;
using ElnoVan;

namespace BRIROTO.StdDrive.DSI.Router
{
    /// <summary>
    /// Synchronizes parameter values
    /// </summary>
    internal class BootPParameterSync
    {
        /// <summary>
        /// Comments here document the sync pattern. Each parameter is watched through a
        /// DirectUpdate and its value goes to the owner's callback; this class maps the parameter
        /// value to a bool using the enabled and disabled values given at construction.
        /// </summary>
        DirectUpdate m_timedUpdates;
        DsiParameterItem m_bootP;
        Func<bool, ResultInfo> m_callback;
        int m_enabledValue;
        int m_disabledValue;
        /// <summary>
        /// Set only while this class writes or caches a value, so the update handler does not echo
        /// that change back to the callback.
        /// </summary>
        bool synchronizing = false;
        DsiRouter m_owner;

        public BootPParameterSync(DsiParameterItem nodeAddress, int enabledValue, int disabledValue, Func<bool, ResultInfo> callback, DsiRouter owner)
        {
            this.m_owner = owner;
            this.m_enabledValue = enabledValue;
            this.m_disabledValue = disabledValue;
            this.m_bootP = nodeAddress;
            this.m_callback = callback;
            m_timedUpdates = new DirectUpdate();
            m_timedUpdates.CallbackData = CallbackData.Informational;
            m_timedUpdates.Update += new EventHandler<EventArgs<DirectUpdateInfo>>(m_timedUpdates_Update);
        }

        public DsiParameterItem Parameter
        {
            get { return m_bootP; }
        }

        public int EnabledValue
        {
            get { return m_enabledValue; }
        }

        public int DisabledValue
        {
            get { return m_disabledValue; }
        }

        public void StartUpdates()
        {
            // The parameter must be registered for updates before the first forced read, so that
            // changes after that read reach the handler.
            m_timedUpdates.Items.Add(m_bootP.ScaledValue);
            this.ForceUpdate();
        }

        void m_timedUpdates_Update(object sender, EventArgs<DirectUpdateInfo> e)
        {
            if (synchronizing)
            {
                return;
            }
            // This reads the cached internal value, not the update's payload. A value matching
            // neither the enabled nor the disabled value raises no callback, so the last reported
            // state stands.
            int val = (int)m_bootP.InternalValue.LastRead.Value_Integer;

            if (val == m_disabledValue)
            {
                m_callback.Invoke(false);
            }
            else if (val == m_enabledValue)
            {
                m_callback.Invoke(true);
            }
        }


        internal void ForceUpdate()
        {
            // Offline, the cached value is used. Online, a failed read returns before the callback
            // runs, so the caller keeps its previous state.
            int val = 0;
            if (m_owner.Connection.IsOnline)
            {
                var response = this.m_bootP.InternalValue.SynchronousRead();
                if (!response.ResultInfo.IsSuccess)
                {
                    return;
                }
                val = (int)response.ResponseData.Value_Integer;
            }
            else
            {
                val = (int)m_bootP.InternalValue.LastRead.Value_Integer;
            }

            if (val == m_disabledValue)
            {
                m_callback.Invoke(false);
            }
            else if (val == m_enabledValue)
            {
                m_callback.Invoke(true);
            }
        }

        /// <summary>
        /// Sets the values of the parameters in the object using the UI values
        /// This may cause an value changed event if the value is different than
        /// the cached value.
        /// </summary>
        public ResultInfo SynchronizeParametersWithObject(bool bootP)
        {
            //Prevent the callback during this process as the data changes first and then the type is updated
            synchronizing = true;
            // If the enabled and disabled values are the same number, a false request writes that
            // same number too, so on readback it always maps to true.
            var val = (bootP) ? m_enabledValue : m_disabledValue;
            // The flag is cleared only after the write returns. If the write throws, it stays set
            // and all later updates are ignored.
            var retVal = this.m_bootP.ScaledValue.SynchronousWrite(val.ToString()).ResultInfo;
            synchronizing = false;
            return retVal;
        }

        /// <summary>
        /// Sets the values of the parameters in the object using the UI values
        /// without actually doing a write. This will raise a value changed event
        /// if the new cached values are different than the passed.
        /// </summary>
        public void SynchParametersWithObjectNoWrite(bool bootP, DateTime utcTimeStamp)
        {
            //Prevent the callback during this process as the data changes first and then the type is updated
            synchronizing = true;
            var val = (bootP) ? m_enabledValue : m_disabledValue;
            //convert from DSI address value to the actual internal data
            DsiParameterInternalValue internalValue = (DsiParameterInternalValue)this.m_bootP.InternalValue;
            // The chosen value is cast to ushort, so a negative enabled or disabled value wraps.
            // For example, -1 becomes 65535.
            internalValue.LastRead = this.m_bootP.GetFullInternalData((ushort)val, utcTimeStamp);
            synchronizing = false;
        }


    }
}
