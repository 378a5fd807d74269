/*
 * Builds the configuration pages for an IO module from XAML layouts named in a module profile XML
 * file, and checks the data sources those pages bind to. InitializeModuleProfileMgr loads the
 * profile into moduleProfileMgr. Each later lookup starts again from there: it picks the module
 * profile that matches this module's IDs, then the feature page definition that matches the
 * controller's catalog name and firmware major version. It then resolves layout and data-source
 * file names against the profile's directory. CreateConfigPageInstance wraps either the general
 * page (plus any embedded feature page) or a standalone feature page in a WPFControlContainer.
 * Validate groups pages by data-source file and reports each data-source error for every page
 * whose XAML binds to that source.
 */
namespace SELDALOR.IOFramework
{
  using System;
  using System.Collections.Generic;
  using System.IO;
  using System.Linq;
  using System.Text;
  using System.Windows;
  using System.Windows.Controls;
  using System.Windows.Forms;
  using System.Xml.Linq;

  using SELDALOR.DataAccessor;
  using SELDALOR.IOFramework.Globalization;
  using SELDALOR.MSP.ModuleProfileLoader.Base;
  using SELDALOR.MSP.XamlConfig;
  using SELDALOR.MSP.XamlConfig.Base;
  using SELDALOR.MSP.Utilities;
  using System.Text.RegularExpressions;
  using SELDALOR.MSP.Exception;
  using System.Drawing;
  using CommDef = SELDALOR.IOFramework.CommDefs;
  using TorvaZa.ConnectedComponentsWorkbench.CCWSingletons;
  using TorvaZa.ConnectedComponentsWorkbench.CCWUtilities;
  using Logger = SELDALOR.Logger.CCWLogger;
  using UserControl = System.Windows.Controls.UserControl;
  using HorizontalAlignment = System.Windows.HorizontalAlignment;
  using Size = System.Drawing.Size;

  using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
  using System.Globalization;

  class XAMLPageMgr : ConfigPageMgrBase, IModuleConfigDataValidation
  {
    /// <summary>
    /// Character class matching one character that is whitespace or one of '|', '(' or ')'. Callers
    /// append * or + to turn it into a run of separators.
    /// </summary>
    private const string EMPTY_OR_ENTER_REGEX= @"[\s|(\r\n)]";

    private static Logger logger;
    /// <summary>
    /// Created on first access from the declaring type and reused afterwards.
    /// </summary>
    private static Logger Logger
    {
      get
      {
        if (logger == null)
        {
          logger = Logger.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);
        }
        return logger;
      }
    }

    public XAMLPageMgr(string moduleProfileFullPath, IIOModuleManager moduleMgr, IIOModule module)
      : base(moduleMgr, module, moduleProfileFullPath)
    {

    }
    
    /// <summary>
    /// The general page ID always yields the general page. Any other ID must match a feature page
    /// that is not embedded in the general page and that has a layout file. Otherwise the result is
    /// null.
    /// </summary>
    protected override IConfigPage CreateConfigPageInstance(Guid pageID, string catalogName, Version fwOSVersion)
    {
      if (pageID == CommDef.GeneralPageID)
      {
        return CreateGeneralPage();
      }

      IList<IPageLayoutDef> featurePages = this.GetFeaturePageList();

      if (featurePages == null || !featurePages.Any())
      {
        return null;
      }
      else
      {
        // Embedded pages are excluded because CreateGeneralPage already shows them inside the
        // general page.
        IEnumerable<IPageLayoutDef> matchingPages = featurePages.Where(featurePage => 
          featurePage.FeaturePageID == pageID && !featurePage.EmbededInGeneralPage);
        IPageLayoutDef matchingLayout = matchingPages.FirstOrDefault();

        if (matchingLayout == null || matchingLayout.FeaturePageLayout == null)
        {
          return null;
        }
        else
        {
          string featurePageFullPath = Path.Combine(GetModuleParentPath(), matchingLayout.FeaturePageLayout);
          return CreateConfigPage(matchingLayout.FeaturePageID, matchingLayout.FeaturePageName, featurePageFullPath);
        }
      }
    }

    protected override IModuleResourceMgr InitializeResourceManager()
    {
      return new XAMLResManager(GetModuleParentPath());
    }

    /// <summary>
    /// An empty or nonexistent profile path leaves moduleProfileMgr unset, so every later profile
    /// lookup returns null. Any failure to load or parse the XML is rethrown as a CCWException that
    /// carries the path.
    /// </summary>
    protected override void InitializeModuleProfileMgr()
    {
      try
      {
        if (string.IsNullOrEmpty(ModuleProfilePath))
        {
          return;
        }
        if (!File.Exists(ModuleProfilePath))
        {
          return;
        }

        XElement moduleProfile = XElement.Load(ModuleProfilePath);
        moduleProfileMgr = new XAMLModuleProfileMgr(moduleProfile, this, ModuleProfilePath);
      }
      catch (Exception e)
      {
        throw new CCWException(
          string.Format(Resource.InitXAMLModuleProfileMgrFailedMessage, ModuleProfilePath), e);
      }
    }

    /// <summary>
    /// With no upModuleId the module never counts as a UP module.
    /// </summary>
    public override bool IsUPModule()
    {
      return upModuleId != null && 
        PPICDConstants.IsUPModule(upModuleId.Value);
    }

    public override bool IsUPIOModule()
    {
      return upModuleId != null && 
        PPICDConstants.IsUPIO(upModuleId.Value);
    }

    /// <summary>
    /// A module with no upModuleId, or whose ID equals the invalid physical ID, is treated as an
    /// expansion module.
    /// </summary>
    public override bool IsExpansionModule()
    {
      if (upModuleId != null)
      {
        return upModuleId == PPICDConstants.ModulePhysicalID_INVALID;
      }
      return true;
    }

    /// <summary>
    /// Resolves the module in the given slot through the module keeper, then validates using that
    /// module's data accessor.
    /// </summary>
    public List<string> Validate(ushort slotId)
    {   
      var moduleKeeper = GetModuleKeeper();
      var moduleId = GetModuleID(moduleKeeper, slotId);
      
      return DoValidate(GetDataSourceFeaturePagesDict(moduleKeeper), GetDataAccessor(moduleKeeper, moduleId));
    }

    /// <summary>
    /// Resources.xml is loaded once and shared across every data-source file. A
    /// XamlConfigDataStructException for one file is swallowed, so that file adds no errors and the
    /// remaining files are still checked. An empty dictionary yields an empty list.
    /// </summary>
    private List<string> DoValidate(IDictionary<string, IList<IPageLayoutDef>> dataSourceFeaturePagesDict,
      IConfigDataAccessor dataAccessor)
    {
      var resXmlPath = Path.Combine(GetModuleParentPath(), "Resources.xml");
      var resLoader = XamlConfigUtility.GetResourceLoader(resXmlPath);
      var resMgr = resLoader.LoadPkgResource(resXmlPath);

      List<string> dataSourceErrorList = new List<string>();

      foreach (string dataSourceFile in dataSourceFeaturePagesDict.Keys)
      {
        try
        {
          IXamlDataSourceLoader dataSourceLoader = GetDataSourceLoader(dataSourceFile);
          var dataSources = GetDataSources(dataSourceLoader, dataSourceFile, resMgr, dataAccessor);   
          var validationResult = ValidateDataSources(dataSources, dataSourceFeaturePagesDict[dataSourceFile]);
          dataSourceErrorList.AddRange(validationResult);
        }
        catch (XamlConfigDataStructException)
        {
        }
      }

      return dataSourceErrorList;
    }

    private IModuleKeeper GetModuleKeeper()
    {
      IModuleKeeper moduleKeeper = 
        (IModuleKeeper)CCWSingleton.Instance.GetServiceProvider(CCWSingleton.Provider_IOModuleKeeper);

      return moduleKeeper;
    }

    private ushort GetModuleID(IModuleKeeper moduleKeeper, ushort slotId)
    {
      // The cast through int converts this manager's ModuleType into the IOFramework enum by
      // numeric value.
      return moduleKeeper.GetModuleID(slotId, (SELDALOR.IOFramework.ModuleType)(int)ModuleType);
    }

    private IConfigDataAccessor GetDataAccessor(IModuleKeeper moduleKeeper, ushort moduleId)
    {
      IConfigDataAccessor dataAccessor = null;
      // Only the low 8 bits of the module ID are passed. For example, 0x0103 becomes 3.
      moduleKeeper.GetDataAccessor((byte)moduleId, out dataAccessor);

      return dataAccessor;
    }

    /// <summary>
    /// Keys are full data-source file paths and values are the feature pages that share that file.
    /// The result is empty when no feature page definition fits the current controller.
    /// </summary>
    private IDictionary<string, IList<IPageLayoutDef>> GetDataSourceFeaturePagesDict(IModuleKeeper moduleKeeper)
    {
      Dictionary<string, IList<IPageLayoutDef>> dataSourceFeaturePagesDict = 
        new Dictionary<string, IList<IPageLayoutDef>>();

      IFeaturePageDef moduleFeaturePage = GetFeaturePageDef(GetXamlIOModule());

      if (moduleFeaturePage == null)
      {
        return dataSourceFeaturePagesDict;
      }

      foreach (var featurePageLayout in moduleFeaturePage.FeaturePages)
      {
        AddDataSourceFeaturePagesDict(dataSourceFeaturePagesDict, featurePageLayout);
      }

      return dataSourceFeaturePagesDict;
    }
    
    /// <summary>
    /// Pages without a data-source file are skipped. A second page naming the same file is appended
    /// to the existing list, so one file maps to all pages using it.
    /// </summary>
    private void AddDataSourceFeaturePagesDict(IDictionary<string, IList<IPageLayoutDef>> dataSourceFeaturePagesDict, IPageLayoutDef featurePageLayout)
    {
      var dataSourceFileName = GetXamlDataSourceFileName(featurePageLayout.FeaturePageID);

      if (string.IsNullOrWhiteSpace(dataSourceFileName))
      {
        return;
      }

      var dataSourceFilePath = Path.Combine(GetModuleParentPath(), dataSourceFileName);

      if (dataSourceFeaturePagesDict.ContainsKey(dataSourceFilePath))
      {
        dataSourceFeaturePagesDict[dataSourceFilePath].Add(featurePageLayout);
      }
      else
      {
        dataSourceFeaturePagesDict.Add(dataSourceFilePath, new List<IPageLayoutDef>() { featurePageLayout });
      }
    }

    private IXamlDataSourceLoader GetDataSourceLoader(string dataSourcePath)
    {
      IXamlDataSourceLoader dataSourceLoader = XamlConfigUtility.GetDataSourceLoader(dataSourcePath);

      return dataSourceLoader;
    }

    private IEnumerable<IXamlDataSource> GetDataSources(IXamlDataSourceLoader dataSourceLoader,
      string file, IPkgResMgr resMgr, IConfigDataAccessor dataAccessor)
    {
      return dataSourceLoader.LoadXamlDataSource(file, resMgr, dataAccessor, null, null);
    }

    /// <summary>
    /// Each data source reports its own error text. A non-blank error is offered once for every
    /// page in the group, and AddErrorMsg keeps only the pages whose XAML actually references that
    /// data source. A source bound on two pages therefore produces two entries.
    /// </summary>
    private IEnumerable<string> ValidateDataSources(IEnumerable<IXamlDataSource> datasourceList,
      IList<IPageLayoutDef> pages)
    {
      IList<string> dataSourceErrorList = new List<string>();
      
      foreach (IXamlDataSource dataSource in datasourceList)
      {
        var error = dataSource.Validate();

        if (!string.IsNullOrWhiteSpace(error))
        {
          foreach (var page in pages)
          {
            AddErrorMsg(dataSourceErrorList, error, page.FeaturePageID, page.EmbededInGeneralPage, dataSource);
          }
        }
      }

      return dataSourceErrorList.AsEnumerable();
    }

    /// <summary>
    /// Reads the page's XAML file from disk on every call and searches its text for a binding to
    /// the data source. Embedded pages report the bare error text. Standalone pages report
    /// "error|pageGuid", which ties the error to a specific page.
    /// </summary>
    private void AddErrorMsg(IList<string> dataSourceErrorList, string error, Guid pageId, 
      bool embeddedInGeneralPage, IXamlDataSource dataSource)
    {
      var featurePagePath = Path.Combine(GetModuleParentPath(), GetFeaturePageFileName(pageId));
      var featurePageContent = File.ReadAllText(featurePagePath);
      var regex = GetDataSourceRegex(dataSource);
      
      if (IsContains(featurePageContent, regex))
      {
        if (embeddedInGeneralPage)
        {
          dataSourceErrorList.Add(error);
        }
        else
        {
          dataSourceErrorList.Add(string.Format("{0}|{1}", error, pageId));
        }
      }
    }

    private bool IsContains(string featurePageContent, Regex regex)
    {
      Match match = regex.Match(featurePageContent);

      return match.Success;
    }
    
    /// <summary>
    /// Builds a pattern for bindings such as "{Binding DataSource[Speed]" or "{Binding Path =
    /// DataSource[ Speed ]". The "Path =" part is optional and separators may appear around each
    /// token. At least one separator must follow "Binding", so "{BindingDataSource[Speed]" does not
    /// match. The closing brace of the binding is not required.
    /// </summary>
    private Regex GetDataSourceRegex(IXamlDataSource dataSource)
    {
      StringBuilder regexBuilder = new StringBuilder();
      regexBuilder.Append(@"\{");
      AddZeroOrMoreEmptyEnterRex(regexBuilder);
      regexBuilder.Append(@"Binding");
      AddOneOrMoreEmptyEnterRex(regexBuilder);
      regexBuilder.Append(@"(Path");
      AddZeroOrMoreEmptyEnterRex(regexBuilder);
      regexBuilder.Append(@"=");
      AddZeroOrMoreEmptyEnterRex(regexBuilder);
      regexBuilder.Append(")?");
      regexBuilder.Append(@"DataSource");
      AddZeroOrMoreEmptyEnterRex(regexBuilder);
      regexBuilder.Append(@"\[");
      AddZeroOrMoreEmptyEnterRex(regexBuilder);
      regexBuilder.Append(dataSource.Name);
      AddZeroOrMoreEmptyEnterRex(regexBuilder);
      regexBuilder.Append(@"\]");
      
      return new Regex(regexBuilder.ToString());
    }

    private void AddZeroOrMoreEmptyEnterRex(StringBuilder regexBuilder)
    {
      regexBuilder.Append(EMPTY_OR_ENTER_REGEX);
      regexBuilder.Append("*");
    }

    private void AddOneOrMoreEmptyEnterRex(StringBuilder regexBuilder)
    {
      regexBuilder.Append(EMPTY_OR_ENTER_REGEX);
      regexBuilder.Append("+");
    }

    /// <summary>
    /// Returns the page's ConfigDataDef, or an empty string when the page is not found.
    /// AddDataSourceFeaturePagesDict treats an empty result as "no data source".
    /// </summary>
    private string GetXamlDataSourceFileName(Guid pageId)
    {
      var pageLayoutDef = GetPageLayoutDef(pageId);

      if (pageLayoutDef == null)
      {
        return string.Empty;
      }

      return pageLayoutDef.ConfigDataDef;
    }

    /// <summary>
    /// Returns the page's FeaturePageLayout, or an empty string when the page ID is not found.
    /// </summary>
    private string GetFeaturePageFileName(Guid pageID)
    {
      var pageLayoutDef = GetPageLayoutDef(pageID);

      if (pageLayoutDef == null)
      {
        return string.Empty;
      }

      return pageLayoutDef.FeaturePageLayout;
    }

    /// <summary>
    /// The scroll minimum adds the general group's minimum size to the embedded page's size. For
    /// example, a 400x300 group plus a 200x100 embedded page gives 600x400 before scaling. The
    /// container shows nothing but the general group when no embedded page exists or the factory
    /// returns null.
    /// </summary>
    private IConfigPage CreateGeneralPage()
    {
      WPFControlContainer container = new WPFControlContainer(this, CommDef.GeneralPageID, string.Empty);

      XAMLModuleUserControl generalPage = new XAMLModuleUserControl(container, true);
      XAMLModuleGeneralPage generalGroup = SetupGeneralPage();
      generalPage.AddGenreralControl(generalGroup);
      double controlMinWidth = generalGroup.MinWidth;
      double controlMinHeight = generalGroup.MinHeight;

      IPageLayoutDef embededPageLayout = GetEmbededFeaturePageDef();

      if (embededPageLayout != null)
      {
        string featurePageFullPath = Path.Combine(GetModuleParentPath(), embededPageLayout.FeaturePageLayout);
        UserControl embededFeaturePage = InitPlugInPage(embededPageLayout.FeaturePageID, featurePageFullPath);

        if (embededFeaturePage != null)
        {
          generalPage.AddPlugInControl(embededFeaturePage);
          controlMinWidth += embededFeaturePage.Width;
          controlMinHeight += embededFeaturePage.Height;
        }
      }

      container.AddUserControl(generalPage);
      container.Visible = true;
      container.Dock = DockStyle.Fill;
      SetScrollMinSize(container, controlMinWidth, controlMinHeight);
      
      return container;
    }

    /// <summary>
    /// Unlike the general page, the plug-in's Width and Height replace the host control's minimum
    /// size rather than adding to it. The host's minimum is used only when the factory returns no
    /// control.
    /// </summary>
    private IConfigPage CreateConfigPage(Guid pageID, string pageName, string featurePageFullPath)
    {
      WPFControlContainer container = new WPFControlContainer(this, pageID, pageName);      
      XAMLModuleUserControl generalPage = new XAMLModuleUserControl(container, false);
      UserControl plugInPage = InitPlugInPage(pageID, featurePageFullPath);
      double controlMinWidth = generalPage.MinWidth;
      double controlMinHeight = generalPage.MinHeight;
      
      if (plugInPage != null)
      {
        generalPage.AddPlugInControl(plugInPage);
        controlMinWidth = plugInPage.Width;
        controlMinHeight = plugInPage.Height;
      }

      container.AddUserControl(generalPage);
      container.Visible = true;
      container.Dock = DockStyle.Fill;
      SetScrollMinSize(container, controlMinWidth, controlMinHeight);
      
      return container;
    }

    /// <summary>
    /// Scales the control size by the container's scale factor and truncates to whole pixels. For
    /// example, a width of 401 at factor 1.5 gives 601.5, which becomes 601.
    /// </summary>
    private void SetScrollMinSize(WPFControlContainer container, double controlWidth, double controlHeight)
    {
      double horizontalSacleFactor = container.ContainerScaleFactor.Width;
      double verticalSacleFactor = container.ContainerScaleFactor.Height;

      double minWidth = controlWidth * horizontalSacleFactor;
      double minHeight = controlHeight * verticalSacleFactor;

      container.AutoScrollMinSize = new Size((int)minWidth, (int)minHeight);
    }

    /// <summary>
    /// The data-source path is resolved from the page ID, and Resources.xml is taken from the
    /// profile directory. The factory may return null, which callers treat as "no plug-in".
    /// Alignment is set between BeginInit and EndInit, and UpdateLayout runs a layout pass before
    /// the control is returned.
    /// </summary>
    private UserControl InitPlugInPage(Guid pageID, string featurePageFullPath)
    {
      var parentPath = GetModuleParentPath();
      string dataSourceFilePath = Path.Combine(parentPath, GetXamlDataSourceFileName(pageID));
      string resourceFilePath = Path.Combine(parentPath, "Resources.xml");
      var xamlConfigInfo = InitializXamlConfigInfo(featurePageFullPath, dataSourceFilePath, resourceFilePath);
      UserControl plugInControl = XamlFeaturePageFactory.GetFeaturePage(xamlConfigInfo);

      if (plugInControl == null)
      {
        return null;
      }

      plugInControl.BeginInit();
      plugInControl.VerticalAlignment = VerticalAlignment.Top;
      plugInControl.HorizontalAlignment = HorizontalAlignment.Left;
      plugInControl.EndInit();

      plugInControl.UpdateLayout();

      return plugInControl;
    }

    /// <summary>
    /// Returns null at the first missing link: no module keeper, no matching XAML module, or no
    /// feature page definition for the controller.
    /// </summary>
    private IList<IPageLayoutDef> GetFeaturePageList()
    {
      var moduleKeeper = GetModuleKeeper();

      if (moduleKeeper == null)
      {
        return null;
      }

      var xamlIOModule = GetXamlIOModule();

      if (xamlIOModule == null)
      {
        return null;
      }

      var featurePageDef = GetFeaturePageDef(xamlIOModule);

      if (featurePageDef != null)
      {
        return featurePageDef.FeaturePages;
      }

      return null;
    }

    /// <summary>
    /// Only the first feature page flagged as embedded is used, even if several are flagged.
    /// </summary>
    private IPageLayoutDef GetEmbededFeaturePageDef()
    {
      var featurePages = GetFeaturePageList();

      if (featurePages == null || !featurePages.Any())
      {
        return null;
      }

      foreach (var featurePageLayout in featurePages)
      {
        if (featurePageLayout.EmbededInGeneralPage)
        {
          return featurePageLayout;
        }
      }

      return null;
    }

    /// <summary>
    /// When UpModuleID is set and nonzero, a profile matches on UpModuleID, VendorID and MajorRev.
    /// MajorRev is compared with bits 8 to 15 of Revision, so Revision 0x0305 requires MajorRev 3.
    /// A null or zero UpModuleID instead matches on VendorID, ProductCode and ProductType.
    /// </summary>
    private IXAMLIOModule GetXamlIOModule()
    {
      if (moduleProfileMgr == null)
      {
        return null;
      }

      IEnumerable<IIOModule> retModuleList = moduleProfileMgr.ModuleProfiles.Where(
        x => UpModuleID != null && 
          (UpModuleID != 0 || UpModuleID == null)? (x.UpModuleID == UpModuleID && 
          x.VendorID == VendorID && x.MajorRev == (Revision >> 8 & 0xFF)) : (x.VendorID == VendorID && 
          x.ProductCode == ProdCode && x.ProductType == ProdType));

      var ioModule = Utilities.FindSingleModule(retModuleList);

      if (ioModule == null)
      {
        return null;
      }

      // A matched module that is not an IXAMLIOModule yields null.
      IXAMLIOModule xamlIOModule = ioModule as IXAMLIOModule;

      return xamlIOModule;
    }

    private IPageLayoutDef GetPageLayoutDef(Guid pageID)
    {
      if (moduleProfileMgr == null)
      {
        return null;
      }

      var xamlIOModule = GetXamlIOModule();

      if (xamlIOModule == null)
      {
        return null;
      }

      var featurePageDef = GetFeaturePageDef(xamlIOModule);

      if (featurePageDef == null)
      {
        return null;
      }

      return GetPageLayoutDef(pageID, featurePageDef);
    }

    /// <summary>
    /// If several layouts share the ID, only the first one is returned.
    /// </summary>
    private static IPageLayoutDef GetPageLayoutDef(Guid pageID, IFeaturePageDef targetPageDef)
    {
      var matchingPages = targetPageDef.FeaturePages.Where(
        featurePage => featurePage.FeaturePageID == pageID);

      return matchingPages.FirstOrDefault();
    }
    
    /// <summary>
    /// Picks the first definition with a non-blank CatalogName that occurs as a case-sensitive
    /// substring of the controller's catalog name, and whose firmware range covers the controller.
    /// For example, "A-1" matches controller "A-1-X". The controller's catalog name and version are
    /// read before the module is checked.
    /// </summary>
    private IFeaturePageDef GetFeaturePageDef(IXAMLIOModule xamlIOModule)
    {
      IModuleKeeper moduleKeeper = GetModuleKeeper();
      string catalogName = moduleKeeper.GetControllerCatalogName();
      Version fwOSVersion = moduleKeeper.GetControllerFWOSVersion();

      if (xamlIOModule == null || xamlIOModule.FeaturePages == null || !xamlIOModule.FeaturePages.Any())
      {
        return null;
      }

      var matchedFeaturePageDefs = xamlIOModule.FeaturePages.Where(
        featurePageDef => !string.IsNullOrWhiteSpace(featurePageDef.CatalogName) &&
            catalogName.Contains(featurePageDef.CatalogName) && IsFWOSInRange(fwOSVersion, featurePageDef));

      return matchedFeaturePageDefs.FirstOrDefault();
    }

    /// <summary>
    /// Returns the text before the last backslash, so "C:\Mods\X\profile.xml" gives "C:\Mods\X".
    /// The path must contain a backslash; otherwise LastIndexOf returns -1 and Substring throws
    /// ArgumentOutOfRangeException.
    /// </summary>
    private string GetModuleParentPath()
    {
      if (string.IsNullOrEmpty(ModuleProfilePath))
      {
        return string.Empty;
      }
      int index = ModuleProfilePath.LastIndexOf('\\');
      return ModuleProfilePath.Substring(0, index);
    }

    /// <summary>
    /// Only major version numbers are compared, and both bounds are inclusive. Both flags start
    /// false, so a definition missing either bound never matches. With bounds 2.0 and 10.0,
    /// controller 10.5 passes and 11.0 fails.
    /// </summary>
    private static bool IsFWOSInRange(Version fwOSVersion, IFeaturePageDef moduleFeaturePage)
    {
      if (moduleFeaturePage == null)
      {
        return false;
      }

      var minFWOSVers = moduleFeaturePage.FWOSMin;
      var maxFWOSVers = moduleFeaturePage.FWOSMax;
      bool aboveMinVersion = false, belowMaxVersion = false;

      if (minFWOSVers != null)
      {
        int controllerMajorVersion = fwOSVersion.Major;
        aboveMinVersion = controllerMajorVersion.CompareTo(minFWOSVers.Major) >= 0;
      }
      if (maxFWOSVers != null)
      {
        belowMaxVersion = fwOSVersion.Major.CompareTo(maxFWOSVers.Major) <= 0;
      }

      return aboveMinVersion && belowMaxVersion;
    }

    /// <summary>
    /// The view model receives this manager, and the page binds to it through DataContext.
    /// </summary>
    private XAMLModuleGeneralPage SetupGeneralPage()
    {
      XAMLModuleGeneralPageViewModel viewModel = new XAMLModuleGeneralPageViewModel(this);

      return new XAMLModuleGeneralPage() { DataContext = viewModel };
    }

    /// <summary>
    /// A null UpModuleID is passed as 0. Data changes on the page are forwarded to
    /// OnIsDirtyChanged, and the UI culture is captured when the info is built.
    /// </summary>
    private XamlConfigInfo InitializXamlConfigInfo(string featurePageFullPath, string dataSourceFileName, 
      string resourceFileName)
    {
      return new XamlConfigInfo()
      {
        CatalogName = this.CatalogName,
        VenderID = this.VendorID,
        UPModuleID = this.UpModuleID.GetValueOrDefault(),
        ProductCode = this.ProdCode,
        ProductType = this.ProdType,
        DataAccessor = this.DataAccessor,
        ConfigDataChangedCallback = () => { this.OnIsDirtyChanged(); },
        CurrentUICulture = System.Globalization.CultureInfo.CurrentUICulture,
        ResConfigPath = resourceFileName,
        XAMLPagePath = featurePageFullPath,
        DataSourceConfigPath = dataSourceFileName
      };
    }
  }
}
