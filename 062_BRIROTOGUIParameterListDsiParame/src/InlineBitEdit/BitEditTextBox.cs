using System;
using System.Windows.Controls;
using System.Windows.Input;
using BRIROTO.StdDrive.DSI;

namespace BRIROTO.GUI.ParameterList.DsiParameterList.InlineBitEdit
{
    /// <summary>
    /// Text box of the inline bit editor: the 16 bits of a DSI bit-enumerated parameter as
    /// "00000000 00000000", most significant bit first. Typing 0 or 1 overwrites the bit at the
    /// caret; other input is ignored.
    /// </summary>
    public class BitEditTextBox : TextBox
    {
        private const int BitCount = 16;
        private IDsiParameterEnumItem m_item;
        private int m_value;

        internal BitEditControl Owner { get; set; }

        public BitEditTextBox()
        {
            SnapsToDevicePixels = true;
            Value = 0;
        }

        public void Initialize(IDsiParameterEnumItem item)
        {
            m_item = item;
            Value = m_value;
        }

        /// <summary>The bits without the separating space.</summary>
        public string FormattedText { get { return Text.Replace(" ", string.Empty); } }

        public int Value
        {
            get { return m_value; }
            set
            {
                m_value = value & 0xFFFF;
                string bits = Convert.ToString(m_value, 2).PadLeft(BitCount, '0');
                int caret = SelectionStart;
                Text = bits.Substring(0, 8) + " " + bits.Substring(8);
                SelectionStart = Math.Min(caret, Text.Length);
            }
        }

        /// <summary>
        /// The bit under the caret; on the separating space, the bit to its right.
        /// </summary>
        public bool TryGetCurrentBitIndex(out byte bitIndex)
        {
            int pos = SelectionStart;
            if (pos == 8)
            {
                pos++;
            }
            int charIndex = pos > 8 ? pos - 1 : pos;
            bitIndex = (byte)(BitCount - 1 - charIndex);
            return charIndex >= 0 && charIndex < BitCount;
        }

        protected override void OnPreviewTextInput(TextCompositionEventArgs e)
        {
            e.Handled = true;
            byte bit;
            if (IsReadOnly || (e.Text != "0" && e.Text != "1") || !TryGetCurrentBitIndex(out bit))
            {
                return;
            }
            int next = SelectionStart == 8 ? 10 : SelectionStart + 1;
            Value = e.Text == "1" ? (m_value | (1 << bit)) : (m_value & ~(1 << bit));
            SelectionStart = Math.Min(next, Text.Length);
        }
    }
}
