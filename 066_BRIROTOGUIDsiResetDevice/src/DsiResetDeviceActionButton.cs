/*
 * Provides an action button that offers a DSI device reset and sends it once the user confirms.
 * Setting CurrentModulePort decides whether the reset is supported, using the module's fault data,
 * a device support bit and the node's connection state. It also stores the fault object that
 * ResetDevice later writes through. The button's enabled state follows the host's read-only mode,
 * which is checked again on each port change and on each host status event.
 */
using BRIROTO.ActionButton;
using BRIROTO.GUI.IBaseUserControl;
using BRIROTO.StdDrive.DSI;
using ElnoVan;
using System;
using System.Windows.Forms;
using BRIROTO.DataModel;
using BRIROTO.GUI.Utilities;
using BRIROTO.BasicObjects;

namespace BRIROTO.GUI.DsiResetDevice
{
    /// <summary>
    /// Action button for resetting a DSI device
    /// </summary>
    public partial class DsiResetDeviceActionButton: ResetDeviceActionButton, ICatalogObject
    {
        internal const string IDsiResetDeviceActionButton = "AB29C47D-11D2-4A9E-A5B0-50259D5094C3";

        /// <summary>
        /// Set when a port whose module holds IDsiFaults is assigned; a later port without that
        /// data does not clear it.
        /// </summary>
        IDsiFaults m_dsiFaults = null;

        /// <summary>
        /// Gets or sets the current module port.
        /// </summary>
        /// <value>The current module port.</value>
        public override BRIROTO.GUI.IBaseUserControl.ModulePort CurrentModulePort
        {
            get
            {
                return base.CurrentModulePort;
            }
            set
            {
                // The base port is set first so the rest of the setter works against the new port.
                base.CurrentModulePort = value; 
                // Ports whose module is not a data-model Module leave Supported at whatever it was
                // before.
                if (value.Module is BRIROTO.DataModel.Module)
                {
                    BRIROTO.DataModel.Module datamodule = value.Module as BRIROTO.DataModel.Module;
                    if (datamodule.Data_ContainsKey<IDsiFaults>())
                    {
                        m_dsiFaults = datamodule.Data_GetValue<IDsiFaults>();
                        IDsiDeviceInfo m_dsiDeviceInfo = datamodule.Data_GetValue<IDsiDeviceInfo>();
                        // Check support bits, look if 256 bit is set do not enable this
                        bool res = EnumHelper.IsBitSetUInt16(m_dsiDeviceInfo.SupportBits.LastRead.Value_Data, DsiSupportBits.PinDisableSupported); // 256
                        // A set bit turns support off whatever the connection state; the early
                        // return also skips the host subscription and the enabled refresh below.
                        if (res)
                        {
                            base.Supported = false;
                            return;
                        }
                        else if (datamodule.Node.Connection.IsOnline && datamodule.Node.Connection.IsConnected)
                        {
                            // Support needs the connection to be both online and connected; either
                            // one alone is not enough.
                            base.Supported = true;
                        }
                        else
                        {
                            base.Supported = false;
                        }
                    }
                    else
                    {
                        base.Supported = false;
                    }
                }
                IUDCHost2 host = value.UdcHost as IUDCHost2;
                if (host.IsNotNull())
                {
                    host.OnHostReadOnlyStatusChanged += new EventHandler(host_OnHostReadOnlyStatusChanged);
                }
                // Called directly so the current read-only state applies at once, without waiting
                // for a host event.
                host_OnHostReadOnlyStatusChanged(null, null);
            }
        }

        void host_OnHostReadOnlyStatusChanged(object sender, EventArgs e)
        {
            // Guards against events that arrive after the control has been disposed.
            if (this.IsDisposed) { return; }
            if (UDCHost.IsNull()) { return; }
            // The button stays disabled for as long as the host reports read-only mode.
            this.Enabled = !UDCHost.SupportBits.HasBit(UDCHostSupportBits.HostInReadOnlyMode);
        }

        /// <summary>
        /// Resets the device.
        /// </summary>
        protected override void ResetDevice()
        {
            // Cancel is the default button, so pressing Enter does not start a reset.
            DialogResult result = MessageBoxLocalized.Show(Win32Window, reset_warning, reset_caption, MessageBoxButtons.OKCancel, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button2);
            if (result == DialogResult.OK)
            {
                if (CurrentModulePort.Module is BRIROTO.DataModel.Module)
                {
                   // The reset request is written asynchronously, and its reply is handed to
                   // ResetDsiDeviceResponseHandler.
                   m_dsiFaults.FaultService.BeginWrite( DsiFaultService.ResetDsio5Asic, MessagePriority.Normal, 0, ResetDsiDeviceResponseHandler);
                } 
            }
        }

        /// <summary>
        /// Receives the reset reply, and its body takes no action on it.
        /// </summary>
        private void ResetDsiDeviceResponseHandler(BRIROTO.BasicObjects.ResponseMessage<BRIROTO.BasicObjects.KindredData<BRIROTO.StdDrive.DSI.DsiFaultService>> response)
        { }

        #region ICatalogObject Members

        /// <summary>
        /// Returns a new button with no port or fault data attached.
        /// </summary>
        public ICatalogObject CloneWithoutData()
        {
            return new DsiResetDeviceActionButton(); 
        }
        #endregion
    }
}
