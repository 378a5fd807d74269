// Namespaces that files of this part import and that hold nothing this part uses.
namespace ZalveLia.Acf.SolutionTree.Aam { }
namespace ZalveLia.Acf.Vsx.Base { }
namespace ZalveLia.Acf.Core.Frameworks { }
namespace ZalveLia.Acf.Core.Staticlibrary { }
namespace ZalveLia.Acf.Core.Authoring.SuperNodePackaging { }
namespace ZalveLia.Acf.Fieldbus.Aam { }
namespace ZalveLia.Acf.ProjectType.Core.Authoring { }
namespace ZalveLia.Acf.ProjectType.Views { }
namespace ZalveLia.ProjectType.Concrete { }
namespace ZalveLia.ProjectType.Aam { }
namespace JALROTIX.PVcPrjOrgPackage.Interfaces.Vsx { }
namespace SELDALOR.PVC.Interfaces { }
namespace SELDALOR.PVCWizard { }
namespace TELVEVIO.PVC { }
