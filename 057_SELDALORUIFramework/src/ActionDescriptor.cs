/*
 * Wraps a named command that belongs to a presenter, tracks whether it may run, and wires it to
 * WinForms controls and tool strip items. Construction registers the descriptor in the presenter's
 * SupportedActions. Clicks on bound components run Execute only while the action is available, and
 * changing IsAvailable pushes the new state to each bound component's enable setter. Execution
 * runs the optional Action callback if one is set, and in every case then calls the presenter's
 * ExecuteAction with the descriptor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace SELDALOR.UI.Framework
{
    public class ActionDescriptor
    {
        #region Fields
        private bool isAvailable;
        /// <summary>
        /// Click handler shared by all bound components; keeping one instance per descriptor lets
        /// BindTo detach it before attaching it, so a component never holds it twice.
        /// </summary>
        private EventHandler ExecuteDelegate;
        /// <summary>
        /// Serializes Execute and ExecuteIfAvailable on this descriptor, so the availability check
        /// and the run happen under the same lock.
        /// </summary>
        private object internalSyncRoot = new object();
        /// <summary>
        /// Enable setters of the bound components, one per component; IsAvailable changes are
        /// broadcast to every entry.
        /// </summary>
        private List<Action<bool>> SetEnabledDelegates = new List<Action<bool>>();
        #endregion Fields

        #region Constructors/Destructors
        public ActionDescriptor(PresenterBase presenter, string name, bool isAvailable)
        {
            this.Presenter = presenter;
            this.Name = name;
            this.isAvailable = isAvailable;
            // Checks IsAvailable first, so a click while unavailable does nothing instead of
            // making Execute throw.
            ExecuteDelegate = (sender, e) =>
            {
                if (IsAvailable)
                {
                    this.Execute();
                }
            };
            // Registration is part of construction, so a null presenter makes this line throw.
            Presenter.SupportedActions.Add(this);
        }

        public ActionDescriptor(PresenterBase presenter, string name)
            : this(presenter, name, true)
        {
        }
        #endregion Constructors/Destructors

        /// <summary>
        /// Sentinel returned by ExecuteIfAvailable when the action is unavailable; compare it by
        /// reference, because a real run can return null.
        /// </summary>
        public static readonly object NotAvailable = new object();

        #region Properties
        public PresenterBase Presenter
        {
            get;
            private set;
        }

        public string Name
        {
            get;
            private set;
        }

        /// <summary>
        /// Optional callback; when set, its return value becomes the execution result and the
        /// presenter's return value is discarded.
        /// </summary>
        public Func<object> Action
        {
            get;
            set;
        }

        public bool IsAvailable
        {
            get { return this.isAvailable; }
            set
            {
                // Only a real change notifies bound components, so setting the same value twice
                // causes no UI updates.
                if (value != this.isAvailable)
                {
                    this.isAvailable = value;
                    SetEnabledDelegates.ForEach(del => del(this.isAvailable));
                }
            }
        }
        #endregion Properties

        #region Methods
        public object Execute()
        {
            lock (internalSyncRoot)
            {
                // Throws ApplicationException when unavailable; callers that prefer a sentinel use
                // ExecuteIfAvailable.
                if (!IsAvailable)
                    throw new System.ApplicationException(string.Format("Action '{0}' is not currently available", Name));
                return ExecuteActionInternal();
            }
        }

        public object ExecuteIfAvailable()
        {
            lock (internalSyncRoot)
            {
                return IsAvailable ? ExecuteActionInternal() : NotAvailable;
            }
        }

        private object ExecuteActionInternal()
        {
            object retVal = null;
            if (Action != null)
            {
                retVal = Action();
                // The presenter is still told about the action, but its return value is ignored in
                // this branch.
                Presenter.ExecuteAction(this);
            }
            else
            {
                retVal = Presenter.ExecuteAction(this);
            }
            return retVal;
        }

        public void BindTo(Control control)
        {
            if (control == null)
                return;
            // Off the UI thread the subscription is queued with BeginInvoke, so it may not be
            // attached yet when BindTo returns.
            if (control.InvokeRequired)
            {
                control.BeginInvoke(new Action(() =>
                {
                    // Removing before adding keeps a single subscription when the same control is
                    // bound more than once.
                    control.Click -= this.ExecuteDelegate;
                    control.Click += this.ExecuteDelegate;
                }));
            }
            else
            {
                control.Click -= this.ExecuteDelegate;
                control.Click += this.ExecuteDelegate;
            }

            // The extension caches one setter per component, so rebinding returns the same
            // instance and the Contains check prevents duplicates.
            var setEnabledDelegate = control.FetchSetEnabledDelegate();
            if (!this.SetEnabledDelegates.Contains(setEnabledDelegate))
                this.SetEnabledDelegates.Add(setEnabledDelegate);
            // Applies the current state at once, so the control matches IsAvailable from the
            // moment it is bound.
            setEnabledDelegate(IsAvailable);
        }

        public void BindTo(ToolStripItem item)
        {
            // An item without an owner is skipped, because both the thread check and the enable
            // setter depend on the owning strip.
            if (item == null || item.Owner == null)
            {
                return;
            }
            if (item.Owner.InvokeRequired)
            {
                item.Owner.BeginInvoke(new Action(() =>
                {
                    item.Click -= this.ExecuteDelegate;
                    item.Click += this.ExecuteDelegate;
                }));
            }
            else
            {
                item.Click -= this.ExecuteDelegate;
                item.Click += this.ExecuteDelegate;
            }

            var setEnabledDelegate = item.FetchSetEnabledDelegate();
            if (!this.SetEnabledDelegates.Contains(setEnabledDelegate))
                this.SetEnabledDelegates.Add(setEnabledDelegate);
            setEnabledDelegate(IsAvailable);
        }
        #endregion Methods

        public override string ToString()
        {
            return "Action: " + this.Name;
        }
    }
}
