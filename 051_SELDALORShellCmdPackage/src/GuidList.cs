/*
 * Holds the Guid identities of the package, its command sets and several tool windows. Each
 * identity is kept as a string constant, because a const string can appear in attribute arguments
 * and a Guid cannot. All fourteen command sets also have a static readonly Guid field, parsed from
 * the matching string when the class is first used, so the two forms always agree. The package
 * string and the four tool-window strings have no Guid field here.
 */
using System;

namespace SELDALOR.Shell.CmdPackage
{
    public static class GuidList
    {
        /// <summary>
        /// Package identity; only the string form is defined in this class.
        /// </summary>
        public const string guidCCW_Shell_CmdPackagePkgString = "86626be4-666a-4d75-9aef-ca04d82b3c61";
        public const string guidCCW_Shell_FileMenuCmdSetString = "a77689f4-8948-4aee-bda7-8ed6ec625fac";
        /// <summary>
        /// Guid parsing ignores letter case, so the mixed-case hex here parses like any other.
        /// </summary>
        public const string guidCCW_Shell_FileRecentProjectsCmdSetString = "218210f7-9410-4770-a3c4-16a49C525ad0";
        public const string guidCCW_Shell_FileSaveCmdSetString = "cece3a33-3e73-4318-91b2-9460db172291";
        public const string guidCCW_Shell_FileImportExportCmdSetString = "ABDD2A2C-494E-4535-BAD8-A2513688545B";
        public const string guidCCW_Shell_StandardToolbarCmdSetString = "5207eb40-35b7-4b4b-be26-809eafe9522d";
        public const string guidCCW_Shell_ReleaseNotesCmdSetString = "1c76478e-8c50-4548-b922-4a2466e34de3";
   
        public const string guidCCW_Shell_ToolkitSampleCmdSetString = "FB4AEED2-4501-4e9f-83F3-F53D64A5C858";
        public const string guidCCW_Shell_SampleCodeCMDSetString =  "08BBB1FA-7C91-486B-A6E2-9BF95B6BFAEA";
        public const string guidCCW_Shell_HelpSupportCmdSetString = "E6F1933B-88F1-4da4-AB0A-99565F1B0631";
        public const string guidCCW_Shell_SubmitQuestionCmdSetString = "D032B4C1-06BF-4bfe-AE00-BE77B700170A";
        public const string guidCCW_Shell_CommunicationsCmdSetString = "0DAC6869-A5E1-4D73-B214-CF220A01F666";
        /// <summary>
        /// A single constant split over two lines; its Guid field is named with CmdSet although
        /// this string ends in CmdString.
        /// </summary>
        public const string guidCCW_Shell_DeviceNetNodeCommissioningCmdString =
            "82d3a326-43aa-4cf3-ab94-2da55b94d35e";
        
        public const string guidCCW_Shell_SdCardUtilityCmdSetString = "7fce8ce2-f449-4797-aa51-1b5468d9ca05";


        /// <summary>
        /// Starts with an upper-case G, unlike the others; the Guid field for ViewGlobalPanes reads
        /// it by this exact name.
        /// </summary>
        public const string GuidCCW_Shell_ViewGlobalPanesCmdSetString = "690D92F2-F48A-4BA7-9FA6-4A5D9A670914";


        /// <summary>
        /// Window identities are written with braces; the Guid constructor accepts that form as
        /// well.
        /// </summary>
        public const string guidMicro800WindowString = "{78188AE3-316D-4A6B-8AD1-D985B7B8D0ED}";
        public const string guidZalveLiaPouWindowString = "{6B932C85-608F-452E-A7AB-3ABF6FA93225}";
        public const string guidPVCScreenWindowString = "{3A1CA32A-9CF9-4054-AACC-9D4D6CE28112}";

        //Solution Explorer GUIDs for each extension tool window
        public const string guidProjectOrganizerWindowString = "{e8c766a4-a108-45ba-9eef-d893af7d438f}"; 
        /// <summary>
        /// Like the other window strings, it has no parsed Guid counterpart.
        /// </summary>
        public const string guidDeviceToolboxWindowString = "{FAB60FFE-85D2-458A-A6F1-4AE737557552}";
        public const string guidDriverWindowString = "{66780A77-D546-4D49-A28C-7BDEE75C0FD4}";
        public const string guidDiagnsticsToolWindowString = "{7B6A0CAF-5DD6-4449-AE6D-254F60964770}";


        /// <summary>
        /// These run in declaration order at type initialization; a malformed string would throw
        /// there, and the error would surface as TypeInitializationException on any use of
        /// GuidList.
        /// </summary>
        public static readonly Guid guidCCW_Shell_FileMenuCmdSet = new Guid(guidCCW_Shell_FileMenuCmdSetString);
        public static readonly Guid guidCCW_Shell_FileRecentProjectsCmdSet = new Guid(guidCCW_Shell_FileRecentProjectsCmdSetString);
        public static readonly Guid guidCCW_Shell_FileSaveCmdSet = new Guid(guidCCW_Shell_FileSaveCmdSetString);
        public static readonly Guid guidCCW_Shell_FileImportExportCmdSet = new Guid(guidCCW_Shell_FileImportExportCmdSetString);
        public static readonly Guid guidCCW_Shell_StandardToolbarCmdSet = new Guid(guidCCW_Shell_StandardToolbarCmdSetString);
        public static readonly Guid guidCCW_Shell_ReleaseNotesCmdSet = new Guid(guidCCW_Shell_ReleaseNotesCmdSetString);
        public static readonly Guid guidCCW_Shell_ToolkitSampleCmdSet = new Guid(guidCCW_Shell_ToolkitSampleCmdSetString);
        public static readonly Guid guidCCW_Shell_SampleCodeCMDSet = new Guid(guidCCW_Shell_SampleCodeCMDSetString);
        public static readonly Guid guidCCW_Shell_HelpSupportCmdSet = new Guid(guidCCW_Shell_HelpSupportCmdSetString);
        public static readonly Guid guidCCW_Shell_SubmitQuestionCmdSet = new Guid(guidCCW_Shell_SubmitQuestionCmdSetString);
        public static readonly Guid guidCCW_Shell_CommunicationsCmdSet = new Guid(guidCCW_Shell_CommunicationsCmdSetString);
        /// <summary>
        /// Pairs with the DeviceNetNodeCommissioning string constant.
        /// </summary>
        public static readonly Guid guidCCW_Shell_DeviceNetNodeCommissioningCmdSet = new Guid(guidCCW_Shell_DeviceNetNodeCommissioningCmdString);

        public static readonly Guid guidCCW_Shell_SdCardUtilityCmdSet = new Guid(guidCCW_Shell_SdCardUtilityCmdSetString);
        public static readonly Guid guidCCW_Shell_ViewGlobalPanesCmdSet = new Guid(GuidCCW_Shell_ViewGlobalPanesCmdSetString);
        
    };
}
