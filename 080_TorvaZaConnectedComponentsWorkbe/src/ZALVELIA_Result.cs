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
        SR_SUCCESS = ZalveLia_RESULT_OK, SR_FAIL = FAIL,
        // Added for 136: its names for the values above; IsgResCommError and Not_Valid match none and have no
        // value given: the next free values.
        ZALVELIA_RESULT_OK = ZalveLia_RESULT_OK,
        OK = ZalveLia_RESULT_OK,
        IsgResAlreadyExist = AlreadyExist,
        IsgResError = ERROR,
        IsgResCommError = 11,
        ZALVELIA_OK = ZalveLia_RESULT_OK,
        Not_Valid = 12,
        Failure = FAIL,
        Success = SUCCESS,
        TRUE = ZalveLia_RESULT_OK,
        // Named by the build tasks (009): success.
        ISG_OK = ZalveLia_RESULT_OK,
        SR_NoError = ZalveLia_RESULT_OK,
        ZalveLia_NO_ERROR = ZalveLia_RESULT_OK,
    }
}
