/*
 * Wraps the alarm service reached through the bridge-services global service as a view model. The
 * constructor pulls the global setting and every config spec into view-model objects. The methods
 * then add, remove or refresh specs by calling the service first, and change the bound list only
 * after the service reports success. Each VMAlarmConfigSpec is matched to the service's record by
 * its Id, which the remove and refresh methods pass back to the service.
 */
namespace JALROTIX.PVcAlarmPackage.VM
{
    using JALROTIX.CommonLibrary.Runtime.AlarmManager;
    using System.Collections.Generic;
    using System.ComponentModel;
    using JALROTIX.PVcBridgePackage.Interfaces;
    using Microsoft.VisualStudio.Shell;
    using System;

    public class AlarmsVM
    {
        #region Attributes

        /// <summary>
        /// Null when the bridge service is not registered or does not implement IPVcAlarmManager;
        /// the constructor then leaves the list empty and the global setting null.
        /// </summary>
        IPVcAlarmManager m_AlarmSvc = null;
        VMGlobalAlarmSetting m_globalAlarmSetting = null;

        #endregion

        #region Properties

        /// <summary>
        /// Stays null when the service fails to return the global setting, since the view model is
        /// only built on success.
        /// </summary>
        public VMGlobalAlarmSetting GlobalAlarmSetting
        {
            get { return m_globalAlarmSetting; }
        }
        /// <summary>
        /// A BindingList raises ListChanged on each Add and Remove, so a bound grid follows the
        /// changes made by the methods below.
        /// </summary>
        private BindingList<VMAlarmConfigSpec> m_AlarmConfigSpecs;

        public BindingList<VMAlarmConfigSpec> AlarmConfigSpecs
        {
            get { return m_AlarmConfigSpecs; }
        }

        public static int MAX_ALARMS
        {
            get { return 1000; }
        }
        #endregion

        public AlarmsVM()
        {
            m_AlarmConfigSpecs = new BindingList<VMAlarmConfigSpec>();
            m_AlarmSvc = Package.GetGlobalService(typeof(JALROTIX.PVcBridgePackage.Interfaces.SPVcBridgeServices)) as IPVcAlarmManager;
            if (null != m_AlarmSvc)
            {
                GlobalAlarmSetting globalAlarmSetting = new GlobalAlarmSetting();
                // The setting goes in by ref as a fresh default instance, and the service fills
                // it; the view model is only built when the call returns true.
                if (m_AlarmSvc.GetGlobalAlarmSetting(ref globalAlarmSetting))
                {
                    m_globalAlarmSetting = new VMGlobalAlarmSetting(globalAlarmSetting,m_AlarmSvc);
                }
                
                List<AlarmConfigSpec> listACSs;
                // A false return leaves the list empty, and the listACSs value is not read in that
                // case.
                if (m_AlarmSvc.GetAlarmConfigSpecs(out listACSs))
                {
                    foreach (AlarmConfigSpec acs in listACSs)
                    {
                        m_AlarmConfigSpecs.Add(new VMAlarmConfigSpec(acs, m_AlarmSvc));
                    }
                }

            }
        }
        /// <summary>
        /// Adds a spec by having the service create it and then reading it back by the returned id.
        /// The first spec gets the service's defaults. Later specs copy the last row, with its Id
        /// reset to 0 so the service assigns a new one. For example, if the last row has Id 7, its
        /// settings are cloned and the service hands back a fresh nID.
        /// </summary>
        public void AddAlarmConfigSpec()
        {
            int nID = 0;
            bool bAdded = false;
            if (m_AlarmConfigSpecs.Count == 0)
            {
                bAdded = m_AlarmSvc.AddAlarmConfigSpec(out nID);
            }
            else
            {
                AlarmConfigSpec alarm = m_AlarmConfigSpecs[m_AlarmConfigSpecs.Count - 1].GetAlarmConfigSpec();
                alarm.Id = 0;
                bAdded = m_AlarmSvc.AddAlarmConfigSpec(alarm, out nID);
            }

            AlarmConfigSpec newAlarm;
            // Short-circuit: the read-back only runs when the add succeeded, and a row appears
            // only when the read also succeeds.
            if (bAdded && m_AlarmSvc.GetAlarmConfigSpec(nID, out newAlarm))
            {
                m_AlarmConfigSpecs.Add(new VMAlarmConfigSpec(newAlarm,m_AlarmSvc));
            }
        }
        /// <summary>
        /// Ids are collected in the same order as alarms, so retVals[i] is read as the result for
        /// alarms[i]. Only rows that the service reports as removed leave the bound list.
        /// </summary>
        public void RemoveAlarmConfigSpecs(List<VMAlarmConfigSpec> alarms)
        {
            if (m_AlarmSvc == null ||alarms == null) return;
            List<int> alarmIDs = new List<int>();
            foreach (VMAlarmConfigSpec acs in alarms)
            {
                alarmIDs.Add(acs.Id);
            }
            List<bool> retVals;
            m_AlarmSvc.RemoveAlarmConfigSpecs(alarmIDs, out retVals);
            for (int i = 0; i < retVals.Count; i++)
            {
                if (retVals[i])
                {
                    m_AlarmConfigSpecs.Remove(alarms[i]);
                }
            }
        }
        /// <summary>
        /// Reloads each row's message from the service by id. A failed lookup sets the message to
        /// empty rather than leaving the old text.
        /// </summary>
        public void RefreshAlarmConfigSpecMessage()
        {
            
            string message;
            foreach (VMAlarmConfigSpec alarm in m_AlarmConfigSpecs)
            {
                if (m_AlarmSvc != null)
                {
                    if (m_AlarmSvc.GetAlarmConfigSepcMessage(alarm.Id, out message))
                    {
                        alarm.SetAlarmMessage(message);
                    }
                    else
                    {
                        alarm.SetAlarmMessage(String.Empty);
                    }
                }
            }        
        }

        /// <summary>
        /// Same pattern for the trigger: the full spec is reread per id, then its TriggerAddress is
        /// copied, or empty is used when the spec can't be read.
        /// </summary>
        public void RefreshTagName()
        {
            AlarmConfigSpec spec;
            foreach (VMAlarmConfigSpec alarm in m_AlarmConfigSpecs)
            {
                if (m_AlarmSvc != null)
                {
                    if (m_AlarmSvc.GetAlarmConfigSpec(alarm.Id, out spec))
                    {
                        alarm.SetAlarmTrigger(spec.TriggerAddress);
                    }
                    else
                    {
                        alarm.SetAlarmTrigger(String.Empty);
                    }
                }
            }  

        }
    }
}
