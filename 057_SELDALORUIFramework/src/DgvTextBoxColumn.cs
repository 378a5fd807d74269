/*
 * A text box grid column that exposes its common settings through IDgvTextBoxColumn, using
 * explicit implementations that forward to the inherited properties. Callers that hold the
 * interface can set the header, width, sort mode, tool tip and value type without referencing the
 * concrete column type. The values live only in the base column.
 */
using System.Windows.Forms;

namespace SELDALOR.UI.Framework
{
    public class DgvTextBoxColumn : DataGridViewTextBoxColumn, IDgvTextBoxColumn
    {
        public DgvTextBoxColumn()
            : base()
        {
        }

        #region IDgvTextBoxColumn Members

        /// <summary>
        /// These IDgvColumn and IDgvBand members compile only because IDgvTextBoxColumn includes
        /// those interfaces as base interfaces.
        /// </summary>
        int IDgvColumn.DividerWidth
        {
            get
            {
                return DividerWidth;
            }
            set
            {
                DividerWidth = value;
            }
        }

        string IDgvColumn.HeaderText
        {
            get
            {
                return HeaderText;
            }
            set
            {
                HeaderText = value;
            }
        }

        string IDgvColumn.Name
        {
            get
            {
                return Name;
            }
            set
            {
                Name = value;
            }
        }

        DataGridViewColumnSortMode IDgvColumn.SortMode
        {
            get
            {
                return SortMode;
            }
            set
            {
                SortMode = value;
            }
        }

        string IDgvColumn.ToolTipText
        {
            get
            {
                return ToolTipText;
            }
            set
            {
                ToolTipText = value;
            }
        }

        System.Type IDgvColumn.ValueType
        {
            get
            {
                return ValueType;
            }
            set
            {
                ValueType = value;
            }
        }

        int IDgvColumn.Width
        {
            get
            {
                return Width;
            }
            set
            {
                Width = value;
            }
        }

        /// <summary>
        /// Null and -1 respectively until the column is added to a grid.
        /// </summary>
        DataGridView IDgvBand.DataGridView
        {
            get { return DataGridView; }
        }

        int IDgvBand.Index
        {
            get { return Index; }
        }

        #endregion
    }
}
