using System.Windows.Forms;

namespace JALROTIX.PVcSettingsPackage.Security.DataGridView
{
    /// <summary>
    /// Control that is placed on top of EditableDataGridViewColumnHeaderCell for editing the column header text.
    /// </summary>
    public class HeaderTextbox : TextBox
    {

        #region Constructors

        /// <summary>
        /// Starts hidden, out of the tab order and with a single border until a header cell shows
        /// it.
        /// </summary>
        public HeaderTextbox()
            : base()
        {
            // Hidden until a header cell shows it.
            this.Visible = false;
            // Single-line border.
            this.BorderStyle = BorderStyle.FixedSingle;
            // Kept out of the tab order.
            this.TabStop = false;
        }

        #endregion

        #region Methods

        #region Protected Methods

        /// <summary>
        /// Treat every key as an input key of the HeaderTextbox.
        /// </summary>
        protected override bool IsInputKey(Keys keyData)
        {
            // Claims every key so the grid does not take Enter, Escape or the arrow keys away from
            // the editor.
            return true;
        }

        /// <summary>
        /// Make sure that the HeaderTextbox receives keyboard events.
        /// </summary>
        protected override bool ProcessKeyMessage(ref Message m)
        {
            // Sends key messages straight to this box, so the parent grid never handles them
            // first.
            return ProcessKeyEventArgs(ref m);
        }

        #endregion

        #endregion

    }
}
