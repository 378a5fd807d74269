/*
 * Records writer positions that must be patched once an address is known. DropBreadcrumb marks a
 * position, PickupBreadcrumb supplies its address, and Fixup writes all of them into the writer.
 */
using System;
using System.Collections.Generic;
using TorvaZa.ConnectedComponentsWorkbench.Utilities;


namespace TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel
{
    [Serializable]
    public class FixupTable
    {
        public enum eSubElement
        {
            StructureObj = 0,
            ConfigObj    = 1,
            DataObj      = 2
        };

        /// <summary>
        /// One entry per sub-element: dropping again for the same element replaces the earlier
        /// position.
        /// </summary>
        private Dictionary<eSubElement, Fixup> fixupDict_ = new Dictionary<eSubElement, Fixup>();

        public void DropBreadcrumb(eSubElement el, int index)
        {
            fixupDict_[el] = new Fixup(index, 0);
        }

        /// <summary>
        /// An address for an element that has no dropped breadcrumb is ignored.
        /// </summary>
        public void PickupBreadcrumb(eSubElement el, UInt16 addr)
        {
            Fixup findFixup = null;
            if (fixupDict_.ContainsKey(el))
                findFixup = fixupDict_[el];

            if (null != findFixup)
                findFixup.Address = addr;
        }

        public void Fixup(OptimusWriter writer)
        {
            foreach (Fixup fixup in fixupDict_.Values)
                writer.Fixup(fixup.Index, fixup.Address);
        }

        public void Clear()
        {
            fixupDict_.Clear();
        }
    }
}
