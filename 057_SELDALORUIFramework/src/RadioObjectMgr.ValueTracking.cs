using System;

namespace SELDALOR.UI.Framework
{

    /// <summary>
    /// This class extends RadioObjectMgr onto the "value domain" whereby the manager
    /// tracks a value that is derived from the selected object.
    /// </summary>
    public class RadioObjectMgr<TObj, TValue> : RadioObjectMgr<TObj>
    {
        // The current value that this manager is tracking.
        private TValue currValue;

        #region Constructors

        //***************************************************************************
        //
        /// <summary>
        /// The basic constructor.
        /// </summary>
        //
        //***************************************************************************
        public RadioObjectMgr() : base()
        {
        }

        //***************************************************************************
        //
        /// <summary>
        /// The containing constructor.
        /// </summary>
        /// <param name="container">
        /// The container to store this object in.
        /// </param>
        //
        //***************************************************************************
        public RadioObjectMgr(System.ComponentModel.IContainer container) : base(container)
        {
            ///
            /// Required for Windows.Forms Class Composition Designer support
            ///
            container.Add(this);
        }

        #endregion

        /// <summary>
        /// Gets or sets the current value being tracked.
        /// </summary>
        public TValue Value
        {
            get
            {

                // Holds the last value seen, set either by this setter or after a selection
                // change.
                return currValue;

            }
            set
            {
                // If equal, we're already in this state.
                if (object.Equals(value, currValue))
                {
                    // An unchanged value returns early and raises no ValueChanged.
                    return;
                }

                // See if the current value among our member controls.
               bool valueWasFound = false;
               foreach (TObj obj in RadioObjects)

               {
                    // The first object whose ValueXfm result equals the value is selected;
                    // ValueXfm must be set.
                    if (object.Equals(value, ValueXfm(obj)))
                    {
                        valueWasFound = true;
                        currValue = value;
                        SelectedObject = obj;
                        break;
                    }

               }

               if(!valueWasFound)

               {
                    // Runs only when no object holds the value, moving the selection to
                    // DefaultObject.
                    SelectedObject = DefaultObject;

               }
               // ValueChanged is raised here even if the selection change already raised it via
               // OnSelectedObjectChanged.
               OnValueChanged(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Raised whenever Value changes.
        /// </summary>
        public event EventHandler ValueChanged;

        /// <summary>
        /// Raises the ValueChanged event.
        /// </summary>
        /// <param name="e">
        /// An EventArgs containing parameters about the event.
        /// </param>
        protected virtual void OnValueChanged(EventArgs e)
        {
            // Invoke those who are interested.
            if (ValueChanged != null)
            {
                ValueChanged(this, e);
            }
        }

        /// <summary>
        /// Gets or sets the manager's notion of how to extract a value
        /// from the specified TObj.
        /// </summary>
        public Func<TObj, TValue> ValueXfm { get; set; }

        /// <summary>
        /// This version makes sure changes to the Value flow appropriately.
        /// </summary>
        /// <param name="e">
        /// Standard event args for a SelectedObjectChanged notification.
        /// </param>
        protected override void OnSelectedObjectChanged(EventArgs e)
        {
            base.OnSelectedObjectChanged(e);

            // See if anything changed on our val front.
            TValue oldValue = currValue;
            // ValueXfm is called with the new selection, which is null after everything is
            // deselected, so it must accept null.
            currValue = ValueXfm(SelectedObject);
            if (!object.Equals(currValue, oldValue))
            {
                OnValueChanged(EventArgs.Empty);
            }
        }
    }
}
