namespace JALROTIX.CommonLibrary.Runtime
{
    /// <summary>
    /// Application status information
    /// </summary>
    public enum ApplicationStatusEnum
    {
        /// <summary>
        /// Application is unloaded
        /// </summary>
        APPLICATION_STATUS_UNLOADED = 0,
        /// <summary>
        /// Application is loaded
        /// </summary>
        APPLICATION_STATUS_LOADED = 1,
        /// <summary>
        /// Application is preparing for unloading
        /// </summary>
        APPLICATION_STATUS_UNLOADING = 2,
        /// <summary>
        /// Application is preparing for loading
        /// </summary>
        APPLICATION_STATUS_LOADING = 3,
        /// <summary>
        /// Application is unloaded with error
        /// </summary>
        APPLICATION_STATUS_UNLOADED_EX = 4,
        READY = APPLICATION_STATUS_LOADED,
        AppOpen = APPLICATION_STATUS_LOADED,
        AppExclusive = APPLICATION_STATUS_LOADING,
        UNLOAD = APPLICATION_STATUS_UNLOADING,
    }
}
