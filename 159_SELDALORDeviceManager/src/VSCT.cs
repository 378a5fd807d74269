/*
 * A central table of identifiers for the Visual Studio package: GUID strings, Guid values parsed
 * from them, and numeric command, group and menu ids. Visual Studio identifies a command by its
 * command-set GUID together with its numeric id, so each id is meaningful only alongside the set
 * GUID it belongs to.
 */
using System;

namespace SELDALOR.DeviceManager
{
    #region VSCT constants

    public class VSCT
    {
        /// <summary>
        /// Attribute arguments must be compile-time constants, so each GUID is kept as a const
        /// string next to its parsed static readonly Guid.
        /// </summary>
        public const string GuidSeldaLorDeviceManagerPkgString = "CB5AECF7-BB07-4d46-8097-08A76F69CD31";
        public const string GuidImagesString = "BE92A7AB-8952-4c9c-86EC-3F7C421AEAAE";
        
        public const string GuidMelvizaProjectStyleString = "B1802F81-70C7-4c72-AF62-22748366ED9B";

        public const string GuidRADeviceMenuCmdSetString = "75D061AA-C605-428a-9FC4-8B3D29C6D9F3";
        public const string GuidRAProjectMenuCmdSetString = "F8F0C94A-F830-4988-BF86-3EF4FDD26031";

        /// <summary>
        /// This has the same value as GuidRADeviceMenuCmdSetString, so GuidRADeviceNode and
        /// GuidRADeviceMenuCmdSet compare equal.
        /// </summary>
        public const string GuidRADeviceNodeString = "75D061AA-C605-428a-9FC4-8B3D29C6D9F3";
        /// <summary>
        /// The GUIDs for the creating, online and faulted node states are each distinct from the
        /// plain node GUID.
        /// </summary>
        public const string GuidRADeviceNodeStringCreating = "26E02535-6810-4d9a-8D94-600582DF991D";
        public const string GuidRADeviceNodeStringOnline = "BFF59CA7-F170-4dd8-A048-8E5A1837778F";
        public const string GuidRADeviceNodeStringFaulted = "8146AEED-6002-4223-A9B6-2341ED385391";
        public const string GuidRAProjectNodeString = "C0DB683C-FF91-4a0d-91E3-DFA6F860E2A4";

        public const int BmpRADeviceItemImage = 1;

        /// <summary>
        /// These are parsed in the static initializer, so a malformed string would make the first
        /// use of VSCT throw TypeInitializationException.
        /// </summary>
        public static readonly Guid GuidSeldaLorDeviceManagerPkg = new Guid(GuidSeldaLorDeviceManagerPkgString);
        public static readonly Guid GuidImages = new Guid(GuidImagesString);

        public static readonly Guid GuidMelvizaProjectStyle = new Guid(GuidMelvizaProjectStyleString);

        public static readonly Guid GuidRADeviceMenuCmdSet = new Guid(GuidRADeviceMenuCmdSetString);
        public static readonly Guid GuidRAProjectMenuCmdSet = new Guid(GuidRAProjectMenuCmdSetString);

        public static readonly Guid GuidRADeviceNode = new Guid(GuidRADeviceNodeString);
        public static readonly Guid GuidRADeviceNodeCreating = new Guid(GuidRADeviceNodeStringCreating);
        public static readonly Guid GuidRADeviceNodeOnline = new Guid(GuidRADeviceNodeStringOnline);
        public static readonly Guid GuidRADeviceNodeFaulted = new Guid(GuidRADeviceNodeStringFaulted);
        public static readonly Guid GuidRAProjectNode = new Guid(GuidRAProjectNodeString);

        #region Command Zone
        /// <summary>
        /// Command and group ids inside the TELVEVIO device command sets.
        /// </summary>
        public static readonly int CmdCatalog = 0x4006;
        public static readonly int CmdImport = 0x4007;

        /// <summary>
        /// These four ids are consecutive, from 0x206C to 0x206F, and differ from the command ids
        /// 0x4006, 0x4007 and 0x400B.
        /// </summary>
        public static readonly int IdgRaDeviceNodeProperties = 0x206C;
        public static readonly int IdgRaDeviceNodeEdit = 0x206D;
        public static readonly int IdgRaDeviceNoceAdd = 0x206E;
        public static readonly int IdgRaDeviceNodeOpen = 0x206F;
        public static readonly int CmdOpenDeviceWindow = 0x400B;


        /// <summary>
        /// Like the other ids in this zone, these are static readonly rather than const, so they
        /// cannot serve where a constant is required, such as switch case labels or attribute
        /// arguments.
        /// </summary>
        public static readonly int IdmxRaDeviceNode = 0x1068;
        public static readonly int IdmxRaProjectNode = 0x1069;

        #region UDC Device tool bar Commands
        /// <summary>
        /// The string repeats the literal passed to the Guid constructor on the next line, so both
        /// must be changed together.
        /// </summary>
        public const string GuidUDCDeviceMenuCmdSetString = "BB08DCD8-3CC5-4D7F-858B-4DAA12B5DF61";
        public static readonly Guid GuidUDCDeviceMenuCmdSet = new Guid("BB08DCD8-3CC5-4D7F-858B-4DAA12B5DF61");
        /// <summary>
        /// Toolbar command ids run consecutively from 0x1200 to 0x1206. The top-level menu (0x1000)
        /// and the groups (0x1100 to 0x1102) sit in separate ranges, so no two ids in this set
        /// share a value.
        /// </summary>
        public const uint CmdidConnect = 0x1200;
        public const uint CmdidDisconnect = 0x1201;
        public const uint CmdidDownload = 0x1202;
        public const uint CmdidUpload = 0x1203;
        public const uint CmdidImportConfig = 0x1204;
        public const uint CmdidExportConfig = 0x1205;
        public const uint CmdidPrint = 0x1206;
        public const uint UDCDeviceTopLevelMenu = 0x1000;
        public const uint UDCDeviceOnlineOperationsGroup = 0x1100;
        public const uint UDCDeviceImportExportGroup = 0x1101;
        public const uint UDCDevicePrintGroup = 0x1102;
        #endregion //UDC Device tool bar Commands

        #endregion //Command Zone
    }
    #endregion // VSCT constants
}
