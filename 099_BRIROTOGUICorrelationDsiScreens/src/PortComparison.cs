/*
 * Defines four enum values naming possible port comparison results.
 */
namespace BRIROTO.GUI.Correlation.DsiScreens
{
    public enum PortComparison
    {
        /// <summary>
        /// Value zero, so an unassigned field defaults to Compatible.
        /// </summary>
        Compatible,
        DeviceTypeMismatch,
        OnlineEmpty,
        RevisionMismatch        
    }
}
