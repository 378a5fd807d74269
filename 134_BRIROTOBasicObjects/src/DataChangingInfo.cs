/*
 * Event data for a change notification: a parameterless instance means a full refresh with no item
 * list, and the other constructors hold the changed items as a read-only list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace BRIROTO.BasicObjects
{
    public class DataChangingInfo : EventArgs
    {
        public IList<DataChangingDatum> UpdateData { get; private set; }
        public bool FullRefresh { get; private set; }

        public DataChangingInfo()
        {
            FullRefresh = true;
        }

        public DataChangingInfo(ICollection<DataChangingDatum> data)
        {
            // The items are copied into a new list before wrapping, so later changes to the
            // caller's collection are not seen here; FullRefresh stays false on this path.
            UpdateData = new ReadOnlyCollection<DataChangingDatum>(new List<DataChangingDatum>(data));
        }

        public DataChangingInfo(DataChangingDatum datum)
        {
            UpdateData = new ReadOnlyCollection<DataChangingDatum>(new List<DataChangingDatum> { datum });
        }
    }
}
