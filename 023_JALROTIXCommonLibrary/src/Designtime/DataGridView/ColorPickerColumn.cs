/*
 * Grid column whose cells are ColorPickerCell: it starts from a ColorPickerCell template, always
 * reports itself as not resizable and read-only, and refuses templates of other cell types.
 */
using System.Windows.Forms;

namespace JALROTIX.CommonLibrary.Designtime.DataGridView
{
    /// <summary>
    /// A Column that renders a ColorPickerCell
    /// </summary>
    public class ColorPickerColumn : DataGridViewColumn
    {
        // constructor
        public ColorPickerColumn()
            : base(new ColorPickerCell())
        {
        }

        // property- resizable
        public override DataGridViewTriState Resizable
        {
            get
            {
                return DataGridViewTriState.False;
            }
        }

        // property - IsReadOnly
        public override bool ReadOnly
        {
            get
            {
                return true;
            }
        }

        #region Overrides

        // the template cell used when adding an unshared row
        public override DataGridViewCell CellTemplate
        {
            get
            {
                return base.CellTemplate;
            }
            set
            {
                // The check passes for null, for a ColorPickerCell and for any type
                // ColorPickerCell derives from; any other cell type throws InvalidCastException
                // before the base template is replaced.
                if ((value != null) && !value.GetType().IsAssignableFrom(typeof(ColorPickerCell)))
                {
                    throw new System.InvalidCastException("Must be a ColorPicker");
                }
                base.CellTemplate = value;
            }
        }
        #endregion
    }
}
