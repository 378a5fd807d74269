/*
 * Edits the bits of a byte, word or double-word parameter as 0/1 characters in a WPF text box,
 * with the highest bit first and the bits in groups of eight. Initialize builds a mask in which
 * available bits are '0' and the others 'X', hands it to a MaskedTextProvider, and records which
 * text position shows which bit. Typing, pasting and the Value setter all go through
 * InputText_NoReadOnlyCheck, which writes into the provider. RefreshText then redraws the text and
 * recomputes the integer, filling 'X' bits from the item's minimum value. Selections collapse to a
 * caret, cut is disabled, and copy writes the full bit string.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Text;
using System.Windows;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using BRIROTO.BasicObjects;
using BRIROTO.StdDrive.DPI.BasicParameters;
using ElnoVan;
using ElnoVan.UnsignedConversions;
using System.Windows.Controls;

namespace BRIROTO.GUI.ParameterList.DpiParameterList.InlineBitEdit
{
    public class BitEditTextBox : TextBox
    {
        IDpiBasicParameterItemBit m_item;
        MaskedTextProvider m_maskProvider;
        /// <summary>
        /// Maps a character index in Text to the bit it shows; space separators have no entry.
        /// </summary>
        Dictionary<int, byte> m_stringPosToBit = new Dictionary<int, byte>();
        /// <summary>
        /// 8, 16 or 32, set by Initialize from the parameter type.
        /// </summary>
        int m_bitCount;
        /// <summary>
        /// Integer form of the bits, with 'X' bits taken from the item's minimum value.
        /// </summary>
        int m_value;
        internal BitEditControl Owner { get; set; }
        static BitEditTextBox()
        {
        }

        public BitEditTextBox()
            : base()
        {
            // These bindings replace the TextBox's own clipboard handling, so pasted text goes
            // through the bit input path and cut cannot remove mask characters.
            CommandBinding paste = new CommandBinding(ApplicationCommands.Paste, HandlePaste, PreviewPaste);
            this.CommandBindings.Add(paste);
            CommandBinding cut = new CommandBinding(ApplicationCommands.Cut, HandleCut, PreviewCut);
            this.CommandBindings.Add(cut);
            CommandBinding copy = new CommandBinding(ApplicationCommands.Copy, HandleCopy, PreviewCopy);
            this.CommandBindings.Add(copy);

            this.SnapsToDevicePixels = true;
        }

        /// <summary>
        /// Must run before any input, because the mask provider, the bit count and the position map
        /// are built only here. A null item only clears the map and leaves the previous mask in
        /// place.
        /// </summary>
        public void Initialize(IDpiBasicParameterItemBit item)
        {
            m_item = item;
            m_stringPosToBit.Clear();
            if (item == null)
            {
                return;
            }
            switch (item.Descriptor.ParameterType())
            {
                case DpiParameterType.Word:
                    m_bitCount = 16;
                    break;
                case DpiParameterType.DoubleWord:
                    m_bitCount = 32;
                    break;
                case DpiParameterType.Byte:
                    m_bitCount = 8;
                    break;
                default:
                    // Any other parameter type throws ArgumentException after m_item has already
                    // been replaced and the map cleared.
                    throw new ArgumentException();
            }

            StringBuilder work = new StringBuilder();
            int i = 0;
            int allowedBits = item.AvailableBits.Data;
            // Walks from the highest bit down, and a space follows every eighth bit before TrimEnd
            // runs. Example: a byte with available bits 0x0F gives "XXXX0000", and a word gives
            // two eight-character groups separated by a space.
            for (int j = m_bitCount - 1; j >= 0; j--)
            {
                if ((allowedBits & (1 << j)) != 0)
                {
                    m_stringPosToBit.Add(work.Length, (byte)j);
                    work.Append('0');
                }
                else
                {
                    m_stringPosToBit.Add(work.Length, (byte)j);
                    work.Append('X');
                }

                if (i % 8 == 7)
                {
                    work.Append(' ');
                }
                i++;
            }
            work.TrimEnd(new char[] { ' ' });
            // In this mask '0' is a digit position, while 'X' and space are literals, so only
            // available bits can be edited; PromptChar '0' makes unfilled positions show as 0.
            m_maskProvider = new MaskedTextProvider(work.ToString());
            m_maskProvider.PromptChar = '0';
            
            // Text is set to the raw mask first, and the Value setter then writes the real bits
            // over it.
            this.Text = work.ToString();
            
            this.Value = (int)item.ScaledValue.LastRead.Value_Data.GetUIntToWrite();
            // Puts the caret on the first editable bit, or at 0 when no bit is editable.
            this.SelectionStart = SkipToEditableCharacter(0);
        }

        private void HandlePaste(object sender, ExecutedRoutedEventArgs e)
        {
            // Marked handled so the TextBox's default paste does not also run; InputText ignores
            // the clipboard text when the box is read-only.
            e.Handled = true;

            this.InputText(Clipboard.GetText());
        }

        /// <summary>
        /// Enables paste only for usable content. The characters IndexNotOfAny reports are removed
        /// one at a time; then either something must remain with the caret before the end, or
        /// exactly m_bitCount characters must remain.
        /// </summary>
        private void PreviewPaste(object sender, CanExecuteRoutedEventArgs e)
        {
            e.Handled = true;
            e.ContinueRouting = false;

            string paste = Clipboard.GetText();

            int unwantedCharacterIndex;
            while ((unwantedCharacterIndex = paste.IndexNotOfAny(new char[] { '1', '0' })) >= 0)
            {
                paste = paste.Remove(unwantedCharacterIndex, 1);
            }

            if (paste.Length > 0 && SelectionStart < this.Text.Length)
            {
                e.CanExecute = true;
            }

            if (paste.Length == m_bitCount)
            {
                e.CanExecute = true;
            }
        }
        
        /// <summary>
        /// Cut is always disabled, so bits cannot be cut out of the mask; HandleCut only marks the
        /// command handled.
        /// </summary>
        private void PreviewCut(object sender, CanExecuteRoutedEventArgs e)
        {
            e.ContinueRouting = false;
            e.CanExecute = false;
            e.Handled = true;
        }

        private void HandleCut(object sender, ExecutedRoutedEventArgs e)
        {
            e.Handled = true;
        }

        private void PreviewCopy(object sender, CanExecuteRoutedEventArgs e)
        {
            e.ContinueRouting = false;
            e.CanExecute = true;
            e.Handled = true;
        }


        /// <summary>
        /// Copies the full bit string, with 'X' bits filled from the minimum value, regrouped into
        /// eights. Example: 32 bits get spaces inserted at 8, 17 and 26, giving 8+1+8+1+8+1+8
        /// characters; 16 bits get only the space at 8, since 17 characters is not more than 17.
        /// </summary>
        private void HandleCopy(object sender, ExecutedRoutedEventArgs e)
        {
            e.Handled = true;
            if (m_item == null)
            {
                return;
            }
            string clipboardText = FormattedText;
            if (clipboardText.Length > 8)
            {
                clipboardText = clipboardText.Insert(8, " ");
            }
            if (clipboardText.Length > 17)
            {
                clipboardText = clipboardText.Insert(17, " ");
                clipboardText = clipboardText.Insert(26, " ");
            }
            Clipboard.SetText(clipboardText);
        }

        public string FormattedText { get { return GetFormattedText(this.Text); } }
        /// <summary>
        /// Needs a non-null m_item. Spaces are removed and the string is padded on the right with
        /// '0' up to m_bitCount. Then each 'X' at bit i, counted from the right, takes bit i of the
        /// minimum value. Example: "XXXX0101" with minimum 0xA0 gives "10100101".
        /// </summary>
        private string GetFormattedText(string inputText)
        {
            StringBuilder bitEditText = new StringBuilder(inputText);
            bitEditText.Replace(" ", string.Empty);
            bitEditText.Append('0', m_bitCount - bitEditText.Length);

            BitVector32 minVal = new BitVector32((int)m_item.MinimumInternalData.LastRead.Value_Data.GetUIntToWrite());

            for (int i = 0; i < m_bitCount; i++)
            {
                if (bitEditText[bitEditText.Length - 1 - i] != 'X')
                {
                    continue;
                }
                bitEditText[bitEditText.Length - 1 - i] = (minVal.Data & (1 << i)) != 0 ? '1' : '0';
            }
            return bitEditText.ToString();
        }

        public int Value
        {
            get
            {
                return m_value;
            }
            // Writes the value through the same path as typing, starting at position 0, then
            // restores the caret. m_value is assigned again at the end because RefreshText
            // recomputes it from the text, where 'X' bits come from the minimum value.
            set
            {
                m_value = value;

                // Convert.ToString returns the shortest binary form, so the result is padded on
                // the left to the bit count; for example, 5 in a byte becomes "00000101".
                string text = Convert.ToString(value, 2).PadLeft(m_bitCount, '0');
                var selStart = this.SelectionStart;
                this.SelectionStart = 0;
                InputText_NoReadOnlyCheck(text);
                this.SelectionStart = selStart;
                m_value = value;
            }
        }

        /// <summary>
        /// Recomputes m_value from the provider's display string before Text is replaced, and sets
        /// SelectionStart last so that the caret ends up at pos after the text update.
        /// </summary>
        private void RefreshText(int pos)
        {
            string text = m_maskProvider.ToDisplayString();
            string rawText = GetFormattedText(text).Replace(" ", string.Empty);
            m_value = Convert.ToInt32(rawText, 2);
            this.Text = text;
            SelectionStart = pos;
        }

        /// <summary>
        /// Returns the first editable position at or after startPos, or startPos itself when no
        /// editable position remains, such as at the end of the text.
        /// </summary>
        private int SkipToEditableCharacter(int startPos)
        {
            int retVal = m_maskProvider.FindEditPositionFrom(startPos, true);
            if (retVal == -1)
            {
                return startPos;
            }
            return retVal;
        }

        /// <summary>
        /// A caret sitting on a space separator has no map entry, so the next position is tried; at
        /// the end of the text both lookups fail and false is returned.
        /// </summary>
        public bool TryGetCurrentBitIndex(out byte bitIndex)
        {
            int checkPos = this.SelectionStart;
            if (m_stringPosToBit.TryGetValue(checkPos, out bitIndex))
            {
                return true;
            }
            checkPos += 1;
            return m_stringPosToBit.TryGetValue(checkPos, out bitIndex);
        }

        private void InputText(string text)
        {
            if (this.IsReadOnly)
            {
                return;
            }

            InputText_NoReadOnlyCheck(text);
        }

        /// <summary>
        /// Text that is exactly m_bitCount characters of only 0 and 1, once spaces are removed, is
        /// taken as a whole value and written from position 0. Anything else is written from the
        /// caret, and nothing happens when the caret is at the end.
        /// </summary>
        private void InputText_NoReadOnlyCheck(string text)
        {
            int selectionPos = this.SelectionStart;
            string textWithoutSpaces = text.Replace(" ", string.Empty);

            if (textWithoutSpaces.Length == m_bitCount)
            {
                if (textWithoutSpaces.IndexNotOfAny(new char[] { '1', '0' }) == -1)
                {
                    selectionPos = 0;
                }
            }

            if (selectionPos == this.Text.Length)
            {
                return;
            }

            int i, j;
            // i walks the input and j walks the box text. An 'X' position consumes an input
            // character without writing it, a space advances j but not i, and a character other
            // than 0 or 1 advances i but not j. Example: Value 5 on "XXXX0000" sends "00000101";
            // the first four characters fall on X positions and "0101" fills the editable bits.
            for (i = 0, j = selectionPos; i < text.Length && j < this.Text.Length; i++, j++)
            {
                if (this.Text[j] == 'X')
                {
                    continue;
                }
                if (this.Text[j] == ' ')
                {
                    i--;
                    continue;
                }
                if (text[i] != '1' && text[i] != '0')
                {
                    j--;
                    continue;
                }
                m_maskProvider.Replace(text[i], j);
            }
            // The caret moves to the next editable position after the last one visited.
            RefreshText(SkipToEditableCharacter(j));
        }
        
        protected override void OnPreviewTextInput(TextCompositionEventArgs e)
        {
            // Marking the event handled keeps the TextBox from inserting the typed text itself;
            // the characters go through InputText instead.
            e.Handled = true;

            InputText(e.Text);
            
            base.OnPreviewTextInput(e);
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);
            var sel = this.SelectionStart;
            // Delete (unless the caret is at the end), Backspace and Space are swallowed so they
            // cannot remove or shift mask characters; bits change only by typing over them.
            if ((e.Key == Key.Delete && sel < this.Text.Length) || e.Key == Key.Back || e.Key == Key.Space)
            {
                e.Handled = true;
            }
        }

        bool m_editingSelStart;
        int m_oldSelectionStart;
        /// <summary>
        /// Keeps the box as a plain caret by collapsing any selection. If the selection still
        /// starts where the caret was, as when it is extended forward, the caret jumps to its end;
        /// otherwise it stays at the selection start. m_editingSelStart stops the nested
        /// SelectionChanged events that the property changes below raise.
        /// </summary>
        protected override void OnSelectionChanged(RoutedEventArgs e)
        {
            lock (this)
            {
                if (m_editingSelStart)
                {
                    return;
                }
                m_editingSelStart = true;
            }
            try
            {
                if (this.SelectionLength != 0)
                {
                    if (m_oldSelectionStart == this.SelectionStart)
                    {
                        m_oldSelectionStart = this.SelectionStart + this.SelectionLength;
                        this.SelectionStart = m_oldSelectionStart;
                    }
                    this.SelectionLength = 0;
                }
                else
                {
                    m_oldSelectionStart = this.SelectionStart;
                }
            }
            finally
            {
                lock (this)
                {
                    m_editingSelStart = false;
                }
            }

            base.OnSelectionChanged(e);
        }
    }
}
