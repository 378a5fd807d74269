/*
 * Supplies ToolStrip renderers with a color table whose grip, gradient and highlight colors come
 * from the Visual Studio shell's extended system colors. One shared table is exposed through
 * Instance. The static constructor starts it with a table whose overrides all return empty colors
 * until Update is first called. Update builds a new table from the given IVsUIShell2 under a lock,
 * then raises Updated outside the lock so subscribers can read the new Instance and repaint. The
 * extension method turns each shell color from its Win32 form into a Color.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;

namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface
{
    public sealed class CCWGradient : ProfessionalColorTable
    {
        public static CCWGradient Instance { get; private set; }

        public static event EventHandler Updated;

        /// <summary>
        /// Copies both the handler and the current table under the lock, so they match the same
        /// Update even if another thread replaces Instance at the same moment. The handlers then
        /// run after the lock is released.
        /// </summary>
        private static void OnUpdated(EventArgs e)
        {
            EventHandler updated;
            CCWGradient instance;
            lock (SyncRoot)
            {
                updated = CCWGradient.Updated;
                instance = CCWGradient.Instance;
            }
            // Checking the local copy means the null test and the call see the same delegate, even
            // if a handler is removed in between.
            if (updated != null)
            {
                updated(instance, e);
            }
        }

        /// <summary>
        /// A null shell still replaces Instance, with a table of empty colors, and still raises
        /// Updated.
        /// </summary>
        public static void Update(IVsUIShell2 uiShell)
        {
            lock (SyncRoot)
            {
                Instance = new CCWGradient(uiShell);
            }
            OnUpdated(EventArgs.Empty);
        }

        private static object SyncRoot;

        /// <summary>
        /// Instance is assigned here and in Update, each time with a new object, so it is never
        /// null, even before the first Update.
        /// </summary>
        static CCWGradient()
        {
            SyncRoot = new object();
            Instance = new CCWGradient();
        }

        private CCWGradient()
        {

        }

        private CCWGradient(IVsUIShell2 uiShell)
        {
            // Returning early leaves every color field at its default, Color.Empty.
            if (uiShell == null)
            {
                return;
            }
            gripLight = uiShell.GetColor(__VSSYSCOLOREX.VSCOLOR_COMMANDBAR_DRAGHANDLE);
            _gripDark = uiShell.GetColor(__VSSYSCOLOREX.VSCOLOR_COMMANDBAR_DRAGHANDLE_SHADOW);
            toolStripGradientBegin = uiShell.GetColor(__VSSYSCOLOREX.VSCOLOR_COMMANDBAR_GRADIENT_BEGIN);
            toolStripGradientMiddle = uiShell.GetColor(__VSSYSCOLOREX.VSCOLOR_COMMANDBAR_GRADIENT_MIDDLE);
            toolStripGradientEnd = uiShell.GetColor(__VSSYSCOLOREX.VSCOLOR_COMMANDBAR_GRADIENT_END);
            toolStripContentPanelGradientBegin = uiShell.GetColor(__VSSYSCOLOREX.VSCOLOR_ENVIRONMENT_BACKGROUND_GRADIENTBEGIN);
            toolStripContentPanelGradientEnd = uiShell.GetColor(__VSSYSCOLOREX.VSCOLOR_ENVIRONMENT_BACKGROUND_GRADIENTEND);
            // The overflow button reuses the same three command-bar gradient IDs as the tool
            // strip, so the two gradients always match.
            overflowButtonGradientBegin = uiShell.GetColor(__VSSYSCOLOREX.VSCOLOR_COMMANDBAR_GRADIENT_BEGIN);
            overflowButtonGradientMiddle = uiShell.GetColor(__VSSYSCOLOREX.VSCOLOR_COMMANDBAR_GRADIENT_MIDDLE);
            overflowButtonGradientEnd = uiShell.GetColor(__VSSYSCOLOREX.VSCOLOR_COMMANDBAR_GRADIENT_END);
            buttonSelectedHighlight = uiShell.GetColor(__VSSYSCOLOREX.VSCOLOR_COMMANDBAR_HOVEROVERSELECTEDICON);
            buttonSelectedHighlightBorder = uiShell.GetColor(__VSSYSCOLOREX.VSCOLOR_COMMANDBAR_HOVEROVERSELECTEDICON_BORDER);
        }

        /// <summary>
        /// Each color field is written only in the constructor, so a built table never changes. A
        /// new theme is applied by replacing Instance, not by mutating a table.
        /// </summary>
        private Color gripLight;
        public override Color GripLight
        {
            [System.Diagnostics.DebuggerStepThrough]
            get { return gripLight; }
        }

        private Color _gripDark;
        public override Color GripDark
        {
            [System.Diagnostics.DebuggerStepThrough]
            get { return _gripDark; }
        }

        private Color toolStripGradientBegin;
        public override Color ToolStripGradientBegin
        {
            [System.Diagnostics.DebuggerStepThrough]
            get { return toolStripGradientBegin; }
        }

        private Color toolStripGradientMiddle;
        public override Color ToolStripGradientMiddle
        {
            [System.Diagnostics.DebuggerStepThrough]
            get { return toolStripGradientMiddle; }
        }

        private Color toolStripGradientEnd;
        public override Color ToolStripGradientEnd
        {
            [System.Diagnostics.DebuggerStepThrough]
            get { return toolStripGradientEnd; }
        }

        private Color toolStripContentPanelGradientBegin;
        public override Color ToolStripContentPanelGradientBegin
        {
            [System.Diagnostics.DebuggerStepThrough]
            get { return toolStripContentPanelGradientBegin; }
        }

        private Color toolStripContentPanelGradientEnd;
        public override Color ToolStripContentPanelGradientEnd
        {
            [System.Diagnostics.DebuggerStepThrough]
            get { return toolStripContentPanelGradientEnd; }
        }

        private Color overflowButtonGradientBegin;
        public override Color OverflowButtonGradientBegin
        {
            [System.Diagnostics.DebuggerStepThrough]
            get { return overflowButtonGradientBegin; }
        }

        private Color overflowButtonGradientMiddle;
        public override Color OverflowButtonGradientMiddle
        {
            [System.Diagnostics.DebuggerStepThrough]
            get { return overflowButtonGradientMiddle; }
        }

        private Color overflowButtonGradientEnd;
        public override Color OverflowButtonGradientEnd
        {
            [System.Diagnostics.DebuggerStepThrough]
            get { return overflowButtonGradientEnd; }
        }

        private Color buttonSelectedHighlight;
        public override Color ButtonSelectedHighlight
        {
            [System.Diagnostics.DebuggerStepThrough]
            get { return buttonSelectedHighlight; }
        }

        private Color buttonSelectedHighlightBorder;
        public override Color ButtonSelectedHighlightBorder
        {
            [System.Diagnostics.DebuggerStepThrough]
            get { return buttonSelectedHighlightBorder; }
        }
    }

    internal static class CCWGradientExtensions
    {
        /// <summary>
        /// The shell writes the color as an unsigned Win32 COLORREF. It is cast to int for
        /// ColorTranslator.FromWin32, which reads the low byte as red, then green, then blue.
        /// </summary>
        public static Color GetColor(this IVsUIShell2 uiShell, __VSSYSCOLOREX colorID)
        {
            uint uiValue;
            uiShell.GetVSSysColorEx((int)colorID, out uiValue);
            return ColorTranslator.FromWin32((int)uiValue);
        }
    }
}
