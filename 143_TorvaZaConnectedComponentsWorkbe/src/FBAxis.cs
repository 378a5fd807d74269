/*
 * Holds the configuration of one feedback axis that belongs to a CIPFBMotion owner, and reads that
 * owner's ConfiguredFBAxis list and FBMotionTDB defaults. Construction stores the owner, picks the
 * first free logical id from the list, clears pairing and then loads its settings from the
 * template defaults in Init. CopyMotorLimitsInfoFrom takes counting mode, units, scaling and
 * software limits from another feedback axis, or from the Pto settings of a regular motion axis,
 * and reports through a ref flag whether anything changed. PropertyChanged is raised only when the
 * counting mode is copied.
 */
using System;
using System.ComponentModel;
using SELDALOR.Micro800.Motion;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
using TorvaZa.ConnectedComponentsWorkbench.Utilities;

namespace TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel
{
    /// <summary>
    /// This class represents the definition of an axis
    /// </summary>
    /// 
    [Serializable]
    public class FBAxis : FBAxisBase, INotifyPropertyChanged
    {
        #region Methods

        /// <summary>
        /// Check if the axis name is use by any physical or feedback axes.
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public bool IsAxisNameAssigned(string name)
        {
            // Names are matched case-insensitively, and an entry counts only while its
            // AxisActivationFlag is set, so a deactivated axis with the same name leaves the name
            // free. The list is searched as it stands, so this instance matches itself if it is
            // already in ConfiguredFBAxis.
            return cipFBMotion.ConfiguredFBAxis.Exists(delegate(FBAxis fbAxis)
                                                              {
                                                                  return (String.Compare(fbAxis.Name, name, true) == 0
                                                                          && fbAxis.AxisActivationFlag);
                                                              });
        }

        public ushort SlotID
        {
            get { return this.PhysicalId.SlotNumber; }
        }

        /// <summary>
        /// Each field is overwritten only when it differs. configChange is only ever set to true
        /// and never cleared, so the caller must start it at false, and it can gather results over
        /// several calls. A null axis or one of an unrecognised type leaves this object and the
        /// flag untouched.
        /// </summary>
        public void CopyMotorLimitsInfoFrom(IAxisBase axis, ref bool configChange)
        {
            if (axis == null)
                return;

            var fbAxis = axis as FBAxis;
            if (fbAxis != null)
            {
                // Counting mode is copied only between feedback axes. It is also the one change
                // announced through PropertyChanged, under the name EncoderType rather than
                // CountingMode.
                if (this.CountingMode != fbAxis.CountingMode)
                {
                    this.CountingMode = fbAxis.CountingMode;
                    configChange = true;
                    OnPropertyChanged("EncoderType");
                }

                if (this.UserPositionUnit != fbAxis.UserPositionUnit)
                {
                    this.UserPositionUnit = fbAxis.UserPositionUnit;
                    configChange = true;
                }
                    
                // Float fields use exact inequality, so any difference, such as 1.0 against
                // 1.0000001, counts as a change and sets configChange.
                if (this.StepsPerRev != fbAxis.StepsPerRev)
                {
                    this.StepsPerRev = fbAxis.StepsPerRev;
                    configChange = true;
                }

                if (this.TravelPerRev != fbAxis.TravelPerRev)
                {
                    this.TravelPerRev = fbAxis.TravelPerRev;
                    configChange = true;
                }

                if (this.UpperSoftLimitFlag != fbAxis.UpperSoftLimitFlag)
                {
                    this.UpperSoftLimitFlag = fbAxis.UpperSoftLimitFlag;
                    configChange = true;
                }

                if (this.UpperSWLimitValue != fbAxis.UpperSWLimitValue)
                {
                    this.UpperSWLimitValue = fbAxis.UpperSWLimitValue;
                    configChange = true;
                }

                if (this.LowerSoftLimitFlag != fbAxis.LowerSoftLimitFlag)
                {
                    this.LowerSoftLimitFlag = fbAxis.LowerSoftLimitFlag;
                    configChange = true;
                }

                if (this.LowerSWLimitValue != fbAxis.LowerSWLimitValue)
                {
                    this.LowerSWLimitValue = fbAxis.LowerSWLimitValue;
                    configChange = true;
                }
                
                // Stops after the feedback-axis copy, so the regular-axis branch below handles
                // only sources that are not FBAxis.
                return;
            }

            // A regular motion axis keeps these values in its Pto section, where the soft-limit
            // flags are UpperSWLimOn and LowerSWLimOn. CountingMode has no counterpart here and is
            // left unchanged.
            var regularAxis = axis as SELDALOR.Micro800.Motion.CIPMotion.Axis;
            if (regularAxis != null)
            {
                if (this.UserPositionUnit != regularAxis.Pto.UserPositionUnit)
                {
                    this.UserPositionUnit = regularAxis.Pto.UserPositionUnit;
                    configChange = true;
                }

                if (this.StepsPerRev != regularAxis.Pto.StepsPerRev)
                {
                    this.StepsPerRev = regularAxis.Pto.StepsPerRev;
                    configChange = true;
                }

                if (this.TravelPerRev != regularAxis.Pto.TravelPerRev)
                {
                    this.TravelPerRev = regularAxis.Pto.TravelPerRev;
                    configChange = true;
                }

                if (this.UpperSoftLimitFlag != regularAxis.Pto.UpperSWLimOn)
                {
                    this.UpperSoftLimitFlag = regularAxis.Pto.UpperSWLimOn;
                    configChange = true;
                }

                if (this.UpperSWLimitValue != regularAxis.Pto.UpperSWLimValue)
                {
                    this.UpperSWLimitValue = regularAxis.Pto.UpperSWLimValue;
                    configChange = true;
                }

                if (this.LowerSoftLimitFlag != regularAxis.Pto.LowerSWLimOn)
                {
                    this.LowerSoftLimitFlag = regularAxis.Pto.LowerSWLimOn;
                    configChange = true;
                }

                if (this.LowerSWLimitValue != regularAxis.Pto.LowerSWLimValue)
                {
                    this.LowerSWLimitValue = regularAxis.Pto.LowerSWLimValue;
                    configChange = true;
                }
            }
        }

        /// <summary>
        /// PairedPtoID 0 goes together with PairingFlag false as the unpaired state.
        /// </summary>
        public void ResetPairingFlag()
        {
            this.PairingFlag = false;
            this.PairedPtoID = 0;
        }

        /// <summary>
        /// Sets each configurable field to the default from the owner's FBMotionTDB template;
        /// CfgDataSize takes its Value rather than its Def. cipFBMotion must already be set,
        /// because the template is read through it.
        /// </summary>
        public void Init()
        {
            this.CfgDataSize = cipFBMotion.FBMotionTDB._CfgDataSize.Value;
            // Some template defaults go through Convert to match the property type (bool, ushort
            // or float); the others are assigned directly.
            this.AxisActivationFlag = Convert.ToBoolean(cipFBMotion.FBMotionTDB._ActivationFlag.Def);
            this.PairingFlag = Convert.ToBoolean(cipFBMotion.FBMotionTDB._AxisPair._Flag.Def);
            this.PairedPtoID = Convert.ToUInt16(cipFBMotion.FBMotionTDB._AxisPair._PTOAxisID.Def);
            this.CountingMode = cipFBMotion.FBMotionTDB._DefaultCountingMode.Def;
            this.TouchProEn = cipFBMotion.FBMotionTDB._ZSignal._TouchProbeInUse.Def;
            this.ActivationLevelTouchProb = cipFBMotion.FBMotionTDB._ZSignal._TouchProbeActiveLevel.Def;
            this.UserPositionUnit = cipFBMotion.FBMotionTDB._UserPositionUnit.Def;
            this.UpperSoftLimitFlag = cipFBMotion.FBMotionTDB._SWLimit._UpperFlag.Def;
            this.LowerSoftLimitFlag = cipFBMotion.FBMotionTDB._SWLimit._LowerFlag.Def;
            this.StepsPerRev = Convert.ToSingle(cipFBMotion.FBMotionTDB._StepsPerRev.Def);
            this.TravelPerRev = Convert.ToSingle(cipFBMotion.FBMotionTDB._TravelPerRev.Def);
            this.UpperSWLimitValue = cipFBMotion.FBMotionTDB._UpperSWLimValue.Def;
            this.LowerSWLimitValue = cipFBMotion.FBMotionTDB._LowerSWLimValue.Def;
            this.RotaryMode = cipFBMotion.FBMotionTDB._LinearMode._Mode.Def;
            this.UpperRotarySetting = cipFBMotion.FBMotionTDB._UpperRotarySetting.Def;
            this.LowerRotarySetting = cipFBMotion.FBMotionTDB._LowerRotarySetting.Def;
            this.NumberOfPLSConfiguration = cipFBMotion.FBMotionTDB._NumberOfPLSConfiguration.Def;
        }

        /// <summary>
        /// Returns the lowest id in the range that starts at MinFeedbackAxisLogicalId and spans
        /// MaxFeedbackAxisSupported values, provided no configured axis uses it. It returns 0xFFFF
        /// when the owner is null or every id is taken. For example, if the first two ids of the
        /// range are in use and the third is free, the third is returned, whatever the later ids
        /// hold.
        /// </summary>
        private ushort GetAxisLogicalId()
        {
            ushort logicalAxisId = 0xFFFF;

            if (this.cipFBMotion != null)
            {
                for (ushort index = PPICDConstants.MinFeedbackAxisLogicalId;
                     index < PPICDConstants.MinFeedbackAxisLogicalId + PPICDConstants.MaxFeedbackAxisSupported;
                     index++)
                {
                    if (!this.cipFBMotion.ConfiguredFBAxis.Exists((axis) => axis.LogicalAxisId == index))
                    {
                        logicalAxisId = index;
                        break;
                    }
                }
            }

            return logicalAxisId;
        }
        #endregion

        #region Constructors/Destructors
        /// <summary>
        /// Initializes a new instance of the <see cref="FBAxis"/> class.
        /// </summary>
        public FBAxis(CIPFBMotion cipFBMotion)
        {
            // The owner must be stored first, because GetAxisLogicalId and Init both read it.
            this.cipFBMotion = cipFBMotion;
            LogicalAxisId = GetAxisLogicalId();
            // Init runs after this and reloads PairingFlag and PairedPtoID from the template
            // defaults, so those defaults are the values a new axis ends up with.
            ResetPairingFlag();
            Init();
        }
        #endregion

        #region Properties

        public string CfgDataSize { get; set; }

        public bool AxisActivationFlag { get; set; }

        public bool PairingFlag { get; set; }

        public ushort PairedPtoID { get; set; }

        public CountingMode CountingMode { get; set; }

        public ActiveLevel ActivationLevelTouchProb { get; set; }

        public string UserPositionUnit { get; set; }

        public SoftwareLimitUse UpperSoftLimitFlag { get; set; }

        public SoftwareLimitUse LowerSoftLimitFlag { get; set; }

        public float StepsPerRev { get; set; }

        public float TravelPerRev { get; set; }

        public float UpperSWLimitValue { get; set; }

        public float LowerSWLimitValue { get; set; }

        public UseSelection TouchProEn { get; set; }

        public RotaryMode RotaryMode { get; set; }

        public float UpperRotarySetting { get; set; }

        public float LowerRotarySetting { get; set; }

        public ushort NumberOfPLSConfiguration { get; set; }
        #endregion

        #region Data Members
        private CIPFBMotion cipFBMotion;
        #endregion

        #region Events

        /// <summary>
        /// NonSerialized on the backing field keeps subscribers out of the serialized graph, so a
        /// deserialized axis starts with no handlers.
        /// </summary>
        [field: NonSerialized]
        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
    }
}
