/*
 * Holds three address editors for address, subnet and gateway, which Initialize fills, plus a
 * caller token.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using BRIROTO.BasicObjects;

namespace BRIROTO.GUI.Utilities
{
	/// <summary>Interaction logic for EthernetIPEditControl.xaml</summary>
	public partial class EthernetIPEditControl : UserControl
	{
        public object UserToken { get; private set; }

        /// <summary>
        /// Read from the ipAddress child editor, so it reflects what that editor currently holds.
        /// </summary>
        public IPv4Address IPAddress { get { return this.ipAddress.IPAddress; } }

        public EthernetIPEditControl()
		{	
			this.InitializeComponent();
		}

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Gives each address to its own editor through DataContext and stores the token so the
        /// caller can read it back from UserToken.
        /// </summary>
        public void Initialize(IPv4Address address, IPv4Address subnet, IPv4Address gateway,
            Guid addressType, object userToken)
        {
            this.ipAddress.DataContext = address;
            this.subnet.DataContext = subnet;
            this.gateway.DataContext = gateway;
            this.UserToken = userToken;
        }
	}
}
