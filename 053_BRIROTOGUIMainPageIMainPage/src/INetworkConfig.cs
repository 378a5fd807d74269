/*
 * Network settings are handled in two steps. GetNetworkConfigControls builds titled WPF controls
 * from the addresses already in use, and ApplyNetworkValues takes those controls back to apply
 * their values. NetworkConfigData pairs a control with a title, and both are set once.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using BRIROTO.DataModel;

namespace BRIROTO.GUI.MainPage.IMainPage
{
    public interface INetworkConfig
    {
        List<INetworkConfigData> GetNetworkConfigControls(List<NodeAddress> usedAddresses);
        void ApplyNetworkValues(List<INetworkConfigData> controls);
    }

    public interface INetworkConfigData
    {
        UserControl Control { get; }
        string Title { get; }
    }

    public class NetworkConfigData : INetworkConfigData
    {
        public NetworkConfigData(UserControl control, string title)
        {
            Control = control;
            Title = title;
        }

        public UserControl Control { get; private set; }
        public string Title { get; private set; }
    }
}
