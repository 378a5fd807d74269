/*
 * Event arguments that carry a single value of type T, set once at construction.
 */
using System;

namespace TorvaZa.ConnectedComponentsWorkbench.Utilities
{
    public class ObjectEventArgs<T> : EventArgs
    {
        public ObjectEventArgs(T obj)
        {
            Object = obj;
        }

        public T Object { get;  private set; }
    }
}
