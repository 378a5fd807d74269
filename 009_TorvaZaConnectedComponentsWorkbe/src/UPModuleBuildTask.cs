/*
 * Validates Universal Port module settings as an exported build task derived from
 * MspModuleBuildTask. The UP config object is fetched once in the constructor. Execute returns an
 * empty list when the controller lacks support or no modules are configured, and otherwise
 * validates each slot. For each slot, three checks run in turn without stopping at the first
 * failure: configuration data, compatibility with the controller, and slot and instance-count
 * limits. Limits come from SuperTDB for modules it supports and from the MSP module manager
 * otherwise. Failures collect as slot-indexed ErrorDesPair entries, which the inherited
 * GenerateBuildErrorFormat turns into build errors.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;

using TorvaZa.ConnectedComponentsWorkbench.BuildTask;
using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
using SELDALOR.IOFramework;
using SELDALOR.Micro800.Globalization;

namespace TorvaZa.ConnectedComponentsWorkbench.BuildTask
{
    /// <summary>
    /// DONOT CATCH EXCEPTION IN THIS CLASS!
    /// 1) THIS CLASS HANDLES BUILD ERROR COLLECTION MECHANISM, 
    /// 2) SO, DO NOT HANDLE EXCEPTIONS, UPPER PERSPECTIVE WILL CATCH IT. 
    /// </summary>
    [Export(typeof(ICCWBuildTask))]
    public class UPModuleBuildTask : MspModuleBuildTask
    {
        #region UPM
        /// <summary>
        /// Assigned only in the constructor, so it is not refreshed between Execute calls on the
        /// same instance.
        /// </summary>
        private UniversalPortConfig upConfig;
        /// <summary>
        /// Legacy modules whose instance count was already checked. Only
        /// ValidateExistingUpmSlotAndInstanceCount adds to it and nothing removes entries, so each
        /// module type's limit error is reported at most once per instance.
        /// </summary>
        private List<UPModuleConfig> checkedLegacyUpm = new List<UPModuleConfig>();

        public UPModuleBuildTask()
        {
            upConfig = BuildTaskHelper.GetCIPObject(SuperTDBConstants.GUID_UPConfig) as UniversalPortConfig;
        }

        /// <summary>
        /// Returns an empty list rather than null when there is nothing to check, and adds messages
        /// only when ValidateUpms reports a failure.
        /// </summary>
        public override List<CCWBuildError> Execute()
        {
            List<CCWBuildError> buildErrorList = new List<CCWBuildError>();

            #region Check
            if (!IsUpmSupportedByCurrController())
            {
                return buildErrorList;
            }
            if (!HasUpmInConfigurationData())
            {
                return buildErrorList;
            }
            #endregion

            #region Validate UPM
            List<ErrorDesPair> errDesArry;
            if (!ValidateUpms(out errDesArry))
            {
                buildErrorList.AddRange(GenerateBuildErrorFormat(errDesArry));
            }
            #endregion

            return buildErrorList;
        }

        protected override string GetErrorPathPrefix()
        {
            return "Slot";
        }

        protected override Guid GetFeatureCategory()
        {
            return SuperTDBConstants.CAT_UPInstance;
        }

        /// <summary>
        /// Whether the current controller supports UPM. 
        /// </summary>
        private bool IsUpmSupportedByCurrController()
        {
            return BuildTaskHelper.IsSupportUPModule();
        }

        /// <summary>
        /// If there is no UPM, it's not necessary to check.
        /// </summary>
        private bool HasUpmInConfigurationData()
        {
            if (null == upConfig) return false;

            if (null == upConfig.Modules) return false;

            if ( 0 == upConfig.Modules.Length) return false;

            return true;
        }

        /// <summary>
        /// Visits slots 0 to GetUPMNum()-1 and indexes upConfig.Modules directly, so the array must
        /// hold at least that many entries. Null entries and entries with ModuleID 0xFFFF are
        /// skipped; every other slot is validated and its messages are appended.
        /// </summary>
        private bool ValidateUpms(out List<ErrorDesPair> errDesList)
        {
            errDesList = new List<ErrorDesPair>();
            bool validation = true;

            // Validate the UPM in each slot. 
            for (int slotID = 0; slotID < BuildTaskHelper.GetUPMNum(); slotID++)
            {
                UPModuleConfig upModuleConfig = upConfig.Modules[slotID];
                // common module, null is not allowed. 
                if (null != upModuleConfig && upModuleConfig.ModuleID != 0xFFFF)
                {
                    List<ErrorDesPair> errDesArry;
                    bool bFlag = ValidateUpm(upModuleConfig, slotID, out errDesArry);
                    if (!bFlag)
                    {
                        errDesList.AddRange(errDesArry);
                        validation = false;
                    }
                }
            }

            return validation;
        }

        /// <summary>
        /// All three checks always run, so one slot can report configuration errors, an
        /// unknown-module warning and limit errors together. The IO module manager is fetched once
        /// and shared by the first and last checks.
        /// </summary>
        private bool ValidateUpm(UPModuleConfig upModuleConfig, int slotId, out List<ErrorDesPair> errDesList)
        {
            errDesList = new List<ErrorDesPair>();
            IIOModuleManager ioModuleMgr = BuildTaskHelper.GetIOModuleManager();
            bool ret = true;

            // validate UPM config, like param, data size. 
            List<ErrorDesPair> errDesArry;
            bool bResult = ValidateUpmConfig(ioModuleMgr, upModuleConfig, slotId, out errDesArry);
            if (!bResult)
            {
                errDesList.AddRange(errDesArry);
                ret = false;
            }

            // For a UPM which is NOT compatible with the current controller, 
            // mark the compile status as UnknownModule. 
            List<ErrorDesPair> errDesArry1;
            bool bResult1 = ValidateUnknownUpm(upModuleConfig, slotId, out errDesArry1);
            if (!bResult1)
            {
                errDesList.AddRange( errDesArry1);
                ret = false;
            }

            // validate if the instance number is more than the max limited number. 
            List<ErrorDesPair> errDesArry2;
            bool bResult2 = ValidateUpmSlotAndInstanceCount(ioModuleMgr, upModuleConfig, slotId, out errDesArry2);
            if (!bResult2)
            {
                errDesList.AddRange (errDesArry2);
                ret = false;
            }

            return ret;
        }
        /// <summary>
        /// Modules that SuperTDB supports pass without MSP validation. Modules that neither
        /// SuperTDB nor MSP supports also pass this check. Only MSP-supported modules have their
        /// config data validated, with the slot number passed to the manager.
        /// </summary>
        private bool ValidateUpmConfig(IIOModuleManager ioModuleManager,
            UPModuleConfig upModuleConfig, int slotId, out List<ErrorDesPair> errorDesList)
        {
            errorDesList = new List<ErrorDesPair>();
            bool ret = true;
            
            // special case: its version conflict and a migration is provided. 
            if (SuperTDB.Instance.IsSupportedUPM(upModuleConfig.VendorID, upModuleConfig.ModuleID, upModuleConfig.Revision))
            {
                return true;
            }

            // if it's supported by MSP, validate the module configuration. 
            bool bFlag = BuildTaskHelper.IsSupportedUpmByMsp(upModuleConfig.ModuleID, upModuleConfig.VendorID, upModuleConfig.Revision);
            if (bFlag)
            {
                List<String> errList = null;
                bool bResult = ioModuleManager.ValidateModuleConfigData(upModuleConfig.ModuleID, upModuleConfig.VendorID, 0, 0, upModuleConfig.Revision, (ushort)slotId, out errList);
                if (!bResult)
                {
                    // The manager's messages are tagged with this slot through
                    // GenerateErrorDesPair.
                    errorDesList.AddRange(GenerateErrorDesPair(errList, slotId));
                    ret = false;
                }
            }

            return ret;
        }

        /// <summary>
        /// We take the unknown module now is the module which MSP can't recognize. 
        /// * Set unknown module build status. 
        /// * Generate a warning. 
        /// </summary>
        private bool ValidateUnknownUpm(UPModuleConfig upModuleConfig, int slotId, out List<ErrorDesPair> errDesList)
        {
            errDesList = new List<ErrorDesPair>();
            bool ret = true;

            bool flag = BuildTaskHelper.IsCompatibleUPM(upModuleConfig.ModuleID, upModuleConfig.VendorID, upModuleConfig.Revision);
            if (!flag)
            {
                // An incompatible module sets the compile status and adds only a warning, yet this
                // still returns false. ValidateUpms and Execute therefore treat the slot as
                // failed, and the warning reaches the build output.
                SetUnknownModuleCompileStatus();
                ret = false;

                // Slot numbers in the message are 1-based, so slot index 0 is shown as 1.
                string errMsg = String.Format(DataAndMetadataRes.UPMUnknonwModuleMessage, slotId + 1);
                ErrorDesPair pair = CreateErrorDesPair(slotId, CCWBuildErrorType.Warning, errMsg);
                errDesList.Add(pair);
            }

            return ret;
        }

        private bool ValidateUpmSlotAndInstanceCount(IIOModuleManager ioModuleMgr,
            UPModuleConfig upModuleConfig, int slotId, out List<ErrorDesPair> errorDesList)
        {
            errorDesList = new List<ErrorDesPair>();
            bool bValidation = true;
            bool bIgnoreRevsion = false;
            // The flag is passed to GetModuleCount and, on the legacy path, to
            // CheckedExistingModule, where it makes matching use the vendor and module ID only.
            if (upModuleConfig.VendorID == PPICDConstants.VendorID_RA
                    && upModuleConfig.ModuleID == PPICDConstants.UPM_2080_DNET20_PysicalID)
            {
                bIgnoreRevsion = true;
            }
            // get the total count up the UPM
            int instanceCount = upConfig.GetModuleCount(upModuleConfig.ModuleID,
                upModuleConfig.VendorID, upModuleConfig.Revision, bIgnoreRevsion);

            // Modules that SuperTDB supports take the legacy path, with its once-per-type limit;
            // all others use the module description from MSP.
            if (SuperTDB.Instance.IsSupportedUPM(
                upModuleConfig.VendorID, upModuleConfig.ModuleID, upModuleConfig.Revision))
            {
                // For the legacy UPM MSP doesn't support, 
                //      get the max limited number from SuperTDB. 
                if (!ValidateExistingUpmSlotAndInstanceCount(
                    upModuleConfig, slotId, instanceCount, errorDesList, bIgnoreRevsion))
                {
                    bValidation = false;
                }
            }
            else
            {
                // get max limited number from MSP. 
                IIOModuleEx ioModule = ioModuleMgr.GetIOModule(
                    upModuleConfig.ModuleID, upModuleConfig.VendorID, 0, 0, upModuleConfig.Revision)
                    as IIOModuleEx;
                // A module that MSP cannot describe passes without slot or count checks.
                if (null == ioModule)
                {
                    return true;
                }
                // Both checks run, so slot and count errors can be reported together.
                if (!ValidateModuleSlot(ioModule, slotId, errorDesList))
                {
                    bValidation = false;
                }
                if (!ValidateModuleInstanceCount(ioModule, slotId, instanceCount, errorDesList))
                {
                    bValidation = false;
                }
            }

            return bValidation;
        }

        /// <summary>
        /// Reports the over-limit error only for the first slot seen with a given module type;
        /// later slots holding a matching module return true without checking. The module is
        /// recorded before the comparison, so a type within its limit is not checked again either.
        /// Example: with a limit of 2 and GetModuleCount reporting 3 matching modules in slots 0, 1
        /// and 2, slot 0 gets the error and slots 1 and 2 are skipped.
        /// </summary>
        private bool ValidateExistingUpmSlotAndInstanceCount(UPModuleConfig upModuleConfig, int slotId,
                int instanceCount, List<ErrorDesPair> errorList, bool ignoreRevsion)
        {
            bool ismatch = true;

            if (CheckedExistingModule(upModuleConfig, ignoreRevsion))
            {
                return ismatch;
            }
            checkedLegacyUpm.Add(upModuleConfig);

            int maxLimitNumber = SuperTDB.Instance.GetMaxUnitNumber(
                upModuleConfig.VendorID, upModuleConfig.ModuleID, upModuleConfig.Revision);

            if (instanceCount > maxLimitNumber)
            {
                ismatch = false;
                string errmsg = string.Format(DataAndMetadataRes.UPMNumberMoreThanMaxNumber,
                    maxLimitNumber, SuperTDB.Instance.GetUPModule(
                        upModuleConfig.VendorID, upModuleConfig.ModuleID, upModuleConfig.Revision).Name);
                ErrorDesPair pair = CreateErrorDesPair(slotId, CCWBuildErrorType.Error, errmsg);
                errorList.Add(pair);
            }

            return ismatch;
        }

        /// <summary>
        /// A linear search of the already-checked list. With ignoreRevsion, only the vendor and
        /// module ID must match; otherwise the revision must match too. The flag comes from the
        /// module being checked, not from the stored entries.
        /// </summary>
        public bool CheckedExistingModule(UPModuleConfig upModuleConfig, bool ignoreRevsion)
        {
            foreach (UPModuleConfig upm in checkedLegacyUpm)
            {
                if (ignoreRevsion)
                {
                    if (upm.VendorID == upModuleConfig.VendorID
                        && upm.ModuleID == upModuleConfig.ModuleID)
                    {
                        return true;
                    }
                }
                else
                {
                    if (upm.VendorID == upModuleConfig.VendorID
                        && upm.ModuleID == upModuleConfig.ModuleID
                        && upm.Revision == upModuleConfig.Revision)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        private ErrorDesPair CreateErrorDesPair(int slotId, CCWBuildErrorType errorType, string errorMsg)
        {
            ErrorDesPair pair = new ErrorDesPair()
            {
                errorMessage = errorMsg,
                errType = errorType,
                slotID = slotId
            };

            return pair;
        }
        #endregion
    }
}
