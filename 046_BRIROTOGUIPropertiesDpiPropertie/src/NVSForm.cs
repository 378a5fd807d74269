/*
 * Sends a save or recall command for all of a module's nonvolatile memory, chosen by which button
 * the user clicks. Each click handler looks up the module's DPI parameter data, starts an
 * asynchronous high-priority write of the chosen command and closes the dialog at once without
 * waiting. NVSWriteCallback reports the outcome later, using the invoker captured when the form
 * was built.
 */
using System;
using System.Windows.Forms;
using BRIROTO.DataModel;
using BRIROTO.StdDrive.DPI.Parameters;
using ElnoVan;
using BRIROTO.StdDrive.DPI;
using BRIROTO.GUI.Properties.DpiProperties.Properties;
using BRIROTO.GUI.Utilities;
using BRIROTO.BasicObjects;
using BRIROTO.StdDrive.BasicObjects;

namespace BRIROTO.GUI.Properties.DpiProperties
{
    public partial class NVSForm : Form
    {
        Module m_Module = null;
        private ThreadInvoker m_mainInvoker = null;

        public NVSForm(Module module)
        {
            m_Module = module;
            // Captured on the thread that constructs the form, so the later callback can pass it
            // to ShowIfError.
            m_mainInvoker = ThreadInvoker.Current;
            InitializeComponent();
        }

        private void OnBtnClickRecallNVS(object sender, EventArgs e)
        {
            if (m_Module == null)
                return;

            IDpiParameterClass diData;
            if (m_Module.Data_TryGetValue<IDpiParameterClass>(out diData))
            {
                const MessagePriority SendPriority = MessagePriority.High;
                IDpiNvsCommandValue nvsCommand = diData.NvsCommandWrite;
                // No state argument is passed; the outcome arrives only through NVSWriteCallback.
                nvsCommand.BeginWrite(NVSWriteCommand.RecallAllFromNonvolatileMemory, SendPriority, null, NVSWriteCallback);

                // Closes only when the parameter data was found; otherwise the dialog stays open
                // and nothing is sent.
                this.Close();
            }
        }

        private void OnBtnClickSaveNVS(object sender, EventArgs e)
        {
            if (m_Module == null)
                return;

            IDpiParameterClass diData;
            if (m_Module.Data_TryGetValue<IDpiParameterClass>(out diData))
            {
                const MessagePriority SendPriority = MessagePriority.High;
                IDpiNvsCommandValue nvsCommand = diData.NvsCommandWrite;
                nvsCommand.BeginWrite(NVSWriteCommand.SaveAllToNonvolatileMemory, SendPriority, null, NVSWriteCallback);

                this.Close();
            }
        }

        private void NVSWriteCallback(ResponseMessage<KindredData<NVSWriteCommand>> response)
        {
            // Success shows a localized status box; a failure goes to TaskManager with the stored
            // invoker.
            if (response.ResultInfo.IsSuccess)
            {
                MessageBoxLocalized.Show(Resources.SuccessMessage_NVSOperation, Resources.NVSStatus);
            }
            else
                TaskManager.ShowIfError(response.ResultInfo, Win32WindowWrapper.CurrentProcessWindow, m_mainInvoker);
        }
    }

    /// <summary>
    /// Used to tag the controls that are part of the configuration panels for the DPI drivers.  Used to determine
    /// whether the currently displayed control has pending changes
    /// </summary>
    public interface IDpiConfigurationControl : IPendingChanges
    {
        /// <summary>
        /// Part of the contract used to check whether the displayed DPI configuration control has
        /// pending changes.
        /// </summary>
        IBaseUserControl.ModulePort CurrentModulePort { get; set; }

        string PortText { get; }

        string UserText { get; }

        void SetHostOptions(IBaseUserControl.IUDCHost host);

    }
}
