namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface
{
    using System.Collections.ObjectModel;
    using System.Linq;
    using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;
    using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;

    /// <summary>
    /// This class is root view model that creates ViewModel of the Universal Port
    /// In this class the Plugin Collection is declared.
    /// </summary>
    public class UPRootViewModel : CCWViewModelBase
    {
        #region Public Properties

        /// <summary>
        /// Gets  the collection of plugins
        /// </summary>
        public ObservableCollection<PluginItem> Plugins { get; private set; }

        #endregion Public Properties

        /// <summary>
        /// Initializes a new instance of the <see cref="UPRootViewModel" /> class.
        /// </summary>
        public UPRootViewModel()
        {
            this.Plugins = new ObservableCollection<PluginItem>();
            UniversalPortConfig upConfig = DeviceInfo.Instance.FindObject<CIPObject>(SuperTDBConstants.GUID_UPConfig) as UniversalPortConfig;
            // This assumes the universal port config is always present; a null result throws here
            // before any row is built.
            int universalPortCount = upConfig.Modules.Count();

            // Builds one row per entry in Modules, including empty slots, with each row reading
            // its own slot by zero based index.
            for (int i = 0; i < universalPortCount; i++)
            {
                this.Plugins.Add(new PluginItem(i));
            }
        }
    }
}
