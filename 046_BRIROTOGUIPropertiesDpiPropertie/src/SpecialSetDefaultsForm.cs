/*
 * Offers three levels of resetting a DPI module to defaults and sends the chosen one as a
 * nonvolatile-memory command. The constructor sets which radio buttons are enabled and checked
 * from the device's connection state and its extended support bits. The click handler maps the
 * checked button to a command and starts an asynchronous high-priority write. It closes without
 * waiting, and the callback reports only failures.
 */
using System;
using System.Windows.Forms;
using BRIROTO.DataModel;
using BRIROTO.GUI.Properties.DpiProperties.Properties;
using BRIROTO.GUI.Utilities;
using BRIROTO.StdDrive.DPI;
using BRIROTO.StdDrive.DPI.Parameters;
using ElnoVan;
using BRIROTO.BasicObjects;
using BRIROTO.StdDrive.DPI.DeviceInfo;
using BRIROTO.StdDrive.BasicObjects;

namespace BRIROTO.GUI.Properties.DpiProperties
{
    public partial class SpecialSetDefaultsForm : Form
    {
        Module m_Module = null;
        private ThreadInvoker m_mainInvoker = null;

        public SpecialSetDefaultsForm(Module module)
        {
            m_Module = module;
            m_mainInvoker = ThreadInvoker.Current;
            InitializeComponent();

            IDpiDeviceInfoClass diData;
            if (module.Data_TryGetValue<IDpiDeviceInfoClass>(out diData))
            {
                // Third option is the fallback; radio buttons sharing the form as parent uncheck
                // each other, so later choices replace it.
                radioButton3.Checked = true;
                if (m_Module.Node.Connection.IsConnected && m_Module.Node.Connection.IsOnline)
                {
                    // Example: both bits set leaves radioButton1 checked and radioButton2 enabled
                    // but unchecked; only CanSceneReset checks radioButton2; neither keeps
                    // radioButton3.
                    if (EnumHelper.IsBitSetUInt64(diData.ExtendedSupportBits.ConstantOptions, DpiProductExtendedSupportOptions.CanCompleteSceneReset))
                    {
                        radioButton1.Enabled = true;
                        radioButton1.Checked = true;
                    }
                    else
                        radioButton1.Enabled = false;

                    if (EnumHelper.IsBitSetUInt64(diData.ExtendedSupportBits.ConstantOptions, DpiProductExtendedSupportOptions.CanSceneReset))
                    {
                        radioButton2.Enabled = true;
                        radioButton2.Checked = !radioButton1.Checked;
                    }
                    else
                        radioButton2.Enabled = false;

                    // Skips the offline branch below.
                    return;
                }
                else
                {
                    // Offline or disconnected: only the product-defaults option can be picked.
                    radioButton1.Enabled = false;
                    radioButton2.Enabled = false;
                    radioButton3.Checked = true;
                }
            }
        }

        private void OnBtnClick_SetDefaults(object sender, EventArgs e)
        {
            if (m_Module == null)
                return;

            IDpiParameterClass diData;
            if (!m_Module.Data_TryGetValue<IDpiParameterClass>(out diData))
                return;

            const MessagePriority SendPriority = MessagePriority.High;
            IDpiNvsCommandValue nvsCommandWrite = diData.NvsCommandWrite;

            if (radioButton1.Checked)
            {
                nvsCommandWrite.BeginWrite(NVSWriteCommand.RecallAllNvsSceneReset, SendPriority, null, SetDefaultsCallback);
            }
            else if (radioButton2.Checked)
            {
                nvsCommandWrite.BeginWrite(NVSWriteCommand.RecallAllNvsSceneResetLeaveUserText, SendPriority, null, SetDefaultsCallback);
            }
            else
            {
                // Reached when radioButton3 is checked or none is.
                nvsCommandWrite.BeginWrite(NVSWriteCommand.RecallAllProductDefaultsExceptUserText, SendPriority, null, SetDefaultsCallback);
            }

            Close();
        }

        private void SetDefaultsCallback(ResponseMessage<KindredData<NVSWriteCommand>> response)
        {
            // Unlike NVSForm, success shows no message.
            if (!response.ResultInfo.IsSuccess)
                TaskManager.ShowIfError(response.ResultInfo, Win32WindowWrapper.CurrentProcessWindow, m_mainInvoker);
        }
    }
}
