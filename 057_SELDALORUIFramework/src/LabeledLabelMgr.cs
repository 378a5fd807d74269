using System.Windows.Forms;
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Diagnostics.CodeAnalysis;

namespace SELDALOR.UI.Framework
{

    //***************************************************************************
    //
    /// <summary>
    /// This class manages a Label that displays the string representation of the
    /// current value.
    /// </summary>
    //
    //***************************************************************************
    public class LabeledLabelMgr : LabeledControlMgr
    {
        // The currently managed value.
        IdentifiedValue value;

        //***************************************************************************
        //
        /// <summary>
        /// Constructor that doesn't take a container.
        /// </summary>
        //
        //***************************************************************************
        public LabeledLabelMgr() : base()
        {
        }

        //***************************************************************************
        //
        /// <summary>
        /// Gets or sets the Control being managed.
        /// </summary>
        //
        //***************************************************************************
        [Browsable(false)]
        protected override Control Control
        {
            get
            {
                // Kept only to make the property non-browsable; all the work is in the base.
                return (base.Control);
            }

            set
            {
                base.Control = value;
            }
        }

        //***************************************************************************
        //
        /// <summary>
        /// The constructor that takes a container.
        /// </summary>
        /// <param name="container">
        /// The Container the be use to keep track of this object.
        /// </param>
        //
        //***************************************************************************
        public LabeledLabelMgr(IContainer container) : base(container)
        {
        }

        /// <summary>
        /// Gets or sets the value Label being managed.
        /// </summary>
        [Category("Managed Controls")]
        [Description("The value Label being managed.")]
        public Label ValueLabel
        {
            get
            {
                // Null if no control is set or the control is not a Label.
                return this.Control as Label;
            }

            set
            {
                // A non-Label control is stored as null.
                Control = value;
            }
        }

        //***************************************************************************
        //
        /// <summary>
        /// This version of the Value makes sure that our Text is updated with the string
        /// rep of the most recent value we have been assigned.
        /// </summary>
        //
        //***************************************************************************
        [DefaultValue(null)]
        [Browsable(false)]
        public override IdentifiedValue Value
        {
            get
            {
                return value;
            }
            set
            {
                this.value = value;
                
                // Null clears the stored value but leaves the label's old text.
                if (!Object.ReferenceEquals(this.value, null) && ValueLabel != null)
                {
                    // The text is set only when a label is attached, and attaching one later does
                    // not refresh it.
                    ValueLabel.Text = value.ToString();
                }
            }
        }
    }
}
