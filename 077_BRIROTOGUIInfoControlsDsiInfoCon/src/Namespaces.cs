// Namespaces that this assembly's own files import and that hold no type used here (using-only):
// declared empty so the imports resolve, as 005_BRIROTOStdDriveDSI does in its src/Namespaces.cs.
namespace BRIROTO.StdDrive.User { }
namespace BRIROTO.Utilities { }
