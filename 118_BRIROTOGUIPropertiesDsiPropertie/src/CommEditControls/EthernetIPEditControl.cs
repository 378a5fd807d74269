/*
 * Edits a router's IP settings (address mode, node address, subnet mask and gateway) for the
 * module assigned to CurrentModule, and writes them back on Apply or through pending changes. Two
 * EditingInfo bit sets drive it. m_selfChange marks fields the code itself is updating, so the
 * text and check handlers ignore those changes. m_userEditing marks fields the user changed, which
 * enables Apply and lists pending changes. Router change events queue reloads on m_mainInvoker;
 * each reload sets its m_selfChange bit, refreshes the control, revalidates and clears the bit,
 * while each Apply method writes one field, clears its m_userEditing bit and subscribes to that
 * field's router event again.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows.Forms;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.GUI.Utilities;
using BRIROTO.StdDrive.DSI.Router;
using ElnoVan;

namespace BRIROTO.GUI.Properties.DsiProperties.CommEditControls
{
    public partial class EthernetIPEditControl : UserControl, IDsiCommConfig, IPendingChanges
    {
        #region Private Fields
        /// <summary>
        /// Router taken from the current module; outside LoadRouterInfo and the CurrentModule
        /// setter it is used without a null check.
        /// </summary>
        IDsiRouter m_router = null;
        protected Module m_CurrentModule = null;
        /// <summary>
        /// Set once in the constructor; router callbacks and Apply queue their work on this invoker
        /// instead of touching controls directly.
        /// </summary>
        ThreadInvoker m_mainInvoker;
        /// <summary>
        /// Fields changed by the user and not yet applied; any nonzero value enables Apply unless
        /// the control is read-only.
        /// </summary>
        EditingInfo m_userEditing = EditingInfo.None;
        /// <summary>
        /// Fields the code is setting itself; while a field's bit is set, its change handler
        /// returns at once, so programmatic updates are not counted as user edits.
        /// </summary>
        EditingInfo m_selfChange = EditingInfo.None;

        #endregion

        /// <summary>
        /// One bit per editable field, so both sets can track fields independently; All is 0x0F.
        /// </summary>
        [Flags]
        enum EditingInfo : uint
        {
            None = 0x00,
            DHCPBootP = 0x01,
            NodeAddress = 0x02,
            GatewayAddress = 0x04,
            SubnetMask = 0x08,
            All = DHCPBootP | NodeAddress | GatewayAddress | SubnetMask,
        }

        #region Variables for Printing
        /// <summary>
        /// Written by the reload methods after router changes; Text2Print does not read these and
        /// formats from m_router directly.
        /// </summary>
        string m_IP2print;
        string m_Gateway2print;
        string m_BootP2print;
        #endregion

        #region IPropertyEdit
        /// <summary>
        /// Builds the summary from the router's stored values, not the controls, so unapplied edits
        /// do not appear. The last line depends on DHCPSupported: with DHCP = BootP it is the DHCP
        /// label, a space and the BootP1 text; without DHCP support it is the BootP label followed
        /// by Enabled or Disabled.
        /// </summary>
        public string Text2Print()
        {
            string sAutomatic;

            if (m_router.DHCPSupported)
            {
                sAutomatic = Properties.Resources.DHCP + " ";
                // A DHCP value outside these three cases leaves just the label and its trailing
                // space.
                switch (m_router.DHCP)
                {
                    case DHCPSelection.Manual:
                        sAutomatic += Properties.Resources.Manual;
                        break;
                    case DHCPSelection.BootP:
                        sAutomatic += Properties.Resources.BootP1;
                        break;
                    case DHCPSelection.DHCP:
                        sAutomatic += Properties.Resources.DHCP1;
                        break;
                }
            }
            else
            {
                sAutomatic = Properties.Resources.BootP + " " + (m_router.BootP ? Properties.Resources.Enabled : Properties.Resources.Disabled);
            }

            string stringValue = Properties.Resources.IPAddress + " " + m_router.IPAddress.ToString() + Environment.NewLine +
                                 Properties.Resources.SubnetMask + " " + m_router.SubnetAddress.ToString() + Environment.NewLine +
                                 Properties.Resources.GatewayAddress + " " + m_router.GatewayAddress.ToString() + Environment.NewLine +
                                 sAutomatic + Environment.NewLine;
            return stringValue;
        }
        #endregion

        #region Constructor

        public EthernetIPEditControl()
        {
            InitializeComponent();
            // The address controls' OnTextChanged events are hooked here, not in the designer;
            // each handler marks its field as user-edited unless that field's m_selfChange bit is
            // set.
            ipConfigurationControlNodeAddress.OnTextChanged += ipConfigurationControlNodeAddress_OnTextChanged;
            ipConfigurationControlSubnetMask.OnTextChanged += ipConfigurationControlSubnet_OnTextChanged;
            ipConfigurationControlGatewayConfig.OnTextChanged += ipConfigurationControlGatewayConfig_OnTextChanged;
            m_mainInvoker = ThreadInvoker.Current;
        }
        #endregion

        #region Properties

        public Module CurrentModule
        {
            get
            {
                return m_CurrentModule;
            }
            set
            {
                // Assigning a module discards every unapplied edit.
                m_userEditing = EditingInfo.None;
                // Every bit is set so that filling the controls in LoadRouterInfo is not taken as
                // editing; each Load method clears only its own bit, so without a router all bits
                // stay set and every edit handler keeps returning early.
                m_selfChange = EditingInfo.All;

                // Handlers are removed from the previous router before LoadRouterInfo subscribes
                // again, so a router is not subscribed twice and a replaced router no longer
                // calls into this control.
                if (m_router.IsNotNull())
                {
                    m_router.OnBootPChanged -= m_router_OnDHCPBootPChanged;
                    m_router.OnDHCPChanged -= m_router_OnDHCPBootPChanged;
                    m_router.OnIPChanged -= m_router_OnIPChanged;
                    m_router.OnSubnetChanged -= m_router_OnSubnetChanged;
                    m_router.OnGatewayChanged -= m_router_OnGatewayChanged;
                }

                m_CurrentModule = value;
                if (m_CurrentModule.IsNotNull())
                {
                    m_CurrentModule.Data_TryGetValue(out m_router);
                }

                // With m_userEditing just cleared this disables Apply; validation during the loads
                // below can enable it again.
                EnableApplyButton();

                // The mode is loaded first so UpdateEnabledControls decides which address boxes
                // are enabled, then the three addresses.
                LoadRouterInfo();
            }
        }

        #endregion

        #region MainEvents

        private void LoadRouterInfo()
        {
            // Without a router nothing is reloaded and the controls keep their previous values.
            if (m_router.IsNotNull())
            {
                LoadDHCPBootP();
                LoadIPAddress();
                LoadSubnet();
                LoadGateway();
            }
        }

        #endregion

        #region BootP/DHCP

        /// <summary>
        /// Only one of OnDHCPChanged and OnBootPChanged is subscribed, matching DHCPSupported; both
        /// go to the same handler.
        /// </summary>
        private void LoadDHCPBootP()
        {
            if (m_router.DHCPSupported)
            {
                DHCPUpdateForRead();
                m_router.OnDHCPChanged += m_router_OnDHCPBootPChanged;
            }
            else
            {
                BootPUpdateForRead();
                m_router.OnBootPChanged += m_router_OnDHCPBootPChanged;
            }
        }

        /// <summary>
        /// PropertyName "DHCP" reloads the three-way selection and any other name reloads the BootP
        /// flag; the reload is queued on m_mainInvoker rather than run inside the router callback.
        /// </summary>
        void m_router_OnDHCPBootPChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "DHCP")
            {
                m_mainInvoker.BeginThreadInvoke(new Action(DHCPUpdateForRead));
            }
            else
            {
                m_mainInvoker.BeginThreadInvoke(new Action(BootPUpdateForRead));
            }
        }

        /// <summary>
        /// Maps the BootP flag to two radios: false checks Manual and true checks BootP, and the
        /// DHCP radio is left alone. The bit set around the assignments keeps
        /// radioButton_CheckedChanged from counting them as edits.
        /// </summary>
        private void BootPUpdateForRead()
        {
            m_selfChange |= EditingInfo.DHCPBootP;
            if (m_router.BootP == false)
            {
                this.radioButtonManualIP.Checked = true;
                m_BootP2print = Properties.Resources.Disabled;
            }
            else
            {
                this.radioButtonBootP.Checked = true;
                m_BootP2print = Properties.Resources.Enabled;
            }
            m_selfChange &= ~EditingInfo.DHCPBootP;
            // Runs after the bit is cleared and reads the radios just set to enable or disable the
            // address boxes.
            UpdateEnabledControls();
        }

        private void DHCPUpdateForRead()
        {
            m_selfChange |= EditingInfo.DHCPBootP;
            // A DHCP value outside the three cases leaves the radios as they are.
            switch (m_router.DHCP)
            {
                case DHCPSelection.Manual:
                    this.radioButtonManualIP.Checked = true;
                    break;
                case DHCPSelection.BootP:
                    this.radioButtonBootP.Checked = true;
                    break;
                case DHCPSelection.DHCP:
                    this.radioButtonDHCP.Checked = true;
                    break;
            }
            m_selfChange &= ~EditingInfo.DHCPBootP;
            UpdateEnabledControls();
        }

        /// <summary>
        /// All three radios share this handler; checking one raises CheckedChanged on it and on the
        /// radio it unchecks, and both calls set the same bit.
        /// </summary>
        private void radioButton_CheckedChanged(object sender, EventArgs e)
        {
            if (EnumHelper.IsBitSetUInt32(m_selfChange, EditingInfo.DHCPBootP) == true) return;
            // Only the BootP notification is detached; ApplyDHCPBootP subscribes it again after
            // writing.
            m_router.OnBootPChanged -= m_router_OnDHCPBootPChanged;
            m_userEditing |= EditingInfo.DHCPBootP;
            UpdateEnabledControls();
            EnableApplyButton();
        }

        /// <summary>
        /// Same steps as radioButton_CheckedChanged.
        /// </summary>
        private void comboBoxBootP_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (EnumHelper.IsBitSetUInt32(m_selfChange, EditingInfo.DHCPBootP) == true) return;

            m_router.OnBootPChanged -= m_router_OnDHCPBootPChanged;
            m_userEditing |= EditingInfo.DHCPBootP;
            UpdateEnabledControls();
            EnableApplyButton();
        }

        /// <summary>
        /// In read-only mode every input and Apply are disabled and the method returns. Otherwise
        /// BootP and Manual are enabled, DHCP only when the router supports it, and the three
        /// address boxes only while neither BootP nor DHCP is checked.
        /// </summary>
        private void UpdateEnabledControls()
        {
            if (m_bIsFullReadOnly == true)
            {
                this.button1.Enabled = false;
                this.radioButtonBootP.Enabled = false;
                this.radioButtonDHCP.Enabled = false;
                this.radioButtonManualIP.Enabled = false;
                this.ipConfigurationControlGatewayConfig.Enabled = false;
                this.ipConfigurationControlNodeAddress.Enabled = false;
                this.ipConfigurationControlSubnetMask.Enabled = false;
                return;
            }

            this.radioButtonBootP.Enabled = true;
            this.radioButtonManualIP.Enabled = true;
            // Reads m_router, so outside read-only mode a router must be loaded.
            if (m_router.DHCPSupported == true)
            {
                this.radioButtonDHCP.Enabled = true;
            }
            else
            {
                this.radioButtonDHCP.Enabled = false;
            }

            if ((this.radioButtonBootP.Checked == true) ||
                (m_bIsFullReadOnly == true) ||
                (this.radioButtonDHCP.Checked == true))
            {
                this.ipConfigurationControlGatewayConfig.Enabled = false;
                this.ipConfigurationControlNodeAddress.Enabled = false;
                this.ipConfigurationControlSubnetMask.Enabled = false;
            }
            else
            {
                this.ipConfigurationControlGatewayConfig.Enabled = true;
                this.ipConfigurationControlNodeAddress.Enabled = true;
                this.ipConfigurationControlSubnetMask.Enabled = true;
            }
        }


        /// <summary>
        /// Writes the mode only if it was edited. With DHCP support the checked radio maps to a
        /// DHCPSelection, and DHCP stays unchanged if none is checked. Without DHCP support, BootP
        /// becomes true only when the BootP radio is checked, so Manual writes false. Returns
        /// success in every case.
        /// </summary>
        private ResultInfo ApplyDHCPBootP()
        {
            if (m_userEditing.IsBitSetUInt32(EditingInfo.DHCPBootP) == false)
            {
                return ResultInfo.GetSuccessResult();
            }
            // The bit is cleared before writing, so a second call returns early until the user
            // edits the mode again.
            m_userEditing &= ~EditingInfo.DHCPBootP;
            if (m_router.DHCPSupported == true)
            {
                if (this.radioButtonManualIP.Checked == true)
                {
                    m_router.DHCP = DHCPSelection.Manual;
                }
                else if (this.radioButtonBootP.Checked == true)
                {
                    m_router.DHCP = DHCPSelection.BootP;
                }
                else if (this.radioButtonDHCP.Checked == true)
                {
                    m_router.DHCP = DHCPSelection.DHCP;
                }
                // Subscribing again after the write lets a router change notification re-sync the
                // radios with the stored value.
                m_router.OnDHCPChanged += m_router_OnDHCPBootPChanged;
            }
            else
            {
                m_router.BootP = this.radioButtonBootP.Checked;
                m_router.OnBootPChanged += m_router_OnDHCPBootPChanged;
            }
            return ResultInfo.GetSuccessResult();
        }
        #endregion

        #region Node Address

        private void LoadIPAddress()
        {

            // Assigned while the NodeAddress bit is still set from the CurrentModule setter, so
            // the OnTextChanged this raises is ignored.
            ipConfigurationControlNodeAddress.DsiIPAddress = m_router.IPAddress;
            // Validates the router's stored address; if it is invalid, the error is shown and the
            // field is marked as edited, so Apply becomes available even though nothing was typed.
            ValidateIPAddress();

            // The bit is cleared only after the control holds the router value; clearing it
            // earlier would turn the load into a user edit.
            m_selfChange &= ~EditingInfo.NodeAddress;
            m_router.OnIPChanged += m_router_OnIPChanged;
        }

        public void m_router_OnIPChanged(object sender, PropertyChangedEventArgs e)
        {
            m_mainInvoker.BeginThreadInvoke(new Action(IPAddressUpdateForRead));
        }

        /// <summary>
        /// Same refresh as LoadIPAddress for later router changes; here the bit is set and cleared
        /// locally because m_selfChange is otherwise clear.
        /// </summary>
        private void IPAddressUpdateForRead()
        {
            m_selfChange |= EditingInfo.NodeAddress;
            ipConfigurationControlNodeAddress.DsiIPAddress = m_router.IPAddress;
            ValidateIPAddress();
            m_IP2print = ipConfigurationControlNodeAddress.DsiIPAddress.ToString();

            m_selfChange &= ~EditingInfo.NodeAddress;
        }

        private void ValidateIPAddress()
        {
            // Checks the router's value, not the control's text.
            if (m_router.IsIPAddressValid() == false)
            {
                this.ipAddressErrorProvider.SetError(ipConfigurationControlNodeAddress, m_router.IPAddressError);
                // Marking the field lets GetPendingChanges list the address and lets
                // ApplyIPAddress write the control value back.
                m_userEditing |= EditingInfo.NodeAddress;
                EnableApplyButton();
            }
            else
            {
                // Clear removes every error from ipAddressErrorProvider; each address box has its
                // own provider, so this never removes another field's error.
                this.ipAddressErrorProvider.Clear();
            }
        }

        /// <summary>
        /// While the box is entered, router IP updates no longer overwrite it; ApplyIPAddress or a
        /// new CurrentModule subscribes again.
        /// </summary>
        private void ipConfigurationControlNodeAddress_Enter(object sender, EventArgs e)
        {
            m_router.OnIPChanged -= m_router_OnIPChanged;
        }

        void ipConfigurationControlNodeAddress_OnTextChanged(object sender, EventArgs e)
        {
            if (EnumHelper.IsBitSetUInt32(m_selfChange, EditingInfo.NodeAddress) == true) return;
            m_userEditing |= EditingInfo.NodeAddress;
            EnableApplyButton();
        }

        /// <summary>
        /// Returns success at once when the address was not edited. Otherwise it clears the bit,
        /// writes the control's address to the router and subscribes to OnIPChanged again.
        /// </summary>
        private ResultInfo ApplyIPAddress()
        {
            if (m_userEditing.IsBitSetUInt32(EditingInfo.NodeAddress) == false)
            {
                return ResultInfo.GetSuccessResult();
            }
            m_userEditing &= ~EditingInfo.NodeAddress;

            m_router.IPAddress = ipConfigurationControlNodeAddress.DsiIPAddress;

            m_router.OnIPChanged += m_router_OnIPChanged;
            return ResultInfo.GetSuccessResult();
        }

        #endregion

        #region Subnet Address

        /// <summary>
        /// Same order as LoadIPAddress: assign while the SubnetMask bit is set, validate, clear the
        /// bit, then subscribe.
        /// </summary>
        private void LoadSubnet()
        {
            ipConfigurationControlSubnetMask.DsiIPAddress = m_router.SubnetAddress;
            ValidateSubnet();

            m_selfChange &= ~EditingInfo.SubnetMask;
            m_router.OnSubnetChanged += m_router_OnSubnetChanged;
        }

        public void m_router_OnSubnetChanged(object sender, PropertyChangedEventArgs e)
        {
            m_mainInvoker.BeginThreadInvoke(new Action(SubnetUpdateForRead));
        }

        /// <summary>
        /// Refreshes the subnet box on router changes with SubnetMask set so
        /// ipConfigurationControlSubnet_OnTextChanged ignores it.
        /// </summary>
        private void SubnetUpdateForRead()
        {
            m_selfChange |= EditingInfo.SubnetMask;
            ipConfigurationControlSubnetMask.DsiIPAddress = m_router.SubnetAddress;
            ValidateSubnet();
            m_IP2print = ipConfigurationControlSubnetMask.DsiIPAddress.ToString();

            m_selfChange &= ~EditingInfo.SubnetMask;
        }

        /// <summary>
        /// Invalid stored masks show an error and mark the field edited; Clear affects only
        /// subnetErrorProvider.
        /// </summary>
        private void ValidateSubnet()
        {
            if (m_router.IsSubnetValid() == false)
            {
                this.subnetErrorProvider.SetError(ipConfigurationControlSubnetMask, m_router.SubnetError);
                m_userEditing |= EditingInfo.SubnetMask;
                EnableApplyButton();
            }
            else
            {
                this.subnetErrorProvider.Clear();
            }
        }

        /// <summary>
        /// Stops router subnet updates from overwriting the box while it is entered; ApplySubnet
        /// subscribes again.
        /// </summary>
        private void ipConfigurationControlSubnet_Enter(object sender, EventArgs e)
        {
            m_router.OnSubnetChanged -= m_router_OnSubnetChanged;
        }

        void ipConfigurationControlSubnet_OnTextChanged(object sender, EventArgs e)
        {
            if (EnumHelper.IsBitSetUInt32(m_selfChange, EditingInfo.SubnetMask) == true) return;
            m_userEditing |= EditingInfo.SubnetMask;
            EnableApplyButton();
        }

        /// <summary>
        /// Writes the mask only if edited, clearing the bit first and subscribing to
        /// OnSubnetChanged afterwards; always succeeds.
        /// </summary>
        private ResultInfo ApplySubnet()
        {
            if (m_userEditing.IsBitSetUInt32(EditingInfo.SubnetMask) == false)
            {
                return ResultInfo.GetSuccessResult();
            }
            m_userEditing &= ~EditingInfo.SubnetMask;

            m_router.SubnetAddress = ipConfigurationControlSubnetMask.DsiIPAddress;

            m_router.OnSubnetChanged += m_router_OnSubnetChanged;
            return ResultInfo.GetSuccessResult();
        }

        #endregion

        #region Gateway

        /// <summary>
        /// Same order as LoadIPAddress for the gateway: assign with the GatewayAddress bit set,
        /// validate, clear the bit, then subscribe.
        /// </summary>
        private void LoadGateway()
        {
            this.ipConfigurationControlGatewayConfig.DsiIPAddress = m_router.GatewayAddress;
            ValidateGateway();

            m_selfChange &= ~EditingInfo.GatewayAddress;
            m_router.OnGatewayChanged += m_router_OnGatewayChanged;
        }

        private void m_router_OnGatewayChanged(object sender, PropertyChangedEventArgs e)
        {
            m_mainInvoker.BeginThreadInvoke(new Action(GatewayUpdateForRead));
        }

        /// <summary>
        /// Refreshes the gateway box on router changes with GatewayAddress set so its text handler
        /// ignores the update.
        /// </summary>
        private void GatewayUpdateForRead()
        {
            m_selfChange |= EditingInfo.GatewayAddress;
            ipConfigurationControlGatewayConfig.DsiIPAddress = m_router.GatewayAddress;
            ValidateGateway();
            m_Gateway2print = ipConfigurationControlGatewayConfig.DsiIPAddress.ToString();
            m_selfChange &= ~EditingInfo.GatewayAddress;
        }

        /// <summary>
        /// An invalid stored gateway shows an error and marks the field edited, which enables
        /// Apply; Clear affects only gatewayErrorProvider.
        /// </summary>
        private void ValidateGateway()
        {
            if (m_router.IsGatewayValid() == false)
            {
                this.gatewayErrorProvider.SetError(ipConfigurationControlGatewayConfig, m_router.GatewayError);
                m_userEditing |= EditingInfo.GatewayAddress;
                EnableApplyButton();

            }
            else
            {
                this.gatewayErrorProvider.Clear();
            }
        }

        /// <summary>
        /// Stops router gateway updates from overwriting the box while it is entered; ApplyGateway
        /// subscribes again.
        /// </summary>
        private void ipConfigurationControlGatewayConfig_Enter(object sender, EventArgs e)
        {
            m_router.OnGatewayChanged -= m_router_OnGatewayChanged;
        }

        void ipConfigurationControlGatewayConfig_OnTextChanged(object sender, EventArgs e)
        {
            if (EnumHelper.IsBitSetUInt32(m_selfChange, EditingInfo.GatewayAddress) == true) return;
            m_userEditing |= EditingInfo.GatewayAddress;
            EnableApplyButton();
        }

        /// <summary>
        /// Writes the gateway only if edited, clearing the bit first and subscribing to
        /// OnGatewayChanged afterwards; always succeeds.
        /// </summary>
        private ResultInfo ApplyGateway()
        {
            if (m_userEditing.IsBitSetUInt32(EditingInfo.GatewayAddress) == false)
            {
                return ResultInfo.GetSuccessResult();
            }
            m_userEditing &= ~EditingInfo.GatewayAddress;

            m_router.GatewayAddress = ipConfigurationControlGatewayConfig.DsiIPAddress;

            m_router.OnGatewayChanged += m_router_OnGatewayChanged;
            return ResultInfo.GetSuccessResult();
        }

        #endregion

        private void EnableApplyButton()
        {
            // Enabled for any nonzero set, for example 0x06 after editing the address and gateway;
            // read-only mode then forces it off.
            this.button1.Enabled = !(this.m_userEditing == EditingInfo.None);
            if (m_bIsFullReadOnly == true)
            {
                this.button1.Enabled = false;
            }
        }

        private void ApplyButton_Click(object sender, EventArgs e)
        {
            // With every bit set, edit handlers ignore control changes until the finally block in
            // ApplyClick_Thread resets the set to None.
            this.m_selfChange = EditingInfo.All;
            // The apply runs through m_mainInvoker on the UI thread, because it reads and updates
            // the controls. Errors are shown through m_mainInvoker.
            m_mainInvoker.BeginThreadInvoke(new Action(ApplyClick_Thread));
        }

        /// <summary>
        /// Applies fields in the order mode, address, subnet, gateway. For m_userEditing 0x06,
        /// ApplyDHCPBootP returns untouched, ApplyIPAddress leaves 0x04, ApplySubnet does nothing
        /// and ApplyGateway leaves 0x00, after which Apply is disabled.
        /// </summary>
        private void ApplyClick_Thread()
        {
            try
            {
                var methods = new List<Func<ResultInfo>> { ApplyDHCPBootP, ApplyIPAddress, ApplySubnet, ApplyGateway };
                // Select is lazy, so each Apply method runs only when the loop reaches it; on the
                // first failure the error is shown and the remaining methods never run, so their
                // bits stay set.
                foreach (var res in methods.Select(f => f()))
                {
                    if (!res.IsSuccess)
                    {
                        TaskManager.ShowIfError(res, this, m_mainInvoker);
                        return;
                    }
                }
            }
            finally
            {
                // Runs after success, failure or an exception, so the handlers resume and Apply
                // reflects whatever is still pending.
                m_selfChange = EditingInfo.None;
                EnableApplyButton();
            }
        }

        /// <summary>
        /// Returns one entry per edited field in the order mode, address, gateway, subnet, each
        /// carrying the Apply method that clears its bit; the list is empty when nothing was
        /// edited.
        /// </summary>
        public List<PendingChange> GetPendingChanges()
        {
            var retVal = new List<PendingChange>();
            if (m_userEditing.IsBitSetUInt32(EditingInfo.DHCPBootP))
            {
                // The label follows DHCPSupported, matching the branch ApplyDHCPBootP will take.
                var name = m_router.DHCPSupported ? Properties.Resources.DHCPConfiguration : Properties.Resources.BootPConfiguration;
                retVal.Add(new PendingChange(name, ApplyDHCPBootP));
            }
            if (m_userEditing.IsBitSetUInt32(EditingInfo.NodeAddress))
            {
                retVal.Add(new PendingChange(Properties.Resources.IPAddress1, ApplyIPAddress));
            }
            if (m_userEditing.IsBitSetUInt32(EditingInfo.GatewayAddress))
            {
                retVal.Add(new PendingChange(Properties.Resources.GatewayAddress1, ApplyGateway));
            }
            if (m_userEditing.IsBitSetUInt32(EditingInfo.SubnetMask))
            {
                retVal.Add(new PendingChange(Properties.Resources.SubnetMask1, ApplySubnet));
            }
            return retVal;
        }

        /// <summary>
        /// Drops edits without touching the controls, the router or Apply; the button keeps its
        /// state until EnableApplyButton runs again, and router events detached by edits stay
        /// detached.
        /// </summary>
        public void ClearPendingChanges()
        {
            m_userEditing = EditingInfo.None;
        }

        /// <summary>
        /// Set only by UpdateReadOnly; UpdateEnabledControls and EnableApplyButton both check it.
        /// </summary>
        private bool m_bIsFullReadOnly;
        /// <summary>
        /// The inputs are updated before Apply. Leaving read-only makes UpdateEnabledControls read
        /// m_router, so a router must already be loaded.
        /// </summary>
        public void UpdateReadOnly(bool bIsReadOnly)
        {
            m_bIsFullReadOnly = bIsReadOnly;
            UpdateEnabledControls();
            EnableApplyButton();
        }
    }
}
