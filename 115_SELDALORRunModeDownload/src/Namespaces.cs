// Namespaces that files of this part import and that hold nothing this part uses.
namespace SELDALOR.CCWCommsException { }
namespace TorvaZa.ConnectedComponentsWorkbench.CcwUtilities.Aam { }
namespace TorvaZa.ConnectedComponentsWorkbench.Micro800 { }
namespace TorvaZa.ConnectedComponentsWorkbench.Micro800Controller.Aam { }
namespace TorvaZa.ConnectedComponentsWorkbench.InfoModelBase.StateMachine { }
namespace ZalveLia.Acf.Control.Aam { }
namespace ZalveLia.Acf.SolutionTree.Aam { }
namespace ZalveLia.CCW.RMD.Vsx.Aam { }
namespace ZalveLia.CCW.ClientBase.Dts { }
