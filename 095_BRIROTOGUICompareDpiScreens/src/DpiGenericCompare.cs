/*
 * Shows every table of one comparison DataSet stacked vertically, each as a caption label above a
 * read-only grid in MainTableLayoutPanel. The constructor stores both modules and the comparison
 * interface before InitializeComponent and LoadPage, because LoadPage reads them. A null target
 * switches it from Compare to CompareToDefaults.
 */
using System.Data;
using System.Windows.Forms;
using BRIROTO.DataModel;
using BRIROTO.StdDrive.DPI;
using ElnoVan;
using BRIROTO.GUI.Correlation.SelectDevice;
using BRIROTO.GUI.Utilities;
using BRIROTO.DataModel.UseComm;

namespace BRIROTO.GUI.Compare.DpiScreens
{
    public partial class DpiGenericCompare : UserControl
    {
        public DpiGenericCompare(Module sourceModule, Module targetModule, IComparableModuleData compareInterface)
        {
            SourceModule = sourceModule;
            TargetModule = targetModule;
            CompareInterface = compareInterface;
            InitializeComponent();
            LoadPage();
        }
        public Module SourceModule
        {
            get;
            private set;
        }
        public Module TargetModule
        {
            get;
            private set;
        }
        public IComparableModuleData CompareInterface
        {
            get;
            private set;
        }

        private void LoadPage()
        {
            DataSet temp = ReferenceEquals(TargetModule, null) ? CompareInterface.CompareToDefaults() : CompareInterface.Compare(TargetModule);
            MainTableLayoutPanel.RowCount = 0;
            foreach (DataTable table in temp.Tables)
            {
                // Each table takes two rows: with two tables RowCount becomes 2 then 4, captions
                // land in rows 0 and 2 and grids in rows 1 and 3. RowStyles is only padded up,
                // never trimmed, so every row index in use has a style to set.
                MainTableLayoutPanel.RowCount += 2;
                while (MainTableLayoutPanel.RowStyles.Count < MainTableLayoutPanel.RowCount) MainTableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.AutoSize));
                Label tableName = new Label { AutoSize = true, Text = table.TableName };
                MainTableLayoutPanel.Controls.Add(tableName, 0, MainTableLayoutPanel.RowCount - 2);
                MainTableLayoutPanel.RowStyles[MainTableLayoutPanel.RowCount - 2].SizeType = SizeType.AutoSize;
                DataGridView tableViewer = new DataGridView
                {
                    MultiSelect = false,
                    SelectionMode = DataGridViewSelectionMode.FullRowSelect,
                    DataSource = table,
                    ReadOnly = true,
                    Dock = DockStyle.Fill,
                };
                // Columns added to this grid from here on are made unsortable by ColumnAdded.
                tableViewer.ColumnAdded += ColumnAdded;

                MainTableLayoutPanel.Controls.Add(tableViewer, 0, MainTableLayoutPanel.RowCount - 1);
                MainTableLayoutPanel.RowStyles[MainTableLayoutPanel.RowCount - 1].SizeType = SizeType.AutoSize;
            }
        }
        void ColumnAdded(object sender, DataGridViewColumnEventArgs e)
        {
            e.Column.SortMode = DataGridViewColumnSortMode.NotSortable;
        }
    }
}
