/*
 * Validates one SOF instance inside the base Validate flow: input source configured, any
 * type-specific parameter rule, then output assignment. Block definitions are looked up by type
 * alone, so no per-instance extra data is read. Errors go to column 3, and every check in this
 * class uses the raw instance ID as the row rather than GetRowIndex.
 */
using System;
using System.Collections.Generic;
using TORLELIX.SLE.Globalization;
using TORLELIX.SLE.Interfaces;

namespace TORLELIX.SLE.SafetyLogicValidator
{
    public class SOFInstanceValidator : FBInstanceValidatorBase
    {
        #region private data

        /// <summary>
        /// Signature of the per-type SOF rules; the validator is passed in so the static rules can
        /// add errors.
        /// </summary>
        public delegate void ValidateParam(SOFInstanceValidator validator, SOFParams param, string fbName, byte instanceID);

        /// <summary>
        /// Type-to-rule map filled once by the static constructor and shared by all instances; Add
        /// throws on a duplicate, so a type has at most one rule.
        /// </summary>
        private static Dictionary<int, ValidateParam> validateList_ = new Dictionary<int, ValidateParam>();

        #endregion //private data

        #region properties
        /// <summary>
        /// Column index used for every SOF error.
        /// </summary>
        protected static readonly int SOFColumn = 3;
        #endregion //properties

        #region constructor
        static SOFInstanceValidator()
        {
            // Mute lamp blocks get their own rule; the EDM type and the four restart feedback
            // types share the reset assignment rule.
            validateList_.Add((int)SafetyFunctionBlockType.MutingLampAndOverride, ValidateMuteLampParamConfig);

            //In SOF block when reset switch is used the target instance id has to be the physical start ID.
            validateList_.Add((int)SafetyFunctionBlockType.EDM, ValidateResetAssignment);
            validateList_.Add((int)SafetyFunctionBlockType.NONResettingRestartFeedback, ValidateResetAssignment);
            validateList_.Add((int)SafetyFunctionBlockType.ResettingRestartFeedback, ValidateResetAssignment);
            validateList_.Add((int)SafetyFunctionBlockType.NONResettingRestartFeedbackFor14, ValidateResetAssignment);
            validateList_.Add((int)SafetyFunctionBlockType.ResettingRestartFeedbackFor14, ValidateResetAssignment);
        }
        #endregion //constructor

        #region protected functions
        /// <summary>
        /// Check if the input terminal for the function instance is use
        /// </summary>
        protected override void ValidateInputs(SafetyFunctionParams sfParams, int inputCount, string fbName, byte instanceID)
        {
            SOFParams sofParam = sfParams as SOFParams;
            // Skipped for type 0x10 and None; any other type whose Param0 is still NotConfigred
            // reports its input as undefined.
            if (sofParam != null && sofParam.Type != 0x10 && 
                sofParam.Type != (byte)SafetyFunctionBlockType.None && 
                sofParam.Param0 == (byte)UnusedType.NotConfigred)
            {
                string errMsg = string.Format(SafetyLogicEditorValidatorRes.SOFInputNotDefinedCaption,
                                            FBInstanceValidatorBase.GetDisplayedInstanceID(instanceID), fbName);
                AddError(instanceID, SOFColumn, errMsg);
            }
        }

        /// <summary>
        /// Check if the output terminal for the function instance is use
        /// </summary>
        /// <param name="outputCount"></param>
        /// <param name="fbName"></param>
        /// <param name="instanceID"></param>
        protected override void ValidateOutputs(int outputCount, string fbName, byte instanceID)
        {
            // Checked for every SOF type; outputCount is not used here, unlike the SMF version.
            if (!ValidationHelper.IsSOFOutputAssigned(instanceID))
            {
                string errMsg = string.Format(SafetyLogicEditorValidatorRes.SOFUnconnectedOutputCaption,
                                              FBInstanceValidatorBase.GetDisplayedInstanceID(instanceID), fbName);
                AddError(instanceID, SOFColumn, errMsg);
            }
        }

        protected override IFunctionBlock GetFunctionBlock(byte type, byte instanceID)
        {
            // Looked up by type alone, with instanceID unused; a null result makes the base count
            // and name getters throw.
            IFunctionBlock fb = FunctionDefs.GetSOFDefinition(type);

            return fb;
        }

        #endregion //protected functions

        #region SOF specific param config validation
        protected override void ValidateParamConfig(SafetyFunctionParams sfParams, string fbName, byte instanceID)
        {
            SOFParams param = sfParams as SOFParams;
            // Types without a registered rule get no extra checks.
            if (param !=null && validateList_.ContainsKey(param.Type))
            {
                validateList_[param.Type](this, param, fbName, instanceID);
            }
        }
        private static void ValidateMuteLampParamConfig(SOFInstanceValidator validator, SOFParams param, string fbName, byte instanceID)
        {
            // An unset Param1 on a mute lamp block produces the mute lamp caption error.
            if (param.Param1 == (byte)UnusedType.NotConfigred)
            {
                string errMsg = string.Format(SafetyLogicEditorValidatorRes.MuteSMFNotDefinedOnMuteLampCaption,
                                              FBInstanceValidatorBase.GetDisplayedInstanceID(instanceID), fbName);
                validator.AddError(instanceID, SOFColumn, errMsg);
            }
        }

        private static void ValidateResetAssignment(SOFInstanceValidator validator, SOFParams param, string fbName, byte instanceID)
        {
            // The helper decides by instance ID alone; param is not read, and fbName only feeds
            // the message.
            if (!ValidationHelper.IsResetDefinedOnSOFBlock(instanceID))
            {
                string errMsg = string.Format(SafetyLogicEditorValidatorRes.ResetSMFNotDefinedOnSOFCaption,
                                              FBInstanceValidatorBase.GetDisplayedInstanceID(instanceID), fbName);
                validator.AddError(instanceID, SOFColumn, errMsg);
            }
        }

        #endregion //SOF specific param config validation
    }
}
