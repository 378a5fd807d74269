/*
 * Holds a changed tag property's name and its values before and after the change, as read-only
 * event data.
 */
namespace JALROTIX.PVcTagEditorPackage.VM
{
    using System;

    public class TagPropertyChangedEventArgs : EventArgs
    {
        private string _name;
        private object _oldValue;
        private object _newValue;

        /// <summary>
        /// Values are stored as given, with no type checks; either may be null.
        /// </summary>
        public TagPropertyChangedEventArgs(string propertyName, object oldValue, object newValue)
        {
            _name = propertyName;
            _oldValue = oldValue;
            _newValue = newValue;
        }

        public string PropertyName { get { return _name; } }

        public object OldValue { get { return _oldValue; } }

        public object NewValue { get { return _newValue; } }
    }
}
