/*
 * A DPI-specific DeviceLogix action button that, when given a module port, reads the DPI port's
 * default module to decide whether DeviceLogix editing is offered. If the device info marks the
 * product as not applicable to the connection, the button is unsupported. If the extended support
 * bits include DeviceLogix and the module carries a DeviceLogix access object, it wires up a
 * handler instead. The handler forwards editor calls to that access object and relays editor open
 * or close events back to the button on its main invoker. StartEventMonitor subscribes and
 * StopEventMonitor unsubscribes, so calls should be paired.
 */
using System;
using System.Windows.Forms;
using BRIROTO.ActionButton;
using BRIROTO.BasicObjects;
using BRIROTO.GUI.IBaseUserControl;
using BRIROTO.StdDrive.DPI;
using BRIROTO.StdDrive.DPI.DeviceInfo;
using BRIROTO.StdDrive.DPI.DeviceLogix;
using ElnoVan;
using DataModel = BRIROTO.DataModel;

namespace BRIROTO.GUI.DpiDeviceLogix
{
    public class DpiDeviceLogixActionButton : DeviceLogixActionButton, BRIROTO.DataModel.ICatalogObject
    {
        internal const String IDpiDeviceLogixActionButton = "66C5A076-ED1E-491C-A60C-482137C14D42";
        internal ThreadInvoker MainInvoker { get { return m_mainInvoker; } }

        public override ModulePort CurrentModulePort
        {
            get
            {
                return base.CurrentModulePort;
            }
            set
            {
                // The base setter runs first, so a null or non-DPI port only takes the base
                // behaviour and leaves Supported untouched.
                base.CurrentModulePort = value;
                if (value != null)
                {
                    if (value.Module is DpiPort)
                    {
                        DpiPort dpiPort = value.Module as DpiPort;
                        // devInfo is null unless the default module exists and holds device info;
                        // a null result skips the unsupported branch.
                        IDpiDeviceInfoClass devInfo = (dpiPort.DefaultModule != null && dpiPort.DefaultModule.Data_ContainsKey<IDpiDeviceInfoClass>())
                            ? dpiPort.DefaultModule.Data_GetValue<IDpiDeviceInfoClass>() : null;
                        // Only the NotApplicableToConnection bit in the last read support value
                        // marks the button unsupported here.
                        if (devInfo != null && EnumHelper.IsBitSetUInt64(devInfo.SupportBits.LastRead.Value_Data, DpiProductSupportOptions.NotApplicableToConnection))
                        {
                            this.Supported = false;
                        }
                        else
                        {
                            DataModel.Module dpiMaster = dpiPort.DefaultModule;
                            if (dpiMaster != null && dpiMaster.Data_ContainsKey<IDpiDeviceInfoClass>())
                            {
                                devInfo = dpiMaster.Data_GetValue<IDpiDeviceInfoClass>();
                                // Both the DeviceLogix extended bit and a DeviceLogix data entry
                                // are needed; if either is missing, Supported keeps its earlier
                                // value and no handler is made.
                                if (devInfo.ExtendedSupportBits.ConstantOptions.IsBitSetUInt64(DpiProductExtendedSupportOptions.DeviceLogix) &&
                                    dpiMaster.Data_ContainsKey<IDpiDeviceLogix>())
                                {
                                    m_deviceLogixHandler = new DpiDeviceLogixActionHandler(this, dpiMaster.Data_GetValue<IDpiDeviceLogix>());
                                    m_deviceLogixHandler.StartEventMonitor();
                                    this.Supported = true;
                                    // The starting state reflects any launched editor, not only
                                    // one launched from this button.
                                    this.UpdateEditorEnabled(m_deviceLogixHandler.IsAnyEditorLaunched());
                                    this.UDCHost.OnMainWindowClosing += new UDCHostHandler(UDCHost_OnMainWindowClosing);
                                }
                            }

                        }
                    }
                }
            }
        }

        /// <summary>
        /// The clone is a fresh button with no port, handler or subscriptions.
        /// </summary>
        public DataModel.ICatalogObject CloneWithoutData()
        {
            return new DpiDeviceLogixActionButton();
        }
    }

    public class DpiDeviceLogixActionHandler : IDeviceLogixActionHandler
    {
        private IDpiDeviceLogix m_deviceLogix;
        private DpiDeviceLogixActionButton m_Owner;

        public DpiDeviceLogixActionHandler(DpiDeviceLogixActionButton owner, IDpiDeviceLogix dlxAccess)
        {
            m_Owner = owner;
            m_deviceLogix = dlxAccess;
        }

        public void LaunchDeviceLogixEditor(ThreadInvoker context, Response callback)
        {
            m_deviceLogix.LaunchDeviceLogixEditor(context, callback);
        }

        public bool IsAnyEditorLaunched()
        {
            return m_deviceLogix.EditorLaunched;
        }
        
        public bool IsMyEditorLaunched()
        {
            return m_deviceLogix.IsMyEditorLaunched;
        }

        public ResultInfo CloseDeviceLogixEditor()
        {
            return m_deviceLogix.CloseDeviceLogixEditor();
        }

        public bool VerifyEditorConfiguration()
        {
            return m_deviceLogix.VerifyEditorConfiguration();
        }

        public void StartEventMonitor()
        {
            m_deviceLogix.EditorOpenChanged += new EventHandler<DeviceLogixOpenEventArgs>(m_deviceLogix_EditorOpenChanged);
        }

        void m_deviceLogix_EditorOpenChanged(object sender, DeviceLogixOpenEventArgs e)
        {
            // Events arriving after the button is disposed are dropped. The update is otherwise
            // queued on the owner's main invoker rather than run on the event's thread.
            if (!m_Owner.IsDisposed)
                m_Owner.MainInvoker.BeginThreadInvoke(
                    new Action<bool>(m_Owner.UpdateEditorEnabled), e.IsEditorOpen);
        }

        public void StopEventMonitor()
        {
            // A new delegate for the same target and method compares equal, so this removes the
            // subscription made in StartEventMonitor.
            m_deviceLogix.EditorOpenChanged -= new EventHandler<DeviceLogixOpenEventArgs>(m_deviceLogix_EditorOpenChanged);
        }

    }

}
