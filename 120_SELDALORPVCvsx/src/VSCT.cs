/*
 * Central table of identifiers for the package: GUID strings as compile-time constants, the same
 * GUIDs parsed into static readonly Guid fields, and integer IDs for context menus and commands.
 * String constants can be used in attribute arguments, while Guid values cannot and must be built
 * at run time. PvcAlarmNodeType reads the Guid fields for its context menu, factory lookup, parent
 * list and style. Every Guid field is parsed once during type initialization, so a malformed
 * string would make the first use of the class throw TypeInitializationException.
 */
using System;

namespace SELDALOR.PVC.vsx
{
    public class VSCT
    {
        public const string GuidPvcVsxPkgString = "13739A08-C840-4870-9012-8EE697C5F0E3";
        public const string GuidPvcVsxCmdSetString = "D9EC9E4D-9131-474e-BFFE-26F603655FC5";
        public const string GuidPvcProjectStyleString = "5A6A272C-22F1-46f8-B6D1-8D755A855F1C";
        public const string GuidPvcNodeString = "F541B815-6384-4706-9EF0-9FF1E73DE2B4";
        public const string GuidPvcTagNodeString = "1490EE48-ABA8-451a-85B6-DDB56F411662";
        public const string GuidPvcRecipeNodeString = "FA999F23-5DB7-43e0-94A9-67E07617BA3A";
        public const string GuidPvcScreensNodeString = "F4C33948-1DA1-421e-B378-15941D6242BB";
        public const string GuidPvcScreenNodeString = "AEDDFB2C-1340-4045-8D31-DF0AD9889595";
        /// <summary>
        /// Same value as the Guid attribute on PvcAlarmNodeType; changing one without the other
        /// gives that type a COM GUID that differs from the one it passes to GetFactory.
        /// </summary>
        public const string GuidPvcAlarmNodeString = "06ECCDE1-A15E-4664-AD4B-02DBDB0E8399";
        public const string GuidPvcProjectMenuCmdSetString = "75ADE5DC-A27C-4d5b-829A-AEDF7E6E3EAF";
    
        public const string GuidPvcScreensVsxCmdSetString = "460903CB-B9CE-4c41-B0D4-3C346F8D7BB3";
        public const string GuidPvcScreenVsxCmdSetString = "DDC181A1-FF62-4381-BEDE-67B75D9D10AA";
    
        /// <summary>
        /// Each suffixed string from here to the startup-screen entry has a Guid field further down
        /// with the same suffix; the suffixes are used as they stand.
        /// </summary>
        public const string GuidPvcNodeString_T6 = "EDB5F32E-02FB-43C2-AA94-033224E260EE";
        public const string GuidPvcNodeString_T4T = "9D2C6043-BA29-495D-B0B5-095CB1835E33";
        public const string GuidPvcNodeString_T3M = "BC4D96E6-50FC-4079-B5BD-F185EC3E26BB";
        public const string GuidPvcNodeString_K3M = "48B49F93-3D78-4EE5-966A-81A7C4243BBB";
        public const string GuidPvcNodeString_K2M = "4773A564-1963-4067-B4D6-2075DCF5A800";
        public const string GuidPvcNodeString_F2M = "79374495-0E2A-4472-84F6-119E101BE811";
    
        public const string GuidPvcRNodeString_T10T = "C6B6B94B-80CE-4C99-B49B-8B8F986C5011";
        public const string GuidPvcRNodeString_T7T = "CDBE6E5A-AE45-4F4C-B509-77F8302C73BB";
        public const string GuidPvcRNodeString_T4T = "A3BAEDCC-7B20-48A3-AF93-B49A61DB2622";
        public const string GuidPvcStartupScreenNodeString = "C400856A-A36B-4A22-9B2D-5292876DFAFA"; 
        /// <summary>
        /// Unlike the others, this string constant has no "String" suffix, and its Guid field drops
        /// the underscores, so the two names differ more than the other pairs do.
        /// </summary>
        public const string GuidCCW_Shell_FileImportExportCmdSet = "ABDD2A2C-494E-4535-BAD8-A2513688545B";

        /// <summary>
        /// Declared static readonly rather than const because C# does not allow Guid constants;
        /// each field is built from its string above.
        /// </summary>
        public static readonly Guid GuidPvcVsxPkg = new Guid(GuidPvcVsxPkgString);
        public static readonly Guid GuidPvcVsxCmdSet = new Guid(GuidPvcVsxCmdSetString);
        public static readonly Guid GuidPvcProjectStyle = new Guid(GuidPvcProjectStyleString);
        public static readonly Guid GuidPvcNode = new Guid(GuidPvcNodeString);
        public static readonly Guid GuidPvcNode_T6 = new Guid(GuidPvcNodeString_T6);
        public static readonly Guid GuidPvcNode_T4T = new Guid(GuidPvcNodeString_T4T);
        public static readonly Guid GuidPvcNode_T3M = new Guid(GuidPvcNodeString_T3M);
        public static readonly Guid GuidPvcNode_K3M = new Guid(GuidPvcNodeString_K3M);
        public static readonly Guid GuidPvcNode_K2M = new Guid(GuidPvcNodeString_K2M);
        public static readonly Guid GuidPvcNode_F2M = new Guid(GuidPvcNodeString_F2M);
    
        public static readonly Guid GuidPvcRNode_T10T = new Guid(GuidPvcRNodeString_T10T);
        public static readonly Guid GuidPvcRNode_T7T = new Guid(GuidPvcRNodeString_T7T);
        public static readonly Guid GuidPvcRNode_T4T = new Guid(GuidPvcRNodeString_T4T);
        public static readonly Guid GuidPvcStartupScreenNode = new Guid(GuidPvcStartupScreenNodeString);
    
        public static readonly Guid GuidPvcTagNode = new Guid(GuidPvcTagNodeString);
        public static readonly Guid GuidPvcRecipeNode = new Guid(GuidPvcRecipeNodeString);
        public static readonly Guid GuidPvcScreensNode = new Guid(GuidPvcScreensNodeString);
        public static readonly Guid GuidPvcScreenNode = new Guid(GuidPvcScreenNodeString);
        public static readonly Guid GuidPvcAlarmNode = new Guid(GuidPvcAlarmNodeString);
        public static readonly Guid GuidPvcProjectMenuCmdSet = new Guid(GuidPvcProjectMenuCmdSetString);
    
        public static readonly Guid GuidPvcScreensVsxCmdSet = new Guid(GuidPvcScreensVsxCmdSetString);
        public static readonly Guid GuidPvcScreenVsxCmdSet = new Guid(GuidPvcScreenVsxCmdSetString);
    
        public static readonly Guid GuidCCWShellFileImportExportCmdSet = new Guid(SELDALOR.PVC.vsx.VSCT.GuidCCW_Shell_FileImportExportCmdSet);

        // Commands that target the Project Manager Hierarchy
        public static readonly int IDMX_PanelViewComponent_Node             = 0x1068;
        /// <summary>
        /// These menu IDs pair with GuidPvcVsxCmdSet; PvcAlarmNodeType returns 0x106e (4206) with
        /// it. 0x1069 is used by IdmxPvcProjectNode below, so 0x1068 through 0x106e are all
        /// distinct.
        /// </summary>
        public static readonly int IDMX_PanelViewComponent_TagNode          = 0x106a;
        public static readonly int IDMX_PanelViewComponent_RecipeNode       = 0x106b;
        public static readonly int IDMX_PanelViewComponent_ScreensNode      = 0x106c;
        public static readonly int IDMX_PanelViewComponent_ScreenNode       = 0x106d;
        public static readonly int IDMX_PanelViewComponent_AlarmNode        = 0x106e;
    
        // Commands that target the Project IPVcProjectService->Selection
        public static readonly int IdmxPvcProjectNode                       = 0x1069;
    
        /// <summary>
        /// Command IDs run from 0x400C (16396) to 0x4015 (16405), are listed out of numeric order,
        /// and no two are equal; 0x4014 is not used here. Because they are static readonly rather
        /// than const, they cannot appear in switch case labels or attribute arguments.
        /// </summary>
        public static readonly int CMD_ValidateApplicationCommand           = 0x4010;
        public static readonly int CMD_ExportApplicationCommand             = 0x400F;
        public static readonly int CMD_GenerateReportCommand                = 0x4012;
        public static readonly int CMD_DownloadApplicationCommand           = 0x4013;
        public static readonly int CMD_ChangeCatalogCommand                 = 0x4015;
        public static readonly int CMD_AddScreenCommand                     = 0x400c;
        public static readonly int CMD_DeleteScreenCommand                  = 0x400D;
        public static readonly int CMD_SetStartupScreenCommand              = 0x400E;
        public static readonly int CMD_ImportApplicationCommand             = 0x4011;
    }
}
