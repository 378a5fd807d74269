#region

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Interop;
using TorvaZa.ConnectedComponentsWorkbench.CCWSingletons;
using TorvaZa.ConnectedComponentsWorkbench.CCWUtilities;
using TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface;
using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;
using SELDALOR.Micro800.Globalization;

#endregion


namespace TorvaZa.ConnectedComponentsWorkbench.ControllerChange
{
    /// <summary>
    /// This class exposes methods to convert Micro8xx controller configuration from source controller to
    /// destination controller.
    /// </summary>
    public class ControllerChangeManager
    {
        /// <summary>
        /// Catalog-derived controller type that ShouldRemoveLcdDisplayFlag compares against; the
        /// match is exact and case-sensitive.
        /// </summary>
        private const string Micro820 = "Micro820";

        #region Singleton

        /// <summary>
        /// Static constructor which instantiates singleton.
        /// </summary>
        static ControllerChangeManager()
        {
            // Created once in the static constructor, so every caller shares one backup
            // (srcConfig) between BackupConfiguration and ConvertConfiguration.
            Instance = new ControllerChangeManager();
        }

        /// <summary>
        /// Public accessor for singleton.
        /// </summary>
        public static ControllerChangeManager Instance { get; private set; }

        /// <summary>
        /// Indicates whether morphing controller
        /// </summary>
        public bool IsMorphingController { get; private set; }

        #endregion

        #region Backup and Restore

        /// <summary>
        /// Set only by BackupConfiguration; ConvertConfiguration dereferences it, so a backup must
        /// run first or conversion fails into the generic error message.
        /// </summary>
        private ControllerConfiguration srcConfig;
        /// <summary>
        /// Cleared at the start of each conversion, so messages never carry over between runs.
        /// </summary>
        private readonly List<OutputMessage> outputMessages = new List<OutputMessage>();
        private ZalveLiaImportExportManager zalveLiaManager;
        private string previous_selection_path; // used for select item in tree path.
        /// <summary>
        /// Resource full name before the change; RestoreLogicalValue needs both the old and the new
        /// scope to map persisted values across.
        /// </summary>
        private string oldVariableScope;  // used for restore OffLine variable with persist data value.

        private ZalveLiaImportExportManager ZalveLiaManager
        {
            get
            {
                // Lazily created so the same manager instance serves the Export in backup and the
                // Import in conversion.
                if (zalveLiaManager == null)
                {
                    zalveLiaManager = new ZalveLiaImportExportManager();
                }
                return zalveLiaManager;
            }
        }

        /// <summary>
        /// This method retrieves the configuration values of source controller.
        /// It caches the controller configuration data in srcConfig.
        /// </summary>
        public void BackupConfiguration(string targetControllerName)
        {
            ControllerChangeOutput.Instance.WriteToStatusBar(PresentationAndUIRes.ControllerChangeLogSaveConfigurationStatus + PresentationAndUIRes.ControllerChangeLogStatusSymbol);

            // Get configurations
            srcConfig = new ControllerConfiguration(new ConfigurationProvider());
            // Recorded in the backup so later steps can read which controller the user chose.
            srcConfig.TargetControllerName = targetControllerName;
            srcConfig.VariableInfo = ControllerChangeHelper.GetZalveLiaGlobalVariable();

            // Get ZalveLia IO Map information
            ZalveLiaManager.Export();

            ICCWShellUtilities ccwShellUtilities = CCWSingleton.Instance.GetServiceProvider(CCWSingleton.Provider_CCWShellUtilities) as ICCWShellUtilities;
            if (ccwShellUtilities != null)
            {
                srcConfig.ProjectPath = ccwShellUtilities.GetMicro800ProjectPath();
                // Captured before the switch because GetResource() returns the new resource once
                // the controller has changed.
                oldVariableScope = ccwShellUtilities.GetResource().FullName;

                // Get Persist variable information.
                srcConfig.LogicalValueInfo = ccwShellUtilities.SaveLogicalValue();
            }
        }

        /// <summary>
        /// Convert the configuration of the source controller to the configuration of the target controller.
        /// </summary>
        public void ConvertConfiguration()
        {
            // The try/catch/finally below always writes these messages out, even when conversion
            // throws.
            outputMessages.Clear();
            try
            {
                // Import runs before the destination config is built, restoring the IO map
                // exported during backup.
                ZalveLiaManager.Import();

                // Changing and Changed notifications bracket only the creation and application of
                // the destination config; variable updates and value restore happen after Changed.
                ControllerChangeHelper.NotifyConfigurationChanging();

                ControllerConfiguration destConfig = CreateDestConfig();
                ApplyConfiguration(destConfig);

                ControllerChangeHelper.NotifyConfigurationChanged();

                // Variables are updated after the new configuration is applied so the LCD display
                // flag decision can use both controllers' catalog IDs.
                ControllerChangeHelper.UpdateZalveLiaGlobalVariable(srcConfig.VariableInfo, ShouldRemoveLcdDisplayFlag(srcConfig, destConfig));

                // Restore Persist variable information.
                ICCWShellUtilities ccwShellUtilities = CCWSingleton.Instance.GetServiceProvider(CCWSingleton.Provider_CCWShellUtilities) as ICCWShellUtilities;
                if (ccwShellUtilities != null)
                {
                    ccwShellUtilities.RestoreLogicalValue(srcConfig.LogicalValueInfo, oldVariableScope, ccwShellUtilities.GetResource().FullName);
                }

                ControllerChangeHelper.InitializeVariableReferenceCount();
            }
            catch (Exception)
            {
                // Any exception from any step is reduced to one generic error; the exception
                // detail is not reported.
                outputMessages.Add(new OutputMessage(String.Format(PresentationAndUIRes.ControllerChangeExceptionErrorMessage), MessageType.Error));
            }
            finally
            {
                // Runs on success and failure alike so the user always sees warnings collected
                // before a failure.
                ControllerChangeOutput.Instance.WriteToOutputWindowPane(outputMessages, false, string.Empty);
                ControllerChangeOutput.Instance.OutputConversionResult();
            }
        }

        #endregion

        #region Change controller UI.

        /// <summary>
        /// Show the controller morphing UI as a dialog owned by the main window.
        /// </summary>
        /// <returns>Indicates whether the command has been processed by the application.</returns>
        public bool ExecuteChangeControllerCommand()
        {
            // Flag stays true only while the modal dialog is open; ShowDialog blocks until it
            // closes.
            IsMorphingController = true;

            // Save UI status
            SaveUIStatus();

            ControllerMorphingWindow controllerMorphingWindow = new ControllerMorphingWindow();
            WindowInteropHelper windowInteropHelper = new WindowInteropHelper(controllerMorphingWindow);
            // Owning the WPF dialog by the main window's native handle keeps it modal to and
            // centered over that window.
            windowInteropHelper.Owner = TorvaZa.ConnectedComponentsWorkbench.CCWUtilities.MainWindowWrapper.GetMainWindow().Handle;
            controllerMorphingWindow.ShowDialog();

            // Restore UI status
            RestoreUIStatus();

            IsMorphingController = false;

            return true;
        }

        /// <summary>
        /// This operation enables container to sav UI state. (which item selected)
        /// </summary>
        /// <returns>Indicates whether this operations succeeded.</returns>
        public virtual bool SaveUIStatus()
        {
            // Stores the feature tree path so the same item can be reselected after the change
            // rebuilds the tree.
            previous_selection_path = TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.SelectionPresenter.Instance.FeatureSelectionProp.GetCurrValue();
            return true;
        }

        /// <summary>
        /// This operation enables container to restore UI state. (which item selected)
        /// </summary>
        /// <returns>Indicates whether this operation succeeded.</returns>
        public virtual bool RestoreUIStatus()
        {
            // Update UI item selected status.
            if (previous_selection_path != null)
            {
                // Skipped when nothing was saved, leaving the selection as the change left it.
                TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.SelectionPresenter.
                    Instance.ChangeValue(TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.SelectionPresenter.Instance.FeatureSelectionProp,
                                         previous_selection_path,
                                         null);
            }

            return true;
        }

        #endregion

        #region Change controller

        /// <summary>
        /// Apply destination controller to device.
        /// </summary>
        private void ApplyConfiguration(ControllerConfiguration destConfig)
        {
            // Every converted CIP object is pushed to the device model in the order the converters
            // added them.
            foreach (ICIPConfigObject cipObj in destConfig.CIPObjects)
            {
                ControllerChangeHelper.UpdateConfigObject(cipObj);
            }

            bool supportsOptimizedTicCode = false;

            // Supports TIC Code Optimized project configurations
            ICCWShellUtilities ccwShellUtilities = CCWSingleton.Instance.GetServiceProvider(CCWSingleton.Provider_CCWShellUtilities) as ICCWShellUtilities;
            if (ccwShellUtilities != null)
            {
                // Always sets false: the destination is never marked as supporting optimized TIC
                // code here.
                ccwShellUtilities.SetTargetSupportsOptimizedTicCode(supportsOptimizedTicCode);
            }
        }

        /// <summary>
        /// This method converts the src cip information to the dest compatible according to the mapping rules.
        /// </summary>
        /// <returns>A controller configuration that can be applied to destination controller directly.</returns>
        private ControllerConfiguration CreateDestConfig()
        {
            // Built with no provider, unlike the backup, so its TDBInfo describes the destination
            // controller.
            ControllerConfiguration destConfig = new ControllerConfiguration();
            // Shared features are converted with the same converter id on both sides.
            IEnumerable<ControllerFeature> commonFeatures = ControllerFeatureManager.Instance.GetCommonFeatures(srcConfig.TDBInfo.UniqueKey, destConfig.TDBInfo.UniqueKey);

            foreach (var feature in commonFeatures)
            {
                if (feature.IsConfigurable)
                {
                    IFeatureConverter converter = FeatureConverterProvider.GetFeatureConverter(feature.FeatureConverterId);
                    if (converter != null)
                    {
                        // destConfig is passed by ref, so a converter may replace the whole
                        // object, not just add to it.
                        outputMessages.AddRange(converter.Convert(feature, srcConfig, ref destConfig));
                    }
                }
            }

            // Upgrading features are converted to their latest version, using that version's
            // converter id.
            IEnumerable<ControllerFeature> upgradingFeatureSets = ControllerFeatureManager.Instance.GetUpgradingFeatures(srcConfig.TDBInfo.UniqueKey, destConfig.TDBInfo.UniqueKey);

            foreach (var feature in upgradingFeatureSets)
            {
                if (feature.IsConfigurable)
                {
                    ControllerFeature destFeature = feature.GetLatestVersion();
                    // Features with no converter for that id are silently skipped, leaving no
                    // output for them.
                    IFeatureConverter converter = FeatureConverterProvider.GetFeatureConverter(destFeature.FeatureConverterId);
                    if (converter != null)
                    {
                        outputMessages.AddRange(converter.Convert(feature, destFeature, srcConfig, ref destConfig));
                    }
                }
            }

            return destConfig;
        }

        /// <summary>
        /// True only when leaving a Micro820 for any other type; null configs yield false.
        /// </summary>
        private bool ShouldRemoveLcdDisplayFlag(ControllerConfiguration srcControllerConfiguration, ControllerConfiguration destControllerConfiguration)
        {
            if(srcControllerConfiguration == null || destControllerConfiguration == null)
            {
                return false;
            }

            string srcControllerType = ControllerType.GetControllerType(srcControllerConfiguration.TDBInfo.CustomFields.CatalogID);
            string destControllerType = ControllerType.GetControllerType(destControllerConfiguration.TDBInfo.CustomFields.CatalogID);

            // Moving away from 820 to forwards, should delete the Display Name flags
            if (srcControllerType.Equals(Micro820) && !destControllerType.Equals(Micro820))
            {
                return true;
            }
            
            return false;
        }

        #endregion
    }
}
