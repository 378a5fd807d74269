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
        SUCCESS, NOOP, FAIL, ERROR,
        // Added (names the callers read): each an alias of the first-commit member of the same meaning. The statuses
        // that 004 tells apart (Error100: no object given, Error200: the step refused; NotFound; AlreadyExist) and
        // 136's IsgResCommError and Not_Valid match none: the next free values. IsgResError is what 136 compares the
        // motion utilities' OperationFailed with; Warning is its name for AlreadyExist (the motion diagnostic variable
        // is there already, kept as success).
        ZalveLia_RESULT_Status_Error100, ZalveLia_RESULT_Status_Error200, NotFound, AlreadyExist, IsgResCommError, Not_Valid,
        ZalveLia_RESULT_OK = SUCCESS, NoError = SUCCESS, OperationFailed = FAIL,
        SR_SUCCESS = SUCCESS, SR_FAIL = FAIL, SR_NoError = SUCCESS,
        ZALVELIA_RESULT_OK = SUCCESS, ZALVELIA_OK = SUCCESS, ZalveLia_NO_ERROR = SUCCESS, ISG_OK = SUCCESS,
        OK = SUCCESS, Success = SUCCESS, TRUE = SUCCESS, IsgResOk = SUCCESS,
        Failure = FAIL, IsgResError = FAIL,
        IsgResAlreadyExist = AlreadyExist, Warning = AlreadyExist,
    }
}
