/*
 * Edits a router's single-byte node address for a module and shows the address the device actually
 * reports. Setting CurrentModule unhooks the previous router, takes a router from the module's
 * data, and shows the actual-address row only while the connection is both connected and online.
 * It then loads both values and subscribes to the router's change events, whose handlers post UI
 * updates through the invoker captured at construction. User typing sets a bit in m_userEditing,
 * which enables Apply and is reported as a pending change. m_selfChange marks the control's own
 * writes to the text box so they are not taken for user edits.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Windows.Forms;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.DataModel.UseComm;
using BRIROTO.GUI.Utilities;
using BRIROTO.StdDrive.DSI;
using BRIROTO.StdDrive.DSI.Router;
using ElnoVan;

namespace BRIROTO.GUI.Properties.DsiProperties.CommEditControls
{
    public partial class SingleByteAddressEditControl : UserControl, IDsiCommConfig, IPendingChanges
    {
        private IDsiRouter  m_router;
        protected Module    m_CurrentModule;

        /// <summary>
        /// Bits for fields the user has changed but not yet applied. Any set bit enables Apply and
        /// yields a pending change.
        /// </summary>
        private        EditingInfo  m_userEditing       = EditingInfo.None;
        /// <summary>
        /// Bits set while the control itself writes the text box, so textBox1_TextChanged ignores
        /// that write.
        /// </summary>
        private        EditingInfo  m_selfChange        = EditingInfo.None;
        /// <summary>
        /// Captured in the constructor. Router event handlers post their work through it rather
        /// than touching the controls directly.
        /// </summary>
        private        ThreadInvoker m_mainInvoker = null;
        private bool m_bReadOnly;

        public String Text2Print()
        {
            // Produces two lines, configured address then actual address; {4} supplies the newline
            // after each. The actual address goes through Math2.ToBitString, unlike the label,
            // which uses ToString.
            return String.Format("{0} {1}{4}{2} {3}{4}", Properties.Resources.NetworkAddress, m_router.SingleByteAddress, Properties.Resources.NetworkAddressActual, Math2.ToBitString(m_router.ActualByteAddress), Environment.NewLine);
        }

        public SingleByteAddressEditControl()
        {
            InitializeComponent();

            m_mainInvoker = ThreadInvoker.Current;
        }

        #region Current Module

        public Module CurrentModule
        {
            get { return m_CurrentModule; }
            set
            {
                // Reassigning the module discards any unapplied edit.
                m_userEditing = EditingInfo.None;
                // NodeAddressUpdateForRead clears this bit after its write. If no router gets
                // loaded, the bit stays set and textBox1_TextChanged ignores typing.
                m_selfChange = EditingInfo.NodeAddress;

                // Unhooks the previous router before LoadRouterInfo hooks again, so reassigning
                // leaves one handler per event and a replaced router no longer calls in.
                if (m_router.IsNotNull())
                {
                    m_router.OnSingleByteChanged -= m_router_OnSingleByteChanged;
                    m_router.OnActualByteChanged -= m_router_OnActualByteChanged;
                }

                m_CurrentModule = value;

                if (m_CurrentModule.IsNotNull())
                {
                    // LoadRouterInfo below acts only if m_router ends up non-null.
                    m_CurrentModule.Data_TryGetValue(out m_router);

                    if ((m_CurrentModule.Node.Connection.IsConnected && m_CurrentModule.Node.Connection.IsOnline))
                    {
                        labelActualAddress.Visible = true;
                        labelActualAddressValue.Visible = true;
                    }
                    else
                    {
                        labelActualAddress.Visible = false;
                        labelActualAddressValue.Visible = false;
                    }
                }

                // m_userEditing was just cleared, so this disables Apply.
                EnableApplyButton();
                LoadRouterInfo();

            }
        }

        /// <summary>
        /// Each Load call subscribes to one router event, so the unhooking in the CurrentModule
        /// setter must come first.
        /// </summary>
        private void LoadRouterInfo()
        {
            if (m_router.IsNotNull())
            {
                LoadNodeAddress();
                LoadActualAddress();
            }
        }

        #region Node Address
        private void LoadNodeAddress()
        {
            //First call the worker Thread code directly for a quick initial update of the GUI as we know this is called on the Main Thread.
            NodeAddressUpdateForRead();

            //Now register for the events that keep the GUI in synch should a change occur.
            m_router.OnSingleByteChanged += m_router_OnSingleByteChanged;
        }

        private void m_router_OnSingleByteChanged(object sender, PropertyChangedEventArgs e)
        {
            // The update runs later on the invoker's thread and reads the router's value at that
            // time, not the value current when the event was raised.
            m_mainInvoker.BeginThreadInvoke(new Action(NodeAddressUpdateForRead));
        }

        private void NodeAddressUpdateForRead()
        {
            // The bit is set only around the write, so the resulting TextChanged neither clamps
            // nor flags an edit.
            m_selfChange |= EditingInfo.NodeAddress;
            textBoxConfigAddressValue.Text = m_router.SingleByteAddress.ToString();
            m_selfChange &= ~EditingInfo.NodeAddress;
        }

        /// <summary>
        /// If the user is making edits and the Node broadcasts a new Node Address
        /// the list of times expensive operations.  Disable the events to prevent this
        /// Once the user presses the Apply button the event will be hooked up again.
        /// </summary>
        private void textBox1_Enter(object sender, EventArgs e)
        {
            // Re-subscribing happens in textBox1_Leave when nothing was edited, in
            // ApplyNodeAddress, or in ClearPendingChanges.
            m_router.OnSingleByteChanged -= m_router_OnSingleByteChanged;
        }

        private void textBox1_TextChanged(object sender, EventArgs e)
        {
            if (m_selfChange.IsBitSetUInt32(EditingInfo.NodeAddress))
                return;

            int iValue;
            // Clamps to the router's range. For example, if MaximumAddress were 63, typing "70"
            // rewrites the text to "63". That write raises TextChanged again, which parses in
            // range and flags the edit. Text that does not parse, such as an empty box, skips
            // clamping but still counts as an edit.
            if (int.TryParse(textBoxConfigAddressValue.Text, out iValue))
            {
                if (iValue > m_router.MaximumAddress)
                {
                    iValue = m_router.MaximumAddress;
                    textBoxConfigAddressValue.Text = iValue.ToString();
                }
                else if (iValue < m_router.MinimumAddress)
                {
                    iValue = m_router.MinimumAddress;
                    textBoxConfigAddressValue.Text = iValue.ToString();
                }
            }

            m_userEditing |= EditingInfo.NodeAddress;
            EnableApplyButton();
        }

        /// <summary>
        /// Allows the user to only enter digits and Backspace characters
        /// </summary>
        private void textBox1_KeyPress(object sender, KeyPressEventArgs e)
        {
            char backSpace = (char)8;

            // Setting Handled drops the keystroke, so only digits and backspace reach the box.
            e.Handled = !(char.IsDigit(e.KeyChar) || (e.KeyChar == backSpace));
        }

        private void textBox1_Leave(object sender, EventArgs e)
        {
            if (textBoxConfigAddressValue.Text.Length < 1)
            {
                // This write is not marked in m_selfChange, so TextChanged flags it as a user
                // edit, and the check below then leaves the handler unhooked.
                textBoxConfigAddressValue.Text = m_router.SingleByteAddress.ToString();
            }

            // Without an edit there is nothing to protect, so device updates are hooked again now.
            if (!m_userEditing.IsBitSetUInt32(EditingInfo.NodeAddress))
            {
                // Removing before adding leaves a single subscription whether or not the handler
                // was already attached.
                m_router.OnSingleByteChanged -= m_router_OnSingleByteChanged;
                m_router.OnSingleByteChanged += m_router_OnSingleByteChanged;
            }
        }


        /// <summary>
        /// Shared by the Apply button and by pending changes. It returns success at once when
        /// nothing was edited. Otherwise it clears the edit bit first, writes only text that parses
        /// as a byte (0 to 255), and re-subscribes to configured-address updates.
        /// </summary>
        private ResultInfo ApplyNodeAddress()
        {
            if (!m_userEditing.IsBitSetUInt32(EditingInfo.NodeAddress))
                return ResultInfo.GetSuccessResult();

            m_userEditing &= ~EditingInfo.NodeAddress;

            if (!String.IsNullOrEmpty(textBoxConfigAddressValue.Text))
            {
                byte address;
                // A failed parse writes nothing.
                if (byte.TryParse(textBoxConfigAddressValue.Text, out address))
                    m_router.SingleByteAddress = address;
            }

             m_router.OnSingleByteChanged += m_router_OnSingleByteChanged;

             return ResultInfo.GetSuccessResult();
        }
        #endregion

        #region Actual Address
        private void LoadActualAddress()
        {
            labelActualAddressValue.Text = m_router.ActualByteAddress.ToString();

            m_router.OnActualByteChanged += m_router_OnActualByteChanged;
        }
        private void m_router_OnActualByteChanged(object sender, PropertyChangedEventArgs e)
        {
            m_mainInvoker.BeginThreadInvoke(new Action(ActualAddressUpadateForRead));
        }

        private void ActualAddressUpadateForRead()
        {
            labelActualAddressValue.Text = m_router.ActualByteAddress.ToString();
        }
        #endregion

        #endregion

        #region Generic Methods
        private void EnableApplyButton()
        {
            // Apply is enabled exactly when some edit bit is set.
            buttonApply.Enabled = (m_userEditing != EditingInfo.None);
        }

        private void ApplyButton_Click(object sender, EventArgs e)
        {
            // Replaces the whole flag set. ApplyClick_Thread resets it to None in its finally
            // block.
            m_selfChange = EditingInfo.NodeAddress;

            // Posted to the UI thread, which owns the controls it reads and updates; errors are
            // shown through m_mainInvoker.
            m_mainInvoker.BeginThreadInvoke(new Action(ApplyClick_Thread));
        }

        /// <summary>
        /// Runs each apply method in list order and stops at the first failure, showing only that
        /// error. The finally block restores m_selfChange and recomputes Apply, which ends disabled
        /// once ApplyNodeAddress has cleared its bit.
        /// </summary>
        private void ApplyClick_Thread()
        {
            // If any of these calls return an error then it breaks out of the code to only display the first error
            List<Func<ResultInfo>> applyMethods = new List<Func<ResultInfo>>()
            {
                ApplyNodeAddress,
            };

            try
            {
                foreach (var applyMethod in applyMethods)
                {
                    var result = applyMethod();
                    if (!result.IsSuccess)
                    {
                        TaskManager.ShowIfError(result, this, m_mainInvoker);
                        return;
                    }
                }
            }
            finally
            {
                m_selfChange = EditingInfo.None;

                EnableApplyButton();
            }
        }

        #region Implement the IConfig methods
        /// <summary>
        /// [Flags] lets the bits combine; All equals NodeAddress because only one field is tracked.
        /// </summary>
        [Flags]
        private enum EditingInfo : uint
        {
            None        = 0x0000,
            NodeAddress = 0x0001,
            All         = 0x0001
        }

        public List<PendingChange> GetPendingChanges()
        {
            var pendingChanges = new List<PendingChange>();

            if (m_userEditing.IsBitSetUInt32(EditingInfo.NodeAddress))
            {
                // Running this change through ApplyNodeAddress clears the edit bit and
                // re-subscribes, exactly as the Apply button does.
                pendingChanges.Add(new PendingChange("Node Address", ApplyNodeAddress));
            }

            return pendingChanges;
        }

        public void ClearPendingChanges()
        {
            // An edit implies textBox1_Enter unsubscribed, so the handler is hooked again before
            // the edit bits are dropped. The text box keeps the typed value.
            if (m_userEditing.IsBitSetUInt32(EditingInfo.NodeAddress))
            {
                m_router.OnSingleByteChanged -= m_router_OnSingleByteChanged;
                m_router.OnSingleByteChanged += m_router_OnSingleByteChanged;
            }
            m_userEditing = EditingInfo.None;
        }


        #endregion

        #region Implement the IReadOnlyControl methods
        public void UpdateReadOnly(bool bIsReadOnly)
        {
            // Repeated calls with the same state do nothing.
            if (m_bReadOnly == bIsReadOnly)
                return;
            m_bReadOnly = bIsReadOnly;

            UpdateControlsForReadOnlyState();
        }

        private void UpdateControlsForReadOnlyState()
        {
            textBoxConfigAddressValue.Enabled = !m_bReadOnly;

            // Apply follows only the read-only state here, regardless of pending edits.
            buttonApply.Enabled = !m_bReadOnly;
        }
        #endregion

        #endregion
    }
}
