namespace BRIROTO.DataModel
{
    /// <summary>
    /// None is 0, so an unset field or default(ForceReloadOptions) means None. The named members
    /// take 1 to 4 by position, and the aliases below only rename them.
    /// </summary>
    public enum ForceReloadOptions
    {
        None,

        /// <summary>
        /// Reload custom data from disk
        /// </summary>
        Custom,

        /// <summary>
        /// Reload all data from disk
        /// </summary>
        All,

        /// <summary>
        /// Reload as if doing an upload from scratch
        /// </summary>
        UploadPrep,

        /// <summary>
        /// Reload as a download from scratch
        /// </summary>
        DownloadPrep,

        /// <summary>
        /// Other names callers use for UploadPrep, None and All
        /// </summary>
        ForceRecreate = UploadPrep,
        DoNotForce = None,
        ForceComplete = All,
        ForceDatabaseReload = All,
        ForceDatabaseRecreate = UploadPrep,
        FullConfigUpload = UploadPrep, DoNotReloadConfig = None, NodeAndDetails = All,
        CommParameters = Custom, ConfigDetails = Custom, ReloadFirstByte = Custom,
        // Another name 099 reads.
        ReloadAllAvailableCache = All
    }
}
