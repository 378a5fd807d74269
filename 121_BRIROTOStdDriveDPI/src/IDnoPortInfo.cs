/*
 * Adds the user project data stream to the Ddb port information.
 */
namespace BRIROTO.StdDrive.DPI
{
    public interface IDnoPortInfo : IDdbPortInfo
    {
        Stream_UserProjectData UserProjectData { get; set; }
    }
}
