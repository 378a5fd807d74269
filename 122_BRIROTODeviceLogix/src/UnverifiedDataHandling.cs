/*
 * Names three ways to handle unverified data, with fixed values 0 to 2: save, no save, no unload.
 */
namespace BRIROTO.DeviceLogix
{
    #region UnverifiedDataHandling
    public enum UnverifiedDataHandling
    {
        UNVERIFIED_DATA_SAVE = 0,
        UNVERIFIED_DATA_NO_SAVE = 1,
        UNVERIFIED_DATA_NO_UNLOAD = 2
    };
    #endregion
}
