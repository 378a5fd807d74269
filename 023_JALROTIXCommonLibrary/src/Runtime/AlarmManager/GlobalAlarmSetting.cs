/*
 * Holds the two alarm-wide settings as get/set pairs: a new instance starts at false and 50, and
 * HistorySize has no bounds beyond those of uint.
 */
using JALROTIX.CommonLibrary.Designtime.ComponentModel;

namespace JALROTIX.CommonLibrary.Runtime.AlarmManager
{
    public class GlobalAlarmSetting
    {
        private bool m_HistoryPowerCycle = false;
        private uint m_HistorySize = 50;

        [RuntimeProperty(Name = "HistoryPowerCycle")]   
        public bool HistoryPowerCycle { set { m_HistoryPowerCycle = value; } get { return m_HistoryPowerCycle; } }

        [RuntimeProperty(Name = "HistorySize")]
        public uint HistorySize { set { m_HistorySize = value; } get { return m_HistorySize; } }
    }
}
