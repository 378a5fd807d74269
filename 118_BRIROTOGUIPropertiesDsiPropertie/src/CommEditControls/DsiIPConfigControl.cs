/*
 * Presents the four octet text boxes inherited from the base IP configuration control as one
 * IPv4Address. Reading parses each box into a byte and builds a new address. Writing puts each
 * address byte back as text, with null writing 0 to all four boxes.
 */
using System.Windows.Forms;
using BRIROTO.BasicObjects;

namespace BRIROTO.GUI.Properties.DsiProperties.CommEditControls
{
    public partial class DsiIPConfigControl : DpiProperties.CommEditControls.IPConfigurationControl
    {
        /// <summary>
        /// IP Address of DSI, when null is set, the values are set to 0
        /// </summary>
        public IPv4Address DsiIPAddress
        {
            get
            {
                byte IP1, IP2, IP3, IP4;

                // A failed parse leaves the octet at 0. For example, empty text or "300" reads as
                // 0 instead of throwing.
                byte.TryParse(this.IPText1.Text, out IP1);
                byte.TryParse(this.IPText2.Text, out IP2);
                byte.TryParse(this.IPText3.Text, out IP3);
                byte.TryParse(this.IPText4.Text, out IP4);

                return (new IPv4Address(IP1, IP2, IP3, IP4));
            }
            set
            {
                // ReferenceEquals tests for null without calling any == overload that IPv4Address
                // may define.
                if (!object.ReferenceEquals(value, null))
                {
                    this.IPText1.Text = value.IPAddressByte0.ToString();
                    this.IPText2.Text = value.IPAddressByte1.ToString();
                    this.IPText3.Text = value.IPAddressByte2.ToString();
                    this.IPText4.Text = value.IPAddressByte3.ToString();
                }
                else
                {
                    int Zero = 0;
                    this.IPText1.Text = Zero.ToString();
                    this.IPText2.Text = Zero.ToString();
                    this.IPText3.Text = Zero.ToString();
                    this.IPText4.Text = Zero.ToString();
                }
            }
        }

        #region Constructor / Initializer

        public DsiIPConfigControl()
            : base()
        {
            InitializeComponent();
        }

        #endregion
    }
}
