namespace JALROTIX.PVcFileTransferLibrary
{
    #region Using
    using JALROTIX.CommonLibrary.Runtime;
    #endregion Using

    /// <summary>
    /// PVcApplicationInfo class definition
    /// </summary>
    public class PVcApplicationInfo
    {
        /// <summary>
        /// Gets or sets application name
        /// </summary>
        public string ApplicationName { get; set; }

        /// <summary>
        /// Gets or sets application status
        /// </summary>
        public int Status { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="PVcApplicationInfo"/> class. 
        /// </summary>
        public PVcApplicationInfo()
        {
            // Defaults to an empty name and status 0 rather than null, so comparisons with names
            // do not need a null check.
            this.ApplicationName = string.Empty;
            this.Status = 0;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PVcApplicationInfo"/> class. 
        /// </summary>
        /// <param name="appName">name of the application</param>
        /// <param name="appStatus">status of the application</param>
        public PVcApplicationInfo(string appName, int appStatus)
        {
            // Stores the values as passed; a null name is not replaced.
            this.ApplicationName = appName;
            this.Status = appStatus;
        }
    }
}
