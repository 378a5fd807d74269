using ZalveLia.Acf.Control;

namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.ViewModel.Diagnose.FaultDiagnose
{
    /// <summary>
    /// Micro800 DwlOrder file parser.
    /// </summary>
    public interface IDwlOrderParser
    {
        /// <summary>
        /// Get formated pou name from pou number.
        /// </summary>
        /// <param name="pouNumber">Pou number from fault log file.</param>
        /// <returns>Formated Pou name.</returns>
        string GetFormatPouName(uint pouNumber);

        /// <summary>
        /// Get pou instance(from which the fault occurs) by pou number.
        /// </summary>
        /// <param name="pouNumber">Pou number from fault log file.</param>
        /// <returns>Acf pou instance.</returns>
        IAcfPou GetAcfPouInstance(uint pouNumber);
    }
}
