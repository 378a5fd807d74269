/*
 * Eight-channel page manager built the same way as the four-channel one. The profile comes from
 * the embedded IF8 XML, the page list holds a general page and eight channel pages, and each
 * channel page is an IFxCHx built with alarm offset 18. The eight channel GUIDs are repeated in
 * CreateConfigPageInstance, GetConfigPageList and GetChannelID, and the channel 0 GUID also
 * appears in SetDefaultPage; every copy must map to the same index 0 to 7. ValidateConfigData
 * feeds one byte array to a separate IFxValidator per channel page and gathers channel-prefixed
 * messages.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SELDALOR.IOFramework;
using TorvaZa.ConnectedComponentsWorkbench.CCWUtilities;

namespace SELDALOR.Expansion.IFx
{
    public class IF8PageMgr : ConfigPageMgrBase, IPageMgrValidation
    {
        /// <summary>
        /// Differs from the four-channel instance GUID. Both constructors copy it into
        /// moduleInstance.
        /// </summary>
        private const string moduleInstanceGuidStr = "a7632af4-d0a1-11e1-ba66-782bcbaafa49";
        /// <summary>
        /// Passed by name, together with the type and vendor constants below, to
        /// ModuleProfileManager.
        /// </summary>
        private const ushort moduleProductCode = 206;
        private const ushort moduleProductType = 10;
        private const ushort moduleVendorID = 1;
        /// <summary>
        /// Channel 0's HH alarm starts at byte 18. The eight channel words take bytes 0 to 15
        /// (ChannelID * 2 in IFxValidator), so the alarm block comes after them.
        /// </summary>
        private const byte offsetOfAlarm = 18;
        /// <summary>
        /// The literal 8 given to IFxValidator equals this value and sets the 16-byte stride
        /// between the HH, H, LL and L blocks.
        /// </summary>
        private const int channelCount = 8;
        private static readonly log4net.ILog logger_ = log4net.LogManager.GetLogger(typeof(IF8PageMgr));

        /// <summary>
        /// Both constructors differ only in what they hand the base; neither does more than set the
        /// instance GUID.
        /// </summary>
        public IF8PageMgr()
            : base(null, null, string.Empty)
        {
            this.moduleInstance = new Guid(IF8PageMgr.moduleInstanceGuidStr);
        }

        public IF8PageMgr(IIOModuleManager moduleMgr, IIOModule module)
            : base(moduleMgr, module, string.Empty)
        {
            this.moduleInstance = new Guid(IF8PageMgr.moduleInstanceGuidStr);
        }

        /// <summary>
        /// Supplies the eight-channel resource manager that the base class asks for.
        /// </summary>
        protected override IModuleResourceMgr InitializeResourceManager()
        {
            return new IF8ResManager();
        }

        protected override IConfigPage CreateConfigPageInstance(Guid pageID, string catalogName, Version fwOSVersion)
        {
            // The channel index comes from whichever of the eight GUIDs matches, and all eight
            // pages share alarm offset 18. Unmatched IDs go to the base class.
            if (pageID == new Guid("A72FCD83-1A82-465c-97C2-2B41DFDE993A"))
            {
                return new IFxCHx(this, 0, 18);
            }
            if (pageID == new Guid("F6EDE4BE-6AA5-4fa2-9F69-184301C0608E"))
            {
                return new IFxCHx(this, 1, 18);
            }
            if (pageID == new Guid("D72F3268-BEDB-4c38-9172-F4F4FEB3BDDA"))
            {
                return new IFxCHx(this, 2, 18);
            }
            if (pageID == new Guid("F2F0556E-27F2-4e83-9F65-E27A172EB78D"))
            {
                return new IFxCHx(this, 3, 18);
            }
            if (pageID == new Guid("A8489465-7CB9-4b69-94FD-4E349453D1B7"))
            {
                return new IFxCHx(this, 4, 18);
            }
            if (pageID == new Guid("DFCE3B6E-3FEA-4874-AA21-FD7E64AC472F"))
            {
                return new IFxCHx(this, 5, 18);
            }
            if (pageID == new Guid("A6502B1B-368A-437f-9324-55547F9CFE40"))
            {
                return new IFxCHx(this, 6, 18);
            }
            if (pageID == new Guid("39F3DC26-EA87-4c09-97B5-79FF47607FC2"))
            {
                return new IFxCHx(this, 7, 18);
            }
            return base.CreateConfigPageInstance(pageID, catalogName, fwOSVersion);
        }

        protected override void InitializeModuleProfileMgr()
        {
            try
            {
                // Parsing the IF8 resource and building the manager share one try block. Errors
                // are logged by message and rethrown as a CCWException with the IF8 failure text
                // and the original exception.
                var xe = System.Xml.Linq.XElement.Parse(IFxResources.IF8);
                IDllModuleProfileProvider profileProvider = this.GetProfileProvider();
                // The null fills the nullable ushort argument that comes before the product code.
                this.moduleProfileMgr = new ModuleProfileManager(xe, null, IF8PageMgr.moduleProductCode, IF8PageMgr.moduleProductType, IF8PageMgr.moduleVendorID, this, profileProvider);
            }
            catch (Exception ex)
            {
                IF8PageMgr.logger_.ErrorFormat(ex.Message);
                throw new CCWException(IFxResources.InitIF8MgrFailedMessage, ex);
            }
        }

        private IDllModuleProfileProvider GetProfileProvider()
        {
            // Resolves the folder and full path of the assembly that holds this class. The
            // forwarder name is IF8PageMgr's full type name.
            string location = System.Reflection.Assembly.GetExecutingAssembly().Location;
            string dllPath = System.IO.Path.GetDirectoryName(location);
            string getResourceStreamForwarderTypeName = System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.ToString();
            return new DllModuleProfileProvider(dllPath, location, getResourceStreamForwarderTypeName);
        }

        protected override SortedList<int, ModulePageInfo> GetConfigPageList()
        {
            SortedList<int, ModulePageInfo> list = new SortedList<int, ModulePageInfo>();
            // Keys 0 to 8 hold the general page and then channels 0 to 7 in order. Only channel 0
            // gets the true flag, matching defaultPageID.
            list.Add(0, new ModulePageInfo(CommDefs.GeneralPageID, IFxResources.GeneralCaption, this.helpFileName, false));
            list.Add(1, new ModulePageInfo(new Guid("A72FCD83-1A82-465c-97C2-2B41DFDE993A"), this.GetPageName(0), this.helpFileName, true));
            list.Add(2, new ModulePageInfo(new Guid("F6EDE4BE-6AA5-4fa2-9F69-184301C0608E"), this.GetPageName(1), this.helpFileName, false));
            list.Add(3, new ModulePageInfo(new Guid("D72F3268-BEDB-4c38-9172-F4F4FEB3BDDA"), this.GetPageName(2), this.helpFileName, false));
            list.Add(4, new ModulePageInfo(new Guid("F2F0556E-27F2-4e83-9F65-E27A172EB78D"), this.GetPageName(3), this.helpFileName, false));
            list.Add(5, new ModulePageInfo(new Guid("A8489465-7CB9-4b69-94FD-4E349453D1B7"), this.GetPageName(4), this.helpFileName, false));
            list.Add(6, new ModulePageInfo(new Guid("DFCE3B6E-3FEA-4874-AA21-FD7E64AC472F"), this.GetPageName(5), this.helpFileName, false));
            list.Add(7, new ModulePageInfo(new Guid("A6502B1B-368A-437f-9324-55547F9CFE40"), this.GetPageName(6), this.helpFileName, false));
            list.Add(8, new ModulePageInfo(new Guid("39F3DC26-EA87-4c09-97B5-79FF47607FC2"), this.GetPageName(7), this.helpFileName, false));
            return list;
        }

        protected override void SetDefaultPage()
        {
            // Must stay equal to the channel 0 GUID used in the page list and in
            // CreateConfigPageInstance.
            this.defaultPageID = new Guid("A72FCD83-1A82-465c-97C2-2B41DFDE993A");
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
        /// Reports an expansion module; both UP checks above return false.
        /// </summary>
        public override bool IsExpansionModule()
        {
            return true;
        }

        public List<string> ValidateConfigData(byte[] configData)
        {
            List<string> result = new List<string>();
            // A missing or empty page set returns no errors without reading configData.
            if (base.PageInfoInstances == null || !base.PageInfoInstances.Any<KeyValuePair<int, ModulePageInfo>>())
            {
                return result;
            }
            foreach (KeyValuePair<int, ModulePageInfo> current in base.PageInfoInstances)
            {
                ModulePageInfo value = current.Value;
                string text = value.PageID.ToString();
                // Null for the general page or any ID outside the eight channel GUIDs, so those
                // pages are not validated.
                byte? channelID = this.GetChannelID(text);
                if (channelID.HasValue)
                {
                    // The values 8 and 18 place channel c's alarms at HH 18+2c, H 34+2c, LL 50+2c
                    // and L 66+2c. When channel 7 is enabled and its codes fall inside the tables,
                    // it reads L at bytes 80 and 81. A configData shorter than 82 bytes then makes
                    // BitConverter throw.
                    IFxValidator iFxValidator = new IFxValidator(configData, channelID.Value, 8, 18, text);
                    if (iFxValidator != null)
                    {
                        List<string> list;
                        // A failed validation that returns a null list adds nothing.
                        if (!iFxValidator.Validate(out list) && list != null)
                        {
                            result.AddRange(this.FormatErrorMessage(list, channelID.Value));
                        }
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// Returns an empty list when errList is null, so the caller's AddRange always gets a list.
        /// </summary>
        private List<string> FormatErrorMessage(List<string> errList, byte channelID)
        {
            List<string> list = new List<string>();
            if (errList != null)
            {
                foreach (string current in errList)
                {
                    // Argument 0 is the channel number as an int, and argument 1 is the validator
                    // text ending in |pageID.
                    list.Add(string.Format(IFxResources.IF8BuildErrorDescription, (int)channelID, current));
                }
            }
            return list;
        }

        private string GetPageName(int channelID)
        {
            string result = string.Empty;
            switch (channelID)
            {
                case 0:
                    result = IFxResources.IFxCH0PageName;
                    break;
                case 1:
                    result = IFxResources.IFxCH1PageName;
                    break;
                case 2:
                    result = IFxResources.IFxCH2PageName;
                    break;
                case 3:
                    result = IFxResources.IFxCH3PageName;
                    break;
                case 4:
                    result = IFxResources.IFxCH4PageName;
                    break;
                case 5:
                    result = IFxResources.IFxCH5PageName;
                    break;
                case 6:
                    result = IFxResources.IFxCH6PageName;
                    break;
                case 7:
                    result = IFxResources.IFxCH7PageName;
                    break;
                // Indexes outside 0 to 7 reuse the channel 0 name.
                default:
                    result = IFxResources.IFxCH0PageName;
                    break;
            }
            return result;
        }

        private byte? GetChannelID(string pageID)
        {
            // PageID.ToString() gives lowercase hex, so OrdinalIgnoreCase is what lets these
            // literals match. Any other string, such as a braced GUID, returns null.
            if (string.Equals(pageID, "A72FCD83-1A82-465c-97C2-2B41DFDE993A", StringComparison.OrdinalIgnoreCase))
            {
                return 0;
            }
            if (string.Equals(pageID, "F6EDE4BE-6AA5-4fa2-9F69-184301C0608E", StringComparison.OrdinalIgnoreCase))
            {
                return 1;
            }
            if (string.Equals(pageID, "D72F3268-BEDB-4c38-9172-F4F4FEB3BDDA", StringComparison.OrdinalIgnoreCase))
            {
                return 2;
            }
            if (string.Equals(pageID, "F2F0556E-27F2-4e83-9F65-E27A172EB78D", StringComparison.OrdinalIgnoreCase))
            {
                return 3;
            }
            if (string.Equals(pageID, "A8489465-7CB9-4b69-94FD-4E349453D1B7", StringComparison.OrdinalIgnoreCase))
            {
                return 4;
            }
            if (string.Equals(pageID, "DFCE3B6E-3FEA-4874-AA21-FD7E64AC472F", StringComparison.OrdinalIgnoreCase))
            {
                return 5;
            }
            if (string.Equals(pageID, "A6502B1B-368A-437f-9324-55547F9CFE40", StringComparison.OrdinalIgnoreCase))
            {
                return 6;
            }
            if (string.Equals(pageID, "39F3DC26-EA87-4c09-97B5-79FF47607FC2", StringComparison.OrdinalIgnoreCase))
            {
                return 7;
            }
            return null;
        }
    }
}
