/* DnoPortInfo.cs - This class used internally when reading a port and
 * represents a port object for a Standard device node.
 */
using BRIROTO.StdDrive.DPI;


namespace BRIROTO.StdDrive.StdDriveConnections
{
    /// <summary>
    /// class DnoPortInfo defines all of the instance information for a single port
    /// </summary>
    internal class DnoPortInfo: DdbPortInfo, IDnoPortInfo
    {
        /// <summary>
        /// Filled by LoadPortUserProjectData and stays null until the UserProjectData stream has
        /// been read.
        /// </summary>
        public Stream_UserProjectData UserProjectData
        {
            get;
            set;
        }
    }
}
