// Namespaces that files of this part import and that hold no type of their own.
namespace BRIROTO.StdDrive.Drive
{
}

namespace BRIROTO.StdDrive.BasicObjects
{
}
