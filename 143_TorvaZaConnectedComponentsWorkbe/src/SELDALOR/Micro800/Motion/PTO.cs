/*
 * Holds every setting of one pulse-train output channel as plain properties, used both as a
 * template in CIPMotion.DefaultPtos and as each axis's own copy. Port properties marked [ReadOnly]
 * describe fixed channel wiring: CIPMotion collects their names by reflection, Axis copies them
 * from a template when the channel changes, and they are neither written to the packet nor
 * compared by Equals. Clone gives an independent copy of the settings, Copy transfers the editable
 * settings from another PTO within the device's input and output counts, and Equals compares those
 * settings group by group.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
using TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationServiceInterface;
using TorvaZa.ConnectedComponentsWorkbench.CCWUtilities;

namespace SELDALOR.Micro800.Motion
{
    public partial class CIPMotion
    {
        #region classPTO

        /// <summary>
        /// Configuration fields of a PTO channel. Note that this implements ICloneable so that the copy can be
        /// stand alone and does not refer to members from the original.
        /// </summary>
        [Serializable]
        public class PTO : ICloneable
        {
            /// <summary>
            /// Not serialized, so subscribers are dropped when the object is serialized; within
            /// this class only Copy raises it.
            /// </summary>
            [NonSerialized]
            private PropertyChangedEventHandler PropertyChangedEvent;

            public PTO()
            {

            }


            #region properties of PTO class
            // ======================================
            public String CfgDataSize
            {
                // Block length in words kept as text; Init sets it from the metadata and
                // FromPacket as decimal text, while ToPacket parses it with Convert.ToUInt16, so
                // it must hold a number no larger than 65535 there.
                get;
                set;
            }

            /// <summary>
            /// This and the other ActivationLevel properties are packed as bit fields at positions
            /// shared by all channels, with defaults from the metadata set in Init.
            /// </summary>
            public ActiveLevel ActivationLevelServoOn
            {
                get;
                set;
            }

            public ActiveLevel ActivationLevelLowerLimit
            {
                get;
                set;
            }

            public ActiveLevel ActivationLevelUpperLimit
            {
                get;
                set;
            }

            public ActiveLevel ActivationLevelHomeSen
            {
                get;
                set;
            }

            public ActiveLevel ActivationLevelHomeMark
            {
                get;
                set;
            }

            public ActiveLevel ActivationLevelTouchProb
            {
                get;
                set;
            }

            public ActiveLevel ActivationLevelServoReady
            {
                get;
                set;
            }

            public ActiveLevel ActivationLevelInPosition
            {
                get;
                set;
            }

            /// <summary>
            /// ASCII in the packet: ToPacket cuts or pads it to the metadata field width and
            /// FromPacket trims trailing NULs; Equals compares it ordinally, so case matters.
            /// </summary>
            public String UserPositionUnit
            {
                get;
                set;
            }

            public DirectionPolarity DirectionPolarity
            {
                get;
                set;
            }

            public DirectionMode DirectionMode
            {
                get;
                set;
            }

            public UInt16 DirectionChangeDelay
            {
                get;
                set;
            }

            /// <summary>
            /// With TravelPerRev it sets the ratio that NormalizePto divides limit, velocity,
            /// acceleration, jerk and homing values by when a template is built.
            /// </summary>
            public float StepsPerRev
            {
                get;
                set;
            }

            public float TravelPerRev
            {
                get;
                set;
            }

            public HardStop HardStopOnLimitSen
            {
                get;
                set;
            }

            public SoftwareLimitUse UpperSWLimOn
            {
                get;
                set;
            }

            public float UpperSWLimValue
            {
                get;
                set;
            }

            public SoftwareLimitUse LowerSWLimOn
            {
                get;
                set;
            }

            public float LowerSWLimValue
            {
                get;
                set;
            }

            public float OffsetVelocity
            {
                get;
                set;
            }

            public float MaximumVelocity
            {
                get;
                set;
            }

            public float MaximumAcceleration
            {
                get;
                set;
            }

            public float MaximumDecelaration
            {
                get;
                set;
            }

            public float MaximumJerk
            {
                get;
                set;
            }

            public EmergencyStopType EmergencyStopStopType
            {
                get;
                set;
            }

            public float EmergencyStopEOffsetVelocity
            {
                get;
                set;
            }

            public float EmergencyStopDecelaration
            {
                get;
                set;
            }

            public float EmergencyStopJerk
            {
                get;
                set;
            }

            public HomeDirectionMode HomeDirection
            {
                get;
                set;
            }

            public float HomeVelocity
            {
                get;
                set;
            }

            public float HomeCreepVelocity
            {
                get;
                set;
            }

            public float HomeAcceleration
            {
                get;
                set;
            }

            public float HomeDecelaration
            {
                get;
                set;
            }

            public float HomeJerk
            {
                get;
                set;
            }

            public float HomeOffset
            {
                get;
                set;
            }

            /// <summary>
            /// The [ReadOnly] attribute puts this port on the list CIPMotion builds by reflection,
            /// so Axis overwrites it from the template on a channel change and GetPTOChangeInfo
            /// shows it as the pulse output row.
            /// </summary>
            [ReadOnly(true)]
            public UInt16 PTOPort
            {
                get;
                set;		// 0 - 23 ( 0 - 23)
            }

            /// <summary>
            /// Channel wiring like PTOPort; a channel-change preview shows it as the direction
            /// output row.
            /// </summary>
            [ReadOnly(true)]
            public UInt16 PTODirPort
            {
                get;
                set;	// 0 - 35 ( 0 - 35)
            }

            public UseSelection ServoOnEn
            {
                get;
                set;
            }

            /// <summary>
            /// Copy takes it only when below SuperTDB.Instance.NumEmOut; the other ports Copy takes
            /// are checked against NumEmIn instead.
            /// </summary>
            public UInt16 ServoOnPort
            {
                get;
                set;	// 0 - 36 ( 0 - 47)
            }

            public UseSelection LowerLimEn
            {
                get;
                set;
            }

            /// <summary>
            /// Fixed by the channel like the other [ReadOnly] ports: Copy leaves it alone and
            /// Equals does not compare it, so only LowerLimEn and its activation level travel
            /// between axes.
            /// </summary>
            [ReadOnly(true)]
            public UInt16 LowerLimPort
            {
                get;
                set;	// 0 - 47 ( 0 - 47)
            }

            public UseSelection UpperLimEn
            {
                get;
                set;
            }

            /// <summary>
            /// Handled like LowerLimPort; the preview row joins the upper hard limit and switch
            /// input captions.
            /// </summary>
            [ReadOnly(true)]
            public UInt16 UpperLimPort
            {
                get;
                set;	// 0 - 47 ( 0 - 47)
            }

            public UseSelection HomeSenEn
            {
                get;
                set;
            }

            /// <summary>
            /// Channel wiring like the other [ReadOnly] ports; HomeSenEn and ActivationLevelHomeSen
            /// are the editable parts of the home switch.
            /// </summary>
            [ReadOnly(true)]
            public UInt16 HomeSenPort
            {
                get;
                set;	// 0 - 47 ( 0 - 47)
            }

            public UseSelection HomeMarkEn
            {
                get;
                set;
            }

            /// <summary>
            /// Unlike the [ReadOnly] ports it is editable, written to the packet, copied by Copy
            /// when below NumEmIn and compared by Equals.
            /// </summary>
            public UInt16 HomeMarkPort
            {
                get;
                set;	// 0 - 39 ( 0 - 39)
            }

            public UseSelection TouchProEn
            {
                get;
                set;
            }

            /// <summary>
            /// Channel wiring; Copy carries over TouchProEn and its activation level but never this
            /// port.
            /// </summary>
            [ReadOnly(true)]
            public UInt16 TouchProPort
            {
                get;
                set;	// 0 - 23 ( 0 - 23)
            }

            /// <summary>
            /// Not exist on M100
            /// </summary>
            public UseSelection ServoReadyEn
            {
                get;
                set;
            }

            /// <summary>
            /// Not exist on M100
            /// </summary>
            public UInt16 ServoReadyPort
            {
                get;
                set;
            }

            public UseSelection InPosEn
            {
                get;
                set;
            }

            public UInt16 InPosPort
            {
                get;
                set;	// 0 - 36 ( 0 - 47)
            }

            /// <summary>
            /// Channel id; CIPMotion also uses it as an index into DefaultPtos, and ToPacket finds
            /// the channel's metadata by its decimal text. Copy does not copy it and Equals does
            /// not compare it.
            /// </summary>
            public UInt16 MotionPtoId
            {
                get;
                set;
            }

            /// <summary>
            /// Exposed inverted as Axis.IsAxisUnAssigned and sent as bit 0 of word 2 of the axis
            /// block; templates start with it false.
            /// </summary>
            public bool AxisActivationFlag
            {
                get;
                set;
            }

            #endregion properties of PTO class
            // ====================================== 

            #region methods of PTO class
            // ============================
            public object Clone()
            {
                // Shallow copy; every setting is a value type or a string, so the copy's settings
                // can change without affecting the source.
                return MemberwiseClone();
            }

            public void Copy(PTO src)
            {
                // NumEmIn and NumEmOut bound the port numbers that are taken over from src.
                int numEmIn = SuperTDB.Instance.NumEmIn;
                int numEmOut = SuperTDB.Instance.NumEmOut;

                // The [ReadOnly] ports, TouchProPort, MotionPtoId, AxisActivationFlag and
                // CfgDataSize are not copied, so the target keeps its own channel wiring and
                // identity.
                this.ServoOnEn = src.ServoOnEn;
                // A port at or above the bound keeps this object's current value; e.g. with
                // NumEmOut 6, a source ServoOnPort of 7 leaves ServoOnPort unchanged while
                // ServoOnEn is still copied.
                if (src.ServoOnPort < numEmOut)
                {
                    this.ServoOnPort = src.ServoOnPort;
                }
                this.ActivationLevelServoOn = src.ActivationLevelServoOn;
                this.ServoReadyEn = src.ServoReadyEn;
                if (src.ServoReadyPort < numEmIn)
                {
                    this.ServoReadyPort = src.ServoReadyPort;
                }
                this.ActivationLevelServoReady = src.ActivationLevelServoReady;
                this.InPosEn = src.InPosEn;
                if (src.InPosPort < numEmIn)
                {
                    this.InPosPort = src.InPosPort;
                }
                this.ActivationLevelInPosition = src.ActivationLevelInPosition;
                this.TouchProEn = src.TouchProEn;
                this.ActivationLevelTouchProb = src.ActivationLevelTouchProb;
                this.UserPositionUnit = src.UserPositionUnit;
                this.StepsPerRev = src.StepsPerRev;
                this.TravelPerRev = src.TravelPerRev;
                this.DirectionPolarity = src.DirectionPolarity;
                this.DirectionMode = src.DirectionMode;
                this.DirectionChangeDelay = src.DirectionChangeDelay;
                this.UpperLimEn = src.UpperLimEn;
                this.LowerLimEn = src.LowerLimEn;
                this.ActivationLevelUpperLimit = src.ActivationLevelUpperLimit;
                this.ActivationLevelLowerLimit = src.ActivationLevelLowerLimit;
                this.HardStopOnLimitSen = src.HardStopOnLimitSen;
                this.UpperSWLimOn = src.UpperSWLimOn;
                this.UpperSWLimValue = src.UpperSWLimValue;
                this.LowerSWLimOn = src.LowerSWLimOn;
                this.LowerSWLimValue = src.LowerSWLimValue;
                this.OffsetVelocity = src.OffsetVelocity;
                this.MaximumVelocity = src.MaximumVelocity;
                this.MaximumAcceleration = src.MaximumAcceleration;
                this.MaximumDecelaration = src.MaximumDecelaration;
                this.MaximumJerk = src.MaximumJerk;
                this.EmergencyStopStopType = src.EmergencyStopStopType;
                this.EmergencyStopEOffsetVelocity = src.EmergencyStopEOffsetVelocity;
                this.EmergencyStopDecelaration = src.EmergencyStopDecelaration;
                this.EmergencyStopJerk = src.EmergencyStopJerk;
                this.HomeDirection = src.HomeDirection;
                this.HomeVelocity = src.HomeVelocity;
                this.HomeAcceleration = src.HomeAcceleration;
                this.HomeDecelaration = src.HomeDecelaration;
                this.HomeJerk = src.HomeJerk;
                this.HomeCreepVelocity = src.HomeCreepVelocity;
                this.HomeOffset = src.HomeOffset;
                this.ActivationLevelHomeSen = src.ActivationLevelHomeSen;
                this.HomeSenEn = src.HomeSenEn;
                this.HomeMarkEn = src.HomeMarkEn;
                if (src.HomeMarkPort < numEmIn)
                {
                    this.HomeMarkPort = src.HomeMarkPort;
                }
                this.ActivationLevelHomeMark = src.ActivationLevelHomeMark;

                // One notification after all fields; an empty name is the PropertyChangedEventArgs
                // convention for all properties having changed.
                OnPropertyChanged(string.Empty);
            }

            private void OnPropertyChanged(string propertyName)
            {
                // Handlers run synchronously; nothing happens without subscribers.
                if (PropertyChangedEvent != null)
                {
                    PropertyChangedEvent(this, new PropertyChangedEventArgs(propertyName));
                }
            }

            #region events
            //----------
            public event PropertyChangedEventHandler PropertyChanged
            {
                add
                {
                    // Same lock-free compare-exchange loop as Axis.PairingInfoChanged: the new
                    // delegate is published only if the field still holds the one it was built
                    // from, otherwise the loop retries.
                    PropertyChangedEventHandler oldHandler;
                    PropertyChangedEventHandler currHandler = PropertyChangedEvent;

                    do
                    {
                        oldHandler = currHandler;
                        PropertyChangedEventHandler newHandler = (PropertyChangedEventHandler)Delegate.Combine(oldHandler, value);
                        currHandler = System.Threading.Interlocked.CompareExchange<PropertyChangedEventHandler>(ref PropertyChangedEvent, newHandler, oldHandler);
                    }
                    while (currHandler != oldHandler);
                }
                remove
                {
                    // Removal uses the same retry loop with Delegate.Remove.
                    PropertyChangedEventHandler oldHandler;
                    PropertyChangedEventHandler currHandler = PropertyChangedEvent;

                    do
                    {
                        oldHandler = currHandler;
                        PropertyChangedEventHandler newHandler = (PropertyChangedEventHandler)Delegate.Remove(oldHandler, value);
                        currHandler = System.Threading.Interlocked.CompareExchange<PropertyChangedEventHandler>(ref PropertyChangedEvent, newHandler, oldHandler);
                    }
                    while (currHandler != oldHandler);
                }
            }
            #endregion events
            //----------

            /// <summary>
            /// Compare two objects
            /// </summary>
            /// <param name="obj">Object to compare with</param>
            /// 
            /// <returns>
            /// True if equal otherwise false
            /// </returns>
            public override bool Equals(object obj)
            {
                // Reference equality short-circuits to true; a null or non-PTO argument is
                // unequal.
                if (object.ReferenceEquals(obj, this) == true)
                {
                    return true;
                }

                PTO tempPTOObj = obj as PTO;
                if (tempPTOObj == null)
                {
                    return false;
                }

                // All five groups must match, and && stops at the first mismatch. Ports marked
                // [ReadOnly], MotionPtoId, AxisActivationFlag and CfgDataSize are not compared, so
                // CopyMotorLimitsInfoFrom treats axes on different channels with the same settings
                // as equal.
                return IsGeneralPageEquals(tempPTOObj) &&
                    IsMotorAndLoadPageEquals(tempPTOObj) &&
                    IsLimitPageEquals(tempPTOObj) &&
                    IsDynamicPageEquals(tempPTOObj) &&
                    IsHomePageEquals(tempPTOObj);
            }

            /// <summary>
            /// Compare GeneralPage fields for the objects passed 
            /// </summary>
            /// <param name="ptoObj">Object to compare with</param>
            /// <returns>True if equal otherwise false</returns>
            private bool IsGeneralPageEquals(PTO ptoObj)
            {
                // Covers servo-on, servo-ready, in-position and touch-probe settings, including
                // ServoOnPort, ServoReadyPort and InPosPort but not TouchProPort.
                return (this.ServoOnEn == ptoObj.ServoOnEn

                     && this.ServoReadyPort == ptoObj.ServoReadyPort
                     && this.ServoOnPort == ptoObj.ServoOnPort
                     && this.ActivationLevelServoOn == ptoObj.ActivationLevelServoOn
                     && this.ServoReadyEn == ptoObj.ServoReadyEn
                     && this.ActivationLevelServoReady == ptoObj.ActivationLevelServoReady
                     && this.InPosEn == ptoObj.InPosEn
                     && this.InPosPort == ptoObj.InPosPort
                     && this.ActivationLevelInPosition == ptoObj.ActivationLevelInPosition
                     && this.TouchProEn == ptoObj.TouchProEn
                     && this.ActivationLevelTouchProb == ptoObj.ActivationLevelTouchProb
                     );
            }

            /// <summary>
            /// Compare MotorAndLoad Page fields for the objects passed 
            /// </summary>
            /// <param name="ptoObj">Object to compare with</param>
            /// <returns>True if equal otherwise; False</returns>
            private bool IsMotorAndLoadPageEquals(PTO ptoObj)
            {
                // Floats here and in the other groups compare exactly, so values that differ only
                // by rounding count as different.
                return (String.CompareOrdinal(this.UserPositionUnit, ptoObj.UserPositionUnit) == 0
                    && this.StepsPerRev == ptoObj.StepsPerRev
                    && this.TravelPerRev == ptoObj.TravelPerRev
                    && this.DirectionPolarity == ptoObj.DirectionPolarity
                    && this.DirectionMode == ptoObj.DirectionMode
                    && this.DirectionChangeDelay == ptoObj.DirectionChangeDelay
                    );
            }

            /// <summary>
            /// Compare Limit Page fields for the objects passed 
            /// </summary>
            /// <param name="ptoObj">Object to compare with</param>
            /// <returns>True if equal otherwise false</returns>
            private bool IsLimitPageEquals(PTO ptoObj)
            {
                // Only the enables, activation levels and software limits are compared; the
                // hard-limit ports are not.
                return (this.UpperLimEn == ptoObj.UpperLimEn

                     && this.LowerLimEn == ptoObj.LowerLimEn
                     && this.HardStopOnLimitSen == ptoObj.HardStopOnLimitSen
                     && this.UpperSWLimOn == ptoObj.UpperSWLimOn
                     && this.UpperSWLimValue == ptoObj.UpperSWLimValue
                     && this.LowerSWLimOn == ptoObj.LowerSWLimOn
                     && this.LowerSWLimValue == ptoObj.LowerSWLimValue
                     && this.ActivationLevelUpperLimit == ptoObj.ActivationLevelUpperLimit
                     && this.ActivationLevelLowerLimit == ptoObj.ActivationLevelLowerLimit
                     );
            }

            /// <summary>
            /// Compare Dynamic Page fields for the objects passed 
            /// </summary>
            /// <param name="ptoObj">Object to compare with</param>
            /// <returns>True if equal otherwise false</returns>
            private bool IsDynamicPageEquals(PTO ptoObj)
            {
                return (this.OffsetVelocity == ptoObj.OffsetVelocity

                     && this.MaximumVelocity == ptoObj.MaximumVelocity
                     && this.MaximumAcceleration == ptoObj.MaximumAcceleration
                     && this.MaximumDecelaration == ptoObj.MaximumDecelaration
                     && this.MaximumJerk == ptoObj.MaximumJerk
                     && this.EmergencyStopStopType == ptoObj.EmergencyStopStopType
                     && this.EmergencyStopEOffsetVelocity == ptoObj.EmergencyStopEOffsetVelocity
                     && this.EmergencyStopDecelaration == ptoObj.EmergencyStopDecelaration
                     && this.EmergencyStopJerk == ptoObj.EmergencyStopJerk
                     );
            }

            /// <summary>
            /// Compare Home Page fields for the objects passed 
            /// </summary>
            /// <param name="ptoObj">Object to compare with</param>
            /// <returns>True if equal otherwise false</returns>
            private bool IsHomePageEquals(PTO ptoObj)
            {
                // HomeMarkPort is compared here, HomeSenPort, being [ReadOnly], is not.
                return (this.HomeDirection == ptoObj.HomeDirection

                     && this.HomeVelocity == ptoObj.HomeVelocity
                     && this.HomeAcceleration == ptoObj.HomeAcceleration
                     && this.HomeDecelaration == ptoObj.HomeDecelaration
                     && this.HomeJerk == ptoObj.HomeJerk
                     && this.HomeCreepVelocity == ptoObj.HomeCreepVelocity
                     && this.HomeOffset == ptoObj.HomeOffset
                     && this.HomeSenEn == ptoObj.HomeSenEn
                     && this.HomeMarkEn == ptoObj.HomeMarkEn
                     && this.HomeMarkPort == ptoObj.HomeMarkPort
                     && this.ActivationLevelHomeMark == ptoObj.ActivationLevelHomeMark
                     && this.ActivationLevelHomeSen == ptoObj.ActivationLevelHomeSen
                     );
            }
            #endregion methods of PTO class
            // ============================
        }
        #endregion classPTO
    }
}
