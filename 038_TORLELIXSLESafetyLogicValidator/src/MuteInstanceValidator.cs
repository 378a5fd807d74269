/*
 * Validates muting SMF instances with fixed shapes instead of block definitions: two inputs for
 * two-sensor and L-type muting, four for four-sensor, one output, the localized muting caption as
 * name, and no test sources. Because input count, output count, name and test source count are all
 * overridden, the base Validate flow never reaches GetFunctionBlock or SMF extra params for these
 * instances.
 */
using System;
using TORLELIX.SLE.Globalization;
using TORLELIX.SLE.Interfaces;

namespace TORLELIX.SLE.SafetyLogicValidator
{
    public class MuteInstanceValidator : SMFInstanceValidator
    {

        #region protected property

        static readonly int TwoMutingInputCount = 2;
        static readonly int FourMutingInputCount = 4;

        #endregion //protected property

        #region protected functions

        /// <summary>
        /// Example: an L-type instance returns 2, so the SMF input check tests Param4 and Param3
        /// only. Any type outside the three groups throws ArgumentOutOfRangeException, which
        /// propagates out of Validate.
        /// </summary>
        protected override int GetInputCount(byte type, byte instanceID)
        {
            if (IsTwoMuting(type) || IsLTypeMuting(type))
            {
                return TwoMutingInputCount;
            }
            else if (IsFourMuting(type))
            {
                return FourMutingInputCount;
            }
            throw new ArgumentOutOfRangeException("type", type, "No such muting function exist.");
            
        }
        protected override int GetOutputCount(byte type, byte instanceID)
        {
            return 1;
        }

        protected override string GetFunctionBlockName(byte type, byte instanceID)
        {
            return SafetyLogicEditorViewRes.MutingCaption;
        }

        /// <summary>
        /// Zero makes ValidateTestSourceConfiguration skip all three test source checks.
        /// </summary>
        protected override int GetTestSourceCount(byte instanceID)
        {
            return 0;
        }

        #endregion //protected functions

        #region helper functions

        private static bool IsTwoMuting(byte type)
        {
            return ((type >= (byte)SafetyFunctionBlockType.TwoSensorTypeA)
                && (type <= (byte)SafetyFunctionBlockType.TwoSensorTypeE));
        }
        private static bool IsFourMuting (byte type)
        {
            return ((type >= (byte)SafetyFunctionBlockType.FourSensorTypeA) &&
                (type <= (byte)SafetyFunctionBlockType.FourSensorTypeE));
        }
        private static bool IsLTypeMuting(byte type)
        {
            return type == (byte) SafetyFunctionBlockType.LTypeMuting;
        }

        #endregion //helper functions

    }
}
