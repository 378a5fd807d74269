namespace BRIROTO.DeviceLogix
{
    /// <summary>
    /// Client Info.
    /// </summary>
    public interface IDeviceLogixClientInfo
    {
        /// <summary>
        /// Gets the client site.
        /// </summary>
        /// <value>
        /// The client site.
        /// </value>
        IDlxMelvizaClientSite ClientSite { get; }

        /// <summary>
        /// Gets the progress dialog.
        /// </summary>
        /// <value>
        /// The progress dialog.
        /// </value>
        IDlxProgressDlg ProgressDialog { get; }

        /// <summary>
        /// Gets the exm CIP comms.
        /// </summary>
        /// <value>
        /// The exm CIP comms.
        /// </value>
        IExmCipComms CommAccess { get; }

        /// <summary>
        /// Sets an indicator that shows if the device logix editor is open.
        /// </summary>
        /// <param name="isEditorLaunched">if editor launched.</param>
        void SetEditorLaunchedState(bool isEditorLaunched);

        /// <summary>
        /// Gets the device logix HLP data.
        /// </summary>
        /// <value>
        /// The device logix HLP data.
        /// </value>
        byte[] DeviceLogixHlpData { get; }

        /// <summary>
        /// Gets a value indicating whether the device logix editor is launched.
        /// </summary>
        bool IsMyEditorLaunched { get; }

        /// <summary>
        /// Gets a value indicating whether allow writes.
        /// </summary>
        bool AllowWrites { get; }

        /// <summary>
        /// Gets a value indicating whether this instance is online.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is online; otherwise, <c>false</c>.
        /// </value>
        bool IsOnline { get; }
    }
}
