/*
 * Raises a typed event by calling each subscriber in turn, so one handler that throws does not
 * keep later handlers from being called.
 */
using System;

namespace JALROTIX.PVcPrjOrgPackage.Interfaces.Events
{
    public static class EventHelper
    {
        public static void Fire<T>(EventHandler<T> del, object sender, T args)
              where T : EventArgs
        {
            // if no subscribers, do nothing
            if (del == null)
            {
                return;
            }

            // sequentially notify the subscribers
            Delegate[] delegates = del.GetInvocationList();
            // GetInvocationList returns a fixed array, so handlers added or removed during the
            // loop do not change this round of calls.
            foreach (Delegate handler in delegates)
            {
                try
                {
                    handler.DynamicInvoke(new object[] { sender, args });
                }
                catch
                {

                }
            }
        }

    }
}
