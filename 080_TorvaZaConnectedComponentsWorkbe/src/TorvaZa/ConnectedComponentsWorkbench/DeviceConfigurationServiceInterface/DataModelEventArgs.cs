/*
 * Event data types for data model notifications. A base class carries a hint about what changed
 * and an optional property name. One subclass adds an affected slot number. Another describes slot
 * operations on the expansion I/O configuration, giving old and new slots and, for sliding, the
 * list of per-module moves.
 */
using System;
using System.Collections.Generic;

namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationServiceInterface
{
    #region DataModelEventArgs class

    public class DataModelEventArgs : EventArgs
    {
        public enum eHint
        {
            DataChanged = 0,
            ActionsChanged = 1,
            ConfigObjectRemoved = 2,
            // Named by the data model, the next free values.
            Undefined = 3,
            UPMConfigChange = 4,
            Download = 5
        }

        public eHint Hint { get; set; }
        public string Property { get; set; }

        /// <summary>
        /// Property starts as an empty string rather than null, so handlers can compare or log it
        /// without a null check.
        /// </summary>
        public DataModelEventArgs(eHint hint)
        {
            Hint = hint;
            Property = "";
        }

        /// <summary>
        /// prop is stored as given, so passing null here leaves Property null, unlike the
        /// one-argument constructor.
        /// </summary>
        public DataModelEventArgs(eHint hint, String prop)
        {
            Hint = hint;
            Property = prop;
        }
    }
    #endregion

    public class UPMConfigChangegEventArgs : DataModelEventArgs
    {
        /// <summary>
        /// Slot is a plain int with no unset marker, so 0 is read as a real slot.
        /// </summary>
        public int Slot { get; set; }
        public UPMConfigChangegEventArgs(eHint hint, int slot)
            : base(hint)
        {
            Slot = slot;
        }

        public UPMConfigChangegEventArgs(eHint hint, string prop, int slot)
            : base(hint, prop)
        {
            Slot = slot;
        }
    }

    #region NEOConfigChanged class
    public class NEOConfigChangedEventArgs : DataModelEventArgs
    {
        /// <summary>
        /// The alias members share values with the originals, so Add equals AddNew. ToString on
        /// such a value may print either name, so compare values rather than names.
        /// </summary>
        public enum eOperationType
        {
            AddNew = 0,
            InsertNew = 1,
            Move = 2,
            MoveInsert = 3,
            Sliding = 4,
            Delete = 5,
            // The names the expansion I/O configuration uses for the same operations.
            Add = AddNew,
            Insert = InsertNew,
            InsertMove = MoveInsert,
            UpdateSlot = Move,
            Remove = Delete
        }

        /// <summary>
        /// Records one module's move from OldSlot to NewSlot within a sliding operation.
        /// </summary>
        public class SlidingAction
        {
            public int NewSlot { get; set; }
            public int OldSlot { get; set; }

            public SlidingAction(int oldSlot, int newSlot)
            {
                OldSlot = oldSlot;
                NewSlot = newSlot;
            }
        }

        /// <summary>
        /// Both slots are nullable, so an operation may report no old slot or no new slot. Handlers
        /// check HasValue before reading them.
        /// </summary>
        public int? NewSlot { get; set; }
        public int? OldSlot { get; set; }
        public eOperationType OperationType { get; set; }

        /// <summary>
        /// It is only for notifying UI component about the sliding operation to keep the synchronization between UI and data.
        /// Not for notifying other data components. It is only valid when OperationType equals "Sliding"
        /// </summary>
        public IList<SlidingAction> SlidingActions { get; set; }

        /// <summary>
        /// The list is stored by reference, including null, so later changes by the caller are
        /// visible through SlidingActions.
        /// </summary>
        public NEOConfigChangedEventArgs(DataModelEventArgs.eHint hint, int? oldSlot, int? newSlot, eOperationType operationType, IList<SlidingAction> sildingActions)
            : base(hint)
        {
            OldSlot = oldSlot;
            NewSlot = newSlot;
            OperationType = operationType;
            SlidingActions = sildingActions;
        }

        /// <summary>
        /// Does the same as the constructor above but also passes the property name through to the
        /// base.
        /// </summary>
        public NEOConfigChangedEventArgs(DataModelEventArgs.eHint hint, string prop,
           int? oldSlot, int? newSlot, eOperationType operationType, IList<SlidingAction> slidingActions)
            : base(hint, prop)
        {
            OldSlot = oldSlot;
            NewSlot = newSlot;
            OperationType = operationType;
            SlidingActions = slidingActions;
        }
    }
    #endregion
}
