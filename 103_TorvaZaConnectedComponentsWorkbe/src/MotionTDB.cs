using System.Collections.Generic;
using System.Xml.Serialization;
using SELDALOR.Micro800.Motion;

namespace TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata
{
    /// <summary>
    /// One setting of a motion table of the device database: its default and where it sits in the
    /// configuration data of an axis (word offset, bit offset and length, or length in words).
    /// </summary>
    public class MotionTDBItem<T>
    {
        [XmlAttribute]
        public T Def { get; set; }

        [XmlAttribute]
        public string Value { get; set; }

        [XmlAttribute]
        public int WordOffset { get; set; }

        [XmlAttribute]
        public int WordLength { get; set; }

        [XmlAttribute]
        public int BitOffset { get; set; }

        [XmlAttribute]
        public int BitLength { get; set; }

        /// <summary>The lowest and highest value the setting accepts (read by the motion validators of 150 and 136).</summary>
        [XmlAttribute]
        public int Min { get; set; }

        [XmlAttribute]
        public int Max { get; set; }
    }

    /// <summary>
    /// One Motion element of the device database (SuperTDB): the controller it applies to, the
    /// major revisions it does not apply to (a comma list), the layout and defaults of a PTO axis
    /// configuration, and the PTO channels of the controller.
    /// </summary>
    public class MotionTDB
    {
        [XmlAttribute]
        public string Target { get; set; }

        [XmlAttribute]
        public string RevisionException { get; set; }

        [XmlAttribute]
        public string SWVersion { get; set; }

        [XmlAttribute]
        public string McTDBVersion { get; set; }

        [XmlAttribute]
        public string InstanceID { get; set; }

        [XmlAttribute]
        public string FWOSVersion { get; set; }

        public MotionTDBItem<string> _McCfgVersion { get; set; }
        public MotionTDBItem<string> _McEngInterval { get; set; }
        public MotionTDBItem<string> _CfgDataSize { get; set; }
        public ActivationLevelTDB _ActivationLevel { get; set; }
        public MotionTDBItem<string> _UserPositionUnit { get; set; }
        public DirectionTDB _Direction { get; set; }
        public MotionTDBItem<string> _StepsPerRev { get; set; }
        public MotionTDBItem<string> _TravelPerRev { get; set; }
        public MotionTDBItem<HardStop> _HardStopOnLimitSen { get; set; }
        public MotionTDBItem<SoftwareLimitUse> _UpperSWLimOn { get; set; }
        public MotionTDBItem<string> _UpperSWLimValue { get; set; }
        public MotionTDBItem<SoftwareLimitUse> _LowerSWLimOn { get; set; }
        public MotionTDBItem<string> _LowerSWLimValue { get; set; }
        public MotionTDBItem<string> _OffsetVelocity { get; set; }
        public MotionTDBItem<string> _MaximumVelocity { get; set; }
        public MotionTDBItem<string> _MaximumAcceleration { get; set; }
        public MotionTDBItem<string> _MaximumDecelaration { get; set; }
        public MotionTDBItem<string> _MaximumJerk { get; set; }
        public EmergencyStopTDB _EmergencyStop { get; set; }
        public MotionTDBItem<HomeDirectionMode> _HomeDirection { get; set; }
        public MotionTDBItem<string> _HomeVelocity { get; set; }
        public MotionTDBItem<string> _HomeCreepVelocity { get; set; }
        public MotionTDBItem<string> _HomeAcceleration { get; set; }
        public MotionTDBItem<string> _HomeDecelaration { get; set; }
        public MotionTDBItem<string> _HomeJerk { get; set; }
        public MotionTDBItem<string> _HomeOffset { get; set; }

        [XmlElement("PTO")]
        public List<PTO> PTOS { get; set; }

        public class ActivationLevelTDB
        {
            public MotionTDBItem<ActiveLevel> _ServoOn { get; set; }
            public MotionTDBItem<ActiveLevel> _LowerLimit { get; set; }
            public MotionTDBItem<ActiveLevel> _UpperLimit { get; set; }
            public MotionTDBItem<ActiveLevel> _HomeSen { get; set; }
            public MotionTDBItem<ActiveLevel> _HomeMark { get; set; }
            public MotionTDBItem<ActiveLevel> _TouchProb { get; set; }
            public MotionTDBItem<ActiveLevel> _ServoReady { get; set; }
            public MotionTDBItem<ActiveLevel> _InPosition { get; set; }
        }

        public class DirectionTDB
        {
            public MotionTDBItem<DirectionPolarity> _Polarity { get; set; }
            public MotionTDBItem<DirectionMode> _Mode { get; set; }
            public MotionTDBItem<string> _ChangeDelay { get; set; }
        }

        public class EmergencyStopTDB
        {
            public MotionTDBItem<EmergencyStopType> _StopType { get; set; }
            public MotionTDBItem<string> _EOffsetVelocity { get; set; }
            public MotionTDBItem<string> _Decelaration { get; set; }
            public MotionTDBItem<string> _Jerk { get; set; }
        }

        /// <summary>A PTO channel of the controller: its id and the embedded I/O its signals use by default.</summary>
        public class PTO
        {
            [XmlAttribute]
            public string ID { get; set; }

            public MotionTDBItem<string> _PTOPort { get; set; }
            public MotionTDBItem<string> _PTODirPort { get; set; }
            public MotionTDBItem<UseSelection> _ServoOnEn { get; set; }
            public MotionTDBItem<string> _ServoOnPort { get; set; }
            public MotionTDBItem<UseSelection> _LowerLimEn { get; set; }
            public MotionTDBItem<string> _LowerLimPort { get; set; }
            public MotionTDBItem<UseSelection> _UpperLimEn { get; set; }
            public MotionTDBItem<string> _UpperLimPort { get; set; }
            public MotionTDBItem<UseSelection> _HomeSenEn { get; set; }
            public MotionTDBItem<string> _HomeSenPort { get; set; }
            public MotionTDBItem<UseSelection> _HomeMarkEn { get; set; }
            public MotionTDBItem<string> _HomeMarkPort { get; set; }
            public MotionTDBItem<UseSelection> _TouchProEn { get; set; }
            public MotionTDBItem<string> _TouchProPort { get; set; }
            public MotionTDBItem<UseSelection> _ServoReadyEn { get; set; }
            public MotionTDBItem<string> _ServoReadyPort { get; set; }
            public MotionTDBItem<UseSelection> _InPosEn { get; set; }
            public MotionTDBItem<string> _InPosPort { get; set; }
        }
    }

    /// <summary>
    /// The Motion element of the device database whose Target is "FBMotion": the defaults of a
    /// feedback axis.
    /// </summary>
    public class FBMotionTDB
    {
        [XmlAttribute]
        public string Target { get; set; }

        public MotionTDBItem<string> _McEngInterval { get; set; }
        public MotionTDBItem<string> _CfgDataSize { get; set; }
        public MotionTDBItem<string> _ActivationFlag { get; set; }
        public AxisPairTDB _AxisPair { get; set; }
        public MotionTDBItem<CountingMode> _DefaultCountingMode { get; set; }
        public ZSignalTDB _ZSignal { get; set; }
        public MotionTDBItem<string> _UserPositionUnit { get; set; }
        public SWLimitTDB _SWLimit { get; set; }
        public MotionTDBItem<string> _StepsPerRev { get; set; }
        public MotionTDBItem<string> _TravelPerRev { get; set; }
        public MotionTDBItem<float> _UpperSWLimValue { get; set; }
        public MotionTDBItem<float> _LowerSWLimValue { get; set; }
        public LinearModeTDB _LinearMode { get; set; }
        public MotionTDBItem<float> _UpperRotarySetting { get; set; }
        public MotionTDBItem<float> _LowerRotarySetting { get; set; }
        public MotionTDBItem<ushort> _NumberOfPLSConfiguration { get; set; }

        public class AxisPairTDB
        {
            public MotionTDBItem<string> _Flag { get; set; }
            public MotionTDBItem<string> _PTOAxisID { get; set; }
        }

        public class ZSignalTDB
        {
            public MotionTDBItem<UseSelection> _TouchProbeInUse { get; set; }
            public MotionTDBItem<ActiveLevel> _TouchProbeActiveLevel { get; set; }
        }

        public class SWLimitTDB
        {
            public MotionTDBItem<SoftwareLimitUse> _UpperFlag { get; set; }
            public MotionTDBItem<SoftwareLimitUse> _LowerFlag { get; set; }
        }

        public class LinearModeTDB
        {
            public MotionTDBItem<RotaryMode> _Mode { get; set; }
        }
    }
}
