namespace TorvaZa.ConnectedComponentsWorkbench.InfoModelBase
{
    /// <summary>
    /// Represents zalvelia variable Read Write Access type            
    /// </summary>
    public enum ZalveLia_VariableReadWriteAccess
    {
        /// <summary>
        /// These are bit flags: ReadWrite is Read combined with Write.
        /// </summary>
        Read = 0x01,
        Write = 0x02,
        ReadWrite = 0x03, ReadOnly = Read,
        // Added for 136: its names for the read and read-write access above.
        VARACC_READ = Read,
        VARACC_READWRITE = ReadWrite,
    }
}
