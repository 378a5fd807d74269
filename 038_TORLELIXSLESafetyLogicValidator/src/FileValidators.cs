using System.Collections.Generic;
using TORLELIX.SLE.Interfaces;

namespace TORLELIX.SLE.SafetyLogicValidator
{
    /// <summary>
    /// Validates every configured SMF of application configuration part 1: muting blocks with the
    /// muting validator, the light curtain that follows a muting block with its own row, and the
    /// others with the SMF validator.
    /// </summary>
    public class AppPart1FileValidator : IConfigFileValidator
    {
        private SMFInstanceValidator smfInstanceValidator_;
        private MuteInstanceValidator muteInstanceValidator_;
        private MuteLightCurtainInstanceValidator muteLightCurtainInstanceValidator_;

        public AppPart1FileValidator(ISafetyLogicEditorFileConfig configFile)
        {
            App1File = configFile as IApplicationConfigPart1;
        }

        protected IApplicationConfigPart1 App1File { get; set; }

        protected virtual SMFInstanceValidator SmfInstanceValidator
        {
            get { return smfInstanceValidator_ ?? (smfInstanceValidator_ = new SMFInstanceValidator()); }
        }

        protected virtual MuteInstanceValidator MuteValidator
        {
            get { return muteInstanceValidator_ ?? (muteInstanceValidator_ = new MuteInstanceValidator()); }
        }

        protected MuteLightCurtainInstanceValidator MuteLightCurtainValidator
        {
            get { return muteLightCurtainInstanceValidator_ ?? (muteLightCurtainInstanceValidator_ = new MuteLightCurtainInstanceValidator()); }
        }

        public virtual List<ValidationError> Validate()
        {
            List<ValidationError> errorList = new List<ValidationError>();
            bool previousIsMute = false;
            for (byte i = 0; i < ConstDefines.SMFTargetsCount; ++i)
            {
                SMFParams smfParam = App1File.GetSMFParams(i);
                if (smfParam == null)
                {
                    previousIsMute = false;
                    continue;
                }
                bool isMute = LogicValidator.IsMuteType(smfParam.Type);
                FBInstanceValidatorBase validator = isMute ? MuteValidator
                    : previousIsMute ? MuteLightCurtainValidator
                    : (FBInstanceValidatorBase)SmfInstanceValidator;
                // Each validator reuses its list, so the errors are copied before the next block.
                errorList.AddRange(validator.Validate(smfParam, i));
                previousIsMute = isMute;
            }
            return errorList;
        }
    }

    /// <summary>
    /// Part 1 validation with the block alias checks.
    /// </summary>
    public class AppPart1FileValidatorV7 : AppPart1FileValidator
    {
        private SMFInstanceValidator smfInstanceValidatorV7_;
        private MuteInstanceValidator muteInstanceValidatorV7_;

        public AppPart1FileValidatorV7(ISafetyLogicEditorFileConfig configFile) : base(configFile)
        {
        }

        protected override SMFInstanceValidator SmfInstanceValidator
        {
            get { return smfInstanceValidatorV7_ ?? (smfInstanceValidatorV7_ = new SMFInstanceValidatorV7()); }
        }

        protected override MuteInstanceValidator MuteValidator
        {
            get { return muteInstanceValidatorV7_ ?? (muteInstanceValidatorV7_ = new MuteInstanceValidatorV7()); }
        }
    }

    /// <summary>
    /// Part 2 validation with the block alias checks.
    /// </summary>
    public class AppPart2FileValidatorV7 : AppPart2FileValidator
    {
        public AppPart2FileValidatorV7(ISafetyLogicEditorFileConfig configFile) : base(configFile)
        {
        }

        protected override SOFInstanceValidator SofInstanceValidator
        {
            get { return sofInstanceValidator_ ?? (sofInstanceValidator_ = new SOFInstanceValidatorV7()); }
        }
    }

    /// <summary>
    /// Reports the extra data's own check as one error.
    /// </summary>
    public class ExtraDataFileValidator : IConfigFileValidator
    {
        private readonly ISafetyLogicEditorFileConfig configFile_;

        public ExtraDataFileValidator(ISafetyLogicEditorFileConfig configFile)
        {
            configFile_ = configFile;
        }

        public List<ValidationError> Validate()
        {
            List<ValidationError> errorList = new List<ValidationError>();
            string msg;
            if (!configFile_.Verify(out msg))
            {
                errorList.Add(new ValidationError { Message = msg });
            }
            return errorList;
        }
    }

    /// <summary>
    /// For files without rules.
    /// </summary>
    public class DummyConfigFileValidator : IConfigFileValidator
    {
        public List<ValidationError> Validate()
        {
            return new List<ValidationError>();
        }
    }

    /// <summary>
    /// LLB blocks: their definition must exist; the checks of the base apply.
    /// </summary>
    public class LLBInstanceValidator : FBInstanceValidatorBase
    {
        protected override void ValidateInputs(SafetyFunctionParams sfParam, int inputCount, string fbName, byte instanceID)
        {
        }

        protected override void ValidateOutputs(int outputCount, string fbName, byte instanceID)
        {
        }

        protected override IFunctionBlock GetFunctionBlock(byte type, byte instanceID)
        {
            return FunctionDefs.GetLLBDefinition(type);
        }
    }

    /// <summary>
    /// Rules for block aliases: not empty, at most MaxLength characters, letters, digits and
    /// underscores only, and not starting with a digit.
    /// </summary>
    public static class FunctionBlockAliasValidator
    {
        public const int MaxLength = 40;

        public static bool Validate(string alias, out string errorMsg)
        {
            errorMsg = string.Empty;
            if (string.IsNullOrEmpty(alias))
            {
                errorMsg = "The name is empty.";
            }
            else if (alias.Length > MaxLength)
            {
                errorMsg = string.Format("The name is longer than {0} characters.", MaxLength);
            }
            else if (char.IsDigit(alias[0]))
            {
                errorMsg = "The name starts with a digit.";
            }
            else
            {
                foreach (char c in alias)
                {
                    if (!char.IsLetterOrDigit(c) && c != '_')
                    {
                        errorMsg = string.Format("The name contains the character '{0}'.", c);
                        break;
                    }
                }
            }
            return errorMsg.Length == 0;
        }
    }
}
