/*
 * Specializes DLGRCP_Manager for recipe configuration by supplying the recipe file names, file
 * version 1.0 and compile-status reporting. The short constructor uses the shared DeviceInfo and a
 * new CRCModules, loads through GetFromXMLFile(null) and registers with VarRefMonitor. The
 * injectable constructor only sets the versions. GetReferencedVariableName flattens variable names
 * across all recipe sets.
 */
using System.Collections.Generic;
using System.Linq;
using TorvaZa.ConnectedComponentsWorkbench.CCWUtilities;
using TorvaZa.ConnectedComponentsWorkbench.DataAccessor;
using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
using SELDALOR.RunModeDownload.VariableMarker;
using TorvaZa.ConnectedComponentsWorkbench.CCWSingletons;

namespace TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel.DLGRCP
{
    public class RCP_Manager :  DLGRCP_Manager
    {
        private const uint RCP_MAJOR_VERSION = 1;
        private const uint RCP_MINOR_VERSION = 0;

        public RCP_Manager(DLGRCP_Config recipeConfig)
            : base(recipeConfig, DeviceInfo.Instance, new CRCModules(), null)
        {
            VAFileMajorVersion = RCP_MAJOR_VERSION;
            VAFileMinorVersion = RCP_MINOR_VERSION;

            // Only this constructor loads and registers; the overload below does neither.
            GetFromXMLFile(null);

            VarRefMonitor.Instance.Register(this);
        }


        public RCP_Manager(DLGRCP_Config recipeCfg, IDeviceInfo deviceInfo, ICRCModules crcModules,
            ICCWShellUtilities ccwShellUtils)
            : base(recipeCfg, deviceInfo, crcModules, ccwShellUtils)
        {
            VAFileMajorVersion = RCP_MAJOR_VERSION;
            VAFileMinorVersion = RCP_MINOR_VERSION;
        }




        protected override string VA_FILE
        {
            get
            { return "Micro800RcpCfg"; }
        }


        public override string DATA_XML_FILE
        {
            get
            { return "RcpCfg.xml"; }
        }


        protected override void Cleanup()
        {
            try
            {
            }
            finally
            {
                base.Cleanup();
            }
        }
        

        /// <summary>
        /// Commits Pass or Fail under RecipeCompileStatus on the bridge manager. When no bridge
        /// manager is available, the result is only logged as an error and is not reported
        /// anywhere.
        /// </summary>
        public override void SetBridgeManagerCompileStatus(bool bPassed)
        {
            ICCWBridgeManager bridgeManager = CCWSingleton.Instance.GetCCWBridgeManager();
            if (bridgeManager != null)
            {
                bridgeManager.Commit(CCWBridgeManagerConstants.RecipeCompileStatus,
                    bPassed ? CompileStatus.Pass : CompileStatus.Fail);
            }
            else
            {
                Logger.Error("Failed to get ICCWBridgeManager");
            }
        }


        /// <summary>
        /// Recipe-typed alias for the base DataConfig, so setting it replaces the base
        /// configuration.
        /// </summary>
        public DLGRCP_Config RecipeConfig
        {
            get { return DataConfig; }
            set { DataConfig = value; }
        }

        /// <summary>
        /// Returns an empty list instead of null when there is no config or no sets. For sets
        /// holding A,B and C, the result is A,B,C in set order, with duplicates kept. SelectMany is
        /// deferred, so the result reflects the sets at enumeration time.
        /// </summary>
        public override IEnumerable<string> GetReferencedVariableName()
        {
            if(RecipeConfig == null || RecipeConfig.DLGRCP_Set == null)
            {
                return new List<string>();
            }
            else
            {
                return RecipeConfig.DLGRCP_Set.SelectMany(rcpSet => rcpSet.DLGRCP_VarVA, (rcpSet, rcpVar) => rcpVar.Name);
            }
        }
    }
}
