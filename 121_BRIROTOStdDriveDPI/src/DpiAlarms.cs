/*
 * Holds the alarm object of one DPI device: its command, its numbered alarm instances, its
 * recorded-alarm count and its alarm data list. The constructor builds the command, an empty
 * sorted alarm list with its read-only view, and the count object. InitializeDpi runs only after
 * DpiModuleData has confirmed that device info and language are initialized. It returns early for
 * boot mode or missing alarm support, reads the capability flags from support bits, then takes the
 * alarm count and data list from a definition store or from synchronous device reads. It then adds
 * one DpiAlarm per instance. SaveDefinitionData produces the store that a later definition-file
 * initialization reads back.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using BRIROTO.StdDrive.DPI.Alarms;
using ElnoVan;
using BRIROTO.BasicObjects;
using System.Xml;
using BRIROTO.DataModel.Storage;
using BRIROTO.DataModel;
using BRIROTO.StdDrive.DPI.DeviceInfo;
using ElnoVan.Serialization;
using BRIROTO.StdDrive.DPI.BasicParameters;
using BRIROTO.StdDrive.DPI.Parameters;
using log4net;

namespace BRIROTO.StdDrive.DPI
{
    internal class DpiAlarms : DpiModuleData, IDpiAlarms, IDefinitionModuleData
    {
        #region CONSTANTS
        internal const String IDpiAlarmsGuid = "F613A62F-FFB9-4c45-9539-399A23B1224C";
        #endregion

        #region VARIABLES
        private DpiAlarmCommand                             m_alarmCommand;
        private SortedList<UInt16, IDpiAlarm>               m_alarms;
        /// <summary>
        /// Built from m_alarms in the constructor, before InitializeDpi adds any instances.
        /// </summary>
        private ReadOnlyDictionary<UInt16, IDpiAlarm>       m_roAlarms;
        private NumberOfRecordedAlarms                      m_numberOfRecordedAlarms;
        #endregion

        #region PROPERTIES
        /// <summary>
        /// Uses an "as" cast, so this is null when the base translator does not implement
        /// IDpiAlarmsTranslator.
        /// </summary>
        internal IDpiAlarmsTranslator Translator { get { return base.Translator as IDpiAlarmsTranslator; } }
        public Boolean IsInternational { get; private set; }
        // IDpiAlarms
        public IDpiAlarmCommand AlarmCommand { [DebuggerStepThrough] get { return m_alarmCommand; } }
        public ReadOnlyDictionary<UInt16, IDpiAlarm> Alarms { get { return m_roAlarms; } }
        public ReadOnlyDictionary<UInt16, DpiParameterType> AlarmDataList { get; internal set; }
        public IDpiNumberOfRecordedAlarms NumberOfRecordedAlarms { get { return m_numberOfRecordedAlarms; } }
        public Boolean IsSupported { get; internal set; }
        public Boolean SupportsAlarmDataList { get; internal set; }
        public Boolean SupportsOnlyFirstInstance { get; internal set; }
        #endregion

        #region INTERNALS
        internal static ILog logger = LogManager.GetLogger(typeof(DpiAlarms));
        
        public DpiAlarms() : base(new Guid(IDpiAlarmsGuid))
        {
            m_alarmCommand              = new DpiAlarmCommand(this);
            m_alarms                    = new SortedList<UInt16, IDpiAlarm>();
            m_roAlarms                  = new ReadOnlyDictionary<UInt16, IDpiAlarm>(m_alarms);
            m_numberOfRecordedAlarms    = new NumberOfRecordedAlarms(this);
        }
        // overridden
        protected override ResultInfo InitializeDpi(MelvizaModuleDataStore loadObject, XmlNode loadNode, ProgressTask progressTask, InitializeFrom canInitializeFrom, out InitializeFrom didInitializeFrom)
        {
            // Starts as None, so the boot-mode and unsupported exits report success while naming
            // no source.
            didInitializeFrom = InitializeFrom.None;
            try
            {
                // check support bits
                if (EnumHelper.IsBitSetUInt64(this.DeviceInfo.SupportBits.LastRead.Value_Data, DpiProductSupportOptions.DeviceInBootMode)) return ResultInfo.GetSuccessResult();
                // Support comes from the constant options, while the boot-mode check above uses
                // the last read value of the support bits.
                IsSupported = this.DeviceInfo.SupportBits.ConstantOptions.IsBitSetUInt64(DpiProductSupportOptions.AlarmObj);
                if (!IsSupported) return ResultInfo.GetSuccessResult();
                // Taken from the extended support bits and passed to every full-info read of an
                // alarm.
                IsInternational = DpiInterpreter.IsUnicode(this.DeviceInfo.ExtendedSupportBits.LastRead.Value_Data);
                SupportsAlarmDataList = this.DeviceInfo.SupportBits.ConstantOptions.IsBitSetUInt64(DpiProductSupportOptions.AlarmData);
                SupportsOnlyFirstInstance = this.DeviceInfo.SupportBits.ConstantOptions.IsBitSetUInt64(DpiProductSupportOptions.Alarm_OnlyInstance1);

                UInt16 numOfAlarms = 0;
                Dictionary<UInt16, DpiParameterType> alarmDataList = new Dictionary<ushort, DpiParameterType>();
                // load
                if (EnumHelper.IsBitSetUInt32(canInitializeFrom, InitializeFrom.FromDefinitionFile))
                {
                    // The cast expects the store type that GetNewDefinitionObj creates.
                    DpiAlarmsDefinitionData dad = (DpiAlarmsDefinitionData)loadObject;
                    numOfAlarms = dad.NumberOfAlarms;
                    AlarmDataList = new ReadOnlyDictionary<UInt16, DpiParameterType>(dad.AlarmDataList);
                    didInitializeFrom |= InitializeFrom.FromDefinitionFile;
                }
                // download
                else if (EnumHelper.IsBitSetUInt32(canInitializeFrom, InitializeFrom.FromCommunication))
                {
                    // A blocking read. A failure returns the translator's result, and cancellation
                    // is checked only after each read succeeds.
                    ResponseMessage<UInt16> firstResp = Translator.ReadNumberOfInstances(this.Port.Number, IsVirtualDevice, MessagePriority.Normal);
                    if (!firstResp.ResultInfo.IsSuccess) return firstResp.ResultInfo;
                    if (progressTask.Cancel) return ResultInfo.GetCanceledResult();
                    numOfAlarms = firstResp.ResponseData;

                    // Without data-list support, alarmDataList stays empty, and an empty read-only
                    // list is still assigned below.
                    if (SupportsAlarmDataList)
                    {
                        ResponseMessage<Dictionary<UInt16, UInt16>> secondResp = Translator.ReadAlarmDataList(this.Port.Number, IsVirtualDevice, MessagePriority.Normal);
                        if (!secondResp.ResultInfo.IsSuccess) return secondResp.ResultInfo;
                        if (progressTask.Cancel) return ResultInfo.GetCanceledResult();
                        

                        IDpiParameterClass pars;
                        // Entries are kept only when the parameter class exists and contains the
                        // parameter. Others are dropped without error.
                        if (base.Owner.Data_TryGetValue<IDpiParameterClass>(out pars))
                        {
                            foreach (KeyValuePair<UInt16, UInt16> kvp in secondResp.ResponseData)
                            {
                                IDpiParameterInstance inst;
                                // The key is the dictionary value, a parameter number; the read's
                                // own keys are ignored. Two entries naming the same parameter make
                                // Add throw.
                                if (pars.Parameters.TryGetValue(kvp.Value, out inst))
                                {
                                    DpiParameterType pType = inst.Descriptor.ParameterType();
                                    alarmDataList.Add(kvp.Value, pType);
                                }
                            }
                        }
                    }
                    AlarmDataList = new ReadOnlyDictionary<UInt16, DpiParameterType>(alarmDataList);
                    didInitializeFrom |= InitializeFrom.FromCommunication;
                }
                // Instances are numbered from 1. For example, a count of 3 adds keys 1, 2 and 3,
                // and a count of 0 adds none.
                for (UInt16 i = 0; i < numOfAlarms; ++i) m_alarms.Add((UInt16)(i + 1), new DpiAlarm(this, (UInt16)(i + 1)));
                return ResultInfo.GetSuccessResult();
            }
            finally
            {
                // Runs on every exit, including early returns, cancellation and exceptions, so
                // progress always reaches 1.0.
                progressTask.UpdateCompletion(1.0, String.Empty);
            }
        }
        /// <summary>
        /// The clone has only constructor state: no alarms, flags or data list until it is
        /// initialized.
        /// </summary>
        protected override CacheableObject CloneWithoutData() { return new DpiAlarms(); }
        #endregion


        #region IDefinitionModuleData
        // properties
        public UInt32 DefinitionLoadRatio { [DebuggerStepThrough] get { return 2; } }
        // Does
        public MelvizaModuleDataStore GetNewDefinitionObj()
        {
            return new DpiAlarmsDefinitionData();
        }
        public MelvizaModuleDataStore SaveDefinitionData()
        {
            // The count comes from the instances actually created. A null AlarmDataList, left by
            // the boot-mode or unsupported exits, is saved as an empty dictionary, and a non-null
            // one is copied.
            return new DpiAlarmsDefinitionData() 
            { 
                NumberOfAlarms = (UInt16)m_alarms.Count,
                AlarmDataList = this.AlarmDataList != null ? new Dictionary<ushort, DpiParameterType>(this.AlarmDataList) : new Dictionary<ushort, DpiParameterType>()
            };
        }
        #endregion
    }
}
