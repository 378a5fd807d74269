/*
 * Carries one InputsType to event handlers; it is set in the constructor and cannot be changed
 * from outside.
 */
using TORLELIX.SLE.Interfaces;

namespace TORLELIX.SLE.ViewModel
{
    public class InputsTypeChangedEventArgs : System.EventArgs
    {
        public InputsType SelectedInputType { get ; private set; }

        public InputsTypeChangedEventArgs(InputsType it)
        {
            SelectedInputType = it;
        }
    }
}
