/*
 * Event payload carrying one CommStatusChange; the setter is protected, so only derived classes
 * can replace it.
 */
using System;

namespace BRIROTO.BasicObjects
{
    public class CommStatusChangeEventArgs : EventArgs
    {
        public CommStatusChangeEventArgs(CommStatusChange status)
        {
            Status = status;
        }

        public CommStatusChange Status { get; protected set; }
    }
}
