// Namespaces that files of this part import and that hold nothing this part uses.
namespace ElnoVan.Interfaces { }
namespace ElnoVan.XmlParsing.Entities { }
namespace BRIROTO.BasicObjects.UiTranslation { }
namespace BRIROTO.GUI.Utilities.Media { }
namespace BRIROTO.DataModel.Package.Db { }
