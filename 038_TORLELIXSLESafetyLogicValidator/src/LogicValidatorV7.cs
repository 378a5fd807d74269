/*
 * Chooses V7 validators for application part 1 and part 2 files and leaves every other file,
 * including extra data, to the base factory.
 */
using TORLELIX.SLE.Interfaces;

namespace TORLELIX.SLE.SafetyLogicValidator
{
    /// <summary>
    /// V7 validator
    /// </summary>
    public class LogicValidatorV7 : LogicValidator
    {
        protected override IConfigFileValidator CreateConfigFileValidator(ISafetyLogicEditorFileConfig configFile)
        {
            IConfigFileValidator validator = null;
            if (configFile is IApplicationConfigPart1)
            {
                validator = new AppPart1FileValidatorV7(configFile);
            }
            else if (configFile is IApplicationConfigPart2)
            {
                validator = new AppPart2FileValidatorV7(configFile);
            }

            // Null here means neither V7 case matched, so the base chain decides.
            return validator ?? base.CreateConfigFileValidator(configFile);
        }
    }
}
