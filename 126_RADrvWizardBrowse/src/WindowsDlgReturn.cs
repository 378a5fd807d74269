/*
 * Names the Win32 dialog result codes IDOK 1 through IDNO 7, with UNDEFINED as the zero default.
 */
namespace RADrvWizardBrowse
{
    #region Enumerations

    public enum WindowsDlgReturn
    {
        UNDEFINED = 0,
        IDOK      = 1,
        IDCANCEL  = 2,
        IDABORT   = 3,
        IDRETRY   = 4,
        IDIGNORE  = 5,
        IDYES     = 6,
        IDNO      = 7

    } // enum WindowsDlgReturn

    #endregion

} // namespace
