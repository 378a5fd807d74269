/*
 * Holds one alarm's settings as plain get/set pairs over private fields: what triggers it, how the
 * trigger is judged, its dead band, message, handling flags and colors. No setter checks its value
 * or relates it to another field, so any combination is accepted.
 */
using JALROTIX.CommonLibrary.Designtime.ComponentModel;
using JALROTIX.PVcCommonLibrary.Designtime.Enumerations;

namespace JALROTIX.CommonLibrary.Runtime.AlarmManager
{
    public class AlarmConfigSpec
    {
        /// <summary>
        /// A new instance starts with an empty address and message, an ALARM_BIT trigger with
        /// ALARM_LEVEL detection, an ALARM_PERCENT dead band with level 0.0, trigger value 0.0, and
        /// acknowledgement, display and logging all switched on.
        /// </summary>
        private string m_TriggerAddress = string.Empty;
        private EnumTriggerDataType m_TriggDataType = EnumTriggerDataType.ALARM_BIT;
        private EnumEdgeDetect m_EdgeDetect = EnumEdgeDetect.ALARM_LEVEL;
        /// <summary>
        /// Both doubles take any value, including negative numbers and NaN, since nothing here
        /// enforces a range.
        /// </summary>
        private double m_TriggerValue = 0.0;
        private EnumDeadBandType m_DeadBandType = EnumDeadBandType.ALARM_PERCENT;
        private double m_DeadBandLevel = 0.0;
        private string m_AlarmMessage = string.Empty;
        private bool m_AckRequired = true;
        private bool m_DispReq = true;
        private bool m_Log = true;
        /// <summary>
        /// This field has no initializer, so BackColor starts at 0, the same value ForeColor is
        /// given explicitly.
        /// </summary>
        private uint m_BackColor;
        private uint m_ForeColor = 0x000;
        /// <summary>
        /// The caller assigns Id and nothing here keeps it unique. Unlike every other property in
        /// the class, it carries no RuntimeProperty attribute.
        /// </summary>
        private int m_Id;

        public int Id { get { return m_Id; } set { m_Id = value; } }

        /// <summary>
        /// Each attribute name repeats its property name exactly, so renaming a property leaves its
        /// attribute name as it was unless that is edited too.
        /// </summary>
        [RuntimeProperty(Name = "TriggerAddress")]        
        public string TriggerAddress
        {
            set { m_TriggerAddress = value; }
            get { return m_TriggerAddress; }
        }

        [RuntimeProperty(Name = "TriggDataType")]   
        public EnumTriggerDataType TriggDataType { set { m_TriggDataType = value; } get { return m_TriggDataType; } }

        [RuntimeProperty(Name = "EdgeDetect")]   
        public EnumEdgeDetect EdgeDetect { set { m_EdgeDetect = value; } get { return m_EdgeDetect; } }

        [RuntimeProperty(Name = "TriggerValue")]   
        public double TriggerValue { set { m_TriggerValue = value; } get { return m_TriggerValue; } }

        [RuntimeProperty(Name = "DeadBandType")]   
        public EnumDeadBandType DeadBandType { set { m_DeadBandType = value; } get { return m_DeadBandType; } }

        [RuntimeProperty(Name = "DeadBandLevel")]   
        public double DeadBandLevel { set { m_DeadBandLevel = value; } get { return m_DeadBandLevel; } }

        [RuntimeProperty(Name = "AlarmMessage")]   
        public string AlarmMessage { set { m_AlarmMessage = value; } get { return m_AlarmMessage; } }

        [RuntimeProperty(Name = "AckRequired")]   
        public bool AckRequired { set { m_AckRequired = value; } get { return m_AckRequired; } }

        [RuntimeProperty(Name = "DispReq")]   
        public bool DispReq { set { m_DispReq = value; } get { return m_DispReq; } }
     
        [RuntimeProperty(Name="Log")]   
        public bool Log { set { m_Log = value; } get { return m_Log; } }

        [RuntimeProperty(Name = "BackColor")]   
        public uint BackColor { set { m_BackColor = value; } get { return m_BackColor; } }

        [RuntimeProperty(Name = "ForeColor")]   
        public uint ForeColor { set { m_ForeColor = value; } get { return m_ForeColor; } }
    }
}
