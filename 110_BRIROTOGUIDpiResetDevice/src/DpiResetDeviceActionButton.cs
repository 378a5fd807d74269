/*
 * Provides a reset-device button for a DPI port. Assigning a port checks the device's support bits
 * and fault data to decide whether reset is offered, and reads the initial write-enable state. A
 * timed updater, started in the constructor, reports new write-enable reads. Its handler forwards
 * them to the thread that created the button, where they switch Enabled. Confirming the warning
 * writes the reset command to the fault object captured at port assignment.
 */
using System;
using System.Windows.Forms;

using BRIROTO.ActionButton;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.StdDrive.DPI;
using BRIROTO.StdDrive.DPI.DeviceInfo;
using BRIROTO.StdDrive.DPI.Faults;
using BRIROTO.StdDrive.DPI.Node;
using BRIROTO.GUI.Utilities;
using BRIROTO.GUI.IBaseUserControl;
using ElnoVan;

namespace BRIROTO.GUI.DpiResetDevice
{
    public class DpiResetDeviceActionButton : ResetDeviceActionButton, ICatalogObject
    {
        #region Member Variables
        internal const string IDpiResetDeviceActionButton = "2B866937-F97D-4E82-A057-37164376CEAB";
        private IDpiFaults m_dpiFaults;
        private TimedUpdates m_updates;
        private ThreadInvoker m_mainInvoker;
        #endregion

        #region Construction
        public DpiResetDeviceActionButton()
        {
            // Captured at construction so update callbacks can be replayed on the thread that
            // created the control.
            m_mainInvoker = ThreadInvoker.Current;
            // Polls every two seconds; the watched sources are filled in by the CurrentModulePort
            // setter.
            m_updates = new TimedUpdates(new TimeSpan(0, 0, 2), MessagePriority.Medium, DataInvalidation.SoftInvalidation, 
                CallbackData.ForceCallback, CallbackFrequency.Reporting);
            m_updates.Update += new EventHandler<TimedUpdateEventArgs>(WriteMaskUpdate);
            m_updates.StartUpdates();
        }
        #endregion

        #region Overrides
        public override ModulePort CurrentModulePort
        {
            get
            {
                return base.CurrentModulePort;
            }
            set
            {
                base.CurrentModulePort = value;
                // Cleared first so a previously assigned port stops being watched; for a non-DPI
                // module nothing is added back.
                m_updates.ListenUpdates.Clear();
                if (value.Module is DpiPort)
                {
                    DpiPort dpiPort = value.Module as DpiPort;

                    Module realModule = dpiPort.Real;
                    IDpiDeviceInfoClass dDIClass = dpiPort.DefaultModule.Data_GetValue<IDpiDeviceInfoClass>();
                    // Without the reset support bit the setter returns here, so Supported is false
                    // and no write-enable source is watched.
                    if (!dDIClass.SupportBits.LastRead.Value_Data.IsBitSetUInt64(DpiProductSupportOptions.Reset))
                    {
                        Supported = false;
                        return;
                    }
                    

                    if(realModule != null)
                    {
                        if (realModule.Data_ContainsKey<IDpiFaults>())
                        {
                            m_dpiFaults = realModule.Data_GetValue<IDpiFaults>();
                            // Online and connected state is sampled once, at assignment, and is
                            // not refreshed by the timed updates.
                            Supported = realModule.Node.Connection.IsOnline && realModule.Node.Connection.IsConnected;

                            //Write Enable Update
                            m_updates.ListenUpdates.Add(dpiPort.Node.WriteEnabled);
                            // Seeds Enabled from the last cached read so the button is correct
                            // before the first timed update arrives.
                            Enabled = dpiPort.Node.WriteEnabled.LastRead.Value_Data.CanWrite;
                        }
                        else
                        {
                            Supported = false;
                        }
                    }
                }
            }
        }
        protected override void ResetDevice()
        {
            // Button2 makes Cancel the default, so pressing Enter does not reset the device.
            DialogResult dr = MessageBoxLocalized.Show(Win32Window, reset_warning, reset_caption, MessageBoxButtons.OKCancel, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2);
            if (dr == DialogResult.OK)
            {
                DpiPort dpiPort = CurrentModulePort.Module as DpiPort;
                if (dpiPort != null)
                {
                    // Uses the fault object captured in the CurrentModulePort setter, and the
                    // response handler below ignores the reply.
                    m_dpiFaults.FaultCommand.BeginWrite(DpiFaultService.ResetDevice, MessagePriority.Medium, 0, ResetDpiDeviceResponseHandler);
                }
            } 
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            if (disposing)
            {
                if (m_updates != null)
                {
                    m_updates.Dispose();
                }
            }
        }
        #endregion

        #region Member Functions
        /// <summary>
        /// Matches each update by reference against the current node's WriteEnabled, so reads from
        /// other sources are skipped.
        /// </summary>
        private void WriteMaskUpdate(object sender, TimedUpdateEventArgs e)
        {
            IDpiNode dpiNode;

            dpiNode = CurrentModulePort.Node as IDpiNode;
            if (dpiNode == null)
            {
                return;
            }

            foreach (TimedUpdateInfo tui in e.CurrentUpdates)
            {
                if (ReferenceEquals(tui.DataSource, dpiNode.WriteEnabled))
                {
                    m_mainInvoker.BeginThreadInvoke(new Action<KindredData<DpiWriteEnable>>(UpdateWriteEnabled), tui.Data);
                }
            }
        }
        /// <summary>
        /// A null value leaves writeEnable true, so the button is enabled when no write-enable data
        /// is present.
        /// </summary>
        private void UpdateWriteEnabled(KindredData<DpiWriteEnable> lastRead)
        {
            bool writeEnable = true;

            if (!ReferenceEquals(lastRead.Value_Data, null))
            {
                writeEnable = lastRead.Value_Data.CanWrite;
            }
            Enabled = writeEnable;
        }
        private void ResetDpiDeviceResponseHandler(ResponseMessage<KindredData<DpiFaultService>> response)
        {

        }
        #endregion

     
        /// <summary>
        /// Returns a fresh button with no port or fault data; its constructor has already started
        /// its own updater.
        /// </summary>
        public ICatalogObject CloneWithoutData()
        {
            return new DpiResetDeviceActionButton();
        }
    }
}
