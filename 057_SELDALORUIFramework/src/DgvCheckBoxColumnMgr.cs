using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Diagnostics.CodeAnalysis;
using System.Drawing.Design;
using System.Windows.Forms;

namespace SELDALOR.UI.Framework
{
    /// <summary>
    /// This is the DgvCheckBoxColumnMgr class, which provides property manager functionality for a DataGridView
    /// checkbox column.
    /// </summary>
    public class DgvCheckBoxColumnMgr : DgvColumnMgr
    {

        //***************************************************************************
        //
        /// <summary>
        /// Constructor that doesn't take a container.
        /// </summary>
        //
        //***************************************************************************
        public DgvCheckBoxColumnMgr()
        {
        }

        //***************************************************************************
        //
        /// <summary>
        /// The constructor that takes a container.
        /// </summary>
        /// <param name="container">
        /// The container that will be used to store this object.
        /// </param>
        //
        //***************************************************************************
        public DgvCheckBoxColumnMgr(IContainer container) : base(container)
        {
        }

        /// <summary>
        /// Gets or sets the column being managed.
        /// </summary>
        [Category("Managed Components")]
        [Description("The DgvCheckBoxColumn being managed.")]
        public IDgvCheckBoxColumn Column
        {
            // Returns null when the managed component is not an IDgvCheckBoxColumn, so callers
            // must check before use.
            get { return ValueCpt as IDgvCheckBoxColumn; }
            set { base.Column = value; }
        }

        /// <summary>
        /// This is an overriden version of the VerifyProperty method. It verifies the
        /// current PropDesc.
        /// </summary>
        protected override void VerifyProperty()
        {
            // The base checks run first, so the bool check below only ever sees a descriptor that
            // already passed them.
            base.VerifyProperty();

            // We only accept PropDescriptors that has rawValueType of bool.
            if (PropDesc != null && PropDesc.RawValueType != typeof(Boolean))
            {
                // The column maps false, true and null to its three states, so any raw type other
                // than bool cannot be represented.
                throw new NotSupportedException(
                    String.Format("PropDesc specifies a RawValueType '{0}' other than bool.",
                    PropDesc.RawValueType.Name));
            }
        }

        /// <summary>
        /// Updates the specified the DataGridCell.
        /// </summary>
        /// <param name="cell">
        /// The cell to update.
        /// </param>
        /// <param name="value">
        /// The IdentifiedValue that will be used to update the cell.
        /// </param>
        protected override void SetCellValue(DataGridViewCell cell, IdentifiedValue value)
        {
            // No check-box specific handling; the wrapped values set in UpdateValueRange already
            // match the cell's expected values.
            base.SetCellValue(cell, value);
        }

        /// <summary>
        /// Updates the range of values this checkbox might have.
        /// </summary>
        protected override void UpdateValueRange()
        {
            // We explicitly set the type of the column cell values to IdentifiedValue.
            // This way we always have the index available when we are handling a checkbox
            // that has indeterminate state.
            Column.ValueType = typeof(IdentifiedValue);

            // Set the appropriate values in the column.
            Column.FalseValue = PropDesc.GetWrappedValue(false, 
                PropDescriptor.GetWrappedValueOption.WrappedValue);
            // True, false and the null indeterminate value are all wrapped the same way so cell
            // values compare equal to these column values.
            Column.TrueValue = PropDesc.GetWrappedValue(true,
                PropDescriptor.GetWrappedValueOption.WrappedValue);
            // Null maps to the indeterminate state; the wrapped form still carries the index of
            // the cell.
            Column.IndeterminateValue = PropDesc.GetWrappedValue(null,
                PropDescriptor.GetWrappedValueOption.WrappedValue);
        }
    }
}
