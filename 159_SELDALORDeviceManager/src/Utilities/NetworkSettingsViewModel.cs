/*
 * Builds and backs the network settings editor for one device node. CreateNetworkSettingsViewModel
 * loads the node's device data into a DummyMainPageHost. When that host's main device page
 * implements INetworkConfig, it asks the page for configuration controls and wraps each one in a
 * styled Expander exposed through NodeAddresses. ApplyCommand later hands the same controls back
 * to the page's ApplyNetworkValues and writes a changed DeviceName onto the node. A working
 * instance comes only from the factory, because only the factory sets the user token that Apply
 * renames.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using BRIROTO.GUI.MainPage.IMainPage;
using ElnoVan;
using System.Windows.Controls;
using System.Windows.Media;
using System.Collections.ObjectModel;


namespace SELDALOR.DeviceManager.Utilities
{
    public class NetworkSettingsViewModel : DependencyObject, INotifyPropertyChanged
    {
        public static readonly DependencyProperty DeviceNameProperty =
                    DependencyProperty.Register("DeviceName", typeof(string), typeof(NetworkSettingsViewModel));

        /// <summary>
        /// Returns false with an empty view model when no controls are available, either because
        /// the page does not implement INetworkConfig or because it returned an empty list.
        /// usedAddresses is passed unchanged to GetNetworkConfigControls.
        /// </summary>
        public static bool CreateNetworkSettingsViewModel(NodeTypeUserToken nodeUserToken, out NetworkSettingsViewModel viewModel, List<BRIROTO.DataModel.NodeAddress> usedAddresses)
        {
            List<BRIROTO.GUI.MainPage.IMainPage.INetworkConfigData> controls = new List<BRIROTO.GUI.MainPage.IMainPage.INetworkConfigData>();

            DummyMainPageHost mainWind = new DummyMainPageHost();
            mainWind.SetDeviceData(nodeUserToken.RADeviceNodeInfo);

            if (mainWind.MainPage.MainDevicePage is BRIROTO.GUI.MainPage.IMainPage.INetworkConfig)
            {
                controls = ((BRIROTO.GUI.MainPage.IMainPage.INetworkConfig)mainWind.MainPage.MainDevicePage).GetNetworkConfigControls(usedAddresses);
            }

            if (controls.Count == 0)
            {
                viewModel = new NetworkSettingsViewModel();
                return false;
            }

            viewModel = new NetworkSettingsViewModel(
                nodeUserToken.RADeviceNodeInfo.Name,
                mainWind,
                controls);

            // The token is set after construction because the constructor takes no token;
            // ApplyExecute reads it to rename the node.
            viewModel.m_userToken = nodeUserToken;

            return true;
        }
        
        private NodeTypeUserToken m_userToken;
        private DummyMainPageHost m_mainWind;
        /// <summary>
        /// Holds the same INetworkConfigData objects whose controls are placed in the Expanders, so
        /// ApplyNetworkValues receives the controls as the user edited them.
        /// </summary>
        private List<BRIROTO.GUI.MainPage.IMainPage.INetworkConfigData> m_controls;
        private ObservableCollection<Expander> m_nodeAddressControls;
        public string OriginalName { get; set; }

        public NetworkSettingsViewModel(string deviceName, DummyMainPageHost mainWind, IEnumerable<BRIROTO.GUI.MainPage.IMainPage.INetworkConfigData> addresses)
        {
            this.m_controls = new List<BRIROTO.GUI.MainPage.IMainPage.INetworkConfigData>(addresses);

            // OriginalName keeps the starting name so that ApplyExecute writes the name back only
            // when DeviceName differs from it.
            this.OriginalName = this.DeviceName = deviceName;
            this.m_mainWind = mainWind;

            // The first color fills each Expander's background and the second fills the grid
            // holding the control.
            Color borderBGColor = Color.FromArgb(0xFF, 0xC1, 0xCD, 0xDE);
            Color contentBGColor = Color.FromArgb(0xFF, 0xDB, 0xDB, 0xDB);
            List<Expander> expanderList = new List<Expander>();

            foreach (BRIROTO.GUI.MainPage.IMainPage.INetworkConfigData item in addresses)
            {
                Expander exp = new Expander();
                exp.Header = item.Title;

                Grid g = new Grid();
                g.Background = new SolidColorBrush(contentBGColor);
                // The grid has three rows: fixed 10-unit rows above and below, and the control in
                // the middle row (index 1), which takes the remaining height.
                RowDefinition r1 = new RowDefinition();
                r1.Height = new GridLength(10);

                g.RowDefinitions.Add(r1);
                g.RowDefinitions.Add(new RowDefinition());
                RowDefinition r2 = new RowDefinition();
                r2.Height = new GridLength(10);
                g.RowDefinitions.Add(r2);

                g.Children.Add(item.Control);
                Grid.SetRow(item.Control, 1);

                exp.Content = g;
                exp.Background = new SolidColorBrush(borderBGColor);

                expanderList.Add(exp);
            }

            this.m_nodeAddressControls = new ObservableCollection<Expander>(expanderList);
        }

        /// <summary>
        /// Used by the factory's failure path. It sets no host, token or controls and leaves
        /// NodeAddresses null.
        /// </summary>
        public NetworkSettingsViewModel()
        {
        }

        /// <summary>
        /// Backed by a dependency property, so bindings see changes without PropertyChanged;
        /// NodeAddresses raises PropertyChanged instead.
        /// </summary>
        public string DeviceName
        {
            get { return (string)this.GetValue(DeviceNameProperty); }
            set { this.SetValue(DeviceNameProperty, value); }
        }


        public System.Collections.ObjectModel.ObservableCollection<Expander> NodeAddresses
        {
            get { return this.m_nodeAddressControls; }
            set
            {
                this.m_nodeAddressControls = value;
                this.RaisePropertyChanged("NodeAddresses");
            }
        }

        public ICommand ApplyCommand
        {
            get
            {
                // A new RelayCommand is created on every get. It has no CanExecute predicate, so
                // it always reports itself enabled.
                return new RelayCommand(this.ApplyExecute);
            }
        }

        private void ApplyExecute()
        {
            try
            {
                if (this.m_mainWind.MainPage.MainDevicePage is BRIROTO.GUI.MainPage.IMainPage.INetworkConfig)
                {
                    ((BRIROTO.GUI.MainPage.IMainPage.INetworkConfig)this.m_mainWind.MainPage.MainDevicePage).ApplyNetworkValues(this.m_controls);
                }

                // Compared by string value; an unchanged name leaves the node untouched.
                if (this.DeviceName != this.OriginalName)
                {
                    this.m_userToken.RADeviceNodeInfo.Name = this.DeviceName;
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            // The handler is copied to a local first, so a subscriber removed between the check
            // and the call cannot cause a call through a null delegate.
            PropertyChangedEventHandler handler = this.PropertyChanged;

            if (handler.IsNotNull())
                handler(this, e);
        }

        protected void RaisePropertyChanged(string propertyName)
        {
            this.VerifyPropertyName(propertyName);
            this.OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
        }

        private void VerifyPropertyName(string propertyName)
        {
            TypeDescriptor.GetProperties(this)[propertyName].IsNull();
        }
    }
}
