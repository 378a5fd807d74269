/*
 * Reports a compile error for each program that uses the explicit DeviceNet function block, but
 * only when a universal port holds a major revision 2 DeviceNet module. The universal port
 * configuration is fetched once, at construction. Execute first scans that configuration's
 * modules, then sets the base class's name filter and lets the base class walk the project's POUs
 * to collect the offending program names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
using SELDALOR.Micro800.Globalization;
using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
using System.ComponentModel.Composition;

namespace TorvaZa.ConnectedComponentsWorkbench.BuildTask
{
    /// <summary>
    /// The Export attribute makes this class available to MEF composition as an ICCWBuildTask.
    /// </summary>
    [Export(typeof(ICCWBuildTask))]
    public class DNETBuildTask : Micro800BuildTask
    {
        /// <summary>
        /// Read by IsDNETRev2Config; it is null when the helper's object is not a
        /// UniversalPortConfig, and then Execute reports nothing.
        /// </summary>
        private UniversalPortConfig universalPortConfig;

        private const ushort DNETMajorRev = 2;
        /// <summary>
        /// Dividing a module's Revision by this value keeps only its high byte, which
        /// GetModuleMajorRev treats as the major revision.
        /// </summary>
        private const ushort RevisionUnit = 256;
        private const String EXPLICITUDFBName = "RA_DNET_EXPLICIT";

        public DNETBuildTask()
        {
           InitializeUniversalPortObject();
        }

        public void InitializeUniversalPortObject()
        {
            universalPortConfig = GetUniversalPortConfig();
        }

        /// <summary>
        /// Virtual so that a derived class can supply the configuration; the constructor reaches it
        /// through InitializeUniversalPortObject.
        /// </summary>
        public virtual UniversalPortConfig GetUniversalPortConfig()
        {
            return BuildTaskHelper.GetCIPObject(SuperTDBConstants.GUID_UPConfig) as UniversalPortConfig;
        }

        public override List<CCWBuildError> Execute()
        {
            List<CCWBuildError> buildErrors = new List<CCWBuildError>();

            //a. Check If DeviceNet Rev2 is used
            if (!IsDNETRev2Config())
            {
                return buildErrors;
            }

            // The base class matches upper-cased names against this list, so the name is
            // upper-cased here as well. It must be assigned before IsExplicitUDFBConfig runs,
            // because that call reads it.
            ExplicitUDFBName = new List<String> { EXPLICITUDFBName.ToUpper() };
            List<String> progNameList = new List<string>();
            // Fills progNameList with the names of programs that declare a variable of an explicit
            // block type, or of a block that depends on one.
            if (!IsExplicitUDFBConfig(progNameList))
            {
                return buildErrors;
            }

            // A program name can appear more than once in the list, and each entry becomes its own
            // compile error in the universal port instance category.
            if (!progNameList.Any())
            {
                return buildErrors;
            }

            //b. If the Explicit UDFB is referenced, compile error
            buildErrors.AddRange(progNameList.Select(programName => new CCWBuildError {
                Type = CCWBuildErrorType.COMPILE_ERROR, 
                FeatureCategory = SuperTDBConstants.CAT_UPInstance, 
                Description = String.Format(PresentationAndUIRes.DNETExplictFuntionBlockUsedErrorMessage, programName)}));

            return buildErrors;

        }

        /// <summary>
        /// Check if DNet Rev2 is configured
        /// </summary>
        /// <returns>true if it's Rev2 configurated</returns>
        private bool IsDNETRev2Config()
        {
            if (universalPortConfig == null)
            {
                return false;
            }

            //Check if the Rev2 configuration exists
            int universalPortNumber = universalPortConfig.NumberOfUniversalPort;
            // Assumes Modules has at least NumberOfUniversalPort entries; the first matching port
            // is enough.
            for (int i = 0; i < universalPortNumber; i++)
            {
                UPModuleConfig universalPortModuleConfig = universalPortConfig.Modules[i];
                // A port counts only when the vendor, the DeviceNet module ID and major revision 2
                // all match at once.
                if (universalPortModuleConfig.VendorID == PPICDConstants.VendorID_RA
                    && universalPortModuleConfig.ModuleID == PPICDConstants.UPM_2080_DNET20_PysicalID
                    && GetModuleMajorRev(universalPortModuleConfig) == DNETMajorRev)
                {
                    return true;
                }
            }
            
            return false;
        }

        private ushort GetModuleMajorRev(UPModuleConfig upModuleConfig)
        {
            ushort revision = upModuleConfig.Revision;
            // Integer division drops the low byte: a Revision of 513 gives 513 / 256 = 2, which
            // equals DNETMajorRev.
            return (ushort)(revision / RevisionUnit);
        }

    }
}
