namespace SELDALOR.Micro800Controller
{
    /// <summary>
    /// The outcomes of the connected device's identity check, as ConnectedController.IdentityCheckErrorCode
    /// gives them.
    /// </summary>
    public static class DeviceConnection
    {
        public enum IdentityErrorCode
        {
            UPLOAD_FAILED = ConnectedController.ERR_INVALID_IDENTITY_OBJ,
            INVALID_DEVICE = ConnectedController.ERR_INCOMPATIBLE_CONTROLLER,
            REVISION_MISMATCH = ConnectedController.ERR_INCOMPATIBLE_REVISION
        }
    }
}
