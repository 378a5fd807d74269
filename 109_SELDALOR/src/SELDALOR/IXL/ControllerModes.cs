namespace SELDALOR.IXL
{
    /// <summary>
    /// Operating state of a controller as the pipe client reports it, from the resource mode and the
    /// key switch position.
    /// </summary>
    public enum ControllerOperatingState
    {
        Invalid,
        Fault,
        Program,
        ProgramKeyed,
        Run,
        RunKeyed,
        Calibration
    }

    /// <summary>
    /// Resource configuration modes read from and written to the controller through the IXL
    /// resource mode packets (IXLPacketBuilder.GetGetSYSResModeValuePacket, GetSetSYSResModePacket).
    /// </summary>
    public enum IXLCNFG
    {
        IXL_CONFIGURE,
        IXL_HW_CONFIG,
        IXL_DIGITAL_IO_SETUP,
        IXL_RUN,
        IXL_LOAD,
        IXL_STARTUP,
        IXL_SOFT_DISABLED,
        IXL_FAULT,
        IXL_CALIBRATION,
        IXL_INVALID
    }
}
