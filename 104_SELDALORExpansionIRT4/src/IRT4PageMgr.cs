/*
 * Configuration page manager for a four-channel expansion module. GetConfigPageList lists a
 * general page plus one page per channel, and CreateConfigPageInstance turns each channel page
 * GUID into an IRT4CH bound to channel index 0 to 3. Any other page ID goes to the base class. The
 * module profile is built from an embedded XML resource plus a provider that points at this
 * assembly's folder. Parse or provider failures are logged and rethrown as CCWException.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.IO;

using log4net;
using SELDALOR.IOFramework;
using SELDALOR.Expansion.IRT4;
using TorvaZa.ConnectedComponentsWorkbench.CCWUtilities;
using System.Xml.Linq;


namespace SELDALOR.Expansion.IRT4
{
    public class IRT4PageMgr : ConfigPageMgrBase
    {
        private const string moduleInstanceGuidStr = "a7632af8-d0a1-11e1-ba66-782bcbaafa49";
        /// <summary>
        /// Product code, type and vendor; InitializeModuleProfileMgr passes the same values 213, 10
        /// and 1 as literals.
        /// </summary>
        private const ushort moduleProductCode = 213;
        private const ushort moduleProductType = 10;
        private const ushort moduleVendorID = 1;
        private static readonly ILog logger_ = LogManager.GetLogger(typeof(IRT4PageMgr));

        /// <summary>
        /// Both constructors set moduleInstance to the GUID held in moduleInstanceGuidStr; this one
        /// hands the base null for the manager and module.
        /// </summary>
        public IRT4PageMgr() : base(null, null, string.Empty)
        {
            this.moduleInstance = new Guid("a7632af8-d0a1-11e1-ba66-782bcbaafa49");
        }

        public IRT4PageMgr(IIOModuleManager moduleMgr, IIOModule module) : base(moduleMgr, module, string.Empty)
        {
            this.moduleInstance = new Guid("a7632af8-d0a1-11e1-ba66-782bcbaafa49");
        }

        protected override IModuleResourceMgr InitializeResourceManager()
        {
            return new IRT4ResManager();
        }

        /// <summary>
        /// The four GUIDs here must match those in GetConfigPageList, so that a listed page maps to
        /// an IRT4CH with the right channel; for example 275049C9-... yields channel index 2.
        /// </summary>
        protected override IConfigPage CreateConfigPageInstance(Guid pageID, string catalogName, Version fwOSVersion)
        {
            if (pageID == new Guid("B7383479-D099-4451-8E17-062D64936119"))
            {
                return new IRT4CH(this, 0);
            }

            if (pageID == new Guid("89D647E4-D8FC-40E8-8DFB-A70D9A3A946E"))
            {
                return new IRT4CH(this, 1);
            }

            if (pageID == new Guid("275049C9-7A0C-4A6D-BBDC-633CBCEFB9F2"))
            {
                return new IRT4CH(this, 2);
            }

            if (pageID == new Guid("75FDA9F5-0B19-42E1-942B-EF2EEF464BC9"))
            {
                return new IRT4CH(this, 3);
            }

            // The general page and any unmatched ID reach the base implementation.
            return base.CreateConfigPageInstance(pageID, catalogName, fwOSVersion);
        }

        protected override void InitializeModuleProfileMgr()
        {
            try
            {
                // A malformed XML resource throws here, before the provider or the profile manager
                // is created.
                XElement element = XElement.Parse(IRT4Resources.IRT4);
                IDllModuleProfileProvider profileProvider = this.GetProfileProvider();
                this.moduleProfileMgr = new ModuleProfileManager(element, null, 213, 10, 1, this, profileProvider);
            }
            catch (Exception ex)
            {
                IRT4PageMgr.logger_.ErrorFormat(ex.Message);
                // The original exception is kept as the inner exception, so callers see one
                // exception type while the cause stays available.
                throw new CCWException(IRT4Resources.InitIRT4MgrFailedMessage, ex);
            }
        }

        private IDllModuleProfileProvider GetProfileProvider()
        {
            string location = Assembly.GetExecutingAssembly().Location;
            string directoryName = Path.GetDirectoryName(location);
            // DeclaringType is IRT4PageMgr, so the provider receives this class's
            // namespace-qualified name alongside the assembly path and its directory.
            string fullName = MethodInfo.GetCurrentMethod().DeclaringType.ToString();
            return new DllModuleProfileProvider(directoryName, location, fullName);
        }

        protected override SortedList<int, ModulePageInfo> GetConfigPageList()
        {
            // Keys fix the display order: general page at 0, then channels 0 to 3 at keys 1 to 4.
            // Only the first channel page gets true as its fourth argument.
            return new SortedList<int, ModulePageInfo>() { 
        {
          0,
          new ModulePageInfo(CommDefs.GeneralPageID, IRT4Resources.GeneralCaption, this.helpFileName, false)
        },
        {
          1,
          new ModulePageInfo(new Guid("B7383479-D099-4451-8E17-062D64936119"), this.GetPageName(0), this.helpFileName, true)
        },
        {
          2,
          new ModulePageInfo(new Guid("89D647E4-D8FC-40E8-8DFB-A70D9A3A946E"), this.GetPageName(1), this.helpFileName, false)
        },
        {
          3,
          new ModulePageInfo(new Guid("275049C9-7A0C-4A6D-BBDC-633CBCEFB9F2"), this.GetPageName(2), this.helpFileName, false)
        },
        {
          4,
          new ModulePageInfo(new Guid("75FDA9F5-0B19-42E1-942B-EF2EEF464BC9"), this.GetPageName(3), this.helpFileName, false)
        }
      };
        }

        protected override void SetDefaultPage()
        {
            // Channel 0's page GUID, the same one listed at key 1.
            this.defaultPageID = new Guid("B7383479-D099-4451-8E17-062D64936119");
        }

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
        /// Maps channel indexes 0 to 3 to their resource captions; any other index yields an empty
        /// string.
        /// </summary>
        private string GetPageName(int channelID)
        {
            string str = string.Empty;
            if (channelID == 0)
            {
                str = IRT4Resources.CH0PageName;
            }
            else if (channelID == 1)
            {
                str = IRT4Resources.CH1PageName;
            }
            else if (channelID == 2)
            {
                str = IRT4Resources.CH2PageName;
            }
            else if (channelID == 3)
            {
                str = IRT4Resources.CH3PageName;
            }
            return str;
        }
    }
}
