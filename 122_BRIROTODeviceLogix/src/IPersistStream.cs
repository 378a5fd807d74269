namespace BRIROTO.DeviceLogix
{
    using System.Runtime.InteropServices;
    using ElnoVan;

    /// <exclude>
    /// </exclude> 
    /// <summary>
    /// Provides methods for saving an object with state to and from an active IStream.
    /// </summary>
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("00000109-0000-0000-C000-000000000046")]
    internal interface IPersistStream : IPersist
    {
        /// <summary>
        /// This call returns the GUID.
        /// </summary>
        /// <param name="pClassID">The P class ID.</param>
        /// <returns>HResult</returns>
        [PreserveSig]
        new int GetClassID(out System.Guid pClassID);

        /// <summary>
        /// The IsDirty method determines whether an object has changed since it was last saved.
        /// </summary>
        /// <returns>The IsDirty method returns S_OK if the object has changed since it was last saved. Returns S_FALSE if the object has not changed since it was last saved.</returns>
        [PreserveSig]
        int IsDirty();

        /// <summary>
        /// Initializes an object from a stream.
        /// </summary>
        /// <param name="pstm">Pointer to the stream.</param>
        void Load(IMfcStream pstm);

        /// <summary>
        /// Saves an object to the specified stream.
        /// </summary>
        /// <param name="pstm">Pointer to the stream.</param>
        /// <param name="fClearDirty">Indicates whether to clear dirty.</param>
        void Save(IMfcStream pstm, int fClearDirty);

        /// <summary>
        /// Gets the size max.
        /// </summary>
        /// <param name="pcbSize">Size of the PCB.</param>
        void GetSizeMax(ulong[] pcbSize);
    }
}
