// Namespaces that files of this part import and that hold no type of their own.
namespace ElnoVan.UnsignedConversions
{
}

// Imported by IndirectEditPopupControl; the types live in 140 (DpiParameterEditor), which is not yet in the build.
namespace BRIROTO.GUI.ParameterEditor.DpiParameterEditor
{
}
