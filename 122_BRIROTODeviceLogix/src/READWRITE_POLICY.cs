namespace BRIROTO.DeviceLogix
{
    /// <summary>
    /// This is the enumeration for the access policy.
    /// </summary>
    [System.Runtime.InteropServices.ComVisibleAttribute(true)]
    public enum READWRITE_POLICY
    {
        /// <summary>
        /// Full access mode is allowed.
        /// </summary>
        POLICY_READWRITE = 0, 

        /// <summary>
        /// Text of the program can't be modified in the editor.  The program can still be downloaded to the device.
        /// </summary>
        POLICY_READONLY,
        
        /// <summary>
        /// Online edit mode.
        /// </summary>
        POLICY_ONLINEEDIT,
    }
}
