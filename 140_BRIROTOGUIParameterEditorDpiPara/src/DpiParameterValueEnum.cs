using System;
using System.Collections.Generic;
using System.Windows.Forms;

using BRIROTO.BasicObjects;
using BRIROTO.StdDrive.DPI.BasicParameters;
using ElnoVan;

namespace BRIROTO.GUI.ParameterEditor.DpiParameterEditor
{
    /// <summary>
    /// Edits a value-enumerated DPI parameter: one entry per value the parameter names; the chosen
    /// value is parsed and checked by the parameter's scaled value.
    /// </summary>
    public class DpiParameterValueEnum : UserControl, IDpiParamEdit
    {
        private IDpiBasicParameterItem m_item;
        private DpiParameterData m_value;
        private bool m_updating;
        private readonly ComboBox comboBoxValue = new ComboBox();

        public DpiParameterValueEnum()
        {
            comboBoxValue.Name = "comboBoxValue";
            comboBoxValue.DropDownStyle = ComboBoxStyle.DropDownList;
            comboBoxValue.Dock = DockStyle.Top;
            comboBoxValue.SelectedIndexChanged += comboBoxValue_SelectedIndexChanged;
            Controls.Add(comboBoxValue);
            Height = comboBoxValue.Height + 4;
            ErrorForCurrentValue = ResultInfo.GetSuccessResult();
        }

        public event EventHandler<ResponseMessage<DpiParameterData>> UserChangedValue;

        public string HelpContext
        {
            get { return "EditValueParameter"; }
        }

        public ResultInfo ErrorForCurrentValue { get; private set; }

        public bool IsReadOnly
        {
            get { return !comboBoxValue.Enabled; }
            set { comboBoxValue.Enabled = !value; }
        }

        public IDpiBasicParameterItem Item
        {
            get { return m_item; }
            set
            {
                m_item = value;
                // Clearing and refilling the items can raise SelectedIndexChanged; the flag keeps
                // that from being taken as a user choice.
                m_updating = true;
                comboBoxValue.Items.Clear();
                IDpiBasicParameterItemEnum enumItem = value as IDpiBasicParameterItemEnum;
                // An item that is not an enum, or has no list, leaves the box empty.
                if (enumItem.IsNotNull() && enumItem.EnumList != null)
                {
                    foreach (KeyValuePair<byte, string> entry in enumItem.EnumList)
                    {
                        comboBoxValue.Items.Add(new EnumEntry(entry.Key, entry.Value));
                    }
                }
                m_updating = false;
            }
        }

        public DpiParameterData Value
        {
            get { return m_value; }
            set
            {
                m_value = value;
                m_updating = true;
                // Reset first, so a value that matches no entry shows no selection rather than the
                // previous one.
                comboBoxValue.SelectedIndex = -1;
                if (value != null)
                {
                    uint number = value.GetUIntToWrite();
                    // The loop doesn't stop at a match, so if two entries held the same number,
                    // the last one would be selected.
                    for (int i = 0; i < comboBoxValue.Items.Count; i++)
                    {
                        if (((EnumEntry)comboBoxValue.Items[i]).Value == number)
                        {
                            comboBoxValue.SelectedIndex = i;
                        }
                    }
                }
                m_updating = false;
                // Setting a value from outside clears the error of any earlier choice.
                ErrorForCurrentValue = ResultInfo.GetSuccessResult();
            }
        }

        private void comboBoxValue_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Ignores selection changes made by code and a cleared selection.
            if (m_updating || comboBoxValue.SelectedIndex < 0)
            {
                return;
            }
            EnumEntry entry = (EnumEntry)comboBoxValue.SelectedItem;
            KindredData<DpiParameterData> parsed;
            // The entry's number goes through the parser as text, so it is checked the same way as
            // typed input.
            ResultInfo parse = m_item.ScaledValue.TryParse(entry.Value.ToString(), out parsed);
            ResponseMessage<DpiParameterData> message;
            if (parse.IsSuccess)
            {
                message = m_item.ScaledValue.Validate(parsed.Value_Data);
                m_value = message.ResponseData;
            }
            else
            {
                // When parsing fails, the message carries only the parse error, and the value
                // becomes null.
                message = new ResponseMessage<DpiParameterData>(null, parse, null, DateTime.UtcNow);
                m_value = null;
            }
            ErrorForCurrentValue = message.ResultInfo;
            // Raised on success and on failure; receivers have to check ResultInfo.
            ThreadInvoker.InvokeEvent(UserChangedValue, this, message);
        }

        private class EnumEntry
        {
            public EnumEntry(uint value, string text)
            {
                Value = value;
                Text = text;
            }

            public uint Value { get; private set; }
            public string Text { get; private set; }

            public override string ToString()
            {
                // For example, an entry with value 3 and text "On" shows as "3 - On".
                return Value + " - " + Text;
            }
        }
    }
}
