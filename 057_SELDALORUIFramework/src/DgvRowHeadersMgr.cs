using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Diagnostics.CodeAnalysis;
using System.Drawing.Design;
using System.Security.Permissions;
using System.Windows.Forms;
using System.Threading;
using TorvaZa.ConnectedComponentsWorkbench.Utilities;

namespace SELDALOR.UI.Framework
{
    /// <summary>
    /// This class manages the row headers of a Framework.DataGridCtrl. Row headers are
    /// non-selectable. Explanatory text will be displayed in the DataGridCtrl's TopLeftHeaderCell.
    /// </summary>
    public class DgvRowHeadersMgr : DgvColumnMgr
    {

        //***************************************************************************
        //
        /// <summary>
        /// Constructor that doesn't take a container.
        /// </summary>
        //
        //***************************************************************************
        public DgvRowHeadersMgr() : base()
        {
        }

        //***************************************************************************
        //
        /// <summary>
        /// The constructor that takes a container.
        /// </summary>
        /// <param name="container">
        /// The container that we will store ourselves in.
        /// </param>
        //
        //***************************************************************************
        public DgvRowHeadersMgr(IContainer container) : base(container)
        {
        }

        //***************************************************************************
        //
        /// <summary>
        /// Gets or sets the DataGridCtrl being managed.
        /// </summary>
        //
        //***************************************************************************
        [Description("The DataGridCtrl whose row headers are being managed.")]
        [Category("Managed Components")]
        public DataGridCtrl DataGridCtrl
        {
            // Returns null if the managed component is not a DataGridCtrl.
            get { return ValueCpt as DataGridCtrl; }
            set 
            { 
                ValueCpt = value;

                // If we had a valid DataGridCtrl, make sure the cells get updated.
                if (DataGridCtrl != null) {
                    // Refreshes the headers as soon as a grid is attached, so they show current
                    // values without waiting for a change.
                    UpdateValuesLocked();
                }
            }
        }

        //***************************************************************************
        //
        // SELDALOR.UI.Framework.DgvRowHeadersMgr::Column_Description
        //
        /// <summary>
        /// Gets or sets the column being managed.
        /// </summary>
        //
        //***************************************************************************
        [Browsable(false)]
        public IDgvTextBoxColumn Column
        {
            get { return ValueCpt as IDgvTextBoxColumn; }
            // Setting does nothing; the managed component is set only through DataGridCtrl.
            set { return; /*Set nothing...this is a component!*/ }
        }

        //***************************************************************************
        //
        // SELDALOR.UI.Framework.DgvRowHeadersMgr::InvokeRequired_Description
        //
        /// <summary>
        /// Gets a bool indicating whether this object needs to marshal calls
        /// onto another thread.
        /// </summary>
        //
        //***************************************************************************
        protected override bool InvokeRequired
        {
            get 
            {
                // With no grid there is no control thread, so calls run directly.
                return DataGridCtrl == null ? false : DataGridCtrl.InvokeRequired; 
            }
        }

        //***************************************************************************
        //
        /// <summary>
        /// Updates the text displayed in the TopLeftHeaderCell of the DataGridCtrl
        /// we are managing.
        /// </summary>
        //
        //***************************************************************************
        protected override void SetLabelText()
        {
            if (DataGridCtrl != null && DataGridCtrl.TopLeftHeaderCell != null)
            {
                // The label text goes in the top-left corner cell, since row headers have no
                // column header.
                DataGridCtrl.TopLeftHeaderCell.Value = FormattedText;
            }
        }

        //***************************************************************************
        //
        // SELDALOR.UI.Framework.DgvRowHeadersMgr::SetCellValue_System.Windows.Forms.DataGridViewCell_SELDALOR.UI.Framework.IdentifiedValue
        //
        /// <summary>
        /// Updates the specified the DataGridCell.
        /// </summary>
        /// <param name="cell">
        /// The cell to update.
        /// </param>
        /// <param name="value">
        /// The IdentifiedValue that will be used to update the cell.
        /// </param>
        //
        //***************************************************************************
        protected override void SetCellValue(DataGridViewCell cell, IdentifiedValue value)
        {
            // Header cells show only the string form of the value, not the value itself.
            cell.Value = value.StringRepresentation;
        }

        //***************************************************************************
        //
        // SELDALOR.UI.Framework.DgvRowHeadersMgr::UpdateValuesLocked
        //
        /// <summary>
        /// This version iterates the row headers.
        /// </summary>
        //
        //***************************************************************************
        protected override void UpdateValuesLocked()
        {
            int index;
            DataGridViewRowHeaderCell cell;
            IdentifiedValue value;
            bool lockTaken = false;
            // The lock object is kept so Exit releases the exact object entered, even if
            // internalLock changes meanwhile.
            object currLock = null;

            try
            {
                // Get the lock so that we can safely access the shared object.
                Monitor.Enter(currLock = internalLock, ref lockTaken);

                // Returning inside try still runs finally, so the lock is released on this path
                // too.
                if (ValueCpt == null || PropDesc == null || DesignMode)
                {
                    return;
                }

                for (index = 0; index < DataGridCtrl.RowCount; index++)
                {
                    cell = DataGridCtrl.Rows[index].HeaderCell;

                    if(cell != null)
                    {
                        // The row number is used as the descriptor index, so row i shows the value
                        // at index i.
                        value = Presenter.GetValue(IndexedPropDesc, index);
                        // A null value leaves the header cell text unchanged.
                        if(value != null)
                        {
                            SetCellValue(cell, value);
                        }
                    }
                }
            }
            finally
            {
                // Release the lock if we acquired it.
                if (lockTaken)
                {
                    Monitor.Exit(currLock);
                }
            }
        }

        protected override IAsyncResult BeginInvoke(Delegate method, params object[] args)
        {
            // Marshals onto the grid's thread when there is a grid, and otherwise falls back to
            // the base behaviour.
            IAsyncResult result = DataGridCtrl != null ? DataGridCtrl.BeginInvoke(method, args) :
                base.BeginInvoke(method, args);

            return result;
        }
    }
}
