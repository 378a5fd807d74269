namespace BRIROTO.DeviceLogix
{
    /// <summary>
    /// This is the Interface ID structure.
    /// </summary>
    [System.Runtime.InteropServices.ComVisibleAttribute(true)]
    public struct IID
    {
        /// <summary>
        /// Interface identifier.
        /// </summary>
        public uint x;

        /// <summary>
        /// Another Value for Interface identifier.
        /// </summary>
        public ushort s1;

        /// <summary>
        /// Another Value for Interface identifier
        /// </summary>
        public ushort s2;

        /// <summary>
        /// Another Value for Interface identifier.
        /// </summary>
        public byte[] c;
    }
}
