namespace TORLELIX.Vsx
{
    using System.Runtime.InteropServices;
    using Microsoft.VisualStudio.Shell;
    using TORLELIX.SLE.View;

    /// <summary>
    /// The document window that hosts the safety editor of the active relay.
    /// </summary>
    [Guid("D2B7A4E9-6C3F-4E1A-8B5D-7F9C0E2A4B63")]
    public class SafetyEditorWindow : ToolWindowPane
    {
        public SafetyEditorWindow()
            : base(null)
        {
        }

        /// <summary>
        /// A new editor control takes its view model from the active workspace; the one shown
        /// before releases its own.
        /// </summary>
        public void ShowEditor(string caption)
        {
            SafetyEditorCtrl previous = Content as SafetyEditorCtrl;
            if (previous != null)
            {
                previous.CleanUp();
            }
            Caption = caption;
            Content = new SafetyEditorCtrl();
        }
    }
}
