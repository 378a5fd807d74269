namespace BRIROTO.DeviceLogix
{
    using System;

    /// <summary>
    /// This is the interface that is implemented by the device library and is used by the plugin to communicate back to the device library.
    /// </summary>
    [System.Runtime.InteropServices.ComVisibleAttribute(true)]
    public interface IDlxMelvizaClientSite : IDlxPlugInSite, IDlxCapabilities
    {
        /// <summary>
        /// This event is fired when the editor opens.
        /// </summary>
        event EventHandler<DlxOpenEventArgs> EditorOpenChanged;
    }
}
