/*
 * Runs validation over every configuration file of a safety logic editor model and gathers all
 * errors into one list. Validate walks the model's files in order, asks the overridable factory
 * for a validator matched to each file's interface, and appends that validator's results, so
 * errors keep file order. A static helper classifies muting function types by enum range.
 */
using System.Collections.Generic;
using TORLELIX.SLE.Interfaces;


namespace TORLELIX.SLE.SafetyLogicValidator
{
    /// <summary>
    /// logic validator class
    /// </summary>
    public class LogicValidator : ILogicValidator
    {
        #region ILogicValidator

        public List<ValidationError> Validate(ISafetyLogicEditorModelBase sleModel)
        {
            List<ValidationError> errorList = new List<ValidationError>();
            foreach (ISafetyLogicEditorFileConfig file in sleModel.SafetyConfigFiles)
            {
                // The factory in this class never returns null, because a file matching none of
                // the known interfaces still gets the dummy validator.
                IConfigFileValidator validator = CreateConfigFileValidator(file);
                errorList.AddRange(validator.Validate());
            }
            return errorList;
        }

        #endregion //ILogicValidator

        #region protected functions
        protected virtual IConfigFileValidator CreateConfigFileValidator(ISafetyLogicEditorFileConfig configFile)
        {
            // The checks run in this order, so a file that implements more than one of these
            // interfaces gets the first matching validator.
            if (configFile is IApplicationConfigPart1)
            {
                return new AppPart1FileValidator(configFile);
            }
            else if (configFile is IApplicationConfigPart2)
            {
                return new AppPart2FileValidator(configFile);
            }
            else if (configFile is ISafetyConfigExtraData)
            {
                return new ExtraDataFileValidator(configFile);
            }
            return new DummyConfigFileValidator();
        }

        #endregion //protected functions

        #region static helper
        /// <summary>
        /// check the function instance (at id specified) is mute function or not
        /// </summary>
        /// <param name="typeId">id of the instance</param>
        /// <returns>true if the type is a muting function</returns>
        public static bool IsMuteType(byte typeId)
        {
            // Relies on the numeric order of SafetyFunctionBlockType: every value from
            // TwoSensorTypeA through FourSensorTypeE inclusive counts as muting, plus the separate
            // LTypeMuting value.
            bool isMute = ((typeId >= (byte) SafetyFunctionBlockType.TwoSensorTypeA) && (typeId <= (byte) SafetyFunctionBlockType.FourSensorTypeE)) ||
                          (typeId == (byte) SafetyFunctionBlockType.LTypeMuting);
            return isMute;
        }
        #endregion //static helper
    }

}
