/*
 * Checks a device's I/O configuration against limits that depend on which Micro800 controller
 * DeviceInfo.Instance reports. Each value that is out of range or inconsistent adds its own result
 * to valResults, and checking continues after a failure. DoValidate works from the top down. It
 * checks the expansion and universal-port module counts first, then the embedded I/O record: its
 * enum fields, whether its data element type suits the controller, and that element's group counts
 * and per-group settings. Last, it compares each universal-port module's channel counts,
 * configuration size and UI flag with the module's description, taken from a template element or,
 * failing that, a module lookup.
 */
using System.Collections.Specialized;
using System.Xml.Linq;
using Microsoft.Practices.EnterpriseLibrary.Common.Configuration;
using Microsoft.Practices.EnterpriseLibrary.Validation;
using Microsoft.Practices.EnterpriseLibrary.Validation.Configuration;
using SELDALOR.IOFramework;
using SELDALOR.Micro800.Globalization;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
using TorvaZa.ConnectedComponentsWorkbench.Utilities;

namespace TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsValidators
{
    /// <summary>
    /// The attribute lets Enterprise Library validation configuration name this class as a custom
    /// validator.
    /// </summary>
    [ConfigurationElementType(typeof(CustomValidatorData))]
    public class IOConfigValidator : CIPObjectValidator<IOConfig>
    {
        public IOConfigValidator(string tag) : base(tag) { }

        /// <summary>
        /// This constructor ignores the attributes and leaves the tag empty.
        /// </summary>
        public IOConfigValidator(NameValueCollection attributes) : base(string.Empty) { }

        protected override void DoValidate(IOConfig objectToValidate, object currentTarget, string key, ValidationResults valResults)
        {
            // A null configuration yields no results at all, so an absent configuration passes
            // here.
            if(null == objectToValidate)
            {
                return;
            }
            
            // Validating "Number of Expansion Modules"
            if(DeviceInfo.Instance.Controller.IsMicro830() || DeviceInfo.Instance.Controller.IsMicro850())
            {
                // Bounds are passed upper first, then lower, so this accepts 0 through 31
                // expansion objects.
                ValidateRange(valResults, currentTarget, "NumberOfExpansionObjects", objectToValidate.NumberOfExpansionObjects, 31, 0);
            }
            if(DeviceInfo.Instance.Controller.IsMicro810() || DeviceInfo.Instance.Controller.IsMicro820() || DeviceInfo.Instance.Controller.IsMicro830())
            {
                // The upper and lower bounds are both zero, so these controllers must report no
                // expansion objects.
                ValidateRange(valResults, currentTarget, "NumberOfExpansionObjects", objectToValidate.NumberOfExpansionObjects, 0, 0);
            }

            // Validating "Number of Universal Port Modules"
            if(DeviceInfo.Instance.Controller.IsMicro810() || DeviceInfo.Instance.Controller.IsMicro820())
            {
                // These smaller controllers must report no universal-port modules, while the next
                // check allows up to 5 on the others.
                ValidateRange(valResults, currentTarget, "NumberOfUPModules", objectToValidate.NumberOfUPModules, 0, 0);
            }
            if(DeviceInfo.Instance.Controller.IsMicro830() || DeviceInfo.Instance.Controller.IsMicro850())
            {
                ValidateRange(valResults, currentTarget, "NumberOfUPModules", objectToValidate.NumberOfUPModules, 5, 0);
            }

            // Embedded I/O is optional, and every check on it is skipped when the record is
            // absent.
            IOObjectEmbedded embeddedRecord = objectToValidate.EmbeddedIO;
            if(null != embeddedRecord)
            {
                // Each raw stored code is cast to its enum type and checked against that enum.
                // This covers the I/O type and the input, output and power-supply selectors.
                ValidateEnumValue(valResults, currentTarget, "IOType", (IOObjectStructureElement.eIOType)embeddedRecord.StructElement.IOObjectType, typeof(IOObjectStructureElement.eIOType));
                ValidateEnumValue(valResults, currentTarget, "InputType", (EmbeddedIOConfigElement.eInputType)embeddedRecord.ConfigElement.InputType, typeof(EmbeddedIOConfigElement.eInputType));
                ValidateEnumValue(valResults, currentTarget, "OutputType", (EmbeddedIOConfigElement.eOutputType)embeddedRecord.ConfigElement.OutputType, typeof(EmbeddedIOConfigElement.eOutputType));
                ValidateEnumValue(valResults, currentTarget, "PowerSupply", (EmbeddedIOConfigElement.ePS)embeddedRecord.ConfigElement.PowerSupply, typeof(EmbeddedIOConfigElement.ePS));

                // A data element in the 810 layout is accepted only on Micro810 or Micro820
                // controllers. On any other controller it is reported under
                // EmbeddedIO.DataElement, with the expected type name passed before the one found.
                if(embeddedRecord.DataElement is EmbeddedIODataElement810 && !DeviceInfo.Instance.Controller.IsMicro810() && !DeviceInfo.Instance.Controller.IsMicro820())
                {
                    string validationMessage = string.Format(ValidationRes.IOConfigInvalidEmbeddedDataElementTypeMessage, typeof(EmbeddedIODataElement830).Name, typeof(EmbeddedIODataElement810).Name);
                    LogValidationResult(valResults, validationMessage, currentTarget, "EmbeddedIO.DataElement");
                }

                if(embeddedRecord.DataElement is EmbeddedIODataElement830)
                {
                    // In the opposite case, the 830 layout is rejected on Micro810 and Micro820
                    // controllers, and the format arguments are swapped so that the 810 type is
                    // named as expected.
                    if(DeviceInfo.Instance.Controller.IsMicro810() || DeviceInfo.Instance.Controller.IsMicro820())
                    {
                        string validationMessage = string.Format(ValidationRes.IOConfigInvalidEmbeddedDataElementTypeMessage, typeof(EmbeddedIODataElement810).Name, typeof(EmbeddedIODataElement830).Name);
                        LogValidationResult(valResults, validationMessage, currentTarget, "EmbeddedIO.DataElement");
                    }
                }
                
                if(embeddedRecord.DataElement is EmbeddedIODataElement810)
                {
                    // The 810 layout carries debounce and calibration groups, each of which is
                    // checked below.
                    EmbeddedIODataElement810 embedded810Element = embeddedRecord.DataElement as EmbeddedIODataElement810;
                    if(null != embedded810Element)
                    {
                        // At most four debounce groups and four calibration groups are allowed.
                        ValidateRange(valResults, currentTarget, "NumberOfInputDebounceConfigurationGroups", embedded810Element.NumberOfInputDebounceConfigurationGroups, 4, 0);
                        ValidateRange(valResults, currentTarget, "NumberOfInputCalibrationConfigurationGroups", embedded810Element.NumberOfInputCalibrationConfigurationGroups, 4, 0);
                        // The minimum and maximum are both GetInputGroupsCount(1), so the list
                        // must hold exactly that many entries. If it returns 4, a list of 3 or 5
                        // debounce settings is reported.
                        ValidateRange(valResults, currentTarget, "InputDebounces.Count", (byte)embedded810Element.InputDebounces.Count, embeddedRecord.DataElement.GetInputGroupsCount(1), embeddedRecord.DataElement.GetInputGroupsCount(1));
                        foreach(InputDebounceConfigurationElement debounce in embedded810Element.InputDebounces)
                        {
                            // Each debounce setting must lie in 0..3, and each failing entry adds
                            // its own result.
                            ValidateRange(valResults, currentTarget, "InputDebounce", debounce.InputDebounce, 3, 0);
                        }

                        ValidateRange(valResults, currentTarget, "InputCalibrations.Count", (byte)embedded810Element.InputCalibrations.Count, embeddedRecord.DataElement.GetInputGroupsCount(1), embeddedRecord.DataElement.GetInputGroupsCount(1));
                        foreach(InputCalibrationConfigurationElement calibration in embedded810Element.InputCalibrations)
                        {
                            // Calibration multipliers must lie between 50 and 150 and offsets
                            // between 0 and 100. Each failing entry adds its own result under the
                            // same key.
                            ValidateRange(valResults, currentTarget, "InputCalibration.Multiplier", calibration.Multiplier, 150, 50);
                            ValidateRange(valResults, currentTarget, "InputCalibration.OffsetValue", calibration.OffsetValue, 100, 0);
                        }
                    }
                }
                else if(embeddedRecord.DataElement is EmbeddedIODataElement830)
                {
                    // The 830 layout carries filter and latch groups instead: up to 10 filter
                    // groups and at most one latch group.
                    EmbeddedIODataElement830 embedded830Element = embeddedRecord.DataElement as EmbeddedIODataElement830;
                    if(null != embedded830Element)
                    {
                        ValidateRange(valResults, currentTarget, "NumberOfInputFilterConfigurationGroups", embedded830Element.NumberOfInputFilterConfigurationGroups, 10, 0);
                        ValidateRange(valResults, currentTarget, "NumberOfInputLatchConfigurationGroups", embedded830Element.NumberOfInputLatchConfigurationGroups, 1, 0);
                        // As with debounces, the number of filters must equal
                        // GetInputGroupsCount(1) exactly, and each filter value must lie in 0..13.
                        ValidateRange(valResults, currentTarget, "InputFilters.Count", (byte)embedded830Element.InputFilters.Count, embedded830Element.GetInputGroupsCount(1), embedded830Element.GetInputGroupsCount(1));
                        foreach(InputFilterConfigurationElement filter in embedded830Element.InputFilters)
                        {
                            ValidateRange(valResults, currentTarget, "InputFilter", filter.InputFilter, 13, 0);
                        }
                    }
                }
            }

            if(null != objectToValidate.UniversalIO)
            {
                // Up to five universal-port modules are allowed. Only modules whose configuration
                // element is a UPIOConfigElement are compared with a description; other modules
                // are skipped.
                ValidateRange(valResults, currentTarget, "UniversalIOCount", (byte)objectToValidate.UniversalIO.Count, 5, 0);
                foreach(IOObject upIO in objectToValidate.UniversalIO)
                {
                    UPIOConfigElement upIOConfig = (upIO.GetConfigElement() as UPIOConfigElement);
                    if(null != upIOConfig)
                    {
                        // UPM Template to get the number of inputs, number of outputs and size of configuration
                        XElement upmTemplate = SuperTDB.Instance.GetIOUPElement(upIOConfig.VendorID, upIOConfig.ProductType, upIOConfig.ProductCode, upIOConfig.SeriesRev);
                        IIOModule upmModuleInfo = null;
                        byte inputData = 0;
                        byte outputData = 0;
                        ushort parameterCount = 0;
                        bool hasUserInterface = false;
                        string upmName = string.Empty;

                        // Check UPM in the template files first.
                        if (null != upmTemplate)
                        {
                            // The template must carry every attribute read here.
                            // XElement.Attribute returns null for a missing attribute, and reading
                            // Value then throws instead of logging a result.
                            inputData = Utility.ByteParse(upmTemplate.Attribute("NumInputChan").Value);
                            Utility.ByteParse(upmTemplate.Attribute("NumInputConfigChan").Value);
                            outputData = Utility.ByteParse(upmTemplate.Attribute("NumOutputChan").Value);
                            Utility.ByteParse(upmTemplate.Attribute("NumOutputConfigChan").Value);
                            parameterCount = Utility.UInt16Parse(upmTemplate.Attribute("NumOfConfigByte").Value);
                            hasUserInterface = Utility.ByteParse(upmTemplate.Attribute("UISupport").Value) != 0;
                            upmName = upmTemplate.Attribute("name").Value;
                        }
                        else
                        {
                            // Without a template, the same four identifiers are tried against the
                            // module list. The inputs, outputs, configuration size, UI support and
                            // name then come from that entry.
                            upmModuleInfo = TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel.UPModuleConfig.GetIOModule(upIOConfig.VendorID, upIOConfig.ProductType, upIOConfig.ProductCode, upIOConfig.SeriesRev);
                            if (null != upmModuleInfo)
                            {
                                inputData = upmModuleInfo.InputDataCount;
                                outputData = upmModuleInfo.OutputDataCount;
                                parameterCount = upmModuleInfo.NumOfConfigData;
                                hasUserInterface = upmModuleInfo.UISupport != 0;
                                upmName = upmModuleInfo.CatalogName;
                            }
                        }

                        // Each mismatched field is logged separately under its own key
                        // (NumInputChan, NumOutputChan, NumOfConfigByte, UISupport), with the same
                        // message naming the module and its ID. A module with two wrong channel
                        // counts yields two results.
                        if (null != upmTemplate || null != upmModuleInfo)
                        {
                            if (inputData != upIOConfig.NumberOfInputChannels)
                            {
                                LogValidationResult(valResults, string.Format(ValidationRes.IOConfigInvalidUPModuleTemplateMessage, upmName, upIOConfig.ModuleID), currentTarget, "NumInputChan");
                            }
                            if (outputData != upIOConfig.NumberOfOutputChannels)
                            {
                                LogValidationResult(valResults, string.Format(ValidationRes.IOConfigInvalidUPModuleTemplateMessage, upmName, upIOConfig.ModuleID), currentTarget, "NumOutputChan");
                            }
                            if (parameterCount != upIOConfig.SizeOfIOData)
                            {
                                LogValidationResult(valResults, string.Format(ValidationRes.IOConfigInvalidUPModuleTemplateMessage, upmName, upIOConfig.ModuleID), currentTarget, "NumOfConfigByte");
                            }
                            if (hasUserInterface != upIOConfig.UISupport)
                            {
                                LogValidationResult(valResults, string.Format(ValidationRes.IOConfigInvalidUPModuleTemplateMessage, upmName, upIOConfig.ModuleID), currentTarget, "UISupport");
                            }
                        }
                        else 
                        {
                            // Neither source knows the module, so one UnknownUPMType result is
                            // logged and no field is compared.
                            LogValidationResult(valResults, string.Format(ValidationRes.IOConfigUnknownUPModuleFoundMessage, upIOConfig.ModuleID), currentTarget, "UnknownUPMType");
                        }
                    }
                }
            }
        }
    }
}
