using TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.Helpers;
using SELDALOR.Micro800.Globalization;

namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface.Datalog
{
    /// <summary>
    /// Enumeration for different overwrite options
    /// </summary>
    public enum Operations
    {
        /// <summary>
        /// Overwrites the file if it already exists on the PC
        /// </summary>
        [LocalizableDescription("ManageDatalog_OverwriteFile", typeof(PresentationAndUIRes))]
        OverwriteFile,

        /// <summary>
        /// Skips the file if it already exists on the PC  
        /// </summary>
        [LocalizableDescription("ManageDatalog_SkipFile", typeof(PresentationAndUIRes))]
        SkipFile,

        /// <summary>
        /// Preserves the latest results and appends the upload to the file if it already exist on the PC   
        /// </summary>
        [LocalizableDescription("ManageDatalog_PreserveBothFile", typeof(PresentationAndUIRes))]
        PreserveBothFile
    }
}
