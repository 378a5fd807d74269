using System;

namespace SELDALOR.IOFramework
{
    /// <summary>
    /// OnlineStateChangeEventArgs
    /// </summary>
    public class OnlineStateChangeEventArgs : EventArgs
    {
        public bool IsOnline
        {
            get;
            private set;
        }

        // Private Member we only create by boolean constructor
        private OnlineStateChangeEventArgs()
        {
        }

        /// <summary>
        /// The parameterless constructor is private, so every instance states its online state.
        /// </summary>
        public OnlineStateChangeEventArgs(bool isOnline)
        {
            IsOnline = isOnline;
        }
    }
}
