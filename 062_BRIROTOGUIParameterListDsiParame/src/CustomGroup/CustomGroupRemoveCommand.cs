using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Input;
using ElnoVan;

namespace BRIROTO.GUI.ParameterList.DsiParameterList.CustomGroup
{
    /// <summary>
    /// Command to remove a parameter from the custom group in the UI model.
    /// </summary>
    public class CustomGroupRemoveCommand : ICommand
    {
        /// <summary>
        /// UI model.
        /// </summary>
        private CustomGroupViewModel m_model;

        /// <summary>
        /// The additional delegates to call to determine if this operation
        /// can execute.
        /// </summary>
        private Func<ushort, bool> m_canExecuteFunc;

        /// <summary>
        /// Cached state of the "Can I enable" property.
        /// </summary>
        private bool m_enabled;

        /// <summary>
        /// Initializes a new instance of the CustomGroupRemoveCommand class.
        /// </summary>
        /// <param name="owner">Constructing view model.</param>
        internal CustomGroupRemoveCommand(CustomGroupViewModel owner)
        {
            m_model = owner;
            // Subscribes so that replacing the GroupElements property re-evaluates the Remove
            // button; changes inside the collection rely on RefreshCanExecute instead.
            m_model.PropertyChanged += new PropertyChangedEventHandler(m_model_PropertyChanged);
        }

        /// <summary>
        /// Property changed event handler.  Refresh CanExecute if necessary.
        /// </summary>
        /// <param name="sender">Source of the event.</param>
        /// <param name="e">Event arguments.</param>
        private void m_model_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "GroupElements")
            {
                OnCanExecuteChanged();
            }
        }

        /// <summary>
        /// Force the canExecute delegate to re-check.
        /// </summary>
        public void RefreshCanExecute()
        {
            OnCanExecuteChanged();
        }

        /// <summary>
        /// Return true if this command can execute given the current UI state.
        /// </summary>
        /// <param name="parameters">Parameters to the command.  Must be a
        /// list of GroupInfo objects.</param>
        /// <returns>true if can execute</returns>
        public bool CanExecute(object parameters)
        {
            bool executeReturnValue = true;

            // An empty group disables Remove whatever the parameter.
            if (m_model.GroupElements.Count == 0)
            {
                executeReturnValue = false;
            }
            else if (!(parameters is IList<object>))
            {
                executeReturnValue = false;
            }
            else
            {
                // Every candidate must pass; one non-GroupInfo, one item not in the group, or one
                // veto from a handler disables the whole command.
                foreach (object candidateAsObject in (IList<object>)parameters)
                {
                    if (!(candidateAsObject is GroupInfo))
                    {
                        executeReturnValue = false;
                        break;
                    }

                    ushort parameterNumber = ((GroupInfo)candidateAsObject).Number;

                    Func<ushort, bool> canExecuteFunc;
                    // The delegate is copied under the lock so handlers added or removed meanwhile
                    // do not change the list mid-check.
                    lock (this)
                    {
                        canExecuteFunc = m_canExecuteFunc;
                    }

                    if (!m_model.GroupContainsItem(parameterNumber))
                    {
                        executeReturnValue = false;
                        break;
                    }

                    if (canExecuteFunc.IsNotNull())
                    {
                        // Each subscriber is asked separately, because invoking a multicast Func
                        // returns only the last handler's result.
                        foreach (Func<ushort, bool> handler in
                             canExecuteFunc.GetInvocationList())
                        {
                            executeReturnValue = handler(parameterNumber);

                            if (!executeReturnValue)
                            {
                                break;
                            }
                        }
                    }

                    if (!executeReturnValue)
                    {
                        break;
                    }
                }
            }

            // The last computed result is cached in m_enabled.
            m_enabled = executeReturnValue;
            return m_enabled;
        }

        /// <summary>
        /// Event fired if command can execute changes.
        /// </summary>
        public event EventHandler CanExecuteChanged;

        /// <summary>
        /// Execute the command.
        /// </summary>
        /// <param name="parameters">The group infos to remove.</param>
        public void Execute(object parameters)
        {
            if (!CanExecute(parameters))
            {
                return;
            }

            object groupInfoListAsObject = null;

            // Removes from the end of the parameter list first; given items A, B, C it removes C,
            // then B, then A.
            for (int index = ((IList<object>)parameters).Count; index > 0; index--)
            {
                // Go backwards to lessen display updates
                groupInfoListAsObject = ((IList<object>)parameters)[index - 1];
                m_model.RemoveGroupItem(((GroupInfo)groupInfoListAsObject).Number);
            }
        }

        /// <summary>
        /// Event fired to decide if command can execute.  Zero of this event
        /// means command can always execute.
        /// </summary>
        public event Func<ushort, bool> CanExecuteTargets
        {
            add
            {
                // Adding or removing a veto handler can change the result, so bound controls are
                // told to re-query.
                m_canExecuteFunc += value;
                OnCanExecuteChanged();
            }

            remove
            {
                m_canExecuteFunc -= value;
                OnCanExecuteChanged();
            }
        }

        /// <summary>
        /// Event CanExecuteChanged handler.
        /// </summary>
        private void OnCanExecuteChanged()
        {
            EventHandler handler;
            lock (this)
            {
                // The handler is copied under the lock so a concurrent unsubscribe cannot make it
                // null between the check and the call.
                handler = CanExecuteChanged;
            }

            if (handler.IsNotNull())
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}
