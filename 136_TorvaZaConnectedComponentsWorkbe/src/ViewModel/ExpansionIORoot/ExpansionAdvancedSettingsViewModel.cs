/*
 * Builds a nine-row table of expansion I/O slot settings for display. The constructor fills every
 * row with NotAvailbleValue, then Update reads the expansion I/O config object from DeviceInfo and
 * rewrites the CustomScan caption and each row. If that object is not found, Update changes
 * nothing and the rows keep their earlier values. Each row goes through SetSettingItem, which
 * picks placeholder text, the N/A resource text or real scan values, depending on whether the slot
 * has a config, whether that config has an ExpansionIOConfigElement, and whether its product type
 * supports the skip counter.
 */
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
using System.Collections.ObjectModel;
using System.Linq;
using SELDALOR.Micro800.Globalization;

namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.ViewModel.ExpansionIORoot
{
    public class ExpansionAdvancedSettingsViewModel : ExpansionSkipCounterViewModelBase
    {        
        private string customScan;
        public ExpansionAdvancedSettingsViewModel()
        {            
            InitDefaultModuleSettings();
            Update();
        }

        public string CustomScan
        {
            get
            {
                return customScan;
            }
            set
            {
                // Raises the change notification only when the text actually differs, so setting
                // the same caption again sends no extra notification.
                if (customScan != value)
                {
                    customScan = value;
                    OnPropertyChanged("CustomScan");
                }
            }
        }

        public ObservableCollection<ExpansionModuleSettingsItem> ModuleSettings
        {
            get;
            private set;
        }

        private void InitDefaultModuleSettings()
        {
            ModuleSettings = new ObservableCollection<ExpansionModuleSettingsItem>();
            // Creates exactly nine rows for slots 1 to 9, and Update indexes ModuleSettings[0..8]
            // by position. Changing this count without changing the loop in Update would break
            // that indexing.
            for (int i = 0; i < 9; ++i)
            {
                ExpansionModuleSettingsItem item = new ExpansionModuleSettingsItem
                {
                    SlotNumber = i + 1,
                    CatalogId = NotAvailbleValue,
                    ScanInterval = NotAvailbleValue,
                    InitialValue = NotAvailbleValue,
                    IntervalValue = NotAvailbleValue,
                };
                ModuleSettings.Add(item);
            }
        }

        public void Update()
        {
            ExpansionIOConfig expConfig = (ExpansionIOConfig)DeviceInfo.Instance.FindObject<CIPObject>(SuperTDBConstants.GUID_ExpansionIOConfig);
            if (expConfig != null)
            {
                ScanPriorityParser instance = new ScanPriorityParser();
                // The displayed count is the parsed value plus one. For example, if
                // ParseScanInterval returns 2, the caption is formatted with 3.
                int count = instance.ParseScanInterval(expConfig.CustomScanPriority) + 1;

                CustomScan = string.Format(PresentationAndUIRes.ExpansionIOMutipleScanIntervalCaption, count);
                for (int i = 0; i < 9; i++)
                {
                    // Row i is matched to the config whose slot ID is i + 1. FirstOrDefault yields
                    // null for an empty slot, which sends that row down the placeholder path.
                    SetSettingItem(ModuleSettings[i], expConfig.ExpansionIOConfigs.FirstOrDefault(e => e.GetSlotID() == i + 1));
                }
            }
        }

        private void SetSettingItem(ExpansionModuleSettingsItem item, IOObject config)
        {
            // A missing slot config resets the row to NotAvailbleValue. This differs from the N/A
            // resource text used below when a config exists but has no expansion element.
            if (item == null || config == null)
            {
                SetSettingItemNotApplicable(item, NotAvailbleValue);
                return;
            }

            ScanPriorityParser instance = new ScanPriorityParser();
            ExpansionIOConfigElement elem = config.GetConfigElement() as ExpansionIOConfigElement;
            if (elem != null)
            {
                item.CatalogId = GetModuleCatalogId(elem);

                // Only modules that support the skip counter show their raw ScanInit and
                // ScanInterval numbers plus a description built from UnParse. All other modules
                // get the N/A text in all three scan columns.
                if (IsModuleSupportSkipCounter(elem.ProductType))
                {
                    item.InitialValue = elem.ScanInit.ToString();
                    item.IntervalValue = elem.ScanInterval.ToString();
                    item.ScanInterval = GetScanDescription(instance.UnParse(elem.ScanInterval));
                }
                else
                {
                    item.InitialValue = PresentationAndUIRes.ExpansionIOScanConfigNAValue;
                    item.IntervalValue = PresentationAndUIRes.ExpansionIOScanConfigNAValue;
                    item.ScanInterval = PresentationAndUIRes.ExpansionIOScanConfigNAValue;
                }
            }
            else
            {
                SetSettingItemNotApplicable(item, PresentationAndUIRes.ExpansionIOScanConfigNAValue);
            }
        }

        private void SetSettingItemNotApplicable(ExpansionModuleSettingsItem item, string content)
        {
            // SetSettingItem forwards a possibly null item here, so this guard keeps the method
            // from dereferencing it.
            if (item == null)
            {
                return;
            }
            item.CatalogId = content;
            item.InitialValue = content;
            item.IntervalValue = content;
            item.ScanInterval = content;
        }

        private string GetScanDescription(ScanPriority priority)
        {
            ScanPriorityParser instance = new ScanPriorityParser();
            // ScanPriority.None gets its own caption. Any other priority is formatted with the
            // parsed value plus one, the same offset used for the CustomScan caption.
            if (priority == ScanPriority.None)
            {
                return PresentationAndUIRes.ExpansionIONoScanIntervalCaption;
            }
            return string.Format(PresentationAndUIRes.ExpansionIOMutipleScanIntervalColumnCaption, instance.ParseScanInterval(priority) + 1);
        }
    }
}
