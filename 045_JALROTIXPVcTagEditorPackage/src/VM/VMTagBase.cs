/*
 * Base for tag view models that holds the tag id, a per-column error map exposed through
 * IDataErrorInfo, and two change events. Subclasses override SetRuntimeProperty, SetValue and
 * ToTabbedString, whose defaults report failure, change nothing and return an empty row.
 */
namespace JALROTIX.PVcTagEditorPackage.VM
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using JALROTIX.PVcTagEditorPackage;

    public class VMTagBase : IDataErrorInfo, INotifyPropertyChanged
    {
        /// <summary>
        /// Passed as the row-level error text whenever a subclass records a column error.
        /// </summary>
        protected string GeneralError = PVcTagEditorPkgStrRes.TagContainsInvalidProperty;
        protected int _id;
        protected string _errorDesc = "";
        /// <summary>
        /// Keyed by column name and holding one message per column; a later SetErrorInfo for the
        /// same column replaces the earlier one.
        /// </summary>
        protected Dictionary<string, string> _errorInfo = new Dictionary<string, string>();

        public event TagPropertyChangedEventHandler TagPropertyChanged;

        public event PropertyChangedEventHandler PropertyChanged;

        public VMTagBase()
        {
        }

        public int GetTagId()
        {
            return _id;
        }

        public void SetTagId(int id)
        {
            _id = id;
        }

        /// <summary>
        /// Returns 0, the failure code, so a subclass that does not override it sends every setter
        /// into its error path.
        /// </summary>
        protected virtual int SetRuntimeProperty(string name, object value)
        {
            return 0;
        }

        public virtual object SetValue(string propertName, object value)
        {
            return null;
        }

        protected virtual string GetErrorDesc(string columnName)
        {
            if (_errorInfo.ContainsKey(columnName))
            {
                return _errorInfo[columnName];
            }
            return string.Empty;
        }

        /// <summary>
        /// Clears the row Error text even when other columns still hold errors, then drops this
        /// column's entry; a column without an entry is ignored.
        /// </summary>
        protected virtual void ClearErrorInfo(string columnName)
        {
            _errorDesc = "";
            if (_errorInfo.ContainsKey(columnName))
            {
                _errorInfo.Remove(columnName);
            }
        }

        protected virtual void SetErrorInfo(string columnName, string rowError, string columnError)
        {
            _errorDesc = rowError;
            _errorInfo[columnName] = columnError;
        }

        public virtual string ToTabbedString()
        {
            return "";
        }


        // --------------------------
        // IDataErrorInfo Interface Memebers
        // --------------------------
        public string Error
        {
            get { return _errorDesc; }
        }

        public string this[string columnName]
        {
            // Returns an empty string for a column with no error, which bindings treat as valid.
            get { return GetErrorDesc(columnName); }
        }

        // --------------------------
        // PropertyChangeListener Interface Members
        // --------------------------
        protected void NotifyTagPropertyChanged(string info, object oldValue, object newValue)
        {
            // The handler is copied first so an unsubscribe between the null check and the call
            // cannot cause a NullReferenceException.
            var handler = TagPropertyChanged;
            if (handler != null)
            {
                handler(this, new TagPropertyChangedEventArgs(info, oldValue, newValue));
            }
        }


        protected void NotifyPropertyChanged(String info)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(info));
            }
        }
    }
}
