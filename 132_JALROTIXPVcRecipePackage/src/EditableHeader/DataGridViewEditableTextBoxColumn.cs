using System.Windows.Forms;

namespace JALROTIX.PVcRecipePackage.EditableHeader
{
    /// <summary>
    /// A text column whose header text (a data set's display name) is edited in place: a double
    /// click on the header opens a text box over it; Enter or leaving it commits the new text,
    /// which the grid reports as a CellValueChanged with row index -1.
    /// </summary>
    public class DataGridViewEditableTextBoxColumn : DataGridViewTextBoxColumn
    {
        private TextBox m_Editor;

        protected override void OnDataGridViewChanged()
        {
            base.OnDataGridViewChanged();
            if (DataGridView != null)
            {
                DataGridView.ColumnHeaderMouseDoubleClick += OnHeaderDoubleClick;
            }
        }

        private void OnHeaderDoubleClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            if (DataGridView == null || e.ColumnIndex != Index || m_Editor != null)
            {
                return;
            }
            System.Drawing.Rectangle bounds = DataGridView.GetCellDisplayRectangle(Index, -1, true);
            m_Editor = new TextBox { Text = HeaderText, Bounds = bounds };
            m_Editor.KeyDown += (s, k) =>
            {
                if (k.KeyCode == Keys.Enter)
                    EndHeaderEdit(true);
                else if (k.KeyCode == Keys.Escape)
                    EndHeaderEdit(false);
            };
            m_Editor.Leave += (s, a) => EndHeaderEdit(true);
            DataGridView.Controls.Add(m_Editor);
            m_Editor.Focus();
        }

        private void EndHeaderEdit(bool commit)
        {
            TextBox editor = m_Editor;
            if (editor == null)
            {
                return;
            }
            m_Editor = null;
            DataGridView grid = DataGridView;
            if (grid != null)
            {
                grid.Controls.Remove(editor);
                if (commit)
                {
                    // The grid reports the header's new value as a CellValueChanged of row -1.
                    HeaderText = editor.Text;
                }
            }
            editor.Dispose();
        }
    }
}
