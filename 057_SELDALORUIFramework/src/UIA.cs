namespace SELDALOR.UI.Framework
{
    /// <summary>
    /// Win32 object identifiers that WM_GETOBJECT carries in its lParam.
    /// </summary>
    internal static class UIA
    {
        public enum OBJID
        {
            CLIENT = -4
        }
    }
}
