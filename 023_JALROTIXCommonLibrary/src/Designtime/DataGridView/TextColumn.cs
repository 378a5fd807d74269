using System;
using System.Windows;
using System.Windows.Forms;
using JALROTIX.PVcGlobalDataService.Interfaces;

namespace JALROTIX.CommonLibrary.Designtime.DataGridView
{
    /// <summary>
    /// A Column that renders a TextCell
    /// </summary>
    public class TextColumn : DataGridViewColumn
    {
        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        public TextColumn()
            : base(new TextCell())
        {
            // New columns default to the variable text dialog; set this to false for the plain
            // text dialog.
            IsVariableText = true;
        }

        #endregion

        #region Properties
        /// <summary>
        /// Whether variable text box or regular text box
        /// </summary>
        public bool IsVariableText
        {
            get;
            set;
        }

        /// <summary>
        /// Reference to the Global data service
        /// </summary>
        public IPVcGlobalDataService GlobalDataService
        {
            // Read by each cell on a button click; it may be null, in which case the dialog gets
            // an empty tag list.
            get;
            set;
        }
        #endregion

        #region Overrides

        /// <summary>
        /// the template cell used when adding an unshared row
        /// </summary>
        public override DataGridViewCell CellTemplate
        {
            get
            {
                return base.CellTemplate;
            }
            set
            {
                // Only the exact type TextCell or one of its base types passes this test, since
                // the template's type must be assignable from TextCell.
                if ((value != null) && !value.GetType().IsAssignableFrom(typeof(TextCell)))
                {
                    throw new System.InvalidCastException("Must be a ColorPicker");
                }
                base.CellTemplate = value;
            }
        }
        #endregion
    }
}
