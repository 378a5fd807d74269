namespace BRIROTO.DeviceLogix
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using ElnoVan;

    /// <summary>
    /// This interface allows the plugin to handle ProgressDlg interface for extended progress bar functionalities.
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [Guid("BA7C042D-DA1B-4046-9100-F95A2E63685A")]
    public interface IDlxProgressDlg
    {
        /// <summary>
        /// Initializes the progress dialog.
        /// </summary>
        /// <param name="min">The minimum value of the progress bar.</param>
        /// <param name="max">The maximum value of the progress bar.</param>
        /// <returns>An <see cref="HResult"/> Code.</returns>
        [PreserveSig]
        HResult SetRange(uint min, uint max);

        /// <summary>
        /// Shows the specified parent window.
        /// </summary>
        /// <param name="hwndParent">The parent window.</param>
        /// <returns>An <see cref="HResult"/> Code.</returns>
        [PreserveSig]
        HResult Show(IntPtr hwndParent);

        /// <summary>
        /// Hides this instance.
        /// </summary>
        /// <returns>An <see cref="HResult"/> Code.</returns>
        [PreserveSig]
        HResult Hide();

        /// <summary>
        /// Steps this instance.
        /// </summary>
        /// <returns>An <see cref="HResult"/> Code.</returns>
        [PreserveSig]
        HResult Step();

        /// <summary>
        /// Sets the message.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <returns>An <see cref="HResult"/> Code.</returns>
        [PreserveSig]
        HResult SetMessage([MarshalAs(UnmanagedType.LPWStr)] string message);

        /// <summary>
        /// Sets the caption.
        /// </summary>
        /// <param name="title">The title.</param>
        /// <returns>An <see cref="HResult"/> Code.</returns>
        [PreserveSig]
        HResult SetCaption([MarshalAs(UnmanagedType.LPWStr)] string title);

        /// <summary>
        /// Sets the position.
        /// </summary>
        /// <param name="position">The current position of the progress bar.</param>
        /// <returns>An <see cref="HResult"/> Code.</returns>
        [PreserveSig]
        HResult SetPosition(uint position);

        /// <summary>
        /// Gets the range.
        /// </summary>
        /// <param name="min">The minimum position.</param>
        /// <param name="max">The maximum position.</param>
        /// <returns>An <see cref="HResult"/> Code.</returns>
        [PreserveSig]
        HResult GetRange(out uint min, out uint max);

        /// <summary>
        /// Gets the position.
        /// </summary>
        /// <param name="position">The position.</param>
        /// <returns>An <see cref="HResult"/> Code.</returns>
        [PreserveSig]
        HResult GetPosition(out uint position);
    }
}
