/*
 * A WPF control for choosing which parameter another parameter links to, through
 * filterDropDownBox. Initialize fills the drop-down with a zero entry plus one LinkValue for each
 * other eligible parameter of the same owner, and selects the current link. Value turns what the
 * box holds, whether a chosen entry or typed text, back into a LinkValue. LinkValue compares by
 * parameter number alone.
 */
using System;
using System.CodeDom.Compiler;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using BRIROTO.BasicObjects;
using BRIROTO.GUI.Utilities;
using BRIROTO.GUI.Utilities;
using BRIROTO.StdDrive.DPI.BasicParameters;
using BRIROTO.StdDrive.DPI.Parameters;
using ElnoVan;

namespace BRIROTO.GUI.ParameterList.DpiParameterList.LinkEdit
{
    public partial class LinkEditControl : UserControl
    {
        public LinkValue Value
        {
            // A chosen LinkValue is returned unchanged. Text that parses as a ushort is looked up
            // in Parameters: "42" yields parameter 42's entry, or plain "42" when no such
            // parameter exists. Any other text gets a leading space and Number -1.
            get
            {
                LinkValue value = filterDropDownBox.Value as LinkValue;
                if(value.IsNotNull())
                {
                    return value;
                }
                ushort val;
                if (ushort.TryParse(filterDropDownBox.Value.ToString(), out val))
                {
                    return new LinkValue(Parameters, val);
                }
                return new LinkValue(" " + filterDropDownBox.Value.ToString());
            }
        }

        public IDpiParameterInstance Item { get; private set; }
        public IDpiParameterClass Parameters { get; private set; }
        internal LinkEditDgvControl Owner { get; set; }
        internal List<IDpiParameterInstance> ValidValues = new List<IDpiParameterInstance>();
        List<LinkValue> m_unfilteredList = new List<LinkValue>();
        internal bool IsReadOnly { get; set; }
        string m_textTyped = string.Empty;

        public LinkEditControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The list always starts with number 0, and parameters flagged NotMemorySynchronized and
        /// the item itself are left out. The current link is assigned to Value before Items is set.
        /// </summary>
        public void Initialize(IDpiParameterInstance item)
        {
            this.Item = item;
            this.Parameters = item.Owner;
            var valVauleItemNumber = new List<IChoiceValue>();
            valVauleItemNumber.Add(new LinkValue(0));
            foreach (IDpiParameterInstance val in Parameters.Parameters.Values)
            {
                if (EnumHelper.IsBitSetUInt32(val.Descriptor, DpiParameterDescriptor.NotMemorySynchronized))
                {
                    continue; // there must not be links to invalid parameters
                }
                if (val != item)
                {
                    valVauleItemNumber.Add(new LinkValue(val));
                }
            }
            filterDropDownBox.Value = new LinkValue(Parameters, item.Link.LastRead.Value_Data);
            filterDropDownBox.Items = valVauleItemNumber;
        }

        public event EventHandler<EventArgs> ValueChanged;

        private void filterDropDownBox_ValueChanged(object sender, EventArgs e)
        {
            // Forwards the drop-down's change to ValueChanged subscribers through InvokeEvent.
            ValueChanged.InvokeEvent(this, EventArgs.Empty);
        }
    }

    public class LinkValue : IChoiceValue
    {
        string text = string.Empty;
        string writeText = string.Empty;

        public LinkValue(IDpiParameterInstance item)
        {
            this.Item = item;
            this.Number = item.Number;
            this.writeText = item.Number.ToString();
            this.text = string.Format("{0} - {1}", item.Number, item.Name.OfflineValue.Value_Data.Trim());
        }

        /// <summary>
        /// Numbers outside 0..0xffff are not looked up and leave Item null; without an item, the
        /// display text is just the number.
        /// </summary>
        public LinkValue(IDpiParameterClass parameters, int number)
        {
            IDpiParameterInstance item = null;
            if (number >= 0 && number <= 0xffff)
            {
                parameters.Parameters.TryGetValue((ushort)number, out item);
            }
            this.Item = item;
            this.Number = number;

            this.writeText = number.ToString();
            if (item != null)
            {
                this.text = string.Format("{0} - {1}", number, item.Name.OfflineValue.Value_Data.Trim());
            }
            else
            {
                this.text = number.ToString();
            }
        }

        /// <summary>
        /// No item lookup: both texts are the bare number, as for the 0 entry at the top of the
        /// list.
        /// </summary>
        public LinkValue(int number)
        {
            this.Number = number;
            this.writeText = number.ToString();
            this.text = number.ToString();
        }

        /// <summary>
        /// Number -1 marks free text.
        /// </summary>
        public LinkValue(string text)
        {
            this.Number = -1;
            this.writeText = text;
            this.text = text;
        }

        public IDpiParameterInstance Item { get; private set; }
        public int Number { get; private set; }

        /// <summary>
        /// FullText shows "number - name" when an item was found, while TextEditDisplay holds only
        /// the number or the free text.
        /// </summary>
        public string FullText { get { return text; } }
        public string TextEditDisplay { get { return writeText; } }

        public override string ToString()
        {
            return text;
        }

        public override int GetHashCode()
        {
            return Number;
        }

        public override bool Equals(object obj)
        {
            // Equality and the hash use only Number. A value built from a number therefore equals
            // one built from the same parameter, and any two free-text values (Number -1) are
            // equal.
            return obj is LinkValue && (obj as LinkValue).Number == Number;
        }
    }
}
