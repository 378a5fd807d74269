using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using TORLELIX.Logger;
using TORLELIX.ModelInterface;
using TORLELIX.ServicesProvider;
using TORLELIX.SLE.Interfaces;

namespace TORLELIX.SLE.SafetyLogicValidator
{
    /// <summary>
    /// Base class of SMF, SOF instance function block validator
    /// </summary>
    public abstract class FBInstanceValidatorBase: IFBInstanceValidator
    {
        #region properties
        /// <summary>
        /// Hidden from the debugger so that inspecting a validator does not run the lazy getter.
        /// </summary>
        [DebuggerBrowsableAttribute(DebuggerBrowsableState.Never)]
        protected static BELMEMEXLogger Logger
        {
            get
            {
                // Lazily created and shared by every subclass, because the field is static on the
                // base class.
                if (logger_ == null)
                {
                    // The declaring type here is the base class, so every subclass logs under that
                    // one name.
                    logger_ = BELMEMEXLogger.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
                }
                return logger_;
            }
        }
        protected IDeviceDataManager BELMEMEXDataMgr
        {
            get 
            {
                // The service is looked up again on every access, and the result is null if it is
                // not registered.
                return BelmemexServicesProvider.Instance.GetServiceProvider(typeof(IDeviceDataManager)) as IDeviceDataManager; 
            }
        }
        protected IDeviceMetaData ActiveMetadata
        {
            get
            {
                return BELMEMEXDataMgr.ActiveDeviceMetaData;
            }
        }
        protected ISLEDataManager DataMgr
        {
            get
            {
                return BelmemexServicesProvider.Instance.GetServiceProvider(typeof(ISLEDataManager)) as ISLEDataManager;
            }
        }

        protected ISafetyFunctionDefinition FunctionDefs
        {
            get
            {
                // Definitions are fetched for the active device's definition file each time this
                // property is read.
                return DataMgr.GetSafetyFunctionDefs(ActiveMetadata.FunctionBlockDefinitionFileName);
            }
        }

        protected ISafetyLogicEditorModel SafetyConfigDataModel
        {
            get { return DataMgr.ActiveModel as ISafetyLogicEditorModel; }
        }

        private List<ValidationError> ErrorsList
        {
            get { return errorsList_; }
        }
        #endregion //properties

        #region IFBInstanceValidator
        /// <summary>
        /// Validate the SMF function blocks
        /// </summary>
        /// <param name="sfParams">parameters of the Safety Function block</param>
        /// <param name="instanceID">instance ID of the function block.</param>
        /// <returns>Error message of validation failure. Null if function block pass the validation.</returns>
        public List<ValidationError> Validate(SafetyFunctionParams sfParams,byte instanceID)
        {
            //cleare the older error list before validation
            errorsList_.Clear();
            // A null or type-zero block is treated as unused and yields an empty list without
            // running any checks.
            if (sfParams!= null && sfParams.Type > 0)
            {
                // The three lookups below throw if no definition is found, so an unknown block
                // aborts validation instead of reporting an error.
                int inputCount = GetInputCount(sfParams.Type, instanceID);
                int outputCount = GetOutputCount(sfParams.Type, instanceID);
                string fbName = GetFunctionBlockName(sfParams.Type, instanceID);

                // Order sets the order of reported errors: alias, then inputs, then parameters,
                // then outputs.
                ValidateAlias(fbName, instanceID);
                ValidateInputs(sfParams, inputCount, fbName, instanceID);

                // Override if needed
                ValidateParamConfig(sfParams, fbName, instanceID);

                ValidateOutputs(outputCount, fbName, instanceID);
                
            }
            // The same list instance is returned and cleared on every call, so callers must copy
            // it before validating the next instance.
            return errorsList_;
        }

        /// <summary>
        /// this is the default behavior for SOF and SMF blocks. the derived class can override this behavior.
        /// </summary>
        /// <param name="fbCategory"></param>
        /// <param name="instanceID"></param>
        protected virtual void ValidateAlias(string fbCategory, byte instanceID)
        {
            //current version by default don't have alias configuration
        }

        /// <summary>
        /// override this function to validate the configuration
        /// </summary>
        /// <param name="sfParams"></param>
        /// <param name="fbName"></param>
        /// <param name="instanceID"></param>
        protected virtual void ValidateParamConfig(SafetyFunctionParams sfParams, string fbName, byte instanceID)
        {
            
        }

        /// <summary>
        /// Adds error to the error list.
        /// </summary>
        /// <param name="row"></param>
        /// <param name="column"></param>
        /// <param name="errorMsg"></param>
        protected void AddError(int row, int column, string errorMsg)
        {
            // Row and column locate the cell in the editor grid where the error is shown.
            errorsList_.Add(new ValidationError() { Row = row, Column = column, Message = errorMsg });
        }
        #endregion //IFBInstanceValidator


        #region protected function

        /// <summary>
        /// this will convert the instance ID(INTERNAL) to the user displaying value
        /// e.g. instanceID in memory map couldbe form 0, but in template the error caption should 
        /// start from 1
        /// </summary>
        /// <param name="fwInstanceID"></param>
        /// <returns></returns>
        protected static int GetDisplayedInstanceID(int fwInstanceID)
        {
            // Example: firmware instance 0 is shown to the user as instance 1.
            return fwInstanceID + 1;
        }
        /// <summary>
        /// Get the pin index to display
        /// </summary>
        /// <param name="indexBasedOnZero"></param>
        /// <returns></returns>
        protected static int GetDisplayedPinIndex(int indexBasedOnZero)
        {
            // Example: pin index 2 is shown as pin 3.
            return indexBasedOnZero+1;
        }

        /// <summary>
        /// get the row index in FF result
        /// </summary>
        protected virtual int GetRowIndex(int fwInstanceID)
        {
            // By default the grid row equals the firmware instance ID; subclasses may shift it.
            return fwInstanceID;
        }

        /// <summary>
        /// Get SMF input count
        /// </summary>
        /// <param name="type"></param>
        /// <param name="instanceID"></param>
        /// <returns></returns>
        protected virtual int GetInputCount(byte type, byte instanceID)
        {
            IFunctionBlock fb = GetFunctionBlock(type, instanceID);

            if (fb == null)
            {
                // Thrown as NullReferenceException, so callers see a null-style failure rather
                // than a validation error.
                string errMsg = string.Format("Failed to find FunctionBlock definition for Type:{0}.", type);
                Logger.Debug(errMsg);
                throw new NullReferenceException(errMsg);
            }
            return fb.InputCount;
        }

        /// <summary>
        /// Get the output count
        /// </summary>
        /// <param name="type"></param>
        /// <param name="instanceID"></param>
        /// <returns></returns>
        protected virtual int GetOutputCount(byte type, byte instanceID)
        {
            IFunctionBlock fb = GetFunctionBlock(type, instanceID);

            if (fb == null)
            {
                string errMsg = string.Format("Failed to find FunctionBlock definition for Type:{0}.", type);
                Logger.Debug(errMsg);
                throw new NullReferenceException(errMsg);
            }
            return fb.OutputCount;
        }

        /// <summary>
        /// Function block name
        /// </summary>
        /// <param name="type"></param>
        /// <param name="instanceID"></param>
        /// <returns></returns>
        protected virtual string GetFunctionBlockName(byte type, byte instanceID)
        {
            IFunctionBlock fb = GetFunctionBlock(type, instanceID);

            if (fb == null)
            {
                string errMsg = string.Format("Failed to find FunctionBlock definition for Type:{0}.", type);
                Logger.Debug(errMsg);
                throw new NullReferenceException(errMsg);
            }
            return fb.CategoryName;
        }

        /// <summary>
        /// Check if the input terminal for the function instance is use
        /// </summary>
        /// <param name="sfParam"></param>
        /// <param name="inputCount"></param>
        /// <param name="fbName"></param>
        /// <param name="instanceID"></param>
        protected abstract void ValidateInputs(SafetyFunctionParams sfParam, int inputCount, string fbName, byte instanceID);
        /// <summary>
        /// Check if the output terminal for the function instance is use
        /// </summary>
        /// <param name="outputCount"></param>
        /// <param name="fbName"></param>
        /// <param name="instanceID"></param>
        protected abstract void ValidateOutputs(int outputCount, string fbName, byte instanceID);

        ///<summary>
        /// Get function block
        ///</summary>
        protected abstract IFunctionBlock GetFunctionBlock(byte type, byte instanceID);
        #endregion //protected function

        #region private data
        private static BELMEMEXLogger logger_;
        private List<ValidationError> errorsList_ = new List<ValidationError>();
        #endregion //private data
    }
}
