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
    /// <summary>A cell that can be disabled: a disabled one is read-only and greyed (grey text on the control colour).</summary>
    internal static class DisableCell
    {
        internal static void SetEnabled(DataGridViewCell cell, bool enabled)
        {
            cell.ReadOnly = !enabled;
            cell.Style.ForeColor = enabled ? System.Drawing.Color.Empty : System.Drawing.SystemColors.GrayText;
            cell.Style.BackColor = enabled ? System.Drawing.Color.Empty : System.Drawing.SystemColors.Control;
        }
    }

    /// <summary>A button cell that can be disabled (see DisableCell).</summary>
    public class DataGridViewDisableButtonCell : DataGridViewButtonCell
    {
        public bool Enabled { get { return !ReadOnly; } set { DisableCell.SetEnabled(this, value); } }
    }

    public class DataGridViewDisableButtonColumn : DataGridViewButtonColumn
    {
        public DataGridViewDisableButtonColumn()
        {
            CellTemplate = new DataGridViewDisableButtonCell();
        }
    }

    /// <summary>A check box cell that can be disabled (see DisableCell).</summary>
    public class DataGridViewDisableCheckBoxCell : DataGridViewCheckBoxCell
    {
        public bool Enabled { get { return !ReadOnly; } set { DisableCell.SetEnabled(this, value); } }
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
