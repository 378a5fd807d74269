// Namespace that files of this part import and that holds no type of its own.
namespace ElnoVan.Types
{
}
