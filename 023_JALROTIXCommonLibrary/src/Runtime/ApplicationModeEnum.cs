namespace JALROTIX.CommonLibrary.Runtime
{
    /// <summary>
    /// Applications running mode
    /// </summary>
    public enum ApplicationModeEnum
    {
        /// <summary>
        /// Edit mode - application is stopped and going to Edit mode
        /// </summary>
        APPLICATION_MODE_STOPPED = 10,

        /// <summary>
        /// Edit mode - application is stopped and terminal runs in DHCP mode  
        /// </summary>
        APPLICATION_MODE_EDIT = 1,
        /// <summary>
        /// Run mode
        /// </summary>
        APPLICATION_MODE_RUN = 2,
        /// <summary>
        /// Test mode
        /// </summary>
        APPLICATION_MODE_TEST = 3,
        /// <summary>
        /// Initial mode  
        /// </summary>
        APPLICATION_MODE_INITIAL = 0,
        /// <summary>
        /// Application preparing to start running in APPLICATION_MODE_RUN
        /// </summary>
        APPLICATION_MODE_STARTING_RUN_MODE = 4,
        /// <summary>
        /// Application stopping running in APPLICATION_MODE_RUN
        /// </summary>
        APPLICATION_MODE_STOPPING_RUN_MODE = 5,
        /// <summary>
        /// Application preparing to start running in  APPLICATION_MODE_EDIT
        /// </summary>
        APPLICATION_MODE_STARTING_EDIT_MODE = 6,
        /// <summary>
        /// Application stopping running in  APPLICATION_MODE_EDIT             
        /// </summary>
        APPLICATION_MODE_STOPPING_EDIT_MODE = 7,
        /// <summary>
        /// Application preparing to start running in APPLICATION_MODE_TEST
        /// </summary>
        APPLICATION_MODE_STARTING_TEST_MODE = 8,
        /// <summary>
        /// Application stopping running in APPLICATION_MODE_TEST
        /// </summary>
        APPLICATION_MODE_STOPPING_TEST_MODE = 9,
        DESIGN = APPLICATION_MODE_EDIT,
    }
}
