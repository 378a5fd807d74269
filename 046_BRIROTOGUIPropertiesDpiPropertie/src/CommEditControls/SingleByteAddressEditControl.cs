/*
 * A WinForms user control that shows a router's configured single-byte network node address in an
 * editable text box and its actual address in a label, and writes edits back to the device.
 * Setting CurrentModulePort resets editing state and starts a two-second polling object that
 * watches the node's write-enable data. When the port's default module yields a router, it also
 * watches the config and actual address parameters. Poll results are matched by source and
 * marshalled to the invoker captured at construction. Two flag fields coordinate editing:
 * m_userEditing marks an unsaved user edit, and m_selfChange marks text set by code so TextChanged
 * ignores it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using BRIROTO.BasicObjects;
using BRIROTO.GUI.IBaseUserControl;
using BRIROTO.GUI.Utilities;
using BRIROTO.StdDrive.DPI;
using BRIROTO.StdDrive.DPI.BasicParameters;
using BRIROTO.StdDrive.DPI.Node;
using BRIROTO.StdDrive.DPI.Router;
using ElnoVan;

namespace BRIROTO.GUI.Properties.DpiProperties.CommEditControls
{
    public class SingleByteAddressEditControl : UserControl, ICommConfig, IPendingChanges
    {
        /// <summary>
        /// Filled by LoadRouterInfo through Data_TryGetValue on the port's default module; every
        /// address read and write goes through it.
        /// </summary>
        private IDpiRouter m_router;

        protected DpiPort m_DpiPort;
        protected ModulePort m_CurrentModulePort;

        private DataModel.TimedUpdates m_updates;
        private ThreadInvoker m_mainInvoker;

        [Flags]
        enum EditingInfo : uint
        {
            None        = 0x00000000,
            NodeAddress = 0x00000001,

            All         = 0x00000001
        };

        /// <summary>
        /// Set when the user types, cleared when the edit is written or discarded; drives the Apply
        /// button and GetPendingChanges.
        /// </summary>
        EditingInfo m_userEditing;
        /// <summary>
        /// Set around programmatic text assignments so textBox1_TextChanged does not count them as
        /// user edits.
        /// </summary>
        EditingInfo m_selfChange;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label labelConfigAddress;
        private System.Windows.Forms.Button buttonApply;
        private System.Windows.Forms.Label labelWarning;
        private System.Windows.Forms.PictureBox pictureBoxWarning;
        private System.Windows.Forms.TextBox textBoxConfigAddressValue;
        private System.Windows.Forms.Label labelActualAddress;
        private System.Windows.Forms.Label labelActualAddressValue;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;

        public SingleByteAddressEditControl()
        {
            InitializeComponent();
            m_mainInvoker = ThreadInvoker.Current;
            // Polls watched data sources every two seconds; the sources are added to ReadUpdates
            // later, once a port and router are known.
            m_updates = new global::BRIROTO.DataModel.TimedUpdates(new TimeSpan(0, 0, 2),
                                                                  MessagePriority.Normal,
                                                                  DataModel.DataInvalidation.Yes,
                                                                  DataModel.CallbackData.Yes,
                                                                  DataModel.CallbackFrequency.EveryInterval);
            m_updates.Update += new EventHandler<DataModel.TimedUpdateEventArgs>(m_updates_Update);
        }

        #region ICommConfig Members

        public BRIROTO.GUI.IBaseUserControl.ModulePort CurrentModulePort
        {
            get
            {
                return m_CurrentModulePort;
            }
            set
            {
                // Drops sources watched for a previous port before the new port's sources are
                // added.
                m_updates.ReadUpdates.Clear();

                m_updates.StartUpdates();

                // reset editing...any pending changes lost...this event likely caused by user hitting cancel
                m_userEditing = EditingInfo.None;
                // Stays set until ConfigAddressUpdateForRead clears the bit; if no router is
                // found, it stays set and typing is not tracked as an edit.
                m_selfChange = EditingInfo.NodeAddress;

                m_CurrentModulePort = value;
                m_DpiPort = value.Module as DpiPort;

                // find something that will changes when "advanced" mode is changed
                m_updates.ReadUpdates.Add(m_DpiPort.Node.WriteEnabled);

                // With m_userEditing just reset to None, this always disables Apply here.
                EnableApplyButton();

                LoadRouterInfo();
            }
        }

        #endregion

        private void LoadRouterInfo()
        {
            // Address loading happens only when a default module exists and its data is a router.
            if (m_DpiPort.DefaultModule.IsNotNull() &&
                m_DpiPort.DefaultModule.Data_TryGetValue(out m_router))
            {
                // Each Load method shows the last-read value first, then adds the parameter to
                // polling.
                LoadConfigAddress();
                LoadActualAddress();
            }
        }

        /// <summary>
        /// Builds two lines, for example the NetworkAddress resource, a space and the configured
        /// value, then the actual-address resource and its display string, each ending in a
        /// newline.
        /// </summary>
        public string Text2Print()
        {
            string text;
            text = string.Concat(global::BRIROTO.GUI.Properties.DpiProperties.Properties.Resources.NetworkAddress, " ",
                ((SingleByteAddress) m_router.NetworkNodeAddress.LastRead.Value_Data).Value,
                System.Environment.NewLine,
                global::BRIROTO.GUI.Properties.DpiProperties.Properties.Resources.NetworkAddressActual, " ",
                m_router.NetAddressActualParameter.ScaledValue.LastRead.Value_String, System.Environment.NewLine);
            return text;
        }

        /// <summary>
        /// Identifies each update by reference identity of its data source against the three
        /// watched objects and posts the matching UI refresh asynchronously; updates from other
        /// sources are ignored.
        /// </summary>
        void m_updates_Update(object sender, global::BRIROTO.DataModel.TimedUpdateEventArgs e)
        {
            foreach (var update in e.CurrentUpdates)
            {
                if (object.ReferenceEquals(update.DataSource, m_DpiPort.Node.WriteEnabled))
                {
                    m_mainInvoker.BeginThreadInvoke(new Action<KindredData<DpiWriteEnable>>(UpdateWriteEnabled),
                                                    update.Data);
                }
                else if (object.ReferenceEquals(update.DataSource, m_router.NetAddressConfigParameter.ScaledValue))
                {
                    m_mainInvoker.BeginThreadInvoke(new Action(ConfigAddressUpdateForRead));
                }
                else if (object.ReferenceEquals(update.DataSource, m_router.NetAddressActualParameter.ScaledValue))
                {
                    m_mainInvoker.BeginThreadInvoke(new Action(ActualAddressUpdateForRead));
                }
            }
        }

        /// <summary>
        /// The argument is unused; EnableConfigAddress re-reads the write-enable value through
        /// LastRead.
        /// </summary>
        void UpdateWriteEnabled(KindredData<DpiWriteEnable> lastRead)
        {
            EnableConfigAddress();
        }

        #region Actual Address

        void LoadActualAddress()
        {
            ActualAddressUpdateForRead();

            m_updates.ReadUpdates.Add(m_router.NetAddressActualParameter.ScaledValue);
        }

        void ActualAddressUpdateForRead()
        {
            labelActualAddressValue.Text = m_router.NetAddressActualParameter.ScaledValue.LastRead.Value_String;
        }

        #endregion

        #region Addresses

        void LoadConfigAddress()
        {
            ConfigAddressUpdateForRead();

            m_updates.ReadUpdates.Add(m_router.NetAddressConfigParameter.ScaledValue);
        }

        /// <summary>
        /// While the text box has focus, the config address is removed from polling so poll results
        /// cannot overwrite what the user is typing.
        /// </summary>
        private void textBox1_Enter(object sender, EventArgs e)
        {
            m_updates.ReadUpdates.Remove(m_router.NetworkNodeAddress);
            
            m_updates.ReadUpdates.Remove(m_router.NetAddressConfigParameter.ScaledValue);
        }

        /// <summary>
        /// Counts each non-programmatic change as an edit and clamps a parsed value to the router's
        /// range; with a maximum of 63, typing 70 rewrites the text to "63", which re-enters this
        /// handler and passes. Text that does not parse as an int still counts as an edit.
        /// </summary>
        private void textBox1_TextChanged(object sender, EventArgs e)
        {
            // local edit
            if (m_selfChange.IsBitSet(EditingInfo.NodeAddress))
            {
                return;
            }

            m_userEditing |= EditingInfo.NodeAddress;

            int prg = 0;
            if (int.TryParse(textBoxConfigAddressValue.Text, out prg))
            {
                if (prg > (m_router.MaxNodeAddress as SingleByteAddress).Value)
                {
                    prg = (m_router.MaxNodeAddress as SingleByteAddress).Value;
                    
                    textBoxConfigAddressValue.Text = prg.ToString();
                }
                else if (prg < (m_router.MinNodeAddress as SingleByteAddress).Value)
                {
                    prg = (m_router.MinNodeAddress as SingleByteAddress).Value;
                    
                    textBoxConfigAddressValue.Text = prg.ToString();
                }       
            }
            
            EnableApplyButton();
        }

        private void textBox1_Leave(object sender, EventArgs e)
        {
            // Empty text on leaving is refilled from NetworkNodeAddress's last read, guarded by
            // m_selfChange so the refill is not counted as an edit.
            if (textBoxConfigAddressValue.Text.Length < 1)
            {
                m_selfChange |= EditingInfo.NodeAddress;
                textBoxConfigAddressValue.Text = ((SingleByteAddress)m_router.NetworkNodeAddress.LastRead.Value_Data).ToString();
                m_selfChange &= ~EditingInfo.NodeAddress;
            }

            // Without an edit there is nothing to protect, so polling resumes now.
            if (!m_userEditing.IsBitSet(EditingInfo.NodeAddress))
            {
                m_updates.ReadUpdates.Add(m_router.NetAddressConfigParameter.ScaledValue);
            }
        }

        private void textBox1_KeyPress(object sender, KeyPressEventArgs e)
        {
            // A KeyPress marked Handled is not inserted into the text box.
            char nonNumberEntered = '\b';
            // Allows only digits and Backspace
            e.Handled = !char.IsDigit(e.KeyChar) && e.KeyChar != nonNumberEntered;
        }

        /// <summary>
        /// This does not change the status bar.  Read callbacks should set the status bar
        /// </summary>
        private void ConfigAddressUpdateForRead()
        {
            // Only the NodeAddress bit is set and then cleared, leaving any other bit as it was.
            m_selfChange |= EditingInfo.NodeAddress;
            textBoxConfigAddressValue.Text = m_router.NetAddressConfigParameter.ScaledValue.LastRead.Value_String;
            m_selfChange &= ~EditingInfo.NodeAddress;
        }

        private void EnableConfigAddress()
        {
            bool enableEdit = true;
            // The text box is editable only while the last-read write-enable value reports
            // CanWrite.
            if (!m_DpiPort.Node.WriteEnabled.LastRead.Value_Data.CanWrite)
            {
                enableEdit = false;
            }

            textBoxConfigAddressValue.Enabled = enableEdit;
        }

        #endregion

        /// <summary>
        /// Writes the edited address asynchronously through the config parameter; with no pending
        /// edit it reports success to guiCallback at once. When the text does not parse as a byte
        /// (0 to 255), nothing is written and guiCallback is not invoked.
        /// </summary>
        private void ApplyConfigAddress(Response guiCallback)
        {
            byte val;

            Response<KindredData<DpiParameterData>> response = null;

            if (!m_userEditing.IsBitSet(EditingInfo.NodeAddress))
            {
                guiCallback(new ResponseMessage(null, ResultInfo.GetSuccessResult(), DateTime.MinValue));
                return;
            }

            m_userEditing &= ~EditingInfo.NodeAddress;   // preemptively act like disabling network

            if (byte.TryParse(textBoxConfigAddressValue.Text, out val))
            {
                IDpiBasicParameterValue prmConfig = m_router.NetAddressConfigParameter.InternalValue;

                DpiParameterData config = DpiParameterData.Create(val,
                                                                  m_router.NetAddressConfigParameter.Descriptor);

                // guiCallback travels with the write; the response handler casts r.UserToken back
                // to Response and runs it on the main invoker's thread with the response.
                prmConfig.BeginWrite(config,
                                     MessagePriority.Normal,
                                     guiCallback,
                                     response = delegate(ResponseMessage<KindredData<DpiParameterData>> r)
                                     {
                                         m_mainInvoker.BeginThreadInvoke((Response)r.UserToken, r);
                                     });

                // Polling of the config address resumes once the write has been started.
                m_updates.ReadUpdates.Add(m_router.NetAddressConfigParameter.ScaledValue);
            }
        }

        private void EnableApplyButton()
        {
            // Apply is enabled only when an edit is pending and the node currently allows writes.
            bool enable = true;
            if (m_userEditing == EditingInfo.None)
            {
                enable = false;
            }
            else if (!m_DpiPort.Node.WriteEnabled.LastRead.Value_Data.CanWrite)
            {
                enable = false;
            }

            buttonApply.Enabled = enable;
        }

        private void button1_Click(object sender, EventArgs e)
        {
            {
                // Keeps TextChanged from counting text changes as edits until ApplyClick2 resets
                // the flag.
                m_selfChange = EditingInfo.NodeAddress;

                ApplyConfigAddress(this.ApplyClick2);
            }
        }

        void ApplyClick2(ResponseMessage response)
        {
            // Failures are shown through TaskManager; in both cases m_selfChange is reset and,
            // since ApplyConfigAddress already cleared m_userEditing, the button is re-evaluated.
            if (response.ResultInfo.IsSuccess == false)
            {
                TaskManager.ShowIfError(response.ResultInfo, this, m_mainInvoker);
                m_selfChange = EditingInfo.None;
            }

            m_selfChange = EditingInfo.None;
            EnableApplyButton();
        }

        #region IPendingChanges

        /// <summary>
        /// Returns one "Node Address" entry bound to WriteNodeAddress when an edit is pending,
        /// otherwise an empty list.
        /// </summary>
        public List<PendingChange> GetPendingChanges()
        {
            List<PendingChange> pendingChanges = new List<PendingChange>();

            if (m_userEditing.IsBitSet(EditingInfo.NodeAddress))
            {
                pendingChanges.Add(new PendingChange("Node Address", WriteNodeAddress));
            }

            return pendingChanges;
        }

        /// <summary>
        /// Discards the edit without resetting the text; polling resumes only if an edit was
        /// pending, so the next poll overwrites the typed value.
        /// </summary>
        public void ClearPendingChanges()
        {
            if (m_userEditing.IsBitSet(EditingInfo.NodeAddress))
            {
                m_updates.ReadUpdates.Add(m_router.NetAddressConfigParameter.ScaledValue);
            }
            m_userEditing = EditingInfo.None;
        }

        /// <summary>
        /// Unlike Apply, writes through NetworkNodeAddress as a SingleByteAddress and blocks until
        /// the result arrives; text that does not parse as a byte returns success without writing.
        /// </summary>
        ResultInfo WriteNodeAddress()
        {
            m_userEditing &= ~EditingInfo.NodeAddress;   // preemptively act like disabling network
            byte e;
            if (byte.TryParse(textBoxConfigAddressValue.Text, out e))
            {
                DpiRouterNodeAddress val = new SingleByteAddress(e);

                ResultInfo result = m_router.NetworkNodeAddress.SynchronousWrite(val, MessagePriority.Normal).ResultInfo;
                m_updates.ReadUpdates.Add(m_router.NetAddressConfigParameter.ScaledValue);
                return result;
            }
            return ResultInfo.GetSuccessResult();
        }

        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
            // The polling object is disposed after the base class, and only on an explicit
            // dispose.
            if (disposing && (m_updates != null))
                m_updates.Dispose();
        }

        #region Component Designer generated code

        /// <summary>
        /// Builds the layout from resources and wires the text box's TextChanged, Enter, KeyPress
        /// and Leave handlers and the Apply button's Click handler.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SingleByteAddressEditControl));
            this.labelConfigAddress = new System.Windows.Forms.Label();
            this.buttonApply = new System.Windows.Forms.Button();
            this.labelWarning = new System.Windows.Forms.Label();
            this.pictureBoxWarning = new System.Windows.Forms.PictureBox();
            this.textBoxConfigAddressValue = new System.Windows.Forms.TextBox();
            this.labelActualAddress = new System.Windows.Forms.Label();
            this.labelActualAddressValue = new System.Windows.Forms.Label();
            this.panel1 = new System.Windows.Forms.Panel();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxWarning)).BeginInit();
            this.panel1.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // labelConfigAddress
            // 
            resources.ApplyResources(this.labelConfigAddress, "labelConfigAddress");
            this.labelConfigAddress.Name = "labelConfigAddress";
            // 
            // buttonApply
            // 
            resources.ApplyResources(this.buttonApply, "buttonApply");
            this.buttonApply.Name = "buttonApply";
            this.buttonApply.UseVisualStyleBackColor = true;
            this.buttonApply.Click += new System.EventHandler(this.button1_Click);
            // 
            // labelWarning
            // 
            resources.ApplyResources(this.labelWarning, "labelWarning");
            this.labelWarning.Name = "labelWarning";
            // 
            // pictureBoxWarning
            // 
            resources.ApplyResources(this.pictureBoxWarning, "pictureBoxWarning");
            this.pictureBoxWarning.Image = global::BRIROTO.GUI.Properties.DpiProperties.Properties.Resources.Warning;
            this.pictureBoxWarning.Name = "pictureBoxWarning";
            this.pictureBoxWarning.TabStop = false;
            // 
            // textBoxConfigAddressValue
            // 
            resources.ApplyResources(this.textBoxConfigAddressValue, "textBoxConfigAddressValue");
            this.textBoxConfigAddressValue.Name = "textBoxConfigAddressValue";
            this.textBoxConfigAddressValue.TextChanged += new System.EventHandler(this.textBox1_TextChanged);
            this.textBoxConfigAddressValue.Enter += new System.EventHandler(this.textBox1_Enter);
            this.textBoxConfigAddressValue.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.textBox1_KeyPress);
            this.textBoxConfigAddressValue.Leave += new System.EventHandler(this.textBox1_Leave);
            // 
            // labelActualAddress
            // 
            resources.ApplyResources(this.labelActualAddress, "labelActualAddress");
            this.labelActualAddress.Name = "labelActualAddress";
            // 
            // labelActualAddressValue
            // 
            resources.ApplyResources(this.labelActualAddressValue, "labelActualAddressValue");
            this.labelActualAddressValue.Name = "labelActualAddressValue";
            // 
            // panel1
            // 
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Controls.Add(this.tableLayoutPanel1);
            this.panel1.Controls.Add(this.pictureBoxWarning);
            this.panel1.Controls.Add(this.buttonApply);
            this.panel1.Controls.Add(this.labelWarning);
            this.panel1.Name = "panel1";
            // 
            // tableLayoutPanel1
            // 
            resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
            this.tableLayoutPanel1.Controls.Add(this.textBoxConfigAddressValue, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.labelActualAddress, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.labelActualAddressValue, 1, 1);
            this.tableLayoutPanel1.Controls.Add(this.labelConfigAddress, 0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            // 
            // SingleByteAddressEditControl
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.Controls.Add(this.panel1);
            this.Name = "SingleByteAddressEditControl";
            ((System.ComponentModel.ISupportInitialize)(this.pictureBoxWarning)).EndInit();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion
    }
}
