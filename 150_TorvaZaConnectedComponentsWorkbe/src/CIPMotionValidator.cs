/*
 * Checks every default PTO axis of a CIPMotion object and records each out-of-range or unknown
 * setting in the shared ValidationResults. Each call passes that same collection, and nothing in
 * DoValidate returns early. Numeric limits are not fixed in this class. They are read from the
 * MotionTDB table that the object carries, so every PTO is compared with the same table.
 * Activation levels are checked against ActiveLevel, enable switches against UseSelection and the
 * stop type against EmergencyStopType. The class plugs into Enterprise Library validation through
 * CIPObjectValidator and the CustomValidatorData configuration attribute.
 */
using System;
using System.Collections.Specialized;

using SELDALOR.Micro800.Motion;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;

using Microsoft.Practices.EnterpriseLibrary.Validation;
using Microsoft.Practices.EnterpriseLibrary.Common.Configuration;
using Microsoft.Practices.EnterpriseLibrary.Validation.Configuration;

namespace TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsValidators
{
    /// <summary>
    /// The CustomValidatorData element type lets Enterprise Library configuration build this
    /// validator, and such configured custom validators are created through the constructor that
    /// takes a NameValueCollection.
    /// </summary>
    [ConfigurationElementType(typeof(CustomValidatorData))]
    public class CIPMotionValidator : CIPObjectValidator<CIPMotion>
    {
        /// <summary>
        /// Used when the validator is built in code; the tag is handed unchanged to
        /// CIPObjectValidator.
        /// </summary>
        public CIPMotionValidator(string tag)
            : base(tag)
        {
        }

        /// <summary>
        /// Configuration entry point. The attribute collection is never read and the base gets an
        /// empty tag, so configured instances carry no tag.
        /// </summary>
        public CIPMotionValidator(NameValueCollection attributes)
            : base(string.Empty)
        {

        }

        /// <summary>
        /// Walks DefaultPtos in order and runs the same fixed sequence of checks on each PTO:
        /// activation levels, emergency stop, homing, enables, software limits, maximum kinematics
        /// and scaling. One PTO with several bad fields adds one entry per failing call, and an
        /// empty DefaultPtos adds nothing. ValidateRange takes the maximum before the minimum, so
        /// each call lists Max then Min from the matching MotionTDB entry.
        /// </summary>
        protected override void DoValidate(
            CIPMotion objectToValidate,
            object currentTarget,
            string key,
            ValidationResults valResults)
        {
            // The limit table is read once and shared by all PTOs; every numeric bound below comes
            // from it rather than from constants.
            MotionTDB motionTDB = objectToValidate.MotionTDB;

            // The names passed below contain no PTO index, so two axes with the same bad field log
            // entries under the same name.
            foreach (CIPMotion.PTO ptoObject in objectToValidate.DefaultPtos)
            {
                // The eight activation-level inputs all share the ActiveLevel enum, and each is
                // checked on its own so one bad level does not hide another.
                ValidateEnumValue(valResults,
                                  currentTarget,
                                  "Home Mark",
                                  ptoObject.ActivationLevelHomeMark,
                                  typeof(ActiveLevel));
                ValidateEnumValue(valResults,
                                  currentTarget,
                                  "Home Sen",
                                  ptoObject.ActivationLevelHomeSen,
                                  typeof(ActiveLevel));
                ValidateEnumValue(valResults,
                                  currentTarget,
                                  "In Positon",
                                  ptoObject.ActivationLevelInPosition,
                                  typeof(ActiveLevel));
                ValidateEnumValue(valResults,
                                  currentTarget,
                                  "Lower Limit",
                                  ptoObject.ActivationLevelLowerLimit,
                                  typeof(ActiveLevel));
                ValidateEnumValue(valResults,
                                  currentTarget,
                                  "Servo On",
                                  ptoObject.ActivationLevelServoOn,
                                  typeof(ActiveLevel));
                ValidateEnumValue(valResults,
                                  currentTarget,
                                  "Servo Ready",
                                  ptoObject.ActivationLevelServoReady,
                                  typeof(ActiveLevel));
                ValidateEnumValue(valResults,
                                  currentTarget,
                                  "Touch Prob Input",
                                  ptoObject.ActivationLevelTouchProb,
                                  typeof(ActiveLevel));
                ValidateEnumValue(valResults,
                                  currentTarget,
                                  "Upper Limit",
                                  ptoObject.ActivationLevelUpperLimit,
                                  typeof(ActiveLevel));

                // Each numeric field is cast to double before it is compared with the table's Max
                // and Min. For example, a deceleration of 5000 against a table range of 0 to 4000
                // yields one entry.
                ValidateRange(valResults,
                              currentTarget,
                              "Emergency Stop Decelaration",
                              (double)ptoObject.EmergencyStopDecelaration,
                              motionTDB._EmergencyStop._Decelaration.Max,
                              motionTDB._EmergencyStop._Decelaration.Min);

                ValidateRange(valResults,
                              currentTarget,
                              "Emergency Stop EOffset Velocity",
                              (double)ptoObject.EmergencyStopEOffsetVelocity,
                              motionTDB._EmergencyStop._EOffsetVelocity.Max,
                              motionTDB._EmergencyStop._EOffsetVelocity.Min);

                ValidateRange(valResults,
                              currentTarget,
                              "Emergency Stop Jerk",
                              (double)ptoObject.EmergencyStopJerk,
                              motionTDB._EmergencyStop._Jerk.Max,
                              motionTDB._EmergencyStop._Jerk.Min);

                // The stop type is an enum, so it gets a membership check rather than a range
                // check.
                ValidateEnumValue(valResults,
                                  currentTarget,
                                  "Emergency Stop Stop Type",
                                  ptoObject.EmergencyStopStopType,
                                  typeof(EmergencyStopType));

                // Each homing field reads its own MotionTDB entry: acceleration, creep velocity,
                // deceleration, jerk, offset and velocity.
                ValidateRange(valResults,
                              currentTarget,
                              "Home Acceleration",
                              (double)ptoObject.HomeAcceleration,
                              motionTDB._HomeAcceleration.Max,
                              motionTDB._HomeAcceleration.Min);

                ValidateRange(valResults,
                              currentTarget,
                              "Home Creep Velocity",
                              (double)ptoObject.HomeCreepVelocity,
                              motionTDB._HomeCreepVelocity.Max,
                              motionTDB._HomeCreepVelocity.Min);

                ValidateRange(valResults,
                              currentTarget,
                              "Home Decelaration",
                              (double)ptoObject.HomeDecelaration,
                              motionTDB._HomeDecelaration.Max,
                              motionTDB._HomeDecelaration.Min);

                ValidateRange(valResults,
                              currentTarget,
                              "Home Jerk",
                              (double)ptoObject.HomeJerk,
                              motionTDB._HomeJerk.Max,
                              motionTDB._HomeJerk.Min);

                // HomeMarkEn, HomeSenEn, InPosEn, the two limit enables and TouchProEn are all
                // checked against UseSelection.
                ValidateEnumValue(valResults,
                                  currentTarget,
                                  "Home MarkEn",
                                  ptoObject.HomeMarkEn,
                                  typeof(UseSelection));

                ValidateRange(valResults,
                              currentTarget,
                              "Home Offset",
                              (double)ptoObject.HomeOffset,
                              motionTDB._HomeOffset.Max,
                              motionTDB._HomeOffset.Min);

                ValidateEnumValue(valResults,
                                  currentTarget,
                                  "Home SenEn",
                                  ptoObject.HomeSenEn,
                                  typeof(UseSelection));

                ValidateRange(valResults,
                              currentTarget,
                              "Home Velocity",
                              (double)ptoObject.HomeVelocity,
                              motionTDB._HomeVelocity.Max,
                              motionTDB._HomeVelocity.Min);

                ValidateEnumValue(valResults,
                                  currentTarget,
                                  "In Pos En",
                                  ptoObject.InPosEn,
                                  typeof(UseSelection));

                ValidateEnumValue(valResults,
                                  currentTarget,
                                  "Lower Limit En",
                                  ptoObject.LowerLimEn,
                                  typeof(UseSelection));

                // The lower software limit is bounded only by its own table entry; the upper one
                // is checked further down against its own entry.
                ValidateRange(valResults,
                              currentTarget,
                              "Lower SW Limit Value",
                              (double)ptoObject.LowerSWLimValue,
                              motionTDB._LowerSWLimValue.Max,
                              motionTDB._LowerSWLimValue.Min);

                // Acceleration, deceleration, jerk and velocity in the maximum-motion group are
                // each bounded by their own MotionTDB entry.
                ValidateRange(valResults,
                              currentTarget,
                              "Maximum Acceleration",
                              (double)ptoObject.MaximumAcceleration,
                              motionTDB._MaximumAcceleration.Max,
                              motionTDB._MaximumAcceleration.Min);
                ValidateRange(valResults,
                              currentTarget,
                              "Maximum Decelaration",
                              (double)ptoObject.MaximumDecelaration,
                              motionTDB._MaximumDecelaration.Max,
                              motionTDB._MaximumDecelaration.Min);

                ValidateRange(valResults,
                              currentTarget,
                              "Maximum Jerk",
                              (double)ptoObject.MaximumJerk,
                              motionTDB._MaximumJerk.Max,
                              motionTDB._MaximumJerk.Min);

                ValidateRange(valResults,
                              currentTarget,
                              "Maximum Velocity",
                              (double)ptoObject.MaximumVelocity,
                              motionTDB._MaximumVelocity.Max,
                              motionTDB._MaximumVelocity.Min);

                // OffsetVelocity is bounded by the emergency-stop EOffsetVelocity entry, the same
                // limits used for EmergencyStopEOffsetVelocity above.
                ValidateRange(valResults,
                              currentTarget,
                              "Offset Velocity",
                              (double)ptoObject.OffsetVelocity,
                              motionTDB._EmergencyStop._EOffsetVelocity.Max,
                              motionTDB._EmergencyStop._EOffsetVelocity.Min);

                // StepsPerRev and TravelPerRev each get their own table range.
                ValidateRange(valResults,
                              currentTarget,
                              "Steps Per Rev",
                              (double)ptoObject.StepsPerRev,
                              motionTDB._StepsPerRev.Max,
                              motionTDB._StepsPerRev.Min);

                ValidateEnumValue(valResults,
                                  currentTarget,
                                  "Touch Pro En",
                                  ptoObject.TouchProEn,
                                  typeof(UseSelection));

                ValidateRange(valResults,
                              currentTarget,
                              "Travel Per Rev",
                              (double)ptoObject.TravelPerRev,
                              motionTDB._TravelPerRev.Max,
                              motionTDB._TravelPerRev.Min);

                ValidateEnumValue(valResults,
                                  currentTarget,
                                  "Upper Limit En",
                                  ptoObject.UpperLimEn,
                                  typeof(UseSelection));

                // This is the last check for a PTO; the loop then moves to the next PTO with the
                // same motionTDB.
                ValidateRange(valResults,
                              currentTarget,
                              "Upper SW Limit Value",
                              (double)ptoObject.UpperSWLimValue,
                              motionTDB._UpperSWLimValue.Max,
                              motionTDB._UpperSWLimValue.Min);
            }
        }
    }
}
