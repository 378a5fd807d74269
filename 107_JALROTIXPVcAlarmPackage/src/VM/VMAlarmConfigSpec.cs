/*
 * Wraps one alarm configuration as a bindable view model. The constructor copies every field from
 * an AlarmConfigSpec, and GetAlarmConfigSpec builds a new one from the current fields. Most
 * setters first normalize the value, then send it to the alarm manager through
 * SetAlarmConfigSpecProperty, keyed by alarm id and property name. They update the local field and
 * raise PropertyChanged only when that call returns true. Changing the trigger data type or edge
 * detection rereads the stored spec from the manager and refreshes the dependent fields from it.
 * SetAlarmMessage and SetAlarmTrigger change the local copy without calling the manager.
 */
using System.ComponentModel;
using System.Windows.Forms;

using JALROTIX.PVcBridgePackage.Interfaces;
using JALROTIX.CommonLibrary.Runtime.AlarmManager;
using JALROTIX.PVcCommonLibrary.Designtime.Enumerations;

namespace JALROTIX.PVcAlarmPackage.VM
{
    public class VMAlarmConfigSpec: INotifyPropertyChanged
    {
        // reference to the alarm service
        //
        IPVcAlarmManager m_AlarmSvc = null;

        // alarm identifier
        //
        int m_Id = -1;

        // attributes that define the trigger
        //
        string m_TriggerAddress = string.Empty;
        EnumTriggerDataType m_TriggDataType = EnumTriggerDataType.DIGITAL;
        EnumEdgeDetect m_EdgeDetect = EnumEdgeDetect.MULTIPLE_ON_TO_MULTIPLE_OFF;
        /// <summary>
        /// Once set through TriggerValue while the type is DIGITAL, this holds only 0 or 1.
        /// </summary>
        double m_TriggerValue = 0;

        // attributes that define the deadband
        //
        double m_DeadBandLevel = 0.0;               // percent for analog
        /// <summary>
        /// Decides how DeadBandLevel is clamped: ANALOG limits it to 0–100, and any other type only
        /// to non-negative values.
        /// </summary>
        EnumDeadBandType m_DeadBandType = EnumDeadBandType.ANALOG;

        // alarm behavior
        //
        string m_AlarmMessage = string.Empty;
        bool m_AckRequired = true;
        bool m_DispReq = true;
        bool m_Log = true;
        /// <summary>
        /// Both colors are stored and forwarded as raw unsigned values, with no conversion done
        /// here.
        /// </summary>
        uint m_BackColor = 0;
        uint m_ForeColor = 0;

        /// <summary>
        /// Copies every field straight from the given spec without calling the manager. No
        /// PropertyChanged events fire, and no trimming or clamping is applied to the incoming
        /// values. svc may be null.
        /// </summary>
        public VMAlarmConfigSpec(AlarmConfigSpec alarmConfigSpec, IPVcAlarmManager svc)
        {
            m_AlarmSvc = svc;

            m_Id = alarmConfigSpec.Id;
            m_AckRequired = alarmConfigSpec.AckRequired;
            m_AlarmMessage = alarmConfigSpec.AlarmMessage;
            m_BackColor = alarmConfigSpec.BackColor;
            m_DeadBandLevel = alarmConfigSpec.DeadBandLevel;
            m_DeadBandType = alarmConfigSpec.DeadBandType;
            m_DispReq = alarmConfigSpec.DispReq;
            m_EdgeDetect = alarmConfigSpec.EdgeDetect;
            m_ForeColor = alarmConfigSpec.ForeColor;
            m_Log = alarmConfigSpec.Log;
            m_TriggDataType = alarmConfigSpec.TriggDataType;
            m_TriggerAddress = alarmConfigSpec.TriggerAddress;
            m_TriggerValue = alarmConfigSpec.TriggerValue;
        }

        /// <summary>
        /// Built only from local fields, so the result holds the edits the manager accepted plus
        /// any made through SetAlarmMessage and SetAlarmTrigger. It is not reread from the manager.
        /// </summary>
        public AlarmConfigSpec GetAlarmConfigSpec()
        {
            AlarmConfigSpec alarmConfigSpec = new AlarmConfigSpec();
            alarmConfigSpec.Id = m_Id;
            alarmConfigSpec.AckRequired = m_AckRequired;
            alarmConfigSpec.AlarmMessage = m_AlarmMessage;
            alarmConfigSpec.BackColor = m_BackColor;
            alarmConfigSpec.DeadBandLevel = m_DeadBandLevel;
            alarmConfigSpec.DeadBandType = m_DeadBandType;
            alarmConfigSpec.DispReq = m_DispReq;
            alarmConfigSpec.EdgeDetect = m_EdgeDetect;
            alarmConfigSpec.ForeColor = m_ForeColor;
            alarmConfigSpec.Log = m_Log;
            alarmConfigSpec.TriggDataType = m_TriggDataType;
            alarmConfigSpec.TriggerAddress = m_TriggerAddress;
            alarmConfigSpec.TriggerValue = m_TriggerValue;
            return alarmConfigSpec;
        }

        #region properties
        /// <summary>
        /// Read-only, because the id is the key for every manager call this instance makes.
        /// </summary>
        public int Id
        {
            get
            {
                return m_Id;
            }
        }
        public string TriggerAddress
        {
            get
            {
                return m_TriggerAddress;
            }
            set
            {
                // Surrounding whitespace is stripped before the value reaches the manager: for
                // example, "  T1 " is sent and stored as "T1". A null value is passed on
                // untrimmed.
                string newVal = value;
                if (newVal != null)
                    newVal = newVal.Trim();
                // If the manager is missing or refuses the value, the old address stays and no
                // event is raised.
                if (m_AlarmSvc != null && m_AlarmSvc.SetAlarmConfigSpecProperty(m_Id, "TriggerAddress", newVal) == true)
                {
                    m_TriggerAddress = newVal;
                    NotifyPropertyChanged("TriggerAddress");
                }
            }
        }
        public EnumTriggerDataType TriggDataType
        {
            get
            {
                return m_TriggDataType;
            }
            set
            {
                if (m_AlarmSvc != null && m_AlarmSvc.SetAlarmConfigSpecProperty(m_Id, "TriggDataType", value) == true)
                {
                    m_TriggDataType = value;
                    NotifyPropertyChanged("TriggDataType");
                    // After a type change, the manager's stored spec is reread, and edge
                    // detection, trigger value and deadband settings are copied from it with an
                    // event for each. If the reread fails, those four fields keep their old local
                    // values.
                    AlarmConfigSpec alarmConfigSpec;
                    if (m_AlarmSvc.GetAlarmConfigSpec(m_Id, out alarmConfigSpec) == true)
                    {
                        m_EdgeDetect = alarmConfigSpec.EdgeDetect;
                        NotifyPropertyChanged("EdgeDetect");
                        m_TriggerValue = alarmConfigSpec.TriggerValue;
                        NotifyPropertyChanged("TriggerValue");
                        m_DeadBandType = alarmConfigSpec.DeadBandType;
                        NotifyPropertyChanged("DeadBandType");
                        m_DeadBandLevel = alarmConfigSpec.DeadBandLevel;
                        NotifyPropertyChanged("DeadBandLevel");
                    }
                }
            }
        }
        public EnumEdgeDetect EdgeDetect
        {
            get
            {
                return m_EdgeDetect;
            }
            set
            {
                if (m_AlarmSvc != null && m_AlarmSvc.SetAlarmConfigSpecProperty(m_Id, "EdgeDetect", value) == true)
                {
                    m_EdgeDetect = value;
                    NotifyPropertyChanged("EdgeDetect");
                    AlarmConfigSpec alarmConfigSpec;
                    // Only the MULTIPLE_ON_TO_MULTIPLE_OFF mode causes a reread, and only the
                    // deadband type and level are refreshed from it. The trigger value is left as
                    // it was.
                    if (m_EdgeDetect == EnumEdgeDetect.MULTIPLE_ON_TO_MULTIPLE_OFF)
                    {
                        if (m_AlarmSvc.GetAlarmConfigSpec(m_Id, out alarmConfigSpec) == true)
                        {
                            m_DeadBandType = alarmConfigSpec.DeadBandType;
                            NotifyPropertyChanged("DeadBandType");
                            m_DeadBandLevel = alarmConfigSpec.DeadBandLevel;
                            NotifyPropertyChanged("DeadBandLevel");
                        }
                    }
                }
            }
        }
        public double TriggerValue
        {
            get
            {
                return m_TriggerValue;
            }
            set
            {
                double newVal = value;
                // The value is normalized by the current m_TriggDataType. For DIGITAL, any nonzero
                // input becomes 1: 5.7 or -2 is sent as 1, and 0 stays 0. Analog values pass
                // through unchanged.
                if (m_TriggDataType == EnumTriggerDataType.DIGITAL)
                {
                    newVal = value == 0 ? 0 : 1;
                }
                else
                {
                    newVal = value;
                }
                if (m_AlarmSvc != null && m_AlarmSvc.SetAlarmConfigSpecProperty(m_Id, "TriggerValue", newVal) == true)
                {
                    m_TriggerValue = newVal;
                    NotifyPropertyChanged("TriggerValue");
                }
            }
        }
        public EnumDeadBandType DeadBandType
        {
            get
            {
                return m_DeadBandType;
            }
            set
            {
                // When switching to ANALOG, a current level outside 0–100 (for example 150, which
                // non-analog types allow) is first reset to 0 through the manager. This happens
                // before the type itself is sent.
                if (m_AlarmSvc != null && value == EnumDeadBandType.ANALOG)
                {
                    // checking the settings
                    if (m_DeadBandLevel < 0.0 || m_DeadBandLevel > 100.0)
                    {
                        if (m_AlarmSvc.SetAlarmConfigSpecProperty(m_Id, "DeadBandLevel", 0.0) == true)
                        {
                            m_DeadBandLevel = 0;
                            NotifyPropertyChanged("DeadBandLevel");
                        }
                    }
                }
                if (m_AlarmSvc != null && m_AlarmSvc.SetAlarmConfigSpecProperty(m_Id, "DeadBandType", value) == true)
                {
                    m_DeadBandType = value;
                    NotifyPropertyChanged("DeadBandType");
                }
            }
        }
        public double DeadBandLevel
        {
            get
            {
                return m_DeadBandLevel;
            }
            set
            {
                double newVal = value;
                // Clamps to the range of the current deadband type. With ANALOG, 120 becomes 100
                // and -5 becomes 0. With any other type, only negatives are raised to 0, so 120
                // stays 120.
                if (m_DeadBandType == EnumDeadBandType.ANALOG)
                {
                    if (newVal < 0.0)
                        newVal = 0.0;
                    else if (newVal > 100.0)
                        newVal = 100.0;
                }
                else
                {
                    if (newVal < 0.0)
                        newVal = 0.0;
                }
                // The clamped value, not the raw input, is what the manager receives and what is
                // stored locally.
                if (m_AlarmSvc != null && m_AlarmSvc.SetAlarmConfigSpecProperty(m_Id, "DeadBandLevel", newVal) == true)
                {
                    m_DeadBandLevel = newVal;
                    NotifyPropertyChanged("DeadBandLevel");
                }
            }
        }
        public string AlarmMessage
        {
            get
            {
                return m_AlarmMessage;
            }
            set
            {
                if (m_AlarmSvc != null && m_AlarmSvc.SetAlarmConfigSpecProperty(m_Id, "AlarmMessage", value) == true)
                {
                    m_AlarmMessage = value;
                    NotifyPropertyChanged("AlarmMessage");
                }
            }
        }
        /// <summary>
        /// Unlike the AlarmMessage setter, this skips the manager. The change applies even when
        /// m_AlarmSvc is null and does not depend on the manager accepting it.
        /// </summary>
        public void SetAlarmMessage(string alarmMessage)
        {
            m_AlarmMessage = alarmMessage;
            NotifyPropertyChanged("AlarmMessage");
        }
        /// <summary>
        /// Also skips the manager and, unlike the TriggerAddress setter, does not trim the value.
        /// </summary>
        public void SetAlarmTrigger(string alarmTrigger)
        {
            m_TriggerAddress = alarmTrigger;
            NotifyPropertyChanged("TriggerAddress");
        }

        public bool AckRequired
        {
            get
            {
                return m_AckRequired;
            }
            set
            {
                // Like the other manager-backed setters, a refused update leaves the flag
                // unchanged and raises no event.
                if (m_AlarmSvc != null && m_AlarmSvc.SetAlarmConfigSpecProperty(m_Id, "AckRequired", value) == true)
                {
                    m_AckRequired = value;
                    NotifyPropertyChanged("AckRequired");
                }
            }
        }
        public bool DispReq
        {
            get
            {
                return m_DispReq;
            }
            set
            {
                if (m_AlarmSvc != null && m_AlarmSvc.SetAlarmConfigSpecProperty(m_Id, "DispReq", value) == true)
                {
                    m_DispReq = value;
                    NotifyPropertyChanged("DispReq");
                }
            }
        }
        public bool Log
        {
            get
            {
                return m_Log;
            }
            set
            {
                if (m_AlarmSvc != null && m_AlarmSvc.SetAlarmConfigSpecProperty(m_Id, "Log", value) == true)
                {
                    m_Log = value;
                    NotifyPropertyChanged("Log");
                }
            }
        }
        public uint BackColor
        {
            get
            {
                return m_BackColor;
            }
            set
            {
                if (m_AlarmSvc != null && m_AlarmSvc.SetAlarmConfigSpecProperty(m_Id, "BackColor", value) == true)
                {
                    m_BackColor = value;
                    NotifyPropertyChanged("BackColor");
                }
            }
        }
        public uint ForeColor
        {
            get
            {
                return m_ForeColor;
            }
            set
            {
                if (m_AlarmSvc != null && m_AlarmSvc.SetAlarmConfigSpecProperty(m_Id, "ForeColor", value) == true)
                {
                    m_ForeColor = value;
                    NotifyPropertyChanged("ForeColor");
                }
            }
        }
        #endregion // properties

        #region IPropertyChanged Members

        /// <summary>
        /// Raises PropertyChanged with the given name and does nothing when no handler is attached.
        /// A name must match its property exactly for a binding to refresh.
        /// </summary>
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
