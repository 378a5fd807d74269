/*
 * Builds the text used to name UI elements: a pin state is mapped to a short string, and format
 * patterns join names, indices and that string. FunctionBlockCtrl.SetName fills FBPinNameFormat
 * with the block name, the pin's list index and the state text, so block "R1_C2" with pin 0 in
 * state S1 yields "R1_C2_P0_S1".
 */
using TORLELIX.SLE.Interfaces;
using TORLELIX.SLE.ViewModel;
using TORLELIX.SLE.Globalization;

namespace TORLELIX.SLE.View.Helpers
{
    public static class AutoTestHelper
    {
        public static string GetIOPinStateString(IOPinState state)
        {
            string str = string.Empty;
            switch (state)
            {
                case IOPinState.S0:
                    str += "S0";
                    break;
                case IOPinState.S1:
                    str += "S1";
                    break;
                case IOPinState.S2:
                    str += "S2";
                    break;
                // States other than S0, S1 and S2 give an empty string, so a pin name then ends
                // with a bare underscore.
                default:
                    break;
            }

            return str;
        }

        public static readonly string FBPinStatePropertyName = "State";
        public static readonly char FBPinStatePropertyPrefix = 'S';
        public static readonly string FBPinNameFormat = "{0}_P{1}_{2}";
        public static readonly string TerminalNameFormat = "R{0}_C{1}_I{2}";
        public static readonly string FunctionBlockNameFormat = "R{0}_C{1}";
        public static readonly string LLAPassthroughNameFormat = "R{0}_C{1}_I{2}";
        public static readonly string ConnectionLineNameFormat = "{0}_AND_{1}";
    }
}
