using System.Collections.Generic;
using TORLELIX.SLE.Interfaces;

namespace TORLELIX.SLE.SafetyLogicValidator
{
    /// <summary>
    /// the validator to validate the SLSA file;
    /// this file contians traffic light blocks and SOH block
    /// </summary>
    public class AppPart2FileValidator : IConfigFileValidator
    {
        #region properties
        /// <summary>
        /// Null if the file passed to the constructor is not an application part 2 file.
        /// </summary>
        protected IApplicationConfigPart2 App2File { get; set; }
        protected LLBInstanceValidator llbInstanceValidator_;
        protected virtual LLBInstanceValidator LlbInstanceValidator
        {
            // Created on first use and reused; subclasses override the property to supply V7
            // validators.
            get { return llbInstanceValidator_ ?? (llbInstanceValidator_ = new LLBInstanceValidator()); }
        }

        protected SOFInstanceValidator sofInstanceValidator_;
        protected virtual SOFInstanceValidator SofInstanceValidator
        {
            get { return sofInstanceValidator_ ?? (sofInstanceValidator_ = new SOFInstanceValidator()); }
        }

        /// <summary>
        /// All 16 slots are scanned, with indexes 0 to 15 used as the instance IDs.
        /// </summary>
        private const byte MaxLLBInstanceNumber = 16;
        private const byte MaxSOFInstanceNumber = 16;
        #endregion //properties

        #region constructor
        public AppPart2FileValidator(ISafetyLogicEditorFileConfig configFile)
        {
            App2File = configFile as IApplicationConfigPart2;
        }
        #endregion //constructor

        #region IConfigFileValidator

        /// <summary>
        /// Validate the traffic light lock configuration and the light output function
        /// </summary>
        public virtual List<ValidationError> Validate()
        {
            //validate the SLLA file has enough configuration
            //check how many traffic lights are not configured.
            //logic to check : if light short side used, check if light long side used. if not
            // prompt an error.
            List<ValidationError> errorList = ValidateLLBInstances();

            //validate the SLLA file has enough configuration
            errorList.AddRange(ValidateSOFInstances());

            return errorList;
        }
        #endregion //IConfigFileValidator

        #region private helpers
        private List<ValidationError> ValidateLLBInstances()
        {
            List<ValidationError> errorList = new List<ValidationError>();
            for (byte i = 0; i < MaxLLBInstanceNumber; ++i)
            {
                // Assumes App2File is not null; a file of the wrong type fails here.
                LLBParams llbParam = App2File.GetLLBParams(i);
                // this should not happen. 
                // each block will have a function instance assigned to it anyway.
                if (llbParam == null)
                {
                    // An empty slot is skipped without an error.
                    continue;
                }
                List<ValidationError> errors = LlbInstanceValidator.Validate(llbParam, i);
                if (errors != null)
                {
                    // The shared validator reuses its list, so its errors are copied here before
                    // the next instance is checked.
                    errorList.AddRange(errors);
                }
            }
            return errorList;
        }

        private List<ValidationError> ValidateSOFInstances()
        {
            List<ValidationError> errorList = new List<ValidationError>();

            for (byte i = 0; i < MaxSOFInstanceNumber; ++i)
            {
                SOFParams sofParam = App2File.GetSOFParams(i);
                // this should not happen. 
                // each block will have a function instance assigned to it anyway.
                if (sofParam == null)
                {
                    continue;
                }
                List<ValidationError> errors = SofInstanceValidator.Validate(sofParam, i);
                if (errors != null)
                {
                    // Copied immediately, because the next Validate call clears the validator's
                    // list.
                    errorList.AddRange(errors);
                }
            }
            return errorList;
        }

        #endregion //private helpers
    }
}
