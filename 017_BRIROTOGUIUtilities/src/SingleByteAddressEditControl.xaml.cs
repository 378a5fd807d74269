/*
 * Hosts one ByteAddressTextBox. Initialize sets its bounds and starting text and keeps a caller
 * token, and Value reads the text back as a number, 0 when empty or unparsable.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using BRIROTO.BasicObjects;
using ElnoVan;

namespace BRIROTO.GUI.Utilities
{
	public partial class SingleByteAddressEditControl : UserControl
	{
		public object UserToken { get; private set; }
		public int Value
		{
			get
			{
				int value;
				int.TryParse(byteAddressBox.Text, out value);
				return value;
			}
		}


		public SingleByteAddressEditControl()
		{
			this.InitializeComponent();
		}

		public void Initialize(byte defaultAddress, byte min, byte max, Guid addressType, object userToken)
		{
			// Bounds are set before the text because setting Text triggers clamping against the
			// current Minimum and Maximum.
			byteAddressBox.Minimum = min;
			byteAddressBox.Maximum = max;
			byteAddressBox.Text = defaultAddress.ToString();

			UserToken = userToken;
		}
	}
}
