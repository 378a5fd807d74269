namespace JALROTIX.CommonLibrary.Runtime
{
    /// <summary>Where the terminal keeps a saved application.</summary>
    public enum AppSaveLocationEnum
    {
        FLASH = 0,
        SDCARD = 1,
        USB = 2,
    }

    /// <summary>Kinds of validation message to leave out (NONE keeps all).</summary>
    public enum MessageTypeFilterEnum
    {
        NONE = 0,
        ERRORS = 1,
        WARNINGS = 2,
    }
}
