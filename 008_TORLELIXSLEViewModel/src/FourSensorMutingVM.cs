/*
 * Supplies a four-sensor variant of the sensor muting view model whose only specialization is the
 * table the base class uses to turn a selected maximum mute time caption into a byte type number;
 * both constructors pass straight through to SensorMutingVM, the second with a default muting
 * time.
 */
using System.Collections.Generic;
using TORLELIX.SLE.Globalization;
using TORLELIX.SLE.Interfaces;


namespace TORLELIX.SLE.ViewModel
{
    public class FourSensorMutingVM: SensorMutingVM
    {
        /// <summary>
        /// Keys are the localized caption strings from SafetyLogicEditorVMRes, so lookups must use
        /// those same resource values; the ten entries map to the consecutive numbers 49 through
        /// 58.
        /// </summary>
        private Dictionary<string, byte> muteTimeAndTypeNumberMap_ = new Dictionary<string, byte>
        {
           {SafetyLogicEditorVMRes.MutingMaxMuteTime10s, 49},
           {SafetyLogicEditorVMRes.MutingMaxMuteTime20s, 50},
           {SafetyLogicEditorVMRes.MutingMaxMuteTime30s, 51},
           {SafetyLogicEditorVMRes.MutingMaxMuteTime60s, 52},
           {SafetyLogicEditorVMRes.MutingMaxMuteTime300s, 53},
           {SafetyLogicEditorVMRes.MutingMaxMuteTime900s, 54},
           {SafetyLogicEditorVMRes.MutingMaxMuteTime1800s, 55},
           {SafetyLogicEditorVMRes.MutingMaxMuteTime3600s, 56},
           {SafetyLogicEditorVMRes.MutingMaxMuteTime28800s, 57},
           {SafetyLogicEditorVMRes.MutingMaxMuteTimeNone, 58}
        };

        public FourSensorMutingVM(VMBase parent)
            : base(parent)
        {

        }

        public FourSensorMutingVM(VMBase parent, string defaultMutingTime)
            : base(parent, defaultMutingTime)
        {

        }

        protected override Dictionary<string, byte> MuteTimeAndTypeNumberMap
        {
            get
            {
                return muteTimeAndTypeNumberMap_;
            }
        }
    }
}
