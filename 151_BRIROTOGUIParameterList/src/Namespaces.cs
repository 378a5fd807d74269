// Namespaces that files of this part import and that hold no type of their own.
namespace BRIROTO.GUI.Interactions
{
}

namespace BRIROTO.GUI.Utilities.Controls
{
}
