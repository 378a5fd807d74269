/*
 * A connect line that reports Selectable as false and clears the DisplayContextMenu flag that the
 * base constructor set.
 */
using TORLELIX.SLE.Interfaces;

namespace TORLELIX.SLE.ViewModel
{
    public class UnselectableConnectLineVM : ConnectLineVM
    {
        public UnselectableConnectLineVM(InputPinVM input, OutputPinVM output, float tunningPercent, VMBase parent)
            : base(input, output, tunningPercent, parent)
        {
            this.DisplayContextMenu = false;
        }

        public override bool Selectable
        {
            get
            {
                return false;
            }
        }
    }
}
