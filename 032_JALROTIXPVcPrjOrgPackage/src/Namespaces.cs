// Namespaces that this assembly's own files import and that hold no type used here (using-only):
// declared empty so the imports resolve, as 015_ElnoVan does in its src/Namespaces.cs.
namespace JALROTIX.CommonLibrary.Framework.UDO { }
