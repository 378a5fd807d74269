using System;
using System.Collections.Generic;
using System.Windows.Forms;

using BRIROTO.BasicObjects;
using BRIROTO.StdDrive.DSI;
using ElnoVan;

namespace BRIROTO.GUI.ParameterEditor.DsiParameterEditor
{
    /// <summary>
    /// Editor for a value-enumerated DSI parameter: one entry per value the parameter names; the
    /// chosen value is range-checked and WriteValue sends it to the drive.
    /// </summary>
    public class DsiParameterEditor_ValueEnum : UserControl, IDsiParameterValueEditor
    {
        private IDsiParameterItem m_item;
        private DsiInternalValue m_value;
        /// <summary>
        /// This is true while code fills or selects the list. The change handler then ignores those
        /// changes, so only a user's pick sets a value and raises ValueChanged.
        /// </summary>
        private bool m_updating;
        private readonly ComboBox comboBoxValue = new ComboBox();

        public DsiParameterEditor_ValueEnum()
        {
            comboBoxValue.Name = "comboBoxValue";
            comboBoxValue.DropDownStyle = ComboBoxStyle.DropDownList;
            comboBoxValue.Dock = DockStyle.Top;
            comboBoxValue.SelectedIndexChanged += comboBoxValue_SelectedIndexChanged;
            Controls.Add(comboBoxValue);
            Width = 346;
            Height = comboBoxValue.Height + 4;
        }

        public event EventHandler<EventArgs> ValueChanged;

        public string ParameterHelp { get; set; }

        public string HelpContext
        {
            get { return "EditValueParameter"; }
        }

        public bool Valid { get; private set; }

        public IDsiParameterItem Item
        {
            get { return m_item; }
            set
            {
                m_item = value;
                m_updating = true;
                comboBoxValue.Items.Clear();
                IDsiParameterEnumItem enumItem = value as IDsiParameterEnumItem;
                // A non-enum item, or one without a list, leaves the box empty.
                if (enumItem.IsNotNull() && enumItem.EnumList != null)
                {
                    foreach (KeyValuePair<byte, string> entry in enumItem.EnumList)
                    {
                        comboBoxValue.Items.Add(new EnumEntry(entry.Key, entry.Value));
                    }
                }
                m_updating = false;
                // This shows the last value read from the drive, if there is one.
                if (value.IsNotNull() && value.InternalValue.LastRead.IsNotNull())
                {
                    InternalValue = value.InternalValue.LastRead.Value_Data;
                }
            }
        }

        public DsiInternalValue InternalValue
        {
            get { return m_value; }
            set
            {
                m_value = value;
                // A value given here is only checked for null. The range check happens on a user's
                // pick.
                Valid = value != null;
                m_updating = true;
                // The selection is cleared first, so a value no entry holds leaves nothing
                // selected. If entries share a value, the last one stays selected.
                comboBoxValue.SelectedIndex = -1;
                for (int i = 0; value != null && i < comboBoxValue.Items.Count; i++)
                {
                    if (((EnumEntry)comboBoxValue.Items[i]).Value == value.Value)
                    {
                        comboBoxValue.SelectedIndex = i;
                    }
                }
                m_updating = false;
            }
        }

        public void SetReadOnly(bool valueReadOnly, string valueReadOnlyReason)
        {
            comboBoxValue.Enabled = !valueReadOnly;
        }

        public ResultInfo WriteValue()
        {
            return m_item.InternalValue.SynchronousWrite(m_value, MessagePriority.AboveNormal).ResultInfo;
        }

        private void comboBoxValue_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Index -1 comes from clearing the selection and carries no value.
            if (m_updating || comboBoxValue.SelectedIndex < 0)
            {
                return;
            }
            DsiInternalValue value = new DsiInternalValue(((EnumEntry)comboBoxValue.SelectedItem).Value, m_item.Descriptor.ParameterType);
            m_value = value;
            // The value is kept and ValueChanged is raised either way. Only Valid shows the range
            // result.
            Valid = m_item.IsValueInRange(value).IsSuccess;
            ThreadInvoker.InvokeEvent(ValueChanged, this, EventArgs.Empty);
        }

        private class EnumEntry
        {
            public EnumEntry(ushort value, string text)
            {
                Value = value;
                Text = text;
            }

            public ushort Value { get; private set; }
            public string Text { get; private set; }

            public override string ToString()
            {
                // Value 3 with text "Stop" shows as "3 - Stop".
                return Value + " - " + Text;
            }
        }
    }
}
