/*
 * Specializes the DSI parameter grid for diagnostics so that only the rows on screen are polled.
 * SetupUpdates feeds each such row's OnlineReadFull value into both the read and listen update
 * collections. GetItemForInfo maps an update back to its row item through that value's Owner.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.StdDrive.DSI;
using BRIROTO.GUI.ParameterList;
using BRIROTO.GUI.ParameterList.DsiParameterList;
using ElnoVan;


namespace BRIROTO.GUI.DiagnosticList.DsiDiagnosticList
{
    public class DsiDiagnosticDataGridView : DsiParameterDataGridView
    {
        public override void UpdateRowForLastRead(DataGridViewRow dataGridViewRow)
        {
            base.UpdateRowForLastRead(dataGridViewRow);
            IDsiParameterItem item = dataGridViewRow.Tag as IDsiParameterItem;
            UpdateStaticFields(dataGridViewRow, item);
        }
        /// <summary>
        /// The window runs from start to start plus the displayed row count, both ends inclusive,
        /// and is clamped to the last row. For example, start 10 with 20 rows displayed and 100
        /// rows gives rows 10 to 30, but with 25 rows it gives rows 10 to 24.
        /// </summary>
        protected override void SetupUpdates(int start)
        {
            int rowsPerPage = start + Rows.GetRowCount(DataGridViewElementStates.Displayed);
            start = Math.Max(0, start);
            rowsPerPage = Math.Min(rowsPerPage, Rows.Count - 1);
            List<IReadableValue> parameterReads = new List<IReadableValue>();
            for (int i = start; i <= rowsPerPage; i++)
            {
                parameterReads.Add((Rows[i].Tag as IDsiParameterItem).OnlineReadFull);
            }
            // Both collections get the same list, so the rows that are read and the rows that are
            // listened to stay in step.
            m_parameterUpdates.ReadUpdates.ResetCollectionTo(parameterReads);
            m_listUpdates.ListenUpdates.ResetCollectionTo(parameterReads.Cast<IChangingValue>());
        }
        protected override IDsiParameterItem GetItemForInfo(TimedUpdateInfo info)
        {
            // Returns null if the update's source is not an online-read value.
            IDsiOnlineReadFull sink = info.DataSource as IDsiOnlineReadFull;
            if (sink.IsNull())
            {
                return null;
            }
            return sink.Owner;
        }
    }
}
