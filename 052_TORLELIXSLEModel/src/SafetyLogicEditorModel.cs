using System;
using System.Collections.Generic;
using TORLELIX.SLE.Interfaces;
using TORLELIX.Utility;

namespace TORLELIX.SLE.Model
{
    /// <summary>
    /// The safety logic of one device: the IO configuration, application configuration parts 1
    /// and 2 and the extra data, loaded from and saved to the device's CIP files.
    /// </summary>
    public class SafetyLogicEditorModel : ISafetyLogicEditorModel
    {
        /// <summary>
        /// Embedded terminals 0-23.
        /// </summary>
        public const int EmbeddedTerminalCount = 24;

        private bool isSLEDirty_;

        public SafetyLogicEditorModel()
        {
            IOConfig = new IOConfiguration(EmbeddedTerminalCount);
            AppConfigPart1 = new ApplicationConfigPart1(ConstDefines.SMFTargetsCount, ConstDefines.LLATargetsCount);
            // One output configuration per SOF instance.
            AppConfigPart2 = new ApplicationConfigPart2(ConstDefines.LLBTargetsCount, ConstDefines.SOFTargetsCount, ConstDefines.SOFTargetsCount);
            ExtraData = new SafetyConfigExtraData(ConstDefines.SMFTargetsCount, ConstDefines.LLATargetsCount,
                                                  ConstDefines.LLBTargetsCount, ConstDefines.SOFTargetsCount);
            // The list order is the order in which files are loaded, saved and cleared.
            // SafetyLogicEditorModelV7 appends its alias file after these four.
            SafetyConfigFiles = new List<ISafetyLogicEditorFileConfig> { IOConfig, AppConfigPart1, AppConfigPart2, ExtraData };
        }

        public IIOConfiguration IOConfig { get; private set; }

        public IApplicationConfigPart1 AppConfigPart1 { get; private set; }

        public IApplicationConfigPart2 AppConfigPart2 { get; private set; }

        public ISafetyConfigExtraData ExtraData { get; private set; }

        public List<ISafetyLogicEditorFileConfig> SafetyConfigFiles { get; private set; }

        public event EventHandler<EventArgs> SafetyConfigDataChanged;

        public event EventHandler<BoolEventArgs> SLEDirtyChanged;

        public bool IsSLEDirty
        {
            get { return isSLEDirty_; }
            set
            {
                // The event fires only on a real change, so setting the same value again raises
                // nothing.
                if (isSLEDirty_ != value)
                {
                    isSLEDirty_ = value;
                    // The handler is copied to a local so an unsubscribe between the null check
                    // and the call cannot leave a null delegate to invoke.
                    EventHandler<BoolEventArgs> handler = SLEDirtyChanged;
                    if (handler != null)
                    {
                        handler(this, new BoolEventArgs(value));
                    }
                }
            }
        }

        public void LoadSafetyConfigFiles()
        {
            foreach (ISafetyLogicEditorFileConfig file in SafetyConfigFiles)
            {
                // If one file throws, the later files are not loaded and the dirty flag and change
                // event below are skipped.
                file.LoadFromCipFile();
            }
            // The flag is cleared before the change event, so handlers of that event already see a
            // clean model.
            IsSLEDirty = false;
            OnSafetyConfigDataChanged();
        }

        public void SaveSafetyConfigFiles()
        {
            foreach (ISafetyLogicEditorFileConfig file in SafetyConfigFiles)
            {
                file.SaveToCipFile();
            }
            // Saving raises no SafetyConfigDataChanged because the data in memory is unchanged.
            IsSLEDirty = false;
        }

        public void ClearSafetyConfigFiles()
        {
            foreach (ISafetyLogicEditorFileConfig file in SafetyConfigFiles)
            {
                file.ClearConfigData();
            }
            // Clearing leaves the dirty flag as it was.
            OnSafetyConfigDataChanged();
        }

        public void CleanUp()
        {
            // After this call, earlier subscribers receive no more events and are no longer
            // referenced by the model.
            SafetyConfigDataChanged = null;
            SLEDirtyChanged = null;
        }

        private void OnSafetyConfigDataChanged()
        {
            EventHandler<EventArgs> handler = SafetyConfigDataChanged;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }

    /// <summary>
    /// The model of firmware revisions with block aliases.
    /// </summary>
    public class SafetyLogicEditorModelV7 : SafetyLogicEditorModel, ISafetyLogicEditorModelV7
    {
        public SafetyLogicEditorModelV7()
        {
            FBAliasConfig = new FunctionBlockAliasConfig(ConstDefines.SMFTargetsCount, ConstDefines.SOFTargetsCount);
            // It is appended after the base files, so it is always loaded, saved and cleared last.
            SafetyConfigFiles.Add(FBAliasConfig);
        }

        public IFunctionBlockAliasConfig FBAliasConfig { get; private set; }
    }
}
