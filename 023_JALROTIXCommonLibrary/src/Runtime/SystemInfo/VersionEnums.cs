namespace JALROTIX.CommonLibrary.Runtime.SystemInfo
{
    /// <summary>
    /// Format of the platform version asked of the system information (GetPlatformVersion's
    /// format). Only DETECT_PVCDSPREVERSION is read; no number was given, so it takes the first.
    /// </summary>
    public enum AppVersionEnum
    {
        DETECT_PVCDSPREVERSION = 0
    }

    /// <summary>
    /// Parts of a "major.minor" version; the numbers count from 1 (the position of the part plus one).
    /// </summary>
    public enum VersionInfoEnum
    {
        VER_MAJOR = 1,
        VER_MINOR = 2
    }
}
