// Stand-in for the Visual Studio shell's status bar (SVsStatusbar): it keeps the last text set, so a part that
// reports its progress there runs here and a caller can read it. Animation, progress and the editor's position
// fields have nothing to show here and are accepted.
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;

namespace VsShellHost
{
    public class Statusbar : IVsStatusbar
    {
        private int frozen;

        public string Text { get; private set; } = string.Empty;

        public int SetText(string pszText)
        {
            if (frozen == 0)
                Text = pszText ?? string.Empty;
            return VSConstants.S_OK;
        }

        public int SetColorText(string pszText, uint crForeColor, uint crBackColor) { return SetText(pszText); }
        public int GetText(out string pszText) { pszText = Text; return VSConstants.S_OK; }
        public int Clear() { return SetText(string.Empty); }
        public int FreezeOutput(int fFreeze) { frozen += fFreeze != 0 ? 1 : (frozen > 0 ? -1 : 0); return VSConstants.S_OK; }
        public int GetFreezeCount(out int plCount) { plCount = frozen; return VSConstants.S_OK; }
        public int IsFrozen(out int pfFrozen) { pfFrozen = frozen > 0 ? 1 : 0; return VSConstants.S_OK; }
        public int Animation(int fOnOff, ref object pvIcon) { return VSConstants.S_OK; }
        public int IsCurrentUser(IVsStatusbarUser pUser, ref int pfCurrent) { pfCurrent = 0; return VSConstants.S_OK; }
        public int Progress(ref uint pdwCookie, int fInProgress, string pwszLabel, uint nComplete, uint nTotal) { return SetText(pwszLabel); }
        public int SetInsMode(ref object pvInsMode) { return VSConstants.S_OK; }
        public int SetLineChar(ref object pvLine, ref object pvChar) { return VSConstants.S_OK; }
        public int SetLineColChar(ref object pvLine, ref object pvCol, ref object pvChar) { return VSConstants.S_OK; }
        public int SetSelMode(ref object pvSelMode) { return VSConstants.S_OK; }
        public int SetXYWH(ref object pvX, ref object pvY, ref object pvW, ref object pvH) { return VSConstants.S_OK; }
    }
}
