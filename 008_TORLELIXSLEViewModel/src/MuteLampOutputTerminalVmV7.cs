/*
 * Output terminal whose embedded type is the selected output configuration item's type when one is
 * chosen; with none chosen it falls back on the selected terminal's pin type, Muting giving
 * EmbeddedMutingLamp and any other type EmbeddedMutingSignalLamp.
 */
using TORLELIX.SLE.Interfaces;

namespace TORLELIX.SLE.ViewModel
{
    public class MuteLampOutputTerminalVmV7 : OutputTerminalVM
    {
        public MuteLampOutputTerminalVmV7(VMBase parent)
            : base(parent)
        {
        }

        public override EmbededTerminalType ConfiguredEmbeddedType
        {
            get
            {
                if (SelectedOutputConfigItem == null)
                {
                    if (SelectedItem.Type == IOPinType.Muting)
                    {
                        return EmbededTerminalType.EmbeddedMutingLamp;
                    }
                    else
                    {
                        return EmbededTerminalType.EmbeddedMutingSignalLamp;
                    }
                }
                return SelectedOutputConfigItem.Type;
            }
        }
    }
}
