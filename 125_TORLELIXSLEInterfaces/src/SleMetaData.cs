namespace TORLELIX.SLE.Interfaces
{
    /// <summary>
    /// Fixed facts of the editor's terminal numbering.
    /// </summary>
    public class SleMetaData
    {
        public SleMetaData(int maxPluginTerminalCount)
        {
            MaxPluginTerminalCount = maxPluginTerminalCount;
        }

        /// <summary>
        /// The offset of the embedded output terminals in the editor's numbering: an output's number
        /// less this count is its bit in the SOF output parameters (12-21 give bits 0-9).
        /// </summary>
        public int MaxPluginTerminalCount { get; private set; }
    }
}
