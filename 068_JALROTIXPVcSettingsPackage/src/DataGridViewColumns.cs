using System.Windows.Forms;
using JALROTIX.PVcGlobalDataService.Interfaces;
using JALROTIX.PVcSettingsPackage.Languages.VM;

namespace JALROTIX.PVcSettingsPackage
{
    /// <summary>
    /// A column of "..." buttons; a click opens the modal editor of the property in the column's Tag.
    /// </summary>
    public class DataGridViewModalButtonColumn : DataGridViewButtonColumn
    {
        public DataGridViewModalButtonColumn()
        {
            Text = "...";
            UseColumnTextForButtonValue = true;
        }
    }

    /// <summary>
    /// A constant that names the platform series whose terminals have no USB network settings.
    /// SPx is read by the advanced settings editor; no number was given, so it takes the next free
    /// series after 0 and 1 (PlatformList).
    /// </summary>
    public static class PlatformSeries
    {
        public const int SPx = 2;
    }
}

namespace JALROTIX.PVcSettingsPackage.Security.DataGridView
{
    /// <summary>A button cell that can be disabled: a disabled one is read-only and greyed.</summary>
    public class DataGridViewDisableButtonCell : DataGridViewButtonCell
    {
        private bool m_Enabled = true;

        public bool Enabled
        {
            get { return m_Enabled; }
            set
            {
                m_Enabled = value;
                ReadOnly = !value;
                Style.ForeColor = value ? System.Drawing.Color.Empty : System.Drawing.SystemColors.GrayText;
            }
        }

        public override object Clone()
        {
            var cell = (DataGridViewDisableButtonCell)base.Clone();
            cell.m_Enabled = m_Enabled;
            return cell;
        }
    }

    public class DataGridViewDisableButtonColumn : DataGridViewButtonColumn
    {
        public DataGridViewDisableButtonColumn()
        {
            CellTemplate = new DataGridViewDisableButtonCell();
        }
    }

    /// <summary>A check box cell that can be disabled: a disabled one is read-only and greyed.</summary>
    public class DataGridViewDisableCheckBoxCell : DataGridViewCheckBoxCell
    {
        private bool m_Enabled = true;

        public bool Enabled
        {
            get { return m_Enabled; }
            set
            {
                m_Enabled = value;
                ReadOnly = !value;
                Style.BackColor = value ? System.Drawing.Color.Empty : System.Drawing.SystemColors.Control;
            }
        }

        public override object Clone()
        {
            var cell = (DataGridViewDisableCheckBoxCell)base.Clone();
            cell.m_Enabled = m_Enabled;
            return cell;
        }
    }

    public class DataGridViewDisableCheckBoxColumn : DataGridViewCheckBoxColumn
    {
        public DataGridViewDisableCheckBoxColumn()
        {
            CellTemplate = new DataGridViewDisableCheckBoxCell();
        }
    }

    /// <summary>A check box column whose header text (the right's name) can be edited in place.</summary>
    public class DataGridViewEditableCheckBoxColumn : DataGridViewCheckBoxColumn
    {
        public DataGridViewEditableCheckBoxColumn()
        {
            HeaderCell = new EditableDataGridViewColumnHeaderCell();
        }
    }
}

namespace JALROTIX.PVcSettingsPackage.Languages.DataGridView
{
    /// <summary>
    /// A text column of the language grid: the texts of one language of the view model; variable
    /// texts get their tag names from the global data service.
    /// </summary>
    public class DataGridViewLanguageTextBoxColumn : DataGridViewTextBoxColumn
    {
        public LanguagesVM VM { get; set; }

        public bool IsVariableText { get; set; }

        public IPVcGlobalDataService GlobalDataService { get; set; }
    }
}
