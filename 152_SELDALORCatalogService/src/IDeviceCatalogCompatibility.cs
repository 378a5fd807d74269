namespace SELDALOR.CatalogService
{
    /// <summary>
    /// Optional contract a catalog implements to say whether the open project still works with the
    /// running tool version.
    /// </summary>
    public interface IDeviceCatalogCompatibility
    {
        /// <summary>
        /// reports validity of the current project with catalog items relative to the version of ccw that we are running.
        /// </summary>
        /// <param name="ccwProductVersion">
        /// i give you the version of ccw you must be compliant for
        /// </param>
        /// <param name="messageOnInvalid">
        /// if you are not valid i want to know what/why in human readable form
        /// </param>
        /// <param name="validityFlag">
        /// This is just a guideline for distinguishing the reason, you are free to put other stuff.
        /// 0 = valid, if you are 0 why are you giving me a message?
        /// everything else is up to you, we dont handle unknown cases but will in the future.
        /// </param>
        /// <returns>
        /// obviously is it valid?
        /// </returns>
        bool ValidateProject(string ccwProductVersion, out string messageOnInvalid, out int validityFlag);
    }
}
