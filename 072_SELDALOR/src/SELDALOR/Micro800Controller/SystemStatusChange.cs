using System;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;

namespace SELDALOR.Micro800Controller
{
    /// <summary>
    /// Private event to let Controller object know that there has been a system status change.
    /// </summary>
    public sealed class SystemStatusChange : EventArgs
    {
        /// <summary>
        /// Event properties...
        /// </summary>
        public SystemStatus StatusObject
        {
            get;
            private set;
        }


        #region Constructor
        /// <summary>
        /// Private default constructor...
        /// </summary>
        private SystemStatusChange()
        {
        }

        /// <summary>
        /// Sets the event called with...
        /// </summary>
        /// <param name="statusObject"> Current system status structure. </param>
        public SystemStatusChange(SystemStatus statusObject)
        {
            // The status object is stored as passed; GetCopyOfCurrStatus gives a deep copy for
            // callers that need their own.
            StatusObject = statusObject;
        }
        #endregion



        #region Public Methods
        /// <summary>
        /// Returns a copy of the current status
        /// </summary>
        /// <returns> A copy of the current system status </returns>
        public SystemStatus GetCopyOfCurrStatus()
        {
            // A deep copy lets a handler keep or change the status without touching the object
            // shared with other handlers.
            return (SystemStatus)StatusObject.DeepCopy();
        }
        #endregion
    }
}
