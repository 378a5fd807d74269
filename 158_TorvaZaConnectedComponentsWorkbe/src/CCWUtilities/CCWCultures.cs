namespace TorvaZa.ConnectedComponentsWorkbench.CCWUtilities
{
    /// <summary>
    /// Values are Windows locale identifiers (LCIDs) for the supported UI languages.
    /// </summary>
    public enum CCWCultures : int
    {
        deDE = 1031, // German (Germany)

        enUS = 1033, // English (United States)

        frFR = 1036, // French (France)

        itIT = 1040, //Italian (Italy)

        zhCN = 2052, // Chinese (China mainland)
        
        esES = 3082, //Spanish (Spain, i.e Spain excluding Latin America)
        
        ptBR = 1046,  // Portuguese (Brazil)
        // Added for 136: its name for simplified Chinese.
        LIGHTENING_CHINESE_SIMPLIFLED = zhCN,
    }
}
