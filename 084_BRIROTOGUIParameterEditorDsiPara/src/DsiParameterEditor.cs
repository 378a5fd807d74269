/*
 * Edits one DSI parameter item in a dialog, building a type-specific editor control and keeping it
 * in step with the device. A TimedUpdates poller with a 500 ms period watches the item's scaled
 * value. For parameters that are read-only while running, it also watches the drive's network
 * status bits. Each callback is forwarded to the GUI thread through m_mainInvoker. There, fresh
 * reads are pushed into the editor until the user's first edit, and read-only state is recomputed
 * from host support bits, descriptor flags and the value's write check. OK writes through the
 * editor and closes the dialog on success.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.StdDrive.DSI;
using BRIROTO.StdDrive.DPI;
using BRIROTO.GUI.ParameterEditor.Controls;
using BRIROTO.GUI.Utilities;
using BRIROTO.GUI.ParameterEditor.DsiParameterEditor.Properties;

using ElnoVan;
using BRIROTO.GUI.IBaseUserControl;

namespace BRIROTO.GUI.ParameterEditor.DsiParameterEditor
{
    public partial class DsiParameterEditor : Form
    {
        /// <summary>
        /// Optional host; it stays null with the first two constructors, which is why every use is
        /// guarded by a null check.
        /// </summary>
        private IUDCHost _udcHost;
        private bool m_isIOParameter;
        private IDsiDriveNetworkIo m_dsiNetworIO;
        /// <summary>
        /// Last seen Running bit and host ForceReadOnly bit, so StatusUpdate recomputes read-only
        /// state only when one of them changes.
        /// </summary>
        private bool m_prevRunning;
        private bool m_prevHostForceReadOnly;
        /// <summary>
        /// Serialises timer-driven refreshes against user edits touching m_sendReadUpdates and the
        /// listen list.
        /// </summary>
        private object lockObject = new object();

        public DsiParameterEditor()
        {
            InitializeComponent();

            // Reads current data every 500 ms and calls back every time with the items that
            // changed; sources are attached later by the Item setter.
            m_timedUpdates = new TimedUpdates(
                new TimeSpan(0, 0, 0, 0, 500),
                MessagePriority.Normal,
                DataInvalidation.ReadCurrent,
                CallbackData.ItemsChanged,
                CallbackFrequency.EveryTime);
            m_timedUpdates.Update += new EventHandler<TimedUpdateEventArgs>(m_timedUpdates_Update);
        }

        public DsiParameterEditor(IDsiParameterItem item, string deviceHelp)
            : this()
        {
            DeviceHelp = deviceHelp;
            // DeviceHelp must be set before Item, because the Item setter builds the editor and
            // GetEditor copies DeviceHelp into it.
            Item = item;
        }

        public DsiParameterEditor(IDsiParameterItem item, string deviceHelp, IUDCHost host)
            : this()
        {
            _udcHost = host;

            DeviceHelp = deviceHelp;
            Item = item;

            // Only IUDCHost2 raises read-only change notifications; the handler is detached again
            // in Dispose.
            if (_udcHost is IUDCHost2)
            {
                ((IUDCHost2)_udcHost).OnHostReadOnlyStatusChanged += new EventHandler(_udcHost_OnHostReadOnlyStatusChanged);
            }
        }

        public DsiParameterEditor(IDsiParameterItem paramItem, string deviceHelp, IUDCHost iUDCHost, bool ioParameter)
            : this(paramItem, deviceHelp, iUDCHost)
        {
            m_isIOParameter = ioParameter;
            // Recomputed here because the Item setter already ran UpdateReadOnly while
            // m_isIOParameter was still false.
            UpdateReadOnly();
        }

        void _udcHost_OnHostReadOnlyStatusChanged(object sender, EventArgs e)
        {
            if (!this.IsDisposed)
            {
                // The host may raise the event from another thread; Invoke runs UpdateReadOnly on
                // the form's thread and waits for it.
                if (this.InvokeRequired)
                {
                    this.Invoke(new Action(UpdateReadOnly));
                }
                else
                {
                    UpdateReadOnly();
                }
            }
        }

        void m_timedUpdates_Update(object sender, TimedUpdateEventArgs e)
        {
            // Posts to the thread captured in m_mainInvoker when the form was created, without
            // blocking the poller.
            m_mainInvoker.BeginThreadInvoke(
                new Action<TimedUpdateEventArgs>(TimedUpdate_GUI),
                e);
        }

        private void TimedUpdate_GUI(TimedUpdateEventArgs e)
        {
            // A callback can still arrive after the form closes; controls must not be touched
            // then.
            if (this.IsDisposed || this.Disposing)
            {
                return;
            }
            
            lock (lockObject)
            {
                foreach (TimedUpdateInfo info in e.CurrentUpdates)
                {
                    // A change of the scaled value refreshes the editor from the last read, which
                    // UpdateValues ignores once the user has edited.
                    if (ReferenceEquals(info.DataSource, paramItem.ScaledValue))
                    {
                        UpdateValues(null);
                    }
                    else if (!ReferenceEquals(m_dsiNetworIO,null) &&
                             ReferenceEquals(m_dsiNetworIO.StatusBits, info.DataSource))
                    {
                        StatusUpdate(e);
                    }
                }
            }
        }

        private void StatusUpdate(TimedUpdateEventArgs e)
        {
            IDsiDriveNetworkIo networkIo;
            lock (this)
            {
                networkIo = m_dsiNetworIO;
            }

            if (networkIo.IsNull())
            {
                return;
            }

            // Reads the Running flag from the last polled status word.
            bool isRunning = EnumHelper.IsBitSetUInt16(m_dsiNetworIO.StatusBits.LastRead.Value_Data, DsiNetworkStatuses.Running);

            bool hostReadOnly = _udcHost.IsNotNull() && EnumHelper.IsBitSetUInt32(_udcHost.SupportBits, UDCHostSupportBits.ForceReadOnly);

            if (isRunning == m_prevRunning && hostReadOnly == m_prevHostForceReadOnly)
            {
                return;
            }

            m_prevRunning = isRunning;
            m_prevHostForceReadOnly = hostReadOnly;

            UpdateReadOnly();
        }

        /// <summary>
        /// Checks run in a fixed order and each match overwrites the message, so the last one wins.
        /// For example, with host ForceReadOnly set and a read-only descriptor, the editor shows
        /// ValueEditNotChangeable. A failed CanWrite outranks everything else.
        /// </summary>
        private void UpdateReadOnly()
        {
            string hostMessage = string.Empty;
            bool readOnly = false;

            if (_udcHost.IsNotNull() && EnumHelper.IsBitSetUInt32(_udcHost.SupportBits, UDCHostSupportBits.ForceReadOnly))
            {
                hostMessage = Resources.ValueEditHostReadOnly;
                readOnly = true;
            }

            if (paramItem.Descriptor.ReadOnly)
            {
                hostMessage = Resources.ValueEditNotChangeable;
                readOnly = true;
            }

            // m_prevRunning is only updated by StatusUpdate, so this applies only when status bits
            // were subscribed in the Item setter.
            if (m_prevRunning && paramItem.Descriptor.ReadOnlyIfRunning && !paramItem.Descriptor.ReadOnly)
            {
                hostMessage = Resources.ValueEditRunReadOnly;
                readOnly = true;
            }

            // Parameters flagged as I/O are locked when the host reports CommRead; IUDCHost2
            // supplies the datalink configuration location as the message.
            if (m_isIOParameter && _udcHost != null && EnumHelper.IsBitSetUInt32(_udcHost.SupportBits, UDCHostSupportBits.CommRead))
            {
                hostMessage = (_udcHost is IUDCHost2) ? ((_udcHost as IUDCHost2).DatalinkConfigLocation) : Resources.ValueEditNotChangeable;
                readOnly = true;
            }

            CanWorkResult writeResult = paramItem.InternalValue.CanWrite();
            if (writeResult.CanWork == CanWork.No)
            {
                hostMessage = writeResult.ErrorMessage.Header;
                readOnly = true;
            }

            IDsiParameterEditor ed = currentEditor as IDsiParameterEditor;
            if (ed.IsNotNull())
            {
                ed.SetReadOnly(readOnly, hostMessage);
            }
            // Kept for UpdateOkButton, which disables OK while read-only.
            m_readOnly = readOnly;
        }

        public IDsiParameterItem Item
        {
            get
            {
                return paramItem;
            }
            set
            {
                // Stored first because SetParamItemInfo and GetEditor read Item; value must be
                // non-null since its members are used directly.
                paramItem = value;
                SetParamItemInfo();
                Text = string.Format("{0} - {1}", value.Number, value.Name);

                // Clearing drops the previous item's sources when Item is reassigned.
                m_timedUpdates.ReadUpdates.Clear();
                m_timedUpdates.ListenUpdates.Clear();
                m_timedUpdates.ReadUpdates.Add(value.ScaledValue.ReadSource);
                m_timedUpdates.ListenUpdates.Add(value.ScaledValue);

                // Status bits are watched only when the flag can actually change the result
                // (read-only if running, but not always read-only) and the owner's owner provides
                // network I/O.
                if (paramItem.Descriptor.ReadOnlyIfRunning && !paramItem.Descriptor.ReadOnly &&
                    value.Owner.Owner.Data_TryGetValue<IDsiDriveNetworkIo>(out m_dsiNetworIO))
                {
                    m_timedUpdates.ReadUpdates.Add(m_dsiNetworIO.StatusBits.ReadSource);
                    m_timedUpdates.ListenUpdates.Add(m_dsiNetworIO.StatusBits);
                }

                // Polling starts only once every source is registered.
                m_timedUpdates.StartUpdates();

                UpdateReadOnly();
            }
        }

        public string DeviceHelp
        {
            get
            {
                return m_deviceHelp;
            }
            set
            {
                m_deviceHelp = value;
            }
        }

        private void SetParamItemInfo()
        {
            dsiParameterSettings1.Item = Item;

            // Each assignment builds a fresh editor, and the tab is cleared so only the new one is
            // shown.
            currentEditor = GetEditor(paramItem.Descriptor.ParameterType);

            valueTab.Controls.Clear();
            currentEditor.Visible = true;
            currentEditor.Location = new Point(0, 0);
            valueTab.Controls.Add(currentEditor);
        }

        /// <summary>
        /// Boolean and BitEnum share the bit editor. Float, Integer and any other type fall back to
        /// the basic editor. Every returned control is cast to IDsiParameterEditor.
        /// </summary>
        private UserControl GetEditor(DsiParameterType type)
        {
            UserControl newEditor;
            switch (type)
            {
                case DsiParameterType.Boolean:
                case DsiParameterType.BitEnum:
                    newEditor = new DsiParameterEditor_BitEnum();
                    break;
                case DsiParameterType.ValueEnum:
                    newEditor = new DsiParameterEditor_ValueEnum();
                    break;

                case DsiParameterType.Float:
                case DsiParameterType.Integer:
                default:
                    newEditor = new DsiParameterEditor_Basic();
                    break;
            }


            IDsiParameterEditor editor = (IDsiParameterEditor)newEditor;
            editor.ParameterHelp = DeviceHelp;
            editor.Item = Item;
            editor.ValueChanged += new EventHandler<EventArgs>(editor_ValueChanged);
            // Captured for F1 help while the value tab is selected.
            editorHelpContext = editor.HelpContext;
            newEditor.Margin = new Padding(0);
            return newEditor;
        }

        void OKbutton_Click(object sender, EventArgs e)
        {
            // A failed write that was not cancelled shows the result details and keeps the dialog
            // open; a cancelled write just stays open.
            ResultInfo result = (currentEditor as IDsiParameterEditor).WriteValue();
            if (result.IsSuccess)
            {
                this.DialogResult = DialogResult.OK;
                Close();
            }
            else if (!result.IsCanceled)
            {
                ResultInfoForm results = new ResultInfoForm(result);
                results.ShowDialog(this);
            }
        }

        void CancelButton_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            Close();
        }

        /// <summary>
        /// The first user edit stops timer refreshes from overwriting the user's input.
        /// </summary>
        void editor_ValueChanged(object sender, EventArgs e)
        {
            lock (lockObject)
            {
                m_sendReadUpdates = false;
                m_timedUpdates.ListenUpdates.Remove(paramItem.InternalValue);
            }

            m_userMadeChange = true;

            // The raising editor supplies the edited value, which is echoed back through
            // UpdateValues.
            DsiInternalValue value = ((IDsiParameterValueEditor)sender).InternalValue;

            UpdateValues(value);

            UpdateOkButton();
        }

        void UpdateOkButton()
        {
            // OK needs a user change, a writable state and, for value editors, valid input.
            bool okEnabled = m_userMadeChange;

            okEnabled &= !m_readOnly;

            if (currentEditor as IDsiParameterValueEditor  != null)
            {
                IDsiParameterValueEditor valEditor = (IDsiParameterValueEditor)currentEditor;
                okEnabled &= valEditor.Valid;
            }
            OKbutton.Enabled = okEnabled;
        }

        /// <summary>
        /// Null means refresh from the last read value and is skipped after a user edit; a non-null
        /// value is the user's own and is always applied.
        /// </summary>
        void UpdateValues(DsiInternalValue value)
        {
            lock (lockObject)
            {
                if (value == null)
                {
                    if (!m_sendReadUpdates)
                    {
                        return;
                    }

                    value = paramItem.InternalValue.LastRead.Value_Data;
                }
                if (currentEditor as IDsiParameterValueEditor != null)
                {
                    ((IDsiParameterValueEditor)currentEditor).InternalValue = value;
                }
            }
        }

        void DsiParamEditor_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
            // The help topic follows the selected tab: the editor's context for the value tab,
            // otherwise the attributes topic.
            string helpMessage = exTabControl1.SelectedTab == valueTab ? editorHelpContext : _attributeHelp;

            if (_udcHost.IsNotNull())
            {
                _udcHost.DisplayHelpTopic(helpMessage);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
            if (disposing)
            {
                // Detaching the host handler keeps the host from calling into a disposed form.
                if (_udcHost != null && _udcHost is IUDCHost2)
                {
                    ((IUDCHost2)_udcHost).OnHostReadOnlyStatusChanged -= new EventHandler(_udcHost_OnHostReadOnlyStatusChanged);
                }

                if (m_timedUpdates != null)
                {
                    m_timedUpdates.Dispose();
                }
            }
        }
    }
}
