using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Input;
using BRIROTO.StdDrive.DSI;
using ElnoVan;

namespace BRIROTO.GUI.ParameterList.DsiParameterList.CustomGroup
{
    /// <summary>
    /// Command to add a parameter to the custom group in the UI model.
    /// </summary>
    public class CustomGroupAddCommand : ICommand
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
        /// Initializes a new instance of the CustomGroupAddCommand class.
        /// </summary>
        /// <param name="owner">Constructing view model.</param>
        internal CustomGroupAddCommand(CustomGroupViewModel owner)
        {
            m_model = owner;
            // Re-evaluates the Add button when the GroupElements property is replaced; per-item
            // changes rely on RefreshCanExecute.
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
        /// Return true if this command can execute right now.
        /// </summary>
        /// <param name="parameters">Parameters to the command.  Must be a
        /// list of GroupInfo objects.</param>
        /// <returns>true if can execute</returns>
        public bool CanExecute(object parameters)
        {
            bool executeReturnValue = true;

            // A group already at MaxGroupElements disables Add for any selection.
            if (m_model.GroupElements.Count >= m_model.MaxGroupElements)
            {
                executeReturnValue = false;
            }
            else if (!(parameters is IList<object>))
            {
                executeReturnValue = false;
            }
            else
            {
                ushort parameterNumber;
                Func<ushort, bool> handlerCanExecuteFunc;

                foreach (object candidateAsObject in (IList<object>)parameters)
                {
                    if (!(candidateAsObject is GroupInfo))
                    {
                        executeReturnValue = false;
                        break;
                    }

                    parameterNumber = ((GroupInfo)candidateAsObject).Number;

                    lock (this)
                    {
                        handlerCanExecuteFunc = m_canExecuteFunc;
                    }

                    // Each candidate must be a known parameter number in the model's parameter
                    // map; one unknown number disables the whole command.
                    if (!m_model.Parameters.Parameters.ContainsKey(parameterNumber))
                    {
                        executeReturnValue = false;
                        break;
                    }

                    if (handlerCanExecuteFunc.IsNotNull())
                    {
                        foreach (Func<ushort, bool> handler in
                             handlerCanExecuteFunc.GetInvocationList())
                        {
                            // Each handler is called on its own, since invoking the multicast Func
                            // would return only the last handler's result, and the first false
                            // stops the check.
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
        /// <param name="parameters">The group infos to add.</param>
        public void Execute(object parameters)
        {
            if (!CanExecute(parameters))
            {
                return;
            }

            ushort groupElementNumber;
            IDsiParameterItem dsiParameter = null;

            foreach (object groupInfoAsObject in (IList<object>)parameters)
            {
                groupElementNumber = ((GroupInfo)groupInfoAsObject).Number;

                // The limit is checked again per item because CanExecute checks it only once; with
                // a limit of 32 and 30 members, adding five selected items adds two and stops.
                if (m_model.GroupElements.Count >= m_model.MaxGroupElements)
                {
                    return;
                }

                // Parameters already in the group are skipped silently, so adding a duplicate does
                // nothing rather than failing.
                if (!m_model.GroupContainsItem(groupElementNumber) &&
                    m_model.Parameters.Parameters.TryGetValue(groupElementNumber, out dsiParameter))
                {
                    m_model.AddGroupItem(groupElementNumber, dsiParameter.Name);
                }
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
                // A new veto handler can change the result, so bound controls are asked to
                // re-query.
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
                // The handler is copied under the lock so an unsubscribe cannot leave it null
                // between the check and the call.
                handler = CanExecuteChanged;
            }

            if (handler.IsNotNull())
            {
                handler(this, EventArgs.Empty);
            }
        }
    }
}
