using System.Collections.ObjectModel;
using System.Windows.Forms;
using BRIROTO.GUI.Utilities;
using BRIROTO.StdDrive.DSI;

namespace BRIROTO.GUI.Compare.DsiScreens
{
    /// <summary>
    /// One page of the custom group compare: the source and target group's names and their elements
    /// (parameter numbers) side by side.
    /// </summary>
    public class DsiGroup_SingleCompare : UserControl
    {
        readonly DataGridView m_grid = new DataGridView { Dock = DockStyle.Fill, ReadOnly = true, AllowUserToAddRows = false, RowHeadersVisible = false };

        public PrintTask PrintTask { get; private set; }

        /// <summary>
        /// Builds page number pageNumber; a missing group shows empty cells. With isSelf (no target
        /// module) the source group is shown on both sides.
        /// </summary>
        public static DsiGroup_SingleCompare CreateGroupCompare(IDsiGroup source, IDsiGroup target, int pageNumber, bool isSelf)
        {
            if (isSelf)
                target = source;
            var page = new DsiGroup_SingleCompare { Width = 260 };
            page.m_grid.Columns.Add("Element", "#");
            page.m_grid.Columns.Add("Source", Name(source));
            page.m_grid.Columns.Add("Target", Name(target));
            ReadOnlyCollection<ushort> sourceElements = Elements(source), targetElements = Elements(target);
            for (int i = 0; i < System.Math.Max(sourceElements.Count, targetElements.Count); i++)
            {
                page.m_grid.Rows.Add(i + 1, i < sourceElements.Count ? sourceElements[i] : null, i < targetElements.Count ? targetElements[i] : null);
            }
            page.Controls.Add(page.m_grid);
            page.PrintTask = new PrintTaskDataGridView(page.m_grid, pageNumber + " " + Name(source ?? target), true);
            return page;
        }

        static string Name(IDsiGroup group)
        {
            return group == null ? string.Empty : group.GroupName.LastRead.Value_Data ?? group.Name;
        }

        static ReadOnlyCollection<ushort> Elements(IDsiGroup group)
        {
            return group == null || group.CustomElements.LastRead.Value_Data == null
                ? new ReadOnlyCollection<ushort>(new ushort[0])
                : group.CustomElements.LastRead.Value_Data;
        }
    }
}
