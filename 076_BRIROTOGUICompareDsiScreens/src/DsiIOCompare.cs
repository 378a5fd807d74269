using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using BRIROTO.DataModel;
using BRIROTO.GUI.Utilities;
using BRIROTO.StdDrive.DSI.CommIo;

namespace BRIROTO.GUI.Compare.DsiScreens
{
    /// <summary>
    /// The I/O (datalink) compare of a DSI module: one grid per table of the comm I/O data's compare,
    /// which lists the datalinks that differ (or differ from their defaults).
    /// </summary>
    public class DsiIOCompare : UserControl, IDsiIoCompare
    {
        readonly FlowLayoutPanel m_panel = new FlowLayoutPanel { Dock = DockStyle.Fill, FlowDirection = FlowDirection.TopDown, WrapContents = false, AutoScroll = true };
        readonly List<DataGridView> m_grids = new List<DataGridView>();

        public DsiIOCompare()
        {
            PrintTasks = new SortedList<ushort, PrintTask>();
            Controls.Add(m_panel);
        }

        public SortedList<ushort, PrintTask> PrintTasks { get; private set; }

        public bool ContainsDifferences
        {
            get { return m_grids.Any(g => ((DataTable)g.DataSource).Rows.Count > 0); }
        }

        /// <summary>The comm I/O data has no mode of its own, so no mode differs.</summary>
        public bool ContainsModeDifferences
        {
            get { return false; }
        }

        public void ChangeSourceTargetHeaders(string sourceText, string targetText)
        {
            foreach (DataGridView grid in m_grids.Where(g => g.Columns.Count > 2))
            {
                grid.Columns[1].HeaderText = sourceText;
                grid.Columns[2].HeaderText = targetText;
            }
        }

        /// <summary>
        /// As the overload below; unless createWithoutDifferences, a compare that finds no difference is not handed on.
        /// </summary>
        public static bool TryCreateIOCompare(Module source, Module target, bool compareToDefaults, bool createWithoutDifferences, ref DsiIOCompare ioCompare)
        {
            DsiIOCompare created;
            if (!TryCreateIOCompare(source, target, compareToDefaults, out created) || !(createWithoutDifferences || created.ContainsDifferences))
                return false;
            ioCompare = created;
            return true;
        }

        /// <summary>
        /// Builds the compare of the source module's comm I/O data against the target module, or against
        /// its defaults; false when the source has no comm I/O data.
        /// </summary>
        public static bool TryCreateIOCompare(Module source, Module target, bool compareToDefaults, out DsiIOCompare ioCompare)
        {
            ioCompare = null;
            IHsDsiCommIoClass commIo;
            if (ReferenceEquals(source, null) || !source.Data_TryGetValue(out commIo))
                return false;
            DataSet set = compareToDefaults ? commIo.CompareToDefaults() : commIo.Compare(target);
            ioCompare = new DsiIOCompare();
            ushort task = 1;
            foreach (DataTable table in set.Tables)
            {
                var grid = new DataGridView { DataSource = table, ReadOnly = true, AllowUserToAddRows = false, RowHeadersVisible = false, Width = 500, Height = 200 };
                ioCompare.m_grids.Add(grid);
                ioCompare.m_panel.Controls.Add(new Label { AutoSize = true, Text = table.TableName });
                ioCompare.m_panel.Controls.Add(grid);
                ioCompare.PrintTasks.Add(task++, new PrintTaskDataGridView(grid, table.TableName, true));
            }
            return true;
        }
    }
}
