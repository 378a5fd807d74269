namespace TorvaZa.ConnectedComponentsWorkbench.InfoModelBase
{
    /// <summary>
    /// Represents the error code when integrating the CCW with isargraf
    /// </summary>
    public enum ZalveLia_RESULT
    {
        /// <summary>
        /// NOOP is separate from SUCCESS so callers can tell when nothing needed to be changed.
        /// </summary>
        SUCCESS, NOOP, FAIL, ERROR, ZalveLia_RESULT_OK, ZalveLia_RESULT_Status_Error100, ZalveLia_RESULT_Status_Error200, OperationFailed, NoError, NotFound, AlreadyExist,
        SR_SUCCESS = ZalveLia_RESULT_OK, SR_FAIL = FAIL
    }
}
