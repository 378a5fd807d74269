using System;
using System.Linq;
using TorvaZa.ConnectedComponentsWorkbench.Utilities;
using System.Windows.Forms;

namespace TorvaZa.ConnectedComponentsWorkbench.CCWUtilities
{
    /// <summary>
    /// This class wraps the MainWindowHandle from CCW in a safe manner.
    /// This object can be passed as type IWin32Window in non-static contexts.
    /// http://msdn.microsoft.com/en-us/library/system.windows.forms.iwin32window.aspx
    /// </summary>
    public class MainWindowWrapper : IWin32Window
    {
        private IntPtr _hwnd;

        /// <summary>
        /// Created once on first request and cached, so the handle is read from
        /// Utility.MainWindowHandle only that one time.
        /// </summary>
        private static System.Windows.Forms.IWin32Window mainWnd;
        private MainWindowWrapper()
        {
            _hwnd = Utility.MainWindowHandle();
        }

        public IntPtr Handle
        {
            get
            {
                return _hwnd;
            }
        }

        public static IWin32Window GetMainWindow()
        {
            if (mainWnd == null)
            {
                mainWnd = new MainWindowWrapper();
            }

            // A zero handle gives null, so callers can pass the result straight to dialog owners,
            // which accept null.
            if(mainWnd.Handle != IntPtr.Zero)
              return mainWnd;
            else
              return null;
        }

    }
}
