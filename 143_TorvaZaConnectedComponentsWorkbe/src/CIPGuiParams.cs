/*
 * Event argument types that carry an ICIPGui object to handlers. The subclasses add a module
 * number and slot, or a slot alone, for add-module and add-trim-pot requests.
 */
using System;
using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;

namespace TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel
{
    public class CIPGuiParams : EventArgs
    {
        public ICIPGui CIPGuiObject { get; set; }
        public CIPGuiParams(ICIPGui gui)
            : base()
        {
            CIPGuiObject = gui;
        }
    }
    public class CIPAddModuleParams : CIPGuiParams
    {
        public UInt16 ModuleNumber { get; set; }
        public UInt16 Slot { get; set; }

        /// <summary>
        /// Stores the GUI object through the base constructor, then the module number and slot
        /// exactly as given, with no range check.
        /// </summary>
        public CIPAddModuleParams(ICIPGui cipGUI, UInt16 moduleNumber, UInt16 slot)
            : base(cipGUI)
        {
            CIPGuiObject = cipGUI;
            ModuleNumber = moduleNumber;
            Slot = slot;
        }
    }
    public class CIPAddTrimPotParams : CIPGuiParams
    {
        public UInt16 Slot { get; set; }
        public CIPAddTrimPotParams(ICIPGui cipGUI, UInt16 slot)
            : base(cipGUI)
        {
            Slot = slot;
        }
    }
}
