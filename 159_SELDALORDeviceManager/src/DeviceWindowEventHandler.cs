/*
 * Translates a Visual Studio window-frame close notification into the device window's own close
 * handling. OnClose asks the DeviceWindow given at construction to close, then returns S_OK so the
 * frame closes, or OLE_E_PROMPTSAVECANCELLED so the close is cancelled and the frame stays open.
 */
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;
using BRIROTO.BasicObjects;

namespace SELDALOR.DeviceManager
{
    public class DeviceWindowEventHandler : IVsWindowFrameNotify2
    {
        DeviceWindow m_deviceWindow;

        public DeviceWindowEventHandler(DeviceWindow window)
        {
            this.m_deviceWindow = window;
        }

        public int OnClose(ref uint pgrfSaveOptions)
        {
            ResultInfo closeResult = this.m_deviceWindow.OnCloseEventHandler();

            if (closeResult.IsSuccess)
            {
                return VSConstants.S_OK;
            }
            else
            {
                ///<value>Use this return value when close process has been canceled</value>
                ///<remarks>http://msdn.microsoft.com/en-us/library/microsoft.visualstudio.shell.interop.ivswindowframe.close(v=VS.80).aspx</remarks>
                return VSConstants.OLE_E_PROMPTSAVECANCELLED;
            }
        }
    }
}
