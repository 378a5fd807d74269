namespace JALROTIX.CommonLibrary.Runtime
{
    /// <summary>
    /// Kind of a validation message (ValidationMsg.MsgType). VALIDATION_ERROR is the only kind the
    /// validation view reads; its number is the MsgType the validation sets for errors (1).
    /// </summary>
    public enum ValidationMessageType
    {
        VALIDATION_ERROR = 1
    }
}
