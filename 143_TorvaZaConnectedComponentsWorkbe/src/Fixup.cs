/*
 * Pairs a writer position (Index) with the 16-bit value (Address) that FixupTable later writes
 * there; both default to zero.
 */
using System;


namespace TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel
{
    [Serializable]
    public class Fixup
    {
        public Fixup()
        {
            Index = 0;
            Address = 0;
        }
        public Fixup(int index, UInt16 addr)
        {
            Index = index;
            Address = addr;
        }
        public int Index { get; set; }
        public UInt16 Address { get; set; }
    }

}
