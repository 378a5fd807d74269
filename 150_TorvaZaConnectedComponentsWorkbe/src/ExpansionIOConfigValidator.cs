/*
 * Checks expansion IO configuration against the current controller family and against the IO
 * module manager's module definitions. The allowed object count depends on the DeviceInfo
 * controller: up to 16 on Micro850, zero on Micro810, 820 and 830, and no count check for any
 * other controller. Each configured module the manager supports is then compared on input and
 * output channel counts. Every mismatch is written to the console and also logged.
 */
using System;
using System.Collections.Generic;
using Microsoft.Practices.EnterpriseLibrary.Validation;
using Microsoft.Practices.EnterpriseLibrary.Validation.Configuration;
using Microsoft.Practices.EnterpriseLibrary.Common.Configuration;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;
using System.Collections;
using SELDALOR.IOFramework;
using System.Collections.Specialized;
using SELDALOR.Micro800.Globalization;
using TorvaZa.ConnectedComponentsWorkbench.Utilities;

namespace TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsValidators
{
    [ConfigurationElementType(typeof(CustomValidatorData))]
    public class ExpansionIOConfigValidator : CIPObjectValidator<ExpansionIOConfig>
    {
        public ExpansionIOConfigValidator(string tag)
            : base(tag)
        {
        }

        public ExpansionIOConfigValidator(NameValueCollection attributes)
            : base(string.Empty)
        {
        }

        protected override void DoValidate(ExpansionIOConfig objectToValidate, object currentTarget, string key, ValidationResults valResults)
        {
            // A null record is skipped without error, unlike the auto-config validators, which
            // throw.
            if (objectToValidate == null)
            {
                return;
            }
            if (DeviceInfo.Instance.Controller.IsMicro850())
            {
                ValidateRange(valResults, currentTarget, "NumberOfExpansionObjects", objectToValidate.NumberOfExpansionObjects, 16, 0);
            }

            if (DeviceInfo.Instance.Controller.IsMicro810() ||
                DeviceInfo.Instance.Controller.IsMicro820() ||
                DeviceInfo.Instance.Controller.IsMicro830())
            {
                // Both bounds are zero, so these controllers accept no expansion objects at all.
                ValidateRange(valResults, currentTarget, "NumberOfExpansionObjects", objectToValidate.NumberOfExpansionObjects, 0, 0);
            }

            IList<IOObject> expansionIOConfigs = objectToValidate.ExpansionIOConfigs;
            IIOModuleManager ioModuleMgr = IOModuleManagerCreator.GetIOModuleManagerInstance();

            if (expansionIOConfigs != null)
            {
                // Independent of the controller, the list length is also capped at 16.
                ValidateRange(valResults, currentTarget, "ExpansionIOIOCount", (byte)expansionIOConfigs.Count, 16, 0);

                foreach (IOObject expansionIO in expansionIOConfigs)
                {
                    // Entries whose config element is not an ExpansionIOConfigElement are skipped
                    // without a message.
                    ExpansionIOConfigElement cfgElements = expansionIO.GetConfigElement() as ExpansionIOConfigElement;
                    if (cfgElements != null)
                    {
                        // Modules the manager does not support are passed over without any log
                        // entry; only supported modules get their channel counts compared.
                        if (ioModuleMgr.IsModuleSupported(null, cfgElements.VendorID, cfgElements.ProductType, cfgElements.ProductCode, cfgElements.SeriesRev))
                        {
                            IIOModule ioModule = ioModuleMgr.GetIOModule(null, cfgElements.VendorID, cfgElements.ProductType, cfgElements.ProductCode, cfgElements.SeriesRev);
                            byte inChannels = ioModule.InputDataCount;
                            byte outChannels = ioModule.OutputDataCount;
                            if (cfgElements.NumberOfInputChannels != inChannels)
                            {
                                // The console line shows the configured count first and then the
                                // module definition's count, separated by "||".
                                Console.WriteLine("Number of Input channels :" + cfgElements.NumberOfInputChannels + "||" + inChannels);
                                LogValidationResult(valResults, string.Format(ValidationRes.IOConfigInvalidExpansionIOModuleTemplateMessage, cfgElements.ModuleID), currentTarget, "NumInputChan");
                            }

                            if (cfgElements.NumberOfOutputChannels != outChannels)
                            {
                                Console.WriteLine("Number of out channels :" + cfgElements.NumberOfOutputChannels + "||" + outChannels);
                                LogValidationResult(valResults, string.Format(ValidationRes.IOConfigInvalidExpansionIOModuleTemplateMessage, cfgElements.ModuleID), currentTarget, "NumOutputChan");
                            }
                        }
                    }
                }
            }
        }

    }
}
