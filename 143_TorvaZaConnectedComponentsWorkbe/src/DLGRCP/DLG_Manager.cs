/*
 * Specializes the manager for the DLG configuration: it sets its own file names, writes version
 * 1.0 into the download-file header, reports compile status to the bridge manager, and lists every
 * configured variable name. The short constructor also loads the saved XML and registers with the
 * variable-reference monitor. The constructor with injected dependencies does neither.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Xml.Serialization;
using SELDALOR.RunModeDownload.VariableMarker;
using TorvaZa.ConnectedComponentsWorkbench.CCWUtilities;
using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
using TorvaZa.ConnectedComponentsWorkbench.CCWSingletons;

namespace TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel.DLGRCP
{
    public class DLG_Manager : DLGRCP_Manager
    {
        #region Constants

        // constants for Datalog data
        private const UInt32 DLG_MAJOR_VERSION = 1;
        /// <summary>
        /// These are copied into VAFileMajorVersion and VAFileMinorVersion, which become the
        /// version bytes of the download header.
        /// </summary>
        private const UInt32 DLG_MINOR_VERSION = 0;

        #endregion

        #region Constructor

        /// <summary>
        /// The versions are set before loading. GetFromXMLFile(null) reads XMLConfigFile, and when
        /// that file exists the loaded object replaces the config that was passed in. Registration
        /// happens only after the load.
        /// </summary>
        public DLG_Manager(DLGRCP_Config datalogConfig)
            : base(datalogConfig, DeviceInfo.Instance, new CRCModules(), null)
        {
            VAFileMajorVersion = DLG_MAJOR_VERSION;
            VAFileMinorVersion = DLG_MINOR_VERSION;
            GetFromXMLFile(null);
            VarRefMonitor.Instance.Register(this);
        }

        /// <summary>
        /// For injected dependencies: it neither loads the XML file nor registers with
        /// VarRefMonitor, so callers must do so if they need it.
        /// </summary>
        public DLG_Manager(DLGRCP_Config datalogCfg,
                           IDeviceInfo deviceInfo,
                           ICRCModules crcModules,
                           ICCWShellUtilities ccwShellUtils)
            : base(datalogCfg, deviceInfo, crcModules, ccwShellUtils)
        {
            VAFileMajorVersion = DLG_MAJOR_VERSION;
            VAFileMinorVersion = DLG_MINOR_VERSION;
        }
        #endregion

        /// <summary>
        /// Override the base names, so the download file and the XML config file get DLG-specific
        /// names.
        /// </summary>
        protected override string VA_FILE { get { return "Micro800DlgCfg"; } }
        public override string DATA_XML_FILE { get { return "DlgCfg.xml"; } }

        #region Dispose/Cleanup

        /// <summary>
        /// Where clean up to be done
        /// </summary>
        protected override void Cleanup()
        {

            // There is nothing of its own to release; the finally block makes sure the base
            // cleanup still runs.
            try
            {
               
            }
            finally
            {
                base.Cleanup();
            }
        }
        #endregion

        #region Properties

        public override void SetBridgeManagerCompileStatus(bool bPassed)
        {
            //grab the bridge manager
            ICCWBridgeManager bridgeManager = CCWSingleton.Instance.GetCCWBridgeManager();

            //check for null
            if (bridgeManager != null)
            {
                CompileStatus cs = bPassed ? CompileStatus.Passed : CompileStatus.Failed;
                // Commits Passed or Failed under the datalog compile-status key.
                bridgeManager.Commit(CCWBridgeManagerConstants.DatalogCompileStatus, cs);
            }
            else
            {
                Logger.Error("Failed to get ICCWBridgeManager");
            }
        }

        /// <summary>
        /// Gets the DataLog configuration
        /// </summary>
        public DLGRCP_Config DatalogConfig
        {
            get { return base.DataConfig; }
            // Goes through the base setter, so the collection subscriptions move to the new
            // configuration.
            set { base.DataConfig = value; }
        }
        #endregion
        #region Variable handling

        public override IEnumerable<string> GetReferencedVariableName()
        {
            if (DatalogConfig == null || DatalogConfig.DLGRCP_Set == null)
            {
                return new List<string>();
            }

            // Flattens the sets into variable names lazily, so the names reflect the collections
            // as they are when the result is enumerated.
            return DatalogConfig.DLGRCP_Set.SelectMany(dlgSet => dlgSet.DLGRCP_VarVA, (dlgSet, dlgVar) => dlgVar.Name);
        }
        #endregion
    }
}
