using System;

namespace TORLELIX.Utility
{
    /// <summary>
    /// Event data carrying one boolean value.
    /// </summary>
    public class BoolEventArgs : EventArgs
    {
        public BoolEventArgs(bool value)
        {
            Value = value;
        }

        public bool Value { get; private set; }
    }
}
