/*
 * Decides whether a DPI device's wizard button is shown and launches the wizard browser for it.
 * Assigning a port runs base logic, then resolves the device module and asks the wizard browser
 * whether wizards exist, setting Supported. The resolved module is kept for the later launch.
 */
namespace BRIROTO.GUI.DpiWizards
{
  using BRIROTO.ActionButton;
  using BRIROTO.BasicObjects;
  using BRIROTO.DataModel;
  using BRIROTO.GUI.IBaseUserControl;
  using BRIROTO.StdDrive.DPI;
  using BRIROTO.StdDrive.DPI.DeviceInfo;
  using ElnoVan;
  using System.IO;

  public class DpiWizardsActionButton : WizardsActionButton, ICatalogObject
  {
    internal const string IDpiWizardsActionButton = "28D5BA74-FD74-46F6-94D4-6935EB138910";
    /// <summary>
    /// Set by the CurrentModulePort setter and read by LaunchWizardBrowser, so a port must be
    /// assigned before launching.
    /// </summary>
    private Module module;

    public override ModulePort CurrentModulePort
    {
      get
      {
        return base.CurrentModulePort;
      }

      set
      {
        base.CurrentModulePort = value;

        if (m_wizardBrowser.IsNull())
        {
          Supported = false;
          return;
        }

        module = value.Module as Module;
        if (value.Module is DpiPort)
        {
          // A DpiPort is not itself the module, so its default module replaces the earlier cast
          // result.
          module = (value.Module as DpiPort).DefaultModule;

          IDpiDeviceInfoClass deviceInfo = module.Data_GetValue<IDpiDeviceInfoClass>();
          if (deviceInfo.SupportBits.LastRead.Value_Data.IsBitSetUInt64(DpiProductSupportOptions.SupportsProductWizard_030))
          {
            Supported = false;
            return;
          }
        }

        try
        {
          Supported = m_wizardBrowser.HasWizards(module, UdcHostAppType.MelvizaHost);
        }
        catch (FileNotFoundException ex)
        {
          Supported = false;
          ex.ToString();
        }
      }
    }

    protected override void LaunchWizardBrowser()
    {
      m_wizardBrowser.LaunchWizardBrowser(Win32Window, module, UdcHostAppType.MelvizaHost);
    }

    public ICatalogObject CloneWithoutData()
    {
      // The copy gets no port or module; those arrive only when CurrentModulePort is set.
      return new DpiWizardsActionButton();
    }
  }
}
