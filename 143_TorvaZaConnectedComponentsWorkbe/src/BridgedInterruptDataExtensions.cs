/*
 * Extension helpers for BridgedInterruptData. They look up an interrupt entry's type and its
 * assigned POU by number, copy entry fields from one entry to another, and group interrupt types
 * by the part of the name before the first digit. The two lookups scan the bridge's lists and
 * return the first match, or the default value when nothing matches.
 */
using System;
using System.Linq;
using SELDALOR.BridgedObjects;

namespace TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel
{
    public static class BridgedInterruptDataExtensions
    {
        public static BridgedInterruptData.InterruptType InterruptTypeOf(this BridgedInterruptData bridge, BridgedInterruptData.InterruptEntry entry)
        {
            // Matches the type's Number against the entry's InterruptInstance, not against the
            // entry's InterruptType field.
            return bridge.InterruptTypes.FirstOrDefault(type => type.Number == entry.InterruptInstance);
        }
        public static BridgedInterruptData.PouEntry PouAssignedTo(this BridgedInterruptData bridge, BridgedInterruptData.InterruptEntry entry)
        {
            return bridge.PouList.FirstOrDefault(pou => pou.PouNumber == entry.PouNumber);
        }

        /// <summary>
        /// Copies into newEntry any matching values from oldEntry.
        /// Returns a reference to newEntry. If newEntry is passed
        /// in as null, one will be created for you.
        /// </summary>
        /// <param name="oldEntry"></param>
        /// <param name="newEntry"></param>
        /// <returns></returns>
        public static BridgedInterruptData.InterruptEntry CopyTo
            (
                this BridgedInterruptData.InterruptEntry oldEntry,
                BridgedInterruptData.InterruptEntry newEntry
            )
        {
            if (newEntry == null)
            {
                newEntry = new BridgedInterruptData.InterruptEntry();
            }
            
            // Only these five fields are copied, so any other state on newEntry keeps its earlier
            // value.
            newEntry.InterruptInstance = oldEntry.InterruptInstance;
            newEntry.PouNumber = oldEntry.PouNumber;
            newEntry.AssignedPou = oldEntry.AssignedPou;
            newEntry.InterruptType = oldEntry.InterruptType;
            newEntry.Value = oldEntry.Value;
            
            return newEntry;
        }
        private static readonly char[] digits = new char[] {'0', '1', '2', '3', '4', '5', '6', '7', '8', '9'};
        private static string ParseGroupName(string name)
        {
            // The group name is the prefix before the first digit, so "Timer12" gives "Timer".
            int digitPos = name.IndexOfAny(digits);
            // A digit at index 0, as in "5ms", keeps the whole name as the group. So does a name
            // with no digit at all, where IndexOfAny gives -1.
            if (digitPos <= 0)
            {
                return name;
            }
            return name.Substring(0, digitPos);
        }
        public static string GetGroup(this BridgedInterruptData.InterruptType type)
        {
            return ParseGroupName(type.Name);
        }

        public static bool IsInGroup(this BridgedInterruptData.InterruptType type, string groupName)
        {
            // A null groupName matches every type. Otherwise the group must equal it exactly, case
            // included.
            return groupName == null || groupName == type.GetGroup();
        }
    }
}
