/*
 * Exposes the alarm manager's two global history settings as a bindable view model. Each setter
 * forwards its value to SetGlobalAlarmSettingProperty and updates the local field only when that
 * returns true. Unlike the per-alarm view model, it raises PropertyChanged either way, so a bound
 * view rereads the property and shows the unchanged value after a refused edit.
 */
using System.ComponentModel;
using System.Windows.Forms;

using JALROTIX.PVcBridgePackage.Interfaces;
using JALROTIX.CommonLibrary.Runtime.AlarmManager;

namespace JALROTIX.PVcAlarmPackage.VM
{
    public class VMGlobalAlarmSetting : INotifyPropertyChanged
    {
        // reference to the alarm service
        //
        IPVcAlarmManager m_AlarmSvc = null;

        private bool m_HistoryPowerCycle;
        /// <summary>
        /// This default of 50 holds only with the constructor that takes just the manager. The
        /// other constructor copies the value from the given setting.
        /// </summary>
        private uint m_HistorySize = 50;

        #region properties
        public bool HistoryPowerCycle
        {
            get
            {
                return m_HistoryPowerCycle;
            }
            set
            {
                if (m_AlarmSvc != null && m_AlarmSvc.SetGlobalAlarmSettingProperty("HistoryPowerCycle", value) == true)
                {
                    m_HistoryPowerCycle = value;
                }
                NotifyPropertyChanged("HistoryPowerCycle");
            }
        }

        public uint HistorySize
        {
            get
            {
                return m_HistorySize;
            }
            set
            {
                if (m_AlarmSvc != null && m_AlarmSvc.SetGlobalAlarmSettingProperty("HistorySize", value) == true)
                {
                    m_HistorySize = value;
                }
                NotifyPropertyChanged("HistorySize");
            }
        }

        #endregion

        /// <summary>
        /// Leaves both fields at their defaults (false and 50) without reading anything from the
        /// manager.
        /// </summary>
        public VMGlobalAlarmSetting(IPVcAlarmManager svc)
        {
            m_AlarmSvc = svc;
        }

        /// <summary>
        /// Copies both settings without calling the manager, so no events fire and svc may be null.
        /// </summary>
        public VMGlobalAlarmSetting(GlobalAlarmSetting globalAlarmSetting, IPVcAlarmManager svc)
        {
            m_HistoryPowerCycle = globalAlarmSetting.HistoryPowerCycle;
            m_HistorySize = globalAlarmSetting.HistorySize;
            m_AlarmSvc = svc;
        }

        #region IPropertyChanged Members

        protected void NotifyPropertyChanged(string info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        #endregion // INotifyPropertyChanged
    }
}
