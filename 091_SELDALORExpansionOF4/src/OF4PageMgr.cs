/*
 * Plugs an expansion module with four channel pages plus a general page into the configuration
 * framework through overrides of ConfigPageMgrBase. The four channel page GUIDs are repeated as
 * literals in page creation, the page list, the default page, the channel lookup and
 * OF4ResManager, so changing one means changing all of them. The module profile is built from
 * embedded XML together with the product code, type and vendor constants. ValidateConfigData maps
 * each page instance's GUID to a channel index 0 to 3, runs an OF4Validator over the shared config
 * bytes for that channel, and gathers the errors with the channel number added to each.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using System.Collections.Generic;
using log4net;
using SELDALOR.IOFramework;
using System.IO;
using System.Reflection;
using TorvaZa.ConnectedComponentsWorkbench.CCWUtilities;

namespace SELDALOR.Expansion.OF4
{
    /// <summary>
    /// Page Manager for OF4 Expansion module
    /// </summary>
    public class OF4PageMgr : ConfigPageMgrBase, IPageMgrValidation
    {
        #region private fields

        //module profile related. Those are IDs defined in the I/O System architect group. 
        // These are allocated and defined in the Info moudle.
        private const string moduleInstanceGuidStr = @"a7632afe-d0a1-11e1-ba66-782bcbaafa49";  //E6992/81/2 Expansion Module OF4 Product type instance GUID
        private const ushort moduleProductCode = 214;    //Product code
        private const ushort moduleProductType = 10;     //Generic product types : 10 - Generic 16 bit I/O
        private const ushort moduleVendorID = 1;         //Vendor ID for CompactLogix

        #endregion

        #region constructive functions

        /// <summary>
        /// Both constructors set moduleInstance from the same constant GUID string, and this one
        /// passes null manager and module to the base.
        /// </summary>
        public OF4PageMgr()
            : base(null, null, string.Empty)
        {
            moduleInstance = new Guid(moduleInstanceGuidStr);
        }

        public OF4PageMgr(IIOModuleManager moduleMgr, IIOModule module)
            : base(moduleMgr, module, string.Empty)
        {
            moduleInstance = new Guid(moduleInstanceGuidStr);
        }

        #endregion

        #region public member functions

        /// <summary>
        /// Initialize the resource manager
        /// </summary>
        /// <returns></returns>
        protected override IModuleResourceMgr InitializeResourceManager()
        {
            // The base class uses this to resolve localized page names, the description and the
            // supported languages.
            return new OF4ResManager();
        }

        /// <summary>
        /// Create a page instance.
        /// </summary>
        /// <param name="pageID">Page ID for individual page.</param>
        /// <param name="catalogName">The catalog string.</param>
        /// <param name="fwOSVersion">The firmware version for target IO module.</param>
        /// <returns></returns>
        //Initialize page object
        protected override IConfigPage CreateConfigPageInstance(Guid pageID, string catalogName, Version fwOSVersion)
        {
            //Create specific page instance per page ID
            if (pageID == new Guid(@"021912DA-A320-4DF3-90AF-4F456AFA66F6"))
            {
                // Each channel page GUID maps to an OF4CH channel index from 0 to 3, the same
                // mapping GetChannelID uses. The general page and any unknown GUID fall through to
                // the base implementation.
                return new OF4CH(this, 0);
            }
            else if (pageID == new Guid(@"2B9184DA-46F2-456A-A6C4-C0F9AD52AA85"))
            {
                return new OF4CH(this, 1);
            }
            else if (pageID == new Guid(@"465C3B8D-3115-460B-A647-19F4D15A2FDF"))
            {
                return new OF4CH(this, 2);
            }
            else if (pageID == new Guid(@"F23CEEDC-DD24-44CA-B599-F8D12A5725AC"))
            {
                return new OF4CH(this, 3);
            }

            //If it's fundermental config page or not defined, go to here.
            return base.CreateConfigPageInstance(pageID, catalogName, fwOSVersion);
        }

        /// <summary>
        /// Initialize module profile manager
        /// </summary>
        protected override void InitializeModuleProfileMgr()
        {
            // Any exception from XML parsing, building the provider or building the manager is
            // logged and rethrown as a CCWException, with the original kept as its inner
            // exception.
            try
            {
                //Get module profile XML text data
                XElement moduleProfileXML = XElement.Parse(OF4Resources.OF4);
                // The provider is rooted at this assembly's own file and folder.
                IDllModuleProfileProvider profileProvider = GetProfileProvider();
                moduleProfileMgr = new ModuleProfileManager(
                    moduleProfileXML,
                    null,
                    moduleProductCode,
                    moduleProductType,
                    moduleVendorID,
                    this,
                    profileProvider);
            }
            catch (Exception ex)
            {
                logger_.ErrorFormat(ex.Message);
                throw new CCWException(OF4Resources.InitOF4MgrFailedMessage, ex);
            }
        }

        /// <summary>
        /// Gets the Profile Provider for reading XML
        /// </summary>
        /// <returns></returns>
        private IDllModuleProfileProvider GetProfileProvider()
        {
            string dllPath = Assembly.GetExecutingAssembly().Location;
            string dllDir = Path.GetDirectoryName(dllPath);
            // The namespace argument is the full name of the declaring type, OF4PageMgr.
            string ns = MethodBase.GetCurrentMethod().DeclaringType.ToString();
            return new DllModuleProfileProvider(dllDir, dllPath, ns);
        }

        /// <summary>
        /// The keys set the display order: General at 0, then channels 0 to 3 at keys 1 to 4. The
        /// final boolean is true only for the channel 0 page, which is also the page SetDefaultPage
        /// selects.
        /// </summary>
        protected override SortedList<int, ModulePageInfo> GetConfigPageList()
        {
            // Manage the order of pages to show visually on CCW
            
            SortedList<int, ModulePageInfo> moduleInfoList = new SortedList<int, ModulePageInfo>();           
            moduleInfoList.Add(0, new ModulePageInfo(CommDefs.GeneralPageID, OF4Resources.GeneralCaption, helpFileName, false));                        
                     
            moduleInfoList.Add(1, new ModulePageInfo(new Guid(@"021912DA-A320-4DF3-90AF-4F456AFA66F6"), GetPageName(0), helpFileName, true));
            moduleInfoList.Add(2, new ModulePageInfo(new Guid(@"2B9184DA-46F2-456A-A6C4-C0F9AD52AA85"), GetPageName(1), helpFileName, false));
            moduleInfoList.Add(3, new ModulePageInfo(new Guid(@"465C3B8D-3115-460B-A647-19F4D15A2FDF"), GetPageName(2), helpFileName, false));
            moduleInfoList.Add(4, new ModulePageInfo(new Guid(@"F23CEEDC-DD24-44CA-B599-F8D12A5725AC"), GetPageName(3), helpFileName, false));

            return moduleInfoList;
        }

        /// <summary>
        /// Set default page.
        /// </summary>
        protected override void SetDefaultPage()
        {
            // The default page is the channel 0 page and must match its GUID in the page list.
            defaultPageID = new Guid(@"021912DA-A320-4DF3-90AF-4F456AFA66F6");
        }

        /// <summary>
        /// These three flags report an expansion module that is neither of the other two module
        /// kinds.
        /// </summary>
        public override bool IsUPModule()
        {
            return false;
        }

        public override bool IsUPIOModule()
        {
            return false;
        }

        public override bool IsExpansionModule()
        {
            return true;
        }

        /// <summary>
        /// Returns an empty list when there are no page instances. For example, if the validator
        /// for the page with GUID 2B9184DA… rejects its data with one error, the result holds one
        /// message formatted with channel 1 and that error text.
        /// </summary>
        public List<string> ValidateConfigData(byte[] configData)
        {
            List<string> errMsg = new List<string>();
            // validation condition check
            if (PageInfoInstances == null
                || PageInfoInstances.Any() == false)
            {
                return errMsg;
            }

            foreach (var pageInfoInst in this.PageInfoInstances)
            {
                var pageInfo = pageInfoInst.Value;
                Guid pageID = pageInfo.PageID;
                // Guid.ToString yields lowercase text, so GetChannelID compares case-insensitively
                // against its uppercase literals.
                string strPageID = pageID.ToString();
                // get channel ID
                Byte? channelID = GetChannelID(strPageID);
                // The general page and any other non-channel page get null here and are skipped.
                int? chID = channelID == null ? null : (byte)channelID;
                if (chID != null)
                {
                    var validator = new OF4Validator(configData, (byte)channelID, strPageID);
                    if (validator != null)
                    {
                        List<string> confErrList = null;
                        // Errors are added only when Validate returns false and supplies a
                        // non-null list.
                        bool validationRet = validator.Validate(out confErrList);
                        if (validationRet == false && confErrList != null)
                        {
                            // format error message
                            errMsg.AddRange(this.FormatErrorMessage(confErrList, (byte)channelID));
                        }
                    }
                }
            }
            return errMsg;
        }

    #endregion
        #region private member functions
        /// <summary>
        /// Each error is placed into the OF4BuildErrorDescription format with the channel as
        /// argument 0 and the error text as argument 1. A null list gives an empty result.
        /// </summary>
        private List<string> FormatErrorMessage(List<string> errList, byte channelID)
        {
            List<string> msgList = new List<string>();
            if (errList != null)
            {
                foreach (var err in errList)
                {
                    msgList.Add(string.Format(OF4Resources.OF4BuildErrorDescription, channelID, err));
                }
            }
            return msgList;
        }

        /// <summary>
        /// Any index outside 0 to 3 falls back to the channel 0 page name.
        /// </summary>
        private string GetPageName(int channelID)
        {
            string pageName = string.Empty;
            switch (channelID)
            {
                case 0:
                    pageName = OF4Resources.OF4CH0PageName;
                    break;
                case 1:
                    pageName = OF4Resources.OF4CH1PageName;
                    break;
                case 2:
                    pageName = OF4Resources.OF4CH2PageName;
                    break;
                case 3:
                    pageName = OF4Resources.OF4CH3PageName;
                    break;
                default:
                    pageName = OF4Resources.OF4CH0PageName;
                    break;
            }

            return pageName;
        }

        /// <summary>
        /// Returns the channel index for the four channel page GUIDs and null for every other page.
        /// </summary>
        private Byte? GetChannelID(string pageID)
        {
            if (string.Equals(pageID, @"021912DA-A320-4DF3-90AF-4F456AFA66F6", StringComparison.OrdinalIgnoreCase))
            {
                return 0;
            }
            else if (string.Equals(pageID, @"2B9184DA-46F2-456A-A6C4-C0F9AD52AA85", StringComparison.OrdinalIgnoreCase))
            {
                return 1;
            }
            else if (string.Equals(pageID, @"465C3B8D-3115-460B-A647-19F4D15A2FDF", StringComparison.OrdinalIgnoreCase))
            {
                return 2;
            }
            else if (string.Equals(pageID, @"F23CEEDC-DD24-44CA-B599-F8D12A5725AC", StringComparison.OrdinalIgnoreCase))
            {
                return 3;
            }
            return null;
        }

        #endregion
        #region private members

        //Logger
        private static readonly ILog logger_ = LogManager.GetLogger(typeof(OF4PageMgr));

        #endregion
    }
}
