namespace SELDALOR.IOFramework
{
    /// <summary>
    /// Module kinds. EXPANSION_DEVICE (1) and UMP_REMOTE_DEVICE (2) are the module profile's
    /// ModuleType values (modular expansion module, plug-in module); the other members have no
    /// value given by the code and take the next free ones.
    /// </summary>
    public enum ModuleType
    {
        EXPANSION_DEVICE = 1,
        UMP_REMOTE_DEVICE = 2,
        EMBEDDED_DEVICE,
        VirtualModule,
        InputModule,
        OutputModule,
    }
}
