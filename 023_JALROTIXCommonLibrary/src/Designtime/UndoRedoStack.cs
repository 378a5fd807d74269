using System.Collections.Generic;

namespace JALROTIX.CommonLibrary.Designtime
{
    /// <summary>
    /// Dedicated structure to store Device being deleted and their link parents(previous links) in the Display
    /// </summary>
    public class DeviceRecreationBlob
    {
        /// <summary>
        /// Fields are public and filled by callers; nothing here checks them.
        /// </summary>
        public JALROTIX.CommonLibrary.Runtime.Device         m_DeletedDevice;
        // XML string that stores the from and two links
        public string                                       m_DeviceData;  
        /// <summary>
        /// Stored so a recreated device can be put back at its former stacking position.
        /// </summary>
        public int m_ZIndex; //Z-Index
    }

    /// <summary>
    /// Undo Redo Stack data structure. We are using a list to implement this
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class UndoRedoStack<T>
    {
        /// <summary>
        /// The end of the list is the top of the stack; index 0 is the oldest entry.
        /// </summary>
        private List<T> items = new List<T>();
        int m_MaxSize;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="nSize"> Max stack size for this structure </param>
        public UndoRedoStack(int nSize)
        {
            // No check is made; a size of zero or less makes every Push drop the oldest item, so
            // at most one item is kept while the list is not empty.
            m_MaxSize = nSize;
        }

        /// <summary>
        /// Number of items in the stack
        /// </summary>
        public int Count { get {return items.Count; } }

        /// <summary>
        /// Set the Max Stack size 
        /// </summary>
        /// <param name="nSize"></param>
        public void SetSize(int nSize) { m_MaxSize = nSize; }
        /// <summary>
        /// Push an item into stack
        /// </summary>
        /// <param name="item"></param>
        public void Push(T item)
        {
            items.Add(item);
            // Only one item is dropped per Push, so lowering the size with SetSize does not shrink
            // the list at once; it shrinks by one on each later Push.
            if (items.Count > m_MaxSize)
                items.RemoveAt(0);
        }

        /// <summary>
        /// Pop the item
        /// </summary>
        /// <returns></returns>
        public T Pop()
        {
            if (items.Count > 0)
            {
                T item = items[items.Count-1];
                items.RemoveAt(items.Count-1);
                return item;
            }

            // An empty stack returns default(T), so for reference types null means nothing to
            // undo; for value types it cannot be told apart from a real item.
            return default(T);
        }

        /// <summary>
        /// Clear the stack
        /// </summary>
        public void Clear() { items.Clear(); }
    }
}
