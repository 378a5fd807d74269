/*
 * Holds one copied device together with its width, height and the coordinates where it was last
 * pasted.
 */
using System.Windows.Forms;

namespace JALROTIX.PVcScreenEditorPackage
{
    public class DeviceClipboardBlob
    {
        public JALROTIX.CommonLibrary.Runtime.Device m_clipboardDevice;
        public int m_LastPastedX;
        public int m_LastPastedY;
        public int m_Width;
        public int m_Height;
    }
}
