/*
 * Wizard page for the drive's port 13 network settings, where the designer-bound parameter
 * controls edit the configured values and a bordered panel shows actual values read straight from
 * the device. OnLoad builds a hover tooltip for each label from the bound parameter number and its
 * cached name, then calls updateActual once. updateActual enables the panel only when the device
 * is online, fills the actual address, subnet and gateway boxes, and sets whether the reset button
 * can be used. The reset button applies page changes, sends a generic command to the port, waits,
 * then calls updateActual again and refreshes every wizard page.
 */
using System;
using System.Windows.Forms;
using RADrvWizardControls;
using RADrvAPI;

namespace PF755_StartupWizard
{
    public partial class PF755_EthernetPort : WizardPage
    {
        protected TreeWizardForm myparent;
        /// <summary>
        /// Port used for all direct reads and the reset command in this file; it matches the port
        /// 13 written into every designer ParameterID, so changing one means changing the other.
        /// </summary>
        private int myPort = 13;
        /// <summary>
        /// Constructor
        /// </summary>
        public PF755_EthernetPort()
        {
            InitializeComponent();
        }
        public PF755_EthernetPort(TreeWizardForm mywizard)
        {
            InitializeComponent();
            // myparent is assigned only outside design mode and otherwise stays null.
            if (!DesignMode)
            {
                this.myparent = mywizard;
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Skips all tooltip setup and device reads when hosted in the designer.
            if (this.DesignMode) { return; }

            ParameterID temp_paramID;

            // For this page, I store the mouse over hints in code rather than in parameter control properties.
            temp_paramID = AddressConfigSourceCB.ParameterID;
            // Produces text such as "[P37 - name]", using the parameter's name from the wizard's
            // cache.
            this.Wizard.WizardToolTip.SetToolTip(AddressConfigSrcLabel, "[P" + temp_paramID.Number + " - " + this.Wizard.GetCachedParameter(temp_paramID).pi.strName + "]");

            temp_paramID = parameterIPControl1.FirstParameterID;
            // Each IP control covers four consecutive parameters starting at FirstParameterID, so
            // a first parameter of 38 gives "[P38-41 - name - 4]"; TrimEnd drops trailing spaces
            // from the name before " - 4" is added.
            int tempnumber = temp_paramID.Number + 3;
            this.Wizard.WizardToolTip.SetToolTip(ipAddressLabel, "[P" + temp_paramID.Number + "-" + tempnumber + " - " + this.Wizard.GetCachedParameter(temp_paramID).pi.strName.TrimEnd(' ') + " - 4]");
            
            temp_paramID = parameterIPControl2.FirstParameterID;
            tempnumber = temp_paramID.Number + 3;
            this.Wizard.WizardToolTip.SetToolTip(IPSubnetLabel, "[P" + temp_paramID.Number + "-" + tempnumber + " - " + this.Wizard.GetCachedParameter(temp_paramID).pi.strName.TrimEnd(' ') + " - 4]");

            temp_paramID = parameterIPControl3.FirstParameterID;
            tempnumber = temp_paramID.Number + 3;
            this.Wizard.WizardToolTip.SetToolTip(IPGatewayLabel, "[P" + temp_paramID.Number + "-" + tempnumber + " - " + this.Wizard.GetCachedParameter(temp_paramID).pi.strName.TrimEnd(' ') + " - 4]");

            temp_paramID = bootPCB.ParameterID;
            this.Wizard.WizardToolTip.SetToolTip(bootPLabel, "[P" + temp_paramID.Number + " - " + this.Wizard.GetCachedParameter(temp_paramID).pi.strName + "]");

            temp_paramID = rateCB.ParameterID;
            this.Wizard.WizardToolTip.SetToolTip(rateLabel, "[P" + temp_paramID.Number + " - " + this.Wizard.GetCachedParameter(temp_paramID).pi.strName + "]");
            
            temp_paramID = webEnableCB.ParameterID;
            this.Wizard.WizardToolTip.SetToolTip(webEnableLabel, "[P" + temp_paramID.Number + " - " + this.Wizard.GetCachedParameter(temp_paramID).pi.strName + "]");

            temp_paramID = webFeaturesCkB.ParameterID;
            this.Wizard.WizardToolTip.SetToolTip(webFeaturesLabel, "[P" + temp_paramID.Number + " - " + this.Wizard.GetCachedParameter(temp_paramID).pi.strName + "]");

            temp_paramID = commFaultActionCB.ParameterID;
            this.Wizard.WizardToolTip.SetToolTip(commFaultActionLabel, "[P" + temp_paramID.Number + " - " + this.Wizard.GetCachedParameter(temp_paramID).pi.strName + "]");
            
            temp_paramID = idleFauleActionCB.ParameterID;
            this.Wizard.WizardToolTip.SetToolTip(idleFaultActionLabel, "[P" + temp_paramID.Number +  " - " + this.Wizard.GetCachedParameter(temp_paramID).pi.strName + "]");

            // Runs only once here; after that it is called again only after a reset.
            updateActual();
        }

        /// <summary>
        /// Updates online indicators
        /// </summary>
        private void updateActual()
        {
            bool deviceOnline = false;
            int tempValue, temp0, temp1, temp2, temp3;
            string tempString;
            ParameterID tempParamID;
            ParameterType tempParamType;
            int connectedPort;

            // Update online values
            DeviceAccessObj.IsDeviceOnline(out deviceOnline);
            if (deviceOnline)
            {
                OnlinePanel.Enabled = true;

                // Actual values are read as UINT, although the designer binds the same port's
                // parameters as INT.
                tempParamType = ParameterType.UINT;

                // Parameters 49 to 52 hold the address, 53 to 56 the subnet and 57 to 60 the
                // gateway, with one octet per parameter.
                DeviceAccessObj.GetParameterValue(new ParameterID(myPort, 49, tempParamType), out temp0);
                DeviceAccessObj.GetParameterValue(new ParameterID(myPort, 50, tempParamType), out temp1);
                DeviceAccessObj.GetParameterValue(new ParameterID(myPort, 51, tempParamType), out temp2);
                DeviceAccessObj.GetParameterValue(new ParameterID(myPort, 52, tempParamType), out temp3);
                // The custom formats give each octet a fixed-width column: 192 becomes "  192  .
                // " (10 chars), while 5 becomes "  5  .  " and is padded to "    5  .  ". The last
                // octet uses "##0  " padded to 5, so 7 gives "  7  ".
                tempString = temp0.ToString("  ##0  '.'  ").PadLeft(10, ' ') +
                             temp1.ToString("##0  '.'  ").PadLeft(8, ' ') +
                             temp2.ToString("##0  '.'  ").PadLeft(8, ' ') +
                             temp3.ToString("##0  ").PadLeft(5, ' ');
                IPAddressActualTB.Text = tempString;

                DeviceAccessObj.GetParameterValue(new ParameterID(myPort, 53, tempParamType), out temp0);
                DeviceAccessObj.GetParameterValue(new ParameterID(myPort, 54, tempParamType), out temp1);
                DeviceAccessObj.GetParameterValue(new ParameterID(myPort, 55, tempParamType), out temp2);
                DeviceAccessObj.GetParameterValue(new ParameterID(myPort, 56, tempParamType), out temp3);
                tempString = temp0.ToString("  ##0  '.'  ").PadLeft(10, ' ') +
                             temp1.ToString("##0  '.'  ").PadLeft(8, ' ') +
                             temp2.ToString("##0  '.'  ").PadLeft(8, ' ') +
                             temp3.ToString("##0  ").PadLeft(5, ' ');
                IPSubnetActualTB.Text = tempString;

                DeviceAccessObj.GetParameterValue(new ParameterID(myPort, 57, tempParamType), out temp0);
                DeviceAccessObj.GetParameterValue(new ParameterID(myPort, 58, tempParamType), out temp1);
                DeviceAccessObj.GetParameterValue(new ParameterID(myPort, 59, tempParamType), out temp2);
                DeviceAccessObj.GetParameterValue(new ParameterID(myPort, 60, tempParamType), out temp3);
                tempString = temp0.ToString("  ##0  '.'  ").PadLeft(10, ' ') +
                             temp1.ToString("##0  '.'  ").PadLeft(8, ' ') +
                             temp2.ToString("##0  '.'  ").PadLeft(8, ' ') +
                             temp3.ToString("##0  ").PadLeft(5, ' ');
                IPGatewayActualTB.Text = tempString;

                tempParamID = rateActualTB.ParameterID;
                // The rate tooltip is set only on this online path, so it is missing if the page
                // loads while the device is offline.
                this.Wizard.WizardToolTip.SetToolTip(rateActualLabel, "[P" + tempParamID.Number + " - " + this.Wizard.GetCachedParameter(tempParamID).pi.strName + "]");

                resetModuleButton.Enabled = true;
            }
            else
            {
                // The reset button sits inside OnlinePanel, so disabling the panel also disables
                // the button.
                OnlinePanel.Enabled = false;
            }

            //Disable the reset button for the port we are connected to.
            DeviceAccessObj.GetConnectedPortValue(out connectedPort);
            // Runs after the online branch so that it overrides the enable above when the
            // connection goes through this same port.
            if (connectedPort == myPort)
            {
                resetModuleButton.Enabled = false;
            }
        }

        /// <summary>
        /// Sends the 'reset' generic command to the module
        /// </summary>
        /// <param name="sender">Owner</param>
        /// <param name="e">Event</param>
        private void resetModuleButton_Click(object sender, EventArgs e)
        {
            Cursor.Current = Cursors.WaitCursor;
            ApplyChanges();

            // Data and length are passed by ref, so SendGeneric may change them; the numeric
            // arguments are passed as they stand.
            byte[] data = new byte[1];
            data[0] = 3;
            int length = 1;

            // A nonzero return is treated as failure and shows a message, but the wait and refresh
            // below still run.
            if (0 != DeviceAccessObj.SendGeneric(myPort, true, 1, 19, 0, 3, ref data, ref length))
            {
                MessageBox.Show(My.Resources.PF755_ResetParameters_Page2.CannotReset);
            }
            // Blocks the UI thread for five seconds before the values are read again.
            System.Threading.Thread.Sleep(5000);
            updateActual();
            // Refreshes the other wizard pages as well, not only the actual values on this page.
            Wizard.RefreshPages();
            Cursor.Current = Cursors.Default;
        }
    }
}
