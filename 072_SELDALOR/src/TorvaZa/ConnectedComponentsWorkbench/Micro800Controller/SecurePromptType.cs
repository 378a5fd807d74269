namespace TorvaZa.ConnectedComponentsWorkbench.Micro800Controller
{
    #region enums
    /// <summary>
    /// Secure prompt type
    /// </summary>
    public enum SecurePromptType
    {
        /// <summary>
        /// As wdf dialog is opened.
        /// </summary>
        WinFormDesigner,

        /// <summary>
        /// Challenge password dialog is opened.
        /// </summary>
        Challenge,

        /// <summary>
        /// Change password dialog is opened.
        /// </summary>
        Change,

        /// <summary>
        /// Both challange and change password dialogs are opened.
        /// </summary>
        ChallengeAndChange
    }
    #endregion
}
