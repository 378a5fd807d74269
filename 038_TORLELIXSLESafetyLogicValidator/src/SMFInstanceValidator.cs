/*
 * Validates one SMF instance at a time inside the base Validate flow: resolve the block definition
 * through the instance's SMF extra params, check input terminals, check test sources against the
 * pulse testing mode, run any type-specific parameter rule, then check that the output is
 * assigned. Feedback blocks differ: their inputs come from terminal information in the model's
 * extra data, not from parameter bytes. Errors go into the base class list, which Validate clears
 * on entry, with column SMFColumn and a row from GetRowIndex, except the type-specific rules,
 * which pass the raw instance ID as the row.
 */
using System;
using System.Collections.Generic;
using TORLELIX.SLE.Globalization;
using TORLELIX.SLE.Interfaces;

namespace TORLELIX.SLE.SafetyLogicValidator
{
    public class SMFInstanceValidator : FBInstanceValidatorBase
    {
        #region private delegate

        /// <summary>
        /// Signature of the per-type parameter rules; they are static, so the validator is passed
        /// in explicitly to reach its AddError.
        /// </summary>
        private delegate void ValidateParam(SMFInstanceValidator validator, SMFParams sfParam, string fbName, byte instanceID);

        /// <summary>
        /// Maps a SafetyFunctionBlockType value to its extra parameter rule. It is filled once in
        /// the static constructor and shared by every instance and subclass; Dictionary.Add throws
        /// on a duplicate key, so each type has at most one rule.
        /// </summary>
        private static Dictionary<int, ValidateParam> validateList_ = new Dictionary<int, ValidateParam>();

        #endregion //private delegate

        #region properties
        /// <summary>
        /// Column index used for every SMF error.
        /// </summary>
        protected static readonly int SMFColumn = 0;

        /// <summary>
        /// Terminal number in feedback terminal information that marks an input as not connected.
        /// </summary>
        private const byte NotConnectedTerminal = 254;

        #endregion //properties

        #region constructor
        /// <summary>
        /// Only Feedback, Restart and Reset get extra rules; every other type gets just the generic
        /// checks.
        /// </summary>
        static SMFInstanceValidator()
        {
            validateList_.Add((int)SafetyFunctionBlockType.Feedback, FeedbackParamConfigValidate);
            validateList_.Add((int)SafetyFunctionBlockType.Restart, RestartParamConfigValidate);
            validateList_.Add((int)SafetyFunctionBlockType.Reset, ResetParamConfigValidate);
        }
        #endregion //constructor

        #region protected functions
        /// <summary>
        /// Check if the input terminal for the function instance is use
        /// </summary>
        protected override void ValidateInputs(SafetyFunctionParams sfParam, int inputCount, string fbName, byte instanceID)
        {
            // Feedback inputs are checked terminal by terminal from extra data. Example: terminal
            // numbers 254, 5 and 6 yield one error, for displayed pin 1.
            if (sfParam.Type == (byte)SafetyFunctionBlockType.Feedback)
            {
                //validate the terminal information for feedback function
                //one of the feedback's terminal should not be set as NC, e.g.
                // -| NC
                // -| K1
                // -| K2
                // should be wrong as NC is not allow in this case.
                FunctionBlockTerminalInformation terminalInfoForItem = SafetyConfigDataModel.ExtraData.GetFeedBackInputInformation(instanceID);
                // Missing terminal information is treated as a broken model: it throws instead of
                // reporting a validation error.
                if (terminalInfoForItem == null)
                {
                    string errMsg = string.Format(
                        "Can't find the terminal information for Feedback function block, Instance ID:{0}", instanceID);
                    Logger.Error(errMsg);
                    throw new Exception(errMsg);
                }

                //check is the input terminal is 
                for (int i = 0; i < terminalInfoForItem.TerminalsCount; ++i)
                {
                    IOInformation ioInfo = terminalInfoForItem.GetIOInformation(i);
                    // Each unconnected terminal gives its own error, with the zero-based loop
                    // index shown as i + 1.
                    if (ioInfo.TerminalNumber == NotConnectedTerminal)
                    {
                        string errMsg = string.Format(SafetyLogicEditorValidatorRes.SMFInputNotDefinedCaption,
                                                      FBInstanceValidatorBase.GetDisplayedInstanceID(instanceID), fbName, FBInstanceValidatorBase.GetDisplayedPinIndex(i));
                        AddError(GetRowIndex(instanceID), SMFColumn, errMsg);
                    }
                }
            }
            else
            {
                // Non-feedback blocks hold their input assignments in parameter bytes, where 0
                // means no input.
                SMFParams smfParam = sfParam as SMFParams;
                // Parameters of another type carry no SMF input bytes, so nothing is checked for
                // them.
                if (smfParam == null) return;

                // Inputs map to parameters in reverse: displayed pin 1 is Param4, pin 2 Param3,
                // pin 3 Param2, pin 4 Param1. Example: inputCount 2 with Param4 = 7 and Param3 = 0
                // adds one error, for pin 2, and Param2 and Param1 are never read. An inputCount
                // above 4 still checks only these four bytes.
                if (inputCount >= 1 && smfParam.Param4 == 0)
                {
                    string errMsg = string.Format(SafetyLogicEditorValidatorRes.SMFInputNotDefinedCaption,
                                                  FBInstanceValidatorBase.GetDisplayedInstanceID(instanceID), fbName, FBInstanceValidatorBase.GetDisplayedPinIndex(0));
                    AddError(GetRowIndex(instanceID), SMFColumn, errMsg);
                }
                if (inputCount >= 2 && smfParam.Param3 == 0)
                {

                    string errMsg = string.Format(SafetyLogicEditorValidatorRes.SMFInputNotDefinedCaption,
                                                  FBInstanceValidatorBase.GetDisplayedInstanceID(instanceID), fbName, FBInstanceValidatorBase.GetDisplayedPinIndex(1));
                    AddError(GetRowIndex(instanceID), SMFColumn, errMsg);
                }
                if (inputCount >= 3 && smfParam.Param2 == 0)
                {

                    string errMsg = string.Format(SafetyLogicEditorValidatorRes.SMFInputNotDefinedCaption,
                                                  FBInstanceValidatorBase.GetDisplayedInstanceID(instanceID), fbName, FBInstanceValidatorBase.GetDisplayedPinIndex(2));
                    AddError(GetRowIndex(instanceID), SMFColumn, errMsg);
                }
                if (inputCount >= 4 && smfParam.Param1 == 0)
                {
                    string errMsg = string.Format(SafetyLogicEditorValidatorRes.SMFInputNotDefinedCaption,
                                                  FBInstanceValidatorBase.GetDisplayedInstanceID(instanceID), fbName, FBInstanceValidatorBase.GetDisplayedPinIndex(3));
                    AddError(GetRowIndex(instanceID), SMFColumn, errMsg);
                }
            }

        }
        #endregion //protected functions

        #region protected function

        /// <summary>
        /// Runs after the input checks and before the output check in the base flow; non-SMF
        /// parameters skip both the test source check and the per-type rule.
        /// </summary>
        protected override void ValidateParamConfig(SafetyFunctionParams sfParams, string fbName, byte instanceID)
        {
            SMFParams smfParam = sfParams as SMFParams;
            if (smfParam == null)
            {
                return;
            }
            ValidateTestSourceConfiguration(smfParam, fbName, instanceID);

            // The byte Type is widened to int to match the dictionary key.
            if (validateList_.ContainsKey(smfParam.Type))
            {
                validateList_[smfParam.Type](this, smfParam, fbName, instanceID);
            }
        }

        /// <summary>
        /// check if the output terminal for the function instance is use
        /// </summary>
        /// <param name="outputCount"></param>
        /// <param name="fbName"></param>
        /// <param name="instanceID"></param>
        protected override void ValidateOutputs(int outputCount, string fbName, byte instanceID)
        {
            //check the output
            if (outputCount > 0)
            {
                // Blocks with no outputs are never flagged; otherwise assignment is looked up by
                // instance ID alone.
                if (!ValidationHelper.IsSMFOutputAssigned(instanceID))
                {
                    string errMsg = string.Format(SafetyLogicEditorValidatorRes.SMFUnconnectedOutputCaption,
                                                  FBInstanceValidatorBase.GetDisplayedInstanceID(instanceID), fbName);
                    AddError(GetRowIndex(instanceID), SMFColumn, errMsg);
                }
            }
        }

        protected override IFunctionBlock GetFunctionBlock(byte type, byte instanceID)
        {
            // The definition is found through the instance's extra params UniqueId; the type
            // argument is not used here.
            SMFExtraParams smfExtraParams = SafetyConfigDataModel.ExtraData.GetSmfExtraParams(instanceID);
            IFunctionBlock fb = null;

            if (smfExtraParams != null)
            {
                fb = FunctionDefs.GetSMFDefinition(smfExtraParams.UniqueId);
            }

            // Null when the extra params or the definition are missing; the base count and name
            // getters then throw NullReferenceException.
            return fb;
        }

        private void ValidateTestSourceConfiguration(SMFParams param, string fbName, byte instanceID)
        {
            bool testSourceAConfigured = false;
            bool testSourceBConfigured = false;
            bool testSourceCConfigured = false;


            // The helper derives the A, B and C configured flags from Param0.
            ValidationHelper.GetTestSourcesConfiguredStatus(param.Param0, ref testSourceAConfigured,
                ref testSourceBConfigured, ref testSourceCConfigured);

            //get how many test sources are used
            int testSourceCount = GetTestSourceCount(instanceID);
            // The checks are cumulative: a count of 2 requires A and B, so with only A configured
            // exactly one error, for B, is added.
            if (testSourceCount >= 1 && !testSourceAConfigured)
            {
                string errMsg = string.Format(SafetyLogicEditorValidatorRes.TestSourceANotDefinedCaption,
                                              FBInstanceValidatorBase.GetDisplayedInstanceID(instanceID), fbName);
                AddError(GetRowIndex(instanceID), SMFColumn, errMsg);
            }
            if (testSourceCount >= 2 && !testSourceBConfigured)
            {
                string errMsg = string.Format(SafetyLogicEditorValidatorRes.TestSourceBNotDefinedCaption,
                                              FBInstanceValidatorBase.GetDisplayedInstanceID(instanceID), fbName);
                AddError(GetRowIndex(instanceID), SMFColumn, errMsg);
            }
            if (testSourceCount >= 3 && !testSourceCConfigured)
            {
                string errMsg = string.Format(SafetyLogicEditorValidatorRes.TestSourceCNotDefinedCaption,
                                              FBInstanceValidatorBase.GetDisplayedInstanceID(instanceID), fbName);
                AddError(GetRowIndex(instanceID), SMFColumn, errMsg);
            }
        }

        protected virtual int GetTestSourceCount(byte instanceID)
        {
            SMFExtraParams smfExtraParams = SafetyConfigDataModel.ExtraData.GetSmfExtraParams(instanceID);


            byte pulseTestValue = smfExtraParams.PulseTestingValue;
            PulseTestingType pulseType = PulseTestingType.Reset;

            // An undefined pulse testing value throws rather than adding a validation error, so it
            // stops the whole run.
            if (Enum.IsDefined(typeof(PulseTestingType), pulseTestValue))
            {
                pulseType = (PulseTestingType) pulseTestValue;
            }
            else
            {
                string errMsg = string.Format("The '{0}' is not a valid PulseTestingType value",pulseTestValue);
                Logger.Debug(errMsg);
                throw new Exception(errMsg);
            }

            // Reset needs test source A, Pulse needs A and B, OSSD needs all three; the counts
            // come from ValidationHelper constants.
            switch (pulseType)
            {
                case PulseTestingType.Reset:
                    return ValidationHelper.TestSourceAOnly;
                case PulseTestingType.Pulse:
                    return ValidationHelper.TestSourceAAndB;
                case PulseTestingType.OSSD:
                    return ValidationHelper.TestSourceAAndBAndC;
                default:
                    return 0;      
            }
        }

        protected override int GetInputCount(byte type, byte instanceID)
        {
            // A feedback block's input count is its number of terminals in extra data, matching
            // the loop in ValidateInputs; other types use the definition's InputCount.
            if (type == (byte) SafetyFunctionBlockType.Feedback)
            {
                FunctionBlockTerminalInformation terminalInfo = SafetyConfigDataModel.ExtraData.GetFeedBackInputInformation(instanceID);
                if (terminalInfo == null)
                {
                    string errMsg =
                        String.Format("Can't find the terminal information for Feedback function block, Instance ID:{0}",
                                      instanceID);
                    Logger.Error(errMsg);
                    throw new Exception(errMsg);
                }
                return terminalInfo.TerminalsCount;
            }
            else
            {
                return base.GetInputCount(type, instanceID);
            }
        }

        #endregion //protected functions

        #region private functions

        /// <summary>
        /// Flags Feedback when Param0 is still NotConfigred. The row is the raw instance ID, so a
        /// GetRowIndex override does not shift it.
        /// </summary>
        private static void FeedbackParamConfigValidate(SMFInstanceValidator validator, SMFParams param, string fbName, byte instanceID)
        {
            if (param.Param0 == (byte)UnusedType.NotConfigred)
            {
                string errMsg = string.Format(SafetyLogicEditorValidatorRes.FeedbackNotUsedCaption,
                                              FBInstanceValidatorBase.GetDisplayedInstanceID(instanceID), fbName);
                validator.AddError(instanceID, SMFColumn, errMsg);
            }
        }

        private static void RestartParamConfigValidate(SMFInstanceValidator validator, SMFParams param, string fbName, byte instanceID)
        {
            // Any mode other than Auto or AutoWithContactorMOnitoring is reported with the restart
            // caption.
            if (param.Param3 != (byte)DynamicMode.Auto && param.Param3 != (byte)DynamicMode.AutoWithContactorMOnitoring)
            {
                string errMsg = string.Format(SafetyLogicEditorValidatorRes.RestartNotUsedCaption,
                                              FBInstanceValidatorBase.GetDisplayedInstanceID(instanceID), fbName);
                validator.AddError(instanceID, SMFColumn, errMsg);
            }
        }

        private static void ResetParamConfigValidate(SMFInstanceValidator validator, SMFParams param, string fbName, byte instanceID)
        {
            // Whether Reset counts as used is decided by ValidationHelper from the whole parameter
            // set.
            if (!ValidationHelper.IsResetSMFUsed(param))
            {
                string errMsg = string.Format(SafetyLogicEditorValidatorRes.ResetNotUsedCaption,
                                              FBInstanceValidatorBase.GetDisplayedInstanceID(instanceID), fbName);
                validator.AddError(instanceID, SMFColumn, errMsg);
            }
        }

        #endregion //private functions

    }
}
