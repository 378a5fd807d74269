/*
 * Event data carrying a single dirty or clean flag, fixed at construction.
 */
using System;

namespace BRIROTO.DataModel
{
    public class DirtyEventArgs : EventArgs
    {
        public bool IsDirty { get; private set; }

        public DirtyEventArgs(bool isDirty)
        {
            IsDirty = isDirty;
        }
    }
}
