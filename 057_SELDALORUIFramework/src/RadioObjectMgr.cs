using System.Windows.Forms;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace SELDALOR.UI.Framework
{
    /// <summary>
    /// This manager keeps a group of objects mutually exclusive so that at most one
    /// of them is selected at a time.
    /// <para/>
    /// Whenever the selected object changes, the SelectAction delegate is invoked on the
    /// newly selected object and the DeselectAction delegate on the previously selected one.
    /// <para/>
    /// If the SelectedObject passed to this manager is null, the behavior is as follows:
    /// <ul>
    /// <li>If the AllowsAllToBeDeselected property is true, this manager will:
    /// <ul>
    ///     <li>Deselect any previously selected object.</li>
    ///     <li>Fire the SelectedObjectChanged event.</li>
    /// </ul>
    /// </li>
    /// <li>If the AllowsAllToBeDeselected property is false, this manager will
    ///     set SelectedObject to the specified DefaultObject.</li>
    /// </ul>
    /// </summary>
    public class RadioObjectMgr<TObj> : Component
    {
        // Contains the objects passed to us.
        private List<TObj> radioObjects = new List<TObj>();

        // How the outside world views what we know.
        private ICollection<TObj> readOnlyRadioObjects;

        // The object that is currently selected.
        private TObj selectedObject;

        // Whether all objects can be deselected.
        private bool allowsAllToBeDeselected = true;

        // The object that will be selected when otherwise nothing would be selected.
        private TObj defaultObject;

        // The event that, when raised by an object, should at some point later
        // be reflected as a selection.
        private EventInfo selectionEvent;

        #region Constructors

        //***************************************************************************
        //
        /// <summary>
        /// The basic constructor.
        /// </summary>
        //
        //***************************************************************************
        public RadioObjectMgr()
        {
            // InitializeComponent must run before InitializeObject so components exists before the
            // read-only view is built.
            InitializeComponent();

            InitializeObject();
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
        public RadioObjectMgr(IContainer container)
        {
            ///
            /// Required for Windows.Forms Class Composition Designer support
            ///
            container.Add(this);

            InitializeComponent();

            InitializeObject();
        }

        #endregion

        /// <summary>
        /// Gets a read-only view of the managed objects.
        /// </summary>
        public ICollection<TObj> RadioObjects
        {
            get
            {
                // This view wraps radioObjects live, so it reflects later changes to the list but
                // cannot be used to change it.
                return readOnlyRadioObjects;
            }
        }

        /// <summary>
        /// Gets or sets the object that is currently selected.
        /// </summary>
        public TObj SelectedObject
        {
            get
            {
                return selectedObject;
            }
            set
            {
                // Verify that this isn't a null reference.
                TObj verifiedValue = value;
                if (value == null && AllowsAllToBeDeselected == false)
                {
                    // With nothing to fall back on, the selection stays empty.
                    verifiedValue = DefaultObject != null ? DefaultObject :
                        (radioObjects.Count > 0 ? radioObjects[0] : value);
                }

                // Setting the current selection again does nothing: no actions run and no event is
                // raised.
                if (!Object.Equals(verifiedValue, selectedObject))
                {
                    // Deselect the prior object, if one exists.
                    if (selectedObject != null)
                    {
                        // The order is deselect old, assign, select new and then raise the event,
                        // so handlers see the final state.
                        DeselectAction(selectedObject);
                    }

                    // Assign the new value.
                    selectedObject = verifiedValue;

                    // Select the new object, if we have one.
                    if (selectedObject != null)
                    {
                        // SelectAction and DeselectAction must be set before a selection changes,
                        // or the call throws.
                        SelectAction(selectedObject);
                    }

                    // Raise the event.
                    OnSelectedObjectChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Raised whenever the SelectedObject is changed.
        /// </summary>
        public event EventHandler SelectedObjectChanged;

        /// <summary>
        /// Raises the SelectedObjectChanged event.
        /// </summary>
        /// <param name="e">
        /// An EventArgs containing parameters about the event.
        /// </param>
        protected virtual void OnSelectedObjectChanged(EventArgs e)
        {
            // Invoke those who are interested.
            if (SelectedObjectChanged != null)
            {
                SelectedObjectChanged(this, e);
            }
        }

        #region Properties

        /// <summary>
        /// Gets or sets the object to select when the SelectedObject is null and
        /// AllowsAllToBeDeselected is false.
        /// </summary>
        [Category("Behavior")]
        [Description("The object that is automatically selected if all objects are"+
            " deselected and AllowsAllDeselected is false.")]
        public TObj DefaultObject
        {
            get { return defaultObject; }
            set 
            {
                // Make sure this guy is in our ranks.
                if (!radioObjects.Contains(value))
                {
                    // The default must already be a managed object; this includes null, which is
                    // accepted only if the list contains null.
                    throw new ArgumentException(
                        "An object not in the RadioObjects collection was specified.");
                }

                defaultObject = value;
            }
        }

        /// <summary>
        /// Gets or sets whether SelectedObject can be null.
        /// </summary>
        [Category("Behavior")]
        [DefaultValue(true)]
        [Description("Indicates whether all of the managed objects can be deselected at once.")]
        public bool AllowsAllToBeDeselected
        {
            get { return allowsAllToBeDeselected; }
            set 
            {
                // Assign and invoke a selection if we haven't done so already.
                allowsAllToBeDeselected = value;
                if (!allowsAllToBeDeselected && SelectedObject == null)
                {
                    // Turning off all-deselected with nothing selected selects the default at
                    // once, through the same selection path.
                    SelectedObject = DefaultObject;
                }
            }
        }

        /// <summary>
        /// Gets or sets the delegate used to select an object when it needs to
        /// be selected.
        /// </summary>
        public Action<TObj> SelectAction { get; set; }

        /// <summary>
        /// Gets or sets the delegate used to deselect an object when it needs
        /// to be deselected.
        /// </summary>
        public Action<TObj> DeselectAction { get; set; }

        /// <summary>
        /// Gets or sets the name of the event, raised by the managed object, that will
        /// case that object to be selected.
        /// </summary>
        [Category("Behavior")]
        [Description("The name of an event that, when raised by a managed object, will cause that object to be selected.")]
        [DefaultValue(null)]
        public String SelectionEvent
        {
            get
            {
                return selectionEvent != null ? selectionEvent.Name : null;
            }
            set
            {
                // The name is looked up as a public event on TObj; an unknown name gives null and
                // clears the stored event.
                var newEvt = value != null ? typeof(TObj).GetEvent(value) : null;
                if (newEvt != selectionEvent)
                {
                    // Assign the new one.
                    selectionEvent = newEvt;
                }               
            }
        }
        #endregion
        
        private void InitializeObject()
        {
            // Built once over the same list, so RadioObjects never needs rebuilding.
            readOnlyRadioObjects = new ReadOnlyCollection<TObj>(radioObjects);
        }

        /// <summary>
        /// Cleanup used resources.
        /// </summary>
        /// <param name="disposing">
        /// This is true if the object is being disposed by a consumer and false
        /// if the object is being disposed by the runtime.
        /// </param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                // Free the managed objects.
                components.Dispose();
            }

            // Free any unmanaged resources.
            base.Dispose(disposing);
        }

        #region Windows Forms Class Composition Designer generated code

        private System.ComponentModel.IContainer components;

        ///
        /// Required for Windows.Forms Class Composition Designer support
        ///
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
        }

        #endregion
    }
}
