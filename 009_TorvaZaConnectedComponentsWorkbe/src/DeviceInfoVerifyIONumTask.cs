/*
 * Checks that the project's total digital I/O does not exceed a limit read from the bridge
 * manager, and reports one build error if it does. The constructor caches the IOConfig and
 * ExpansionIOConfig objects once. Execute calls VerifyDigitalIONumber, which adds embedded
 * channels, universal-plugin channels of one product type and expansion-module channels of one
 * product type, then compares the sum with the limit. The summing helpers read only the two cached
 * objects and do not fetch them again.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
using TorvaZa.ConnectedComponentsWorkbench.Utilities;
using SELDALOR.Micro800.Globalization;
using SELDALOR.Logger;
using SELDALOR.IOFramework;

namespace TorvaZa.ConnectedComponentsWorkbench.BuildTask
{
    /// <summary>
    /// this build tasks is used to verify the attached IO summary does not exceed the MAX I/O Configure for this catalog. 
    /// </summary>
    [Export(typeof(ICCWBuildTask))]
    public class DeviceInfoVerifyIONumTask:Micro800BuildTask
    {
        /// <summary>
        /// Both product-type filters hold the same value. Any module whose config element reports a
        /// different ProductType is left out of the total.
        /// </summary>
        private const ushort UPModuleProductType = 7;
        private const ushort ExpansionModuleProductType = 7;

        /// <summary>
        /// Fetched once in the constructor and may be null; GetExpDigitalIONumber then contributes
        /// zero.
        /// </summary>
        private ExpansionIOConfig expansionIOConfig;
        /// <summary>
        /// Fetched once in the constructor. GetEmbeddedIONumber and GetUPDigitalIONumber
        /// dereference it without a null check, so it must be non-null whenever a valid limit is
        /// found.
        /// </summary>
        private IOConfig ioConfig;

        #region ICCWBuildTask members

        public DeviceInfoVerifyIONumTask()
            :base()
        {
            ioConfig = BuildTaskHelper.GetCIPObject(SuperTDBConstants.GUID_IOConfig) as IOConfig;
            expansionIOConfig = BuildTaskHelper.GetCIPObject(SuperTDBConstants.GUID_ExpansionIOConfig) as ExpansionIOConfig;
        }

        /// <summary>
        /// Execute the task
        /// </summary>
        /// <returns>CCW_BuildError list</returns>
        public override List<CCWBuildError> Execute()
        {
            List<CCWBuildError> errorList = new List<CCWBuildError>();

            string buidErrorMessage = string.Empty;
            int slotID = 0;
            // slotID is set only when the check fails; it picks the expansion slot named in the
            // error path.
            if (!VerifyDigitalIONumber(ref buidErrorMessage,ref slotID))
            {
                Micro800BuildError task = new Micro800BuildError();
                task.Navigate += new System.EventHandler(this.NavigateError);
                task.Type = CCWBuildErrorType.ERROR;
                task.Description = buidErrorMessage;
                // For example, with SuperTDB.Instance.NumNEO equal to 3, slotID is 2 and the path
                // is "ExpansionIO2".
                task.ErrorPath = "ExpansionIO" + slotID;
                task.FeatureCategory = SuperTDBConstants.CAT_ExpansionIO;
                errorList.Add(task);
            }

            return errorList;
        }

        #endregion

        #region Private members

        /// <summary>
        /// Returns true (no error) when there is no bridge manager, no usable limit, or the total
        /// fits. Otherwise it fills errorMessage with the formatted limit, sets slotID, and returns
        /// false.
        /// </summary>
        private bool VerifyDigitalIONumber(ref string errorMessage, ref int slotID)
        {
            errorMessage = string.Empty;
            slotID = 0;

            ICCWBridgeManager bridgeManager = BuildTaskHelper.GetBridgeManager();
            if (null == bridgeManager)
            {
                // Without a bridge manager no limit is known, so the check passes silently.
                return true;
            }
            
            int maxDigitalIO = -1;
            // The limit arrives as an object. A missing or non-string value becomes null through
            // 'as', so TryParse fails; that case and a negative number both skip the check.
            bool parseSucceed = int.TryParse(bridgeManager.GetValue(CCWBridgeManagerConstants.MaxDigitalIOConfigurable) as string, out maxDigitalIO);
            if (!parseSucceed || maxDigitalIO < 0)
            {
                return true;
            }

            int totalNumber = 0;

            // Embedded IO
            totalNumber += GetEmbeddedIONumber();

            // UP IO
            totalNumber += GetUPDigitalIONumber();

            // Expansion IO
            totalNumber += GetExpDigitalIONumber();

            // Reaching the limit exactly still passes. With a limit of 128, a total of 128 is
            // accepted and 129 fails.
            if (totalNumber > maxDigitalIO)
            {
                errorMessage = string.Format(PresentationAndUIRes.DeviceInfoDigitalIOExceedMessage, maxDigitalIO);
                // The error is attached to the last expansion slot, not to the particular module
                // that pushed the total over the limit.
                slotID = SuperTDB.Instance.NumNEO - 1;
                return false;
            }

            return true;
        }

        private int GetEmbeddedIONumber()
        {
            int embeddedIONum = 0;

            // Inputs and outputs count equally toward the digital total.
            embeddedIONum += ioConfig.EmbeddedIO.ConfigElement.NumberOfInputChannels;
            embeddedIONum += ioConfig.EmbeddedIO.ConfigElement.NumberOfOutputChannels;

            return embeddedIONum;
        }

        private int GetUPDigitalIONumber()
        {
            int upIONum = 0;
            GenericCollectionTypeDescriptor<IOObject> upModuleCTD = ioConfig.UniversalIO;
            if (null != upModuleCTD && upModuleCTD.Count > 0)
            {
                foreach(IOObject io in upModuleCTD)
                {
                    // This is a direct cast, so every entry in UniversalIO must return a
                    // UPIOConfigElement or the loop throws.
                    UPIOConfigElement configElement = (UPIOConfigElement)io.GetConfigElement();
                    if (configElement.ProductType == UPModuleProductType)
                    {
                        upIONum += configElement.NumberOfInputChannels;
                        upIONum += configElement.NumberOfOutputChannels;
                    }
                }
            }

            return upIONum;
        }

        private int GetExpDigitalIONumber()
        {
            int expIONum = 0;

            if (null != expansionIOConfig)
            {
                IList<IOObject> expModules = expansionIOConfig.ExpansionIOConfigs;
                if (null != expModules) // expansion modules exist
                {
                    foreach (IOObject expModule in expansionIOConfig.ExpansionIOConfigs)
                    {
                        ExpansionIOConfigElement configElement = (ExpansionIOConfigElement)expModule.GetConfigElement();
                        if (configElement.ProductType == ExpansionModuleProductType)
                        {
                            // The module manager is fetched once per matching module. If it is
                            // null, that module adds nothing, not even the channel counts stored
                            // in its config element.
                            IIOModuleManager ioMuduleManager = BuildTaskHelper.GetIOModuleManager();
                            if (null != ioMuduleManager)
                            {
                                // The catalog lookup uses vendor, product type, product code and
                                // series revision, with null as the first argument.
                                IIOModule module = ioMuduleManager.GetIOModule(null, configElement.VendorID, configElement.ProductType,
                                    configElement.ProductCode, configElement.SeriesRev);
                                // Channel counts from the catalog module take precedence. The
                                // counts stored in the project's config element are used only when
                                // the lookup finds nothing.
                                if (null != module) // Find from IOPack
                                {
                                    expIONum += module.NumOfInputs;
                                    expIONum += module.NumOfOutputs;
                                }
                                else // Not Find from ioPack
                                {
                                    expIONum += configElement.NumberOfInputChannels;
                                    expIONum += configElement.NumberOfOutputChannels;
                                }
                            }
                            
                        }
                    }
                }
            }

            return expIONum;
        }

        #endregion
    }
}
