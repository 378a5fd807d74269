namespace BRIROTO.DeviceLogix
{
    using System;

    /// <summary>
    /// This class implements the <see cref="EventArgs"/> that gets populated in DeviceLogix <see cref="IDlxMelvizaClientSite.EditorOpenChanged"/> event and fired when 
    /// the DeviceLogix editor opens or closes
    /// </summary>
    public class DlxOpenEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DlxOpenEventArgs"/> class.
        /// Initialize EventArgs with status of DeviceLogix editor.
        /// </summary>
        /// <param name="isOpen">EditorOpenChanged event's EventArgs</param>
        public DlxOpenEventArgs(bool isOpen)
        {
            // IsEditorOpen is set only here, so one instance always reports the single open or
            // closed state it was raised with; a change of state needs a new instance.
            this.IsEditorOpen = isOpen;
        }

        #region Properties

        /// <summary>
        /// Gets a value indicating whether IsEditorOpen.
        /// </summary>
        /// <value>The editor open flag.</value>
        public bool IsEditorOpen { get; private set; }

        #endregion
    }
}
