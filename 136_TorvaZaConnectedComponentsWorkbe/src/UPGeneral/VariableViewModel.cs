using System.Collections.Generic;
using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;

namespace SELDALOR.IOFramework.Variable.ViewModel
{
    /// <summary>One I/O variable of a module, as the module's general page lists it.</summary>
    public class VariableViewModel
    {
        public VariableViewModel(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }
}

namespace SELDALOR.IOFramework.Variable
{
    using SELDALOR.IOFramework.Variable.ViewModel;

    /// <summary>The I/O variables of a plug-in module, one a channel, named like the embedded ones (IO_EM_DI_00).</summary>
    public static class VariableHelper
    {
        /// <summary>
        /// The input or output variables of the module in plug-in slot <paramref name="displaySlot"/> (one-based):
        /// IO_P1_AI_00, IO_P1_AI_01, ... or IO_P1_AO_00, ... (DI/DO for a digital module); none for no module.
        /// </summary>
        public static List<VariableViewModel> GetPluginVariableData(IUPIOModule module, UPDeviceTypeConstants.eInputOutput direction, int displaySlot)
        {
            var variables = new List<VariableViewModel>();
            if (module == null)
            {
                return variables;
            }
            bool input = direction == UPDeviceTypeConstants.eInputOutput.Input;
            int count = input ? module.NumInputChan : module.NumOutputChan;
            for (int channel = 0; channel < count; channel++)
            {
                variables.Add(new VariableViewModel(string.Format("IO_P{0}_{1}_{2:D2}", displaySlot, (module.Type == eUPIOAnalogDigital.digital ? "D" : "A") + (input ? "I" : "O"), channel)));
            }
            return variables;
        }
    }
}
