/*
 * Lets the user pick one of two fixed date variable strings, shown under the localized short and
 * long date format captions, from a drop-down list. The constructor binds a private list of
 * display and value pairs to the combo box. It preselects the caller's value when that value
 * matches an entry and otherwise selects the first entry. OK sets DialogResult.OK and closes the
 * dialog, and Variable returns the selected value string.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using JALROTIX.CommonLibrary;

namespace JALROTIX.PVcCommonLibrary.Designtime
{
    public partial class DateVarDialog : Form
    {
        public DateVarDialog(string defaultVar)
        {
            InitializeComponent();

            List<DateVar> dateVars = new List<DateVar>();
            dateVars.Add(new DateVar(PVcCommonLibraryStrRes.ShortDateFormat, "/*D:S*/"));
            dateVars.Add(new DateVar(PVcCommonLibraryStrRes.LongDateFormat, "/*D:L*/"));


            DateComboBox.DisplayMember = "Display";
            DateComboBox.ValueMember = "Value";
            DateComboBox.DataSource = dateVars;

            if (defaultVar != null)
            {
                DateComboBox.SelectedValue = defaultVar;
            }

            // A defaultVar that matches no entry leaves the box with no selection, so this falls
            // back to the first entry, the short format.
            if (DateComboBox.SelectedIndex < 0)
            {
                DateComboBox.SelectedIndex = 0;
            }
        }

        public string Variable
        {
            get
            { 
               return DateComboBox.SelectedValue as string;
            }
        }

        private void m_OKButton_Click(object sender, System.EventArgs e)
        {
            DialogResult = DialogResult.OK;
            Close();
        }

        private class DateVar
        {
            public DateVar(string display, string value)
            {
                Display = display;
                Value = value;
            }

            public string Display { get; set; }

            public string Value { get; set; }
        }
    }
}
