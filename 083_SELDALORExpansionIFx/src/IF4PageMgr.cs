/*
 * Configuration page manager for a four-channel expansion module. It builds the module profile
 * from an embedded XML resource, lists a general page plus one page per channel, and creates the
 * channel pages on demand. Each channel page GUID is repeated in CreateConfigPageInstance,
 * GetConfigPageList and GetChannelID, and all three must map it to the same channel index 0 to 3.
 * ValidateConfigData runs an IFxValidator over the raw configuration bytes for each channel page
 * the base class holds and prefixes every error with its channel number.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using log4net;
using SELDALOR.IOFramework;
using TorvaZa.ConnectedComponentsWorkbench.CCWUtilities;

namespace SELDALOR.Expansion.IFx
{
  public class IF4PageMgr : ConfigPageMgrBase, IPageMgrValidation
  {
    /// <summary>
    /// Parsed into the inherited moduleInstance field by both constructors.
    /// </summary>
    private const string moduleInstanceGuidStr = "a7632af3-d0a1-11e1-ba66-782bcbaafa49";
    /// <summary>
    /// These three constants hold the same values that InitializeModuleProfileMgr passes as the
    /// literals 208, 10 and 1.
    /// </summary>
    private const ushort moduleProductCode = 208;
    private const ushort moduleProductType = 10;
    private const ushort moduleVendorID = 1;
    /// <summary>
    /// Byte offset of channel 0's HH alarm word. The literal 10 passed to every IFxCHx and to
    /// IFxValidator equals it, and it sits after the four 2-byte channel words at bytes 0 to 7.
    /// </summary>
    private const byte offsetOfAlarm = 10;
    private const int channelCount = 4;
    private static log4net.ILog logger_ = LogManager.GetLogger(typeof (IF4PageMgr));

    /// <summary>
    /// The parameterless form passes a null manager and null module to the base and only sets the
    /// instance GUID.
    /// </summary>
    public IF4PageMgr()
      : base(null, null, string.Empty)
    {
      moduleInstance = new Guid(IF4PageMgr.moduleInstanceGuidStr);
    }

    public IF4PageMgr(IIOModuleManager moduleMgr, IIOModule module)
      : base(moduleMgr, module, string.Empty)
    {
      moduleInstance = new Guid(IF4PageMgr.moduleInstanceGuidStr);
    }

    protected override IModuleResourceMgr InitializeResourceManager()
    {
      return new IF4ResManager();
    }

    protected override IConfigPage CreateConfigPageInstance(Guid pageID, string catalogName, Version fwOSVersion)
    {
      // Each channel GUID yields an IFxCHx for channel 0 to 3 with alarm offset 10. Any other ID,
      // including the general page, falls through to the base class.
      if (pageID == new Guid("2D3EE24F-7183-4e3a-8677-734664DBC02F"))
        return new IFxCHx(this, 0, 10);
      if (pageID == new Guid("EEDDE336-BD20-4317-B536-0C072D4EF577"))
        return new IFxCHx(this, 1, 10);
      if (pageID == new Guid("E418CFDA-0A16-4529-9A73-DFDCF0560FC2"))
        return new IFxCHx(this, 2, 10);
      if (pageID == new Guid("DF393E6B-7645-4d59-AE67-0DDA5EE791B6"))
        return new IFxCHx(this, 3, 10);
      return base.CreateConfigPageInstance(pageID, catalogName, fwOSVersion);
    }

    protected override void InitializeModuleProfileMgr()
    {
      try
      {
        // Any failure, from XML parsing to the profile manager constructor, is logged by message
        // and rethrown as a CCWException that carries the original as its inner exception.
        XElement profileModel = XElement.Parse(IFxResources.IF4);
        IDllModuleProfileProvider profileProvider = this.GetProfileProvider();
        // The empty ushort? passes null for that argument.
        this.moduleProfileMgr = new ModuleProfileManager(profileModel, new ushort?(), 208, 10, 1, this, profileProvider);
      }
      catch (Exception ex)
      {
        IF4PageMgr.logger_.ErrorFormat(ex.Message);
        throw new CCWException(IFxResources.InitIF4MgrFailedMessage, ex);
      }
    }

        private IDllModuleProfileProvider GetProfileProvider()
        {
            // The provider gets this assembly's folder and full file path. The third argument is
            // IF4PageMgr's full type name, taken from the current method's declaring type.
            string location = System.Reflection.Assembly.GetExecutingAssembly().Location;
            string dllPath = System.IO.Path.GetDirectoryName(location);
            string getResourceStreamForwarderTypeName = MethodBase.GetCurrentMethod().DeclaringType.ToString();
            return new DllModuleProfileProvider(dllPath, location, getResourceStreamForwarderTypeName);
        }

    protected override SortedList<int, ModulePageInfo> GetConfigPageList()
    {
      SortedList<int, ModulePageInfo> sortedList = new SortedList<int, ModulePageInfo>();
      // The keys fix the page order: the general page first, then channels 0 to 3. Only the
      // channel 0 page sets the last flag to true, and it is the same page that SetDefaultPage
      // selects.
      sortedList.Add(0, new ModulePageInfo(CommDefs.GeneralPageID, IFxResources.GeneralCaption, this.helpFileName, false));
      sortedList.Add(1, new ModulePageInfo(new Guid("2D3EE24F-7183-4e3a-8677-734664DBC02F"), this.GetPageName(0), this.helpFileName, true));
      sortedList.Add(2, new ModulePageInfo(new Guid("EEDDE336-BD20-4317-B536-0C072D4EF577"), this.GetPageName(1), this.helpFileName, false));
      sortedList.Add(3, new ModulePageInfo(new Guid("E418CFDA-0A16-4529-9A73-DFDCF0560FC2"), this.GetPageName(2), this.helpFileName, false));
      sortedList.Add(4, new ModulePageInfo(new Guid("DF393E6B-7645-4d59-AE67-0DDA5EE791B6"), this.GetPageName(3), this.helpFileName, false));
      return sortedList;
    }

    protected override void SetDefaultPage()
    {
      this.defaultPageID = new Guid("2D3EE24F-7183-4e3a-8677-734664DBC02F");
    }

    public override bool IsUPModule()
    {
      return false;
    }

    public override bool IsUPIOModule()
    {
      return false;
    }

    /// <summary>
    /// Classifies the module as an expansion module and as neither UP kind.
    /// </summary>
    public override bool IsExpansionModule()
    {
      return true;
    }

    public List<string> ValidateConfigData(byte[] configData)
    {
      List<string> stringList = new List<string>();
      // With no pages there is nothing to check, so an empty list is returned and configData is
      // never examined, even when it is null.
      if (this.PageInfoInstances == null || !this.PageInfoInstances.Any<KeyValuePair<int, ModulePageInfo>>())
        return stringList;
      foreach (KeyValuePair<int, ModulePageInfo> pageInfoInstance in (IEnumerable<KeyValuePair<int, ModulePageInfo>>) this.PageInfoInstances)
      {
        ModulePageInfo modulePageInfo = pageInfoInstance.Value;
        string pageID = modulePageInfo.PageID.ToString();
        // The general page maps to no channel and is skipped.
        byte? channelId = this.GetChannelID(pageID);
        if (channelId.HasValue)
        {
          // The values 4 and 10 place channel c's alarm words at HH 10+2c, H 18+2c, LL 26+2c and L
          // 34+2c. For example, channel 3 reads L at bytes 40 and 41. A null configData throws
          // ArgumentNullException here.
          IFxValidator validator = new IFxValidator(configData, channelId.Value, 4, 10, pageID);
          List<string> errList;
          if (validator != null && !validator.Validate(out errList) && errList != null)
            stringList.AddRange(this.FormatErrorMessage(errList, channelId.Value));
        }
      }
      return stringList;
    }

    private List<string> FormatErrorMessage(List<string> errList, byte channelID)
    {
      List<string> stringList = new List<string>();
      if (errList != null)
      {
        foreach (string err in errList)
          stringList.Add(string.Format(IFxResources.IF4BuildErrorDescription, (int) channelID, err));
      }
      return stringList;
    }

    private string GetPageName(int channelID)
    {
      string str = string.Empty;
      switch (channelID)
      {
        case 0:
          str = IFxResources.IFxCH0PageName;
          break;
        case 1:
          str = IFxResources.IFxCH1PageName;
          break;
        case 2:
          str = IFxResources.IFxCH2PageName;
          break;
        case 3:
          str = IFxResources.IFxCH3PageName;
          break;
        // Indexes outside 0 to 3 fall back to the channel 0 name instead of failing.
        default:
          str = IFxResources.IFxCH0PageName;
          break;
      }
      return str;
    }

    private byte? GetChannelID(string pageID)
    {
      // Guid.ToString() produces lowercase hex, so these mixed-case literals only match because
      // the comparison ignores case.
      if (string.Equals(pageID, "2D3EE24F-7183-4e3a-8677-734664DBC02F", StringComparison.OrdinalIgnoreCase))
        return new byte?(0);
      if (string.Equals(pageID, "EEDDE336-BD20-4317-B536-0C072D4EF577", StringComparison.OrdinalIgnoreCase))
        return new byte?(1);
      if (string.Equals(pageID, "E418CFDA-0A16-4529-9A73-DFDCF0560FC2", StringComparison.OrdinalIgnoreCase))
        return new byte?(2);
      if (string.Equals(pageID, "DF393E6B-7645-4d59-AE67-0DDA5EE791B6", StringComparison.OrdinalIgnoreCase))
        return new byte?(3);
      return new byte?();
    }
  }
}
