/*
 * Bundles a module object with its sort slot, primary flag, data-model node and host; the
 * constructor only copies its arguments into public fields that callers can still change.
 */
using BRIROTO.DataModel;
using System;

namespace BRIROTO.GUI.IBaseUserControl
{
    public class ModulePort
    {
        public ModulePort(int nSortSlot, Boolean bIsPrimary, Object oModule, INode node, IUDCHost udcHost)
        {
            Module = oModule;
            SortSlot = nSortSlot;
            IsPrimary = bIsPrimary;
            Node = node;
            UdcHost = udcHost;
        }
        public Object Module = null;
        public int SortSlot = 0;
        public Boolean IsPrimary = false;
        public INode Node = null;
        public IUDCHost UdcHost = null;
    };
}
