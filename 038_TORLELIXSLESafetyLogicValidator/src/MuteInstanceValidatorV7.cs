/*
 * Adds alias checking to muting instances: the alias stored for the SMF instance in the V7 model
 * goes through the shared alias validator, and a failure becomes one error. Since the base
 * Validate calls ValidateAlias before the input checks, this error comes first for the instance.
 */
using TORLELIX.SLE.Globalization;
using TORLELIX.SLE.Interfaces;

namespace TORLELIX.SLE.SafetyLogicValidator
{
    public class MuteInstanceValidatorV7 : MuteInstanceValidator
    {
        /// <summary>
        /// check if the alias of the Function Instance is valid
        /// </summary>
        protected override void ValidateAlias(string fbCategory, byte instanceID)
        {
            // The alias table exists only on the V7 model, so any other active model stops
            // validation with an exception instead of skipping the check.
            ISafetyLogicEditorModelV7 v7Model = this.SafetyConfigDataModel as ISafetyLogicEditorModelV7;
            if (v7Model == null)
            {
                Logger.Error("The SLE model should inherit from ISafetyLogicEditorModelV7");
                throw new System.ArgumentNullException("The SLE model should inherit from ISafetyLogicEditorModelV7");
            }

            //get current alias
            string alias = v7Model.FBAliasConfig.GetSMFAlias(instanceID);

            //validat the alias and return the error message.
            string errorMsg;
            // errorMsg receives the reason text, which is embedded in the caption; instance 0 is
            // shown as 1.
            bool isValid = FunctionBlockAliasValidator.Validate(alias, out errorMsg);

            if (!isValid)
            {
                string errMsg = string.Format(SafetyLogicEditorValidatorRes.SMFInvalidNameCaption,
                                          FBInstanceValidatorBase.GetDisplayedInstanceID(instanceID), fbCategory, errorMsg);
                // The row goes through GetRowIndex, so subclasses that shift rows move this error
                // too; the column is SMFColumn, 0.
                AddError(GetRowIndex(instanceID), SMFColumn, errMsg);
            }
        }
    }
}
