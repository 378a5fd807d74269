using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;

namespace JALROTIX.PVcTagEditorPackage
{
    /// <summary>
    /// Column for text cells whose editor offers a drop-down list filled from Items. DropDownStyle
    /// starts as DropDown.
    /// </summary>
    public class DropTextBoxColumn : DataGridViewColumn
    {
        [Browsable(false)]
        public IEnumerable<string> Items { get; set; }
        public ComboBoxStyle DropDownStyle { get; set; }

        // It is generally better to use a private field here and allow 
        // access to it via a property. Here it sets a default value for 
        // template cells created by the default constructor. 
        private DataGridViewCell cellTemplate = new DropTextBoxCell();

        // This constructor has to call the base class constructor that 
        // takes a DataGridViewCell. Its parameter is what the CellTemplate
        // property will be. 
        public DropTextBoxColumn() : base(new DropTextBoxCell())
        {
            this.DropDownStyle = ComboBoxStyle.DropDown;
        }

        // The CellTemplate must be a DropTextBoxCell.
        public override DataGridViewCell CellTemplate
        {
            set
            {
                // Ensure that the cell used for the template is a DropTextBoxCell.
                if (value != null && !value.GetType().IsAssignableFrom(typeof(DropTextBoxCell)))
                {
                    throw new InvalidCastException("Must be a DropTextBoxCell");
                }
                cellTemplate = value;
            }
            get
            {
                return cellTemplate;
            }
        }
    }
    public class DropTextBoxCell : DataGridViewTextBoxCell
    {
        [Browsable(false)]
        public string[] Items { get; set; }

        public DropTextBoxCell()
            : base()
        {
        }

        protected override void Paint(Graphics graphics, Rectangle clipBounds,
     Rectangle cellBounds, int rowIndex,
     DataGridViewElementStates cellState, object value,
     object formattedValue, string errorText,
     DataGridViewCellStyle cellStyle,
     DataGridViewAdvancedBorderStyle advancedBorderStyle,
     DataGridViewPaintParts paintParts)
        {
            // Paint the base content
            base.Paint(graphics, clipBounds, cellBounds, rowIndex, cellState, value, formattedValue, errorText, cellStyle, advancedBorderStyle, paintParts);

            // The button is drawn only on selected cells. It is a square as wide as the cell is
            // tall, at the right edge: a 100x20 cell gets a 20x20 button at x = 80.
            if ((cellState & DataGridViewElementStates.Selected) != 0)
            {
                // Draw the drop-down button
                Rectangle buttonBounds = cellBounds;
                Rectangle r2 = new Rectangle(buttonBounds.Right - buttonBounds.Height, buttonBounds.Top, buttonBounds.Height, buttonBounds.Height);
                ComboBoxRenderer.DrawDropDownButton(graphics, r2, System.Windows.Forms.VisualStyles.ComboBoxState.Normal);
            }
        }

        public override void InitializeEditingControl(int rowIndex, object
     initialFormattedValue, DataGridViewCellStyle
     dataGridViewCellStyle)
        {
            base.InitializeEditingControl(rowIndex, initialFormattedValue,
                dataGridViewCellStyle);

            // The cast relies on EditType naming this control. Loading stays true while the list
            // and text are filled and is cleared at the end.
            DropTextBoxEditingControl ctl = DataGridView.EditingControl as DropTextBoxEditingControl;
            ctl.Loading = true;

            DropTextBoxColumn col = DataGridView.Columns[ColumnIndex] as DropTextBoxColumn;
            ctl.DropDownStyle = col.DropDownStyle;

            // The list comes from the column, not from the cell's own Items, and is rebuilt each
            // time editing starts. A null column list leaves it empty.
            ctl.Items.Clear();
            if (col.Items != null)
                ctl.Items.AddRange(col.Items.ToArray());

            // With a null value, the text is left as the base initialisation set it.
            if (this.Value != null)
            {
                // Set the value of the editing control to the current cell value.
                string text = this.Value.ToString();
                ctl.EditingControlFormattedValue = text;
            }

            ctl.Loading = false;
        }



        public override Type EditType
        {
            get
            {
                // Return the type of the editing control DropTextBoxEditingControl.
                return typeof(DropTextBoxEditingControl);
            }
        }

        public override Type ValueType
        {
            get
            {
                // Cell values are stored as strings.
                return typeof(string);
            }
        }

        public override object DefaultNewRowValue
        {
            get
            {
                // Use an empty string as the default value.
                return string.Empty;
            }
        }
    }
}
