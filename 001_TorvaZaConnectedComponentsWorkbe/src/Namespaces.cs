// The module categories that the editor tests on a module, under the names its files use: the I/O framework's
// Categories (108).
global using ModuleCategory = SELDALOR.IOFramework.Categories;
global using IOModuleCategory = SELDALOR.IOFramework.Categories;

// Namespaces that this assembly's own files import and that hold no type used here (using-only):
// declared empty so the imports resolve, as 015_ElnoVan does in its src/Namespaces.cs.
namespace SELDALOR.IOFramework.Base { }
