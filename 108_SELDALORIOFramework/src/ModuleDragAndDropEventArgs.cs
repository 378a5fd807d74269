/*
 * Adds drag-and-drop helpers that test the module's category flags bitwise, reading the live
 * module.
 */
using System;

namespace SELDALOR.IOFramework
{
    public class ModuleDragAndDropEventArgs : IOFrameworkEventArgs
    {
        public ModuleDragAndDropEventArgs(IIOModule module)
            : base(module)
        {
        }

        public Boolean IsUP
        {
            // Any category that contains the UPM bit counts, so UPAnalog (UPM | analog) gives
            // true.
            get { return ((this.Module.Category & Categories.UPM) != 0); }
        }

        public Boolean IsExpansion
        {
            get { return ((this.Module.Category & Categories.expansion) != 0); }
        }

        public IIOModule IOModule
        {
            get { return this.Module; }
        }

    }
}
