/*
 * A combo box grid column that also implements IDgvComboBoxColumn, with every member written as an
 * explicit implementation that forwards to the inherited property of the same name. Because the
 * implementations are explicit, they are reachable only through the interface types. Code can
 * therefore configure columns through IDgvComboBoxColumn, IDgvColumn or IDgvBand without depending
 * on this class. Reads and writes act directly on the live column; no state is kept here.
 */
using System.Windows.Forms;

namespace SELDALOR.UI.Framework
{
    public class DgvComboBoxColumn : DataGridViewComboBoxColumn, IDgvComboBoxColumn
    {
        public DgvComboBoxColumn()
            : base()
        {
        }

        #region IDgvComboBoxColumn Members

        /// <summary>
        /// Passed unchanged to the base column's list binding, so null values and member names that
        /// match nothing are handled by the base class.
        /// </summary>
        object IDgvComboBoxColumn.DataSource
        {
            get
            {
                return DataSource;
            }
            set
            {
                DataSource = value;
            }
        }

        string IDgvComboBoxColumn.DisplayMember
        {
            get
            {
                return DisplayMember;
            }
            set
            {
                DisplayMember = value;
            }
        }

        DataGridViewComboBoxDisplayStyle IDgvComboBoxColumn.DisplayStyle
        {
            get
            {
                return DisplayStyle;
            }
            set
            {
                DisplayStyle = value;
            }
        }

        string IDgvComboBoxColumn.ValueMember
        {
            get
            {
                return ValueMember;
            }
            set
            {
                ValueMember = value;
            }
        }

        /// <summary>
        /// IDgvColumn members can be implemented here because IDgvColumn must be a base interface
        /// of IDgvComboBoxColumn, the only interface this class lists.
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
        /// Read-only band information: the owning grid, which is null while the column is not in a
        /// grid, and the Index, which is -1 in that case.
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
