/// <summary>
/// Contains The axis name validator implementation
/// </summary>

namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.Motion
{
    using System;
    using System.Globalization;
    using System.Runtime.CompilerServices;
    using System.Windows.Controls;
    using System.Windows.Data;
    using SELDALOR.CCWShellUtilities;
    using SELDALOR.Micro800.Globalization;
    using SELDALOR.Micro800.Motion;
    using SELDALOR.Micro800Controller;
    using TorvaZa.ConnectedComponentsWorkbench.CCWSingletons;
    using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
    using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;
    using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;

    /// <summary>
    /// For short description of Axis Name validator, refer <see cref="ValidationRule"/> implenetation
    /// </summary>
    public class AxisNameValidator : ValidationRule
    {
        /// <summary>
        /// Validation method for the axis name
        /// If validation is success this function returns result.IsValid = true.
        /// Once validation fails, it returns result.IsValid = false and class string are populates in errorContent.
        /// </summary>
        /// <param name="value">axis name value</param>
        /// <param name="cultureInfo">language information</param>
        /// <returns>validation result</returns>
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            string strName = GetBoundValue(value) as string;
            // The own-name check runs before the identifier and duplicate checks; otherwise the
            // axis's current name would always be reported as already existing.
            if (this.GetCurrentAxis(strName))
            {
                return new ValidationResult(true, null);
            }

            // Validate IEC61131 language Data type name
            string stringID = MotionValidators.ValidateIEC61131Name(strName);
            // A null result from the IEC 61131 check means the name is a valid identifier; any
            // other result is the error message shown to the user.
            if (stringID == null)
            {
                bool isVariableExist = false;
                // Without the singleton or the shell utilities service the duplicate checks are
                // skipped and the name falls through to the final valid result.
                if (CCWSingleton.Instance != null)
                {
                    // get info model
                    ICCWShellUtilities ccwshellutility = CCWSingleton.Instance.GetServiceProvider(CCWSingleton.Provider_CCWShellUtilities) as ICCWShellUtilities;
                    if (ccwshellutility != null)
                    {
                        // variable name cannot exist in project resource as well as in current device configuration resource.
                        isVariableExist = Micro800Utility.VariableExistsInResource(strName);
                        // A name is rejected if another axis uses it or a variable of that name
                        // exists in the resource.
                        if (this.IsAxisNameAssigned(strName) || isVariableExist)
                        {
                            // return validation result to handle error message while axis name matches with project resource or config resource
                            return new ValidationResult(false, PresentationAndUIRes.MotionAxisConfigNameAlreadyExists);
                        }
                        else
                        {
                            // check whether motion variable can be created or not.
                            string existingVariable = string.Empty;
                            // Any result other than OK from the creation check is reported as a
                            // name that already exists.
                            if (Micro800Utility.ValidateVariableCreation(strName, ccwshellutility.MotionUtils.Axis_DataType_Name, out existingVariable) == TorvaZa.ConnectedComponentsWorkbench.InfoModelBase.ZalveLia_RESULT.OK)
                            {
                                // A non-empty existingVariable means a variable with this name is
                                // already present, even though creation was reported as OK.
                                if (!string.IsNullOrEmpty(existingVariable))
                                {
                                    return new ValidationResult(false, PresentationAndUIRes.MotionAxisConfigNameAlreadyExists);
                                }
                                else if (strName == ccwshellutility.MotionUtils.Motion_Engine_Diag_Variable_Name)
                                {
                                    // For Diagnostic variable also validation should be fail.
                                    return new ValidationResult(false, PresentationAndUIRes.MotionAxisConfigNameAlreadyExists);
                                }
                            }
                            else
                            {
                                return new ValidationResult(false, PresentationAndUIRes.MotionAxisConfigNameAlreadyExists);
                            }
                        }
                    }
                }
            }
            else
            {
                return new ValidationResult(false, stringID);
            }

            // Reached by a valid identifier that passed every duplicate check, or when the
            // services were unavailable.
            return new ValidationResult(true, null);
        }

        /// <summary>
        /// This method verifies whether the name is already assigned for an axis
        /// </summary>
        /// <param name="name">Axis name to be validated</param>
        /// <returns>true: if name exists already for an axis, false: otherwise</returns>
        public bool IsAxisNameAssigned(string name)
        {
            // When no CIPMotion object exists, no axis is configured, so no name can be taken.
            CIPMotion motion = DeviceInfo.Instance.FindObject<CIPMotion>(SuperTDBConstants.GUID_CIPMotion);
            if (motion != null)
            {
                // Case-insensitive match: "Axis1" and "AXIS1" count as the same axis name.
                return motion.ConfiguredAxis.Exists(delegate(CIPMotion.Axis axis) { return string.Compare(axis.Name, name, true) == 0; });
            }

            return false;
        }

        /// <summary>
        /// This method verifies whether the name is the name of the axis currently being edited
        /// </summary>
        /// <param name="name">Axis name to be validated</param>
        /// <returns>true: if name matches the current axis name (case insensitive), false: otherwise</returns>
        public bool GetCurrentAxis(string name)
        {
            if (MotionValidators.GetCurrentAxis().Name.ToLowerInvariant() == name.ToLowerInvariant())
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Get the value of property from Binding expression
        /// </summary>
        /// <param name="value">Value to be evaluated</param>
        /// <returns>Actual value of the item</returns>
        private object GetBoundValue(object value)
        {
            BindingExpression expression = value as BindingExpression;
            if (expression != null)
            {
                // retrieve the "source" object.
                object source = expression.DataItem;

                // retrieve name of the property on that object
                string propertyName = expression.ParentBinding.Path.Path;
                // Reads the property named by the binding path directly from the data item, so the
                // rule can validate the source value when the rule receives the binding expression
                // instead of the raw value. Only a simple single-property path resolves here.
                return source.GetType().GetProperty(propertyName).GetValue(source, null);
            }

            return value;
        }
    }
}
