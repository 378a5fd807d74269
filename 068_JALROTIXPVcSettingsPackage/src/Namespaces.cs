// Namespaces that this assembly's own files import and that hold no type used here (using-only):
// declared empty so the imports resolve, as 015_ElnoVan does in its src/Namespaces.cs.
namespace JALROTIX.CommonLibrary.Common { }
namespace JALROTIX.CommonLibrary.Communication { }
namespace JALROTIX.CommonLibrary.Data.CommLibData { }
namespace JALROTIX.CommonLibrary.Data.CommLibLoader { }
namespace JALROTIX.CommonLibrary.Data.DataServer { }
namespace JALROTIX.CommonLibrary.Runtime.Automation { }
namespace JALROTIX.CommonLibrary.Runtime.ErrorMessageManager { }
namespace JALROTIX.CommonLibrary.Runtime.Language { }
namespace JALROTIX.CommonLibrary.Runtime.Symbol { }
namespace JALROTIX.CommonLibrary.UI { }
namespace JALROTIX.CommonLibrary.Variants { }
namespace JALROTIX.PVcValidationLibrary.Designtime.DataProvider { }
namespace JALROTIX.PVcValidationLibrary.IDETools.ProjectComponentProperties { }
