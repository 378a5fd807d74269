/*
 * Represents one numbered component of a DsiDpiExtensions owner. The constructor creates the name,
 * revision, change-number and flash-object-count readers once, and each keeps a back reference to
 * this component so its reads can use ComponentInstance and the owner's port and translator. Flash
 * objects live in a private list that only UpdateFlashObjectList fills, and callers see them
 * through a read-only wrapper over that same list.
 */
using BRIROTO.DataModel;
using ElnoVan;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace BRIROTO.StdDrive.DSI
{
    internal class DpiComponent : IDpiComponent
    {
        internal DsiDpiExtensions m_owner;

        DpiComponentName m_componentName;
        DpiComponentRevision m_componentRevision;
        DpiComponentChangeNumber m_componentChangeNumber;

        DpiFlashObjectCount m_flashObjectCount;

        List<IDpiFlashObject> m_flashObjects;
        /// <summary>
        /// Wraps m_flashObjects instead of copying it, so the collection handed out by FlashObjects
        /// shows every later UpdateFlashObjectList without being replaced.
        /// </summary>
        ReadOnlyCollection<IDpiFlashObject> m_roFlashObjects;

        public DpiComponent(DsiDpiExtensions owner, byte number)
        {
            m_owner = owner;
            ComponentInstance = number;

            m_componentName = new DpiComponentName(this);
            m_componentRevision = new DpiComponentRevision(this);
            m_componentChangeNumber = new DpiComponentChangeNumber(this);

            m_flashObjectCount = new DpiFlashObjectCount(this);

            m_flashObjects = new List<IDpiFlashObject>();
            m_roFlashObjects = new ReadOnlyCollection<IDpiFlashObject>(m_flashObjects);
        }

        public IDsiDpiExtensions Owner
        {
            get { return m_owner; }
        }

        public IDpiComponentName Name
        {
            get { return m_componentName; }
        }

        public IDpiComponentRevision Revision
        {
            get { return m_componentRevision; }
        }

        public IDpiComponentChangeNumber ChangeNumber
        {
            get { return m_componentChangeNumber; }
        }

        public IDpiFlashObjectCount FlashObjectCount
        {
            get { return m_flashObjectCount; }
        }

        public ReadOnlyCollection<IDpiFlashObject> FlashObjects
        {
            get { return m_roFlashObjects; }
        }

        public byte ComponentInstance
        {
            get;
            internal set;
        }

        /// <summary>
        /// Rebuilds the list to exactly count entries, numbered one after another from firstObject,
        /// and reuses existing objects in their old order before creating new ones. For example, 3
        /// existing objects with count 5 and firstObject 10 give the old three renumbered 10, 11
        /// and 12, plus new objects at 13 and 14. A count of 0 empties the list, and surplus old
        /// objects are dropped.
        /// </summary>
        internal void UpdateFlashObjectList(byte count, ushort firstObject)
        {
            Queue<IDpiFlashObject> old = new Queue<IDpiFlashObject>(m_flashObjects);
            m_flashObjects.Clear();

            for (int i = 0; i < count; i++)
            {
                IDpiFlashObject flashObject;
                if (old.Count > 0)
                {
                    // The cast holds because this method is the only place entries are added, and
                    // each one is created as a DpiFlashObject.
                    flashObject = old.Dequeue();
                    ((DpiFlashObject)flashObject).FlashObjectInstance = firstObject;
                }
                else
                    flashObject = new DpiFlashObject(this, firstObject);

                m_flashObjects.Add(flashObject);
                firstObject++;
            }
        }
    }
}
