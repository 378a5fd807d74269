/*
 * Builds the expansion I/O root view: it creates SuperTDB.Instance.NumNEO ExpansionItem children
 * and offers a list of six custom scan interval choices plus a sync-initial flag. Changes go back
 * into the ExpansionIOConfig object that DeviceInfo returns. Changing either option writes the
 * value into that config, refreshes the children's scan data, marks the configuration as edited
 * and raises SkipCounterDataChanged. The expansionIOConfig field is read once, at construction.
 * The setters, the getter and the dirty notice look the config up again on every call. Each child
 * gets a reference to this view model, and CleanUp passes down to every child.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using SELDALOR.Micro800.Globalization;
using SELDALOR.UIHelper;
using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;

namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.ViewModel.ExpansionIORoot
{
   public class ExpansionIORootViewModel : CCWViewModelBase
   {
      private readonly ScanPriorityParser priorityParser;
      private readonly ExpansionIOConfig expansionIOConfig;

      public ObservableCollection<ExpansionItem> Expansions { get; private set; }

      /// <summary>
      /// Only sets Expansions. The parser, the cached config and the interval list stay null, so
      /// IsPopupWindowEnabled returns false for this instance.
      /// </summary>
      public ExpansionIORootViewModel(ObservableCollection<ExpansionItem> expansions)
      {
         Expansions = expansions;
      }

      public ExpansionIORootViewModel()
      {
         // The result is null when DeviceInfo holds no ExpansionIOConfig under this GUID, and each
         // later use checks for that.
         expansionIOConfig = DeviceInfo.Instance.FindObject<CIPObject>(SuperTDBConstants.GUID_ExpansionIOConfig) as ExpansionIOConfig;
         priorityParser = new ScanPriorityParser();
         // This runs before Expansions exists. If the config's flag is true, the value goes
         // through the IsSyncScanInitial setter, whose recalculation is skipped by the null check
         // in CalculateExpansionScanInit.
         InitScanInitialSyncStatus();
         InitCustomScanInterval();

         Expansions = new ObservableCollection<ExpansionItem>();
         // Each item gets its zero-based slot index and this view model as its parent.
         for (int i = 0; i < SuperTDB.Instance.NumNEO; ++i)
         {
            Expansions.Add(new ExpansionItem(i, this));
         }

         // Validation runs only after every item exists, so each child can be notified.
         UpdateExpansionsOptionalStatusValidity();
      }

      private void InitCustomScanInterval()
      {
         // There is one entry per ScanPriority from Priority1 to Priority6, and each entry's Value
         // holds the enum that SelectedCustomScanInterval casts back.
         CustomScanIntervalCollection = new ObservableCollection<CustomComboBoxViewModel>
                                           {
                                              new CustomComboBoxViewModel(GetCustomScanIntervalDispaly(ScanPriority.Priority1), ScanPriority.Priority1),
                                              new CustomComboBoxViewModel(GetCustomScanIntervalDispaly(ScanPriority.Priority2), ScanPriority.Priority2),
                                              new CustomComboBoxViewModel(GetCustomScanIntervalDispaly(ScanPriority.Priority3), ScanPriority.Priority3),
                                              new CustomComboBoxViewModel(GetCustomScanIntervalDispaly(ScanPriority.Priority4), ScanPriority.Priority4),
                                              new CustomComboBoxViewModel(GetCustomScanIntervalDispaly(ScanPriority.Priority5), ScanPriority.Priority5),
                                              new CustomComboBoxViewModel(GetCustomScanIntervalDispaly(ScanPriority.Priority6), ScanPriority.Priority6)
                                           };
         NotifyPropertyChanged("SelectedCustomScanInterval");
         NotifyPropertyChanged("IsScanPrioritySupported");
         NotifyPropertyChanged("IsPopupWindowEnabled");
      }

      private string GetCustomScanIntervalDispaly(ScanPriority priority)
      {
         // The shown interval is the parsed value plus one. For example, a parsed 4 gives a
         // caption formatted with 5.
         int interval = priorityParser.ParseScanInterval(priority) + 1;
         return string.Format(PresentationAndUIRes.ExpansionIOMutipleScanIntervalCaption, interval);
      }

      public void UpdateExpansionsOptionalStatusValidity()
      {
         // first validate the optional statuses of the expansion modules
         if (expansionIOConfig != null) expansionIOConfig.ValidateExpansionModulesOptionalStatus();
         // then update the UI side.
         foreach (ExpansionItem expansion in Expansions)
         {
            expansion.NotifyOptionalStatusValidChanged();
         }
      }

      public void UpdateExpansionsScanInterval()
      {
         foreach (ExpansionItem expansion in Expansions)
         {
            expansion.NotifyScanIntervalChanged();
         }
      }

      /// <summary>
      /// The base class is cleaned up first, then each child item.
      /// </summary>
      public override void CleanUp()
      {
         base.CleanUp();

         foreach (ExpansionItem expansion in Expansions)
         {
            expansion.CleanUp();
         }
      }


      /// <summary>
      /// With no config, IsSyncScanInitial keeps its current value. Otherwise the value is assigned
      /// through the setter, which runs its side effects only when the value changes.
      /// </summary>
      public void InitScanInitialSyncStatus()
      {
         if (expansionIOConfig == null)
         {
            return;
         }
         IsSyncScanInitial = expansionIOConfig.IsSyncInitial;
         OnPropertyChanged("IsSyncScanInitial");
      }

      /// <summary>
      /// Scan init is calculated before scan interval. The popup flag is announced afterwards.
      /// </summary>
      public void CalculateExpansionScanParam()
      {
         CalculateExpansionScanInit();
         CalculateExpansionScanInterval();
         NotifyPropertyChanged("IsPopupWindowEnabled");
      }

      public void CalculateExpansionScanInit()
      {
         if (Expansions != null)
         {
            foreach (ExpansionItem expansion in Expansions)
            {
               expansion.CalculateScanInit();
            }
         }
         // The event is raised even when Expansions is null and nothing was recalculated.
         OnSkipCounterDataChanged();
      }

      public void CalculateExpansionScanInterval()
      {
         if (Expansions != null)
         {
            foreach (ExpansionItem expansion in Expansions)
            {
               expansion.CalculateScanInterval();
            }
         }
      }

      public bool IsScanPrioritySupported
      {
         get { return SuperTDB.Instance.IsSkipCounterSupported; }
      }

      public ObservableCollection<CustomComboBoxViewModel> CustomScanIntervalCollection { get; private set; }

      /// <summary>
      /// The getter reads the priority from the config on every read. It returns null when there is
      /// no config or no matching entry.
      /// </summary>
      public CustomComboBoxViewModel SelectedCustomScanInterval
      {
         get
         {
            return GetCustomScanInterval();
         }
         // The priority is stored in the config before the items are notified and scan init is
         // recalculated, so those steps see the new value.
         set
         {
            SetCustomScanPriority((ScanPriority)value.Value);
            OnPropertyChanged("SelectedCustomScanInterval");
            UpdateExpansionsScanInterval();
            CalculateExpansionScanInit();
            NotifyConfigurationDirty();
            OnSkipCounterDataChanged();
         }
      }

      private bool isSyncScanInitial;

      public bool IsSyncScanInitial
      {
         get { return isSyncScanInitial; }
         set
         {
            // Assigning the same value does nothing, so the configuration is not marked edited
            // again.
            if (isSyncScanInitial != value)
            {
               isSyncScanInitial = value;
               SetSyncScanInitial(value);
               OnPropertyChanged("IsSyncScanInitial");
               CalculateExpansionScanInit();
               NotifyConfigurationDirty();
               OnSkipCounterDataChanged();
            }
         }
      }

      public bool IsPopupWindowEnabled
      {
         get { return expansionIOConfig != null && expansionIOConfig.ExpansionIOConfigs.Any(); }
      }

      /// <summary>
      /// When the skip counter is not supported, the backing field changes but the config keeps its
      /// old value.
      /// </summary>
      private void SetSyncScanInitial(bool isSync)
      {
         if (!IsFwSupportScanConfig)
         {
            return;
         }
         // This local hides the cached field and looks the config up again.
         var expansionIOConfig = DeviceInfo.Instance.FindObject<CIPObject>(SuperTDBConstants.GUID_ExpansionIOConfig) as ExpansionIOConfig;
         if (expansionIOConfig == null)
         {
            return;
         }
         expansionIOConfig.IsSyncInitial = isSync;
      }

      /// <summary>
      /// Like SetSyncScanInitial, this writes nothing unless the skip counter is supported and the
      /// config exists.
      /// </summary>
      private void SetCustomScanPriority(ScanPriority priority)
      {
         if (!IsFwSupportScanConfig)
         {
            return;
         }
         var expansionIOConfig = DeviceInfo.Instance.FindObject<CIPObject>(SuperTDBConstants.GUID_ExpansionIOConfig) as ExpansionIOConfig;
         if (expansionIOConfig == null)
         {
            return;
         }
         expansionIOConfig.CustomScanPriority = priority;
      }

      private CustomComboBoxViewModel GetCustomScanInterval()
      {
         var config = DeviceInfo.Instance.FindObject<CIPObject>(SuperTDBConstants.GUID_ExpansionIOConfig) as ExpansionIOConfig;
         if (config != null)
         {
            // Entries are matched by casting their Value back to ScanPriority.
            return CustomScanIntervalCollection.FirstOrDefault(i => (ScanPriority)i.Value == config.CustomScanPriority);
         }
         return null;
      }

      private void NotifyConfigurationDirty()
      {
         var expansionIOConfig = DeviceInfo.Instance.FindObject<CIPObject>(SuperTDBConstants.GUID_ExpansionIOConfig) as ExpansionIOConfig;
         if (expansionIOConfig != null)
         {
            // The config object itself is reported as edited to DeviceInfo.
            DeviceInfo.Instance.EditedConfiguationChanged(expansionIOConfig);
         }
      }

      /// <summary>
      /// This reads the same SuperTDB flag as IsScanPrioritySupported. Both setter helpers use it
      /// as a gate.
      /// </summary>
      public bool IsFwSupportScanConfig
      {
         get
         {
            return SuperTDB.Instance.IsSkipCounterSupported;
         }
      }

      public event EventHandler SkipCounterDataChanged;

      /// <summary>
      /// With no subscribers, the null check means nothing is raised.
      /// </summary>
      private void OnSkipCounterDataChanged()
      {
         if (SkipCounterDataChanged != null)
         {
            SkipCounterDataChanged(this, EventArgs.Empty);
         }
      }
   }
}
