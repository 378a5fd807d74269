/*
 * Declares the wizard browser contract that WizardBrowseReference loads and hands out. It covers
 * whether a module has wizards or diagrams for a host application, launching the browser under an
 * owner window, and getting a diagrams form along with a ResultInfo status. IWizardBrowser2 adds
 * overloads that also take an IUDCHost, and CreateNewBrowser lets one loaded instance produce
 * further browsers.
 */
using System.Windows.Forms;
using BRIROTO.BasicObjects;
using BRIROTO.GUI;
using IBaseUserControl = BRIROTO.GUI.IBaseUserControl;
using BRIROTO.DataModel;

namespace BRIROTO.ActionButton.Wizards
{
    public interface IWizardBrowser
    {
        IWizardBrowser CreateNewBrowser();
        bool HasWizards(Module module, IBaseUserControl.UdcHostAppType hostApp);
        void LaunchWizardBrowser(IWin32Window ownerWindow, Module module,IBaseUserControl.UdcHostAppType hostApp);
        bool HasDiagrams(Module module, IBaseUserControl.UdcHostAppType hostApp);
        ResultInfo GetDiagramsForm(Module module, IBaseUserControl.UdcHostAppType hostApp, out Form diagramForm);
    }

    public interface IWizardBrowser2 : IWizardBrowser
    {
        bool HasDiagrams(Module module, IBaseUserControl.UdcHostAppType hostApp, IBaseUserControl.IUDCHost udcHost);
        bool HasWizards(Module module, IBaseUserControl.UdcHostAppType hostApp, IBaseUserControl.IUDCHost udcHost);
        void LaunchWizardBrowser(IWin32Window ownerWindow, Module module, IBaseUserControl.UdcHostAppType hostApp, IBaseUserControl.IUDCHost udcHost);
        ResultInfo GetDiagramsForm(Module module, IBaseUserControl.UdcHostAppType hostApp, out Form diagramForm, IBaseUserControl.IUDCHost udcHost);
    }
}
