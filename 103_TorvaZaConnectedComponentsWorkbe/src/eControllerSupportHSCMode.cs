namespace TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata
{
    /// <summary>
    /// Level of HSC support offered by a controller
    /// </summary>
    public enum eControllerSupportHSCMode
    {
        NotSupport = 0,
        IdentificationOnly = 1,
        FBAndIdentification = 2,
        Identification = IdentificationOnly,
        Simple = FBAndIdentification,
        /// <summary>Named by 136's HSC page: the feedback and user-defined function block modes.</summary>
        FB_UDFB = FBAndIdentification,
    }
}
