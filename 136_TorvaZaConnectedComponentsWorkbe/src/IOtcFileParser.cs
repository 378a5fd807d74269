using ZalveLia.Acf.Control;

namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface
{
    /// <summary>
    /// Maps a TIC offset inside a pou to a source line; the result is null when no line is found.
    /// </summary>
    public interface IOtcFileParser
    {
        /// <summary>
        /// Get the pou from OTC file.
        /// </summary>
        /// <param name="pouInstance">Acf pou instance.</param>
        /// <param name="ticOffset">TIC offset.</param>
        /// <returns>Line number in stf file.</returns>
        uint? GetStfLineNumber(IAcfPou pouInstance, uint ticOffset);
    }
}
