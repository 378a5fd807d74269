/*
 * Groups a controller, a CIP GUI object and two flags into one mutable holder that is passed
 * around as a unit. Every property can still be set after construction.
 */
using TorvaZa.ConnectedComponentsWorkbench.Micro800Controller;

namespace TorvaZa.ConnectedComponentsWorkbench.InfoModelBase
{
    public sealed class CCWProxy
    {
        public IMicro800ConnectedController Optimus { get; set; }

        public bool AutoApply { get; set; }

        public bool Compare { get; set; }

        public ICIPGui CIPGuiObject { get; set; }

        public object ActionData { get; set; }
        public CCWProxy(ICIPGui cipGui, bool bAutoApply, bool bCompare, IMicro800ConnectedController controller)
        {
            CIPGuiObject = cipGui;
            Compare = bCompare;
            AutoApply = bAutoApply;
            Optimus = controller;
            // ActionData has no constructor parameter, so it starts null until a caller assigns
            // it.
            ActionData = null;
        }

    }
}
