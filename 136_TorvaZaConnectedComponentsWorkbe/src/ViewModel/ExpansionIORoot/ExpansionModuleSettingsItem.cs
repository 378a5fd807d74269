/*
 * Holds one display row of expansion module scan settings: slot number, catalog ID and three
 * string values for scan interval, initial value and interval value. The row only stores and
 * publishes values that its callers have already formatted; it does no lookup or conversion of its
 * own. Each setter raises a change notification only when the new value differs, so assigning the
 * same value again does not make bound views update.
 */
namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.ViewModel.ExpansionIORoot
{
    #region Using Directives


    #endregion

    #region ExpansionModuleSettingsItem

    public class ExpansionModuleSettingsItem : CCWViewModelBase
    {
        #region Private Fields

        /// <summary>
        /// Slot number as supplied by the caller; the class neither validates nor offsets it.
        /// </summary>
        private int slotNumber;
        private string catalogId;
        private string scanInterval;
        private string initialValue;
        private string intervalValue;

        #endregion

        #region Public Properties

        public int SlotNumber
        {
            get
            {
                return this.slotNumber;
            }
            set
            {
                if (this.slotNumber != value)
                {
                    this.slotNumber = value;
                    this.OnPropertyChanged("SlotNumber");
                }
            }
        }

        public string CatalogId
        {
            get
            {
                return this.catalogId;
            }
            set
            {
                // String comparison is by value, so setting an equal string, or null over null,
                // raises no notification.
                if (this.catalogId != value)
                {
                    this.catalogId = value;
                    this.OnPropertyChanged("CatalogId");
                }
            }
        }

        public string ScanInterval
        {
            get
            {
                return this.scanInterval;
            }
            set
            {
                // Holds the interval as text ready for display, unlike ExpansionItem, which keeps
                // the selected entry as a combo box item.
                if (this.scanInterval != value)
                {
                    this.scanInterval = value;
                    this.OnPropertyChanged("ScanInterval");
                }
            }
        }

        public string InitialValue
        {
            get
            {
                return this.initialValue;
            }
            set
            {
                if (this.initialValue != value)
                {
                    this.initialValue = value;
                    this.OnPropertyChanged("InitialValue");
                }
            }
        }

        public string IntervalValue
        {
            get
            {
                return this.intervalValue;
            }
            set
            {
                if (this.intervalValue != value)
                {
                    this.intervalValue = value;
                    this.OnPropertyChanged("IntervalValue");
                }
            }
        }

        #endregion
    }

    #endregion
}
