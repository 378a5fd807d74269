/*
 * Holds fixed identifiers for the controller configuration model: name strings, object Guids,
 * category page Guids, method Guids, a ushort tag-ID enum, and a mask for the remote LCD backlight
 * mode. As an example of the mask, a control word of 0x001D ANDed with 0x0007 gives mode 5.
 * Nothing here holds state or runs logic. Each Guid is parsed from its string once, during type
 * initialization.
 */
using System;

namespace TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata
{
    /// <summary>
    /// A static class, so it is never instantiated. const members are copied into calling
    /// assemblies at compile time, while static readonly ones are read at run time, so changing a
    /// const string requires dependents to be rebuilt. Guid cannot be const, so none of these Guids
    /// can serve as a switch case label or an attribute argument.
    /// </summary>
    public static class SuperTDBConstants
    {
        /// <summary>File instances of configuration files: the expansion I/O configuration comes after the embedded I/O one (322).</summary>
        public enum TagIDs : ushort
        {
            /// <summary>
            /// The enum is backed by ushort, so any member added here must stay within 0 to 65535;
            /// casting this member gives 323.
            /// </summary>
            ExpansionIOConfig = 323
        }

        //
        // CIP Network Name
        //
        public static readonly string CIPNetworkName = "CIPNetwork";

        //
        //  XML Element Name
        //  Corresponding MAT AOI guid
        //  Guid value will be used for transfer between a Plugin and STOI
        //

        #region STOI Interface

        public const string String_SerialPort = "Serial Port";

        /// <summary>
        /// The strings are compared exactly as written. String == in .NET is ordinal, so "I/O
        /// Config" and "I/O config" would not match.
        /// </summary>
        public const string String_DF1 = "DF1";

        public const string String_Modbus = "Modbud";

        public const string String_IOConfig = "I/O Config";

        public const string String_IOAutoConfig = "I/O Auto Config";

        public const string String_StatusFile = "Status File";

        /// <summary>
        /// "File" is also contained in "Status File" and "RTC File", so only an exact comparison
        /// tells these three apart.
        /// </summary>
        public const string String_File = "File";

        public const string String_TrimPot = "TrimPot";

        public const string String_CIPObject = "CIP Object";

        public const string String_ASCII = "ASCII";

        public const string String_USB = "USB";

        public const string String_Composite = "Composite Serial";

        public const string String_RTCFile = "RTC File";

        public const string String_MemoryModule = "Memory Module";

        public const string String_UPConfig = "UP Config";

        /// <summary>
        /// This value has no space between Auto and Config, unlike String_IOAutoConfig's "I/O Auto
        /// Config"; each must be matched as spelled.
        /// </summary>
        public const string String_UPAutoConfig = "UP AutoConfig";

        public const string String_TechSupportFaultLog = "Technical Support Fault Log";

        public const string String_PHI = "PHI";

        public const string String_Port = "Port";

        public const string String_DeviceInfo = "Device Info";

        public const string String_EDS = "EDS";

        public const string String_WCT = "WCT";

        /// <summary>
        /// The text is just "Empty", without any UP wording.
        /// </summary>
        public const string String_EMPTY_UP = "Empty";

        public const string String_ExpasnionIOAutoConfig = "Expansion I/O Auto Config";

        public const string String_IXLConfig = "IXL Configuration";

        public const string String_IXLConfigClass = "IXL Configuration Class";

        public const string String_RemoteLCD = "Remote LCD";

        /// <summary>
        /// String_First and String_Last hold the text names "FirstGUID" and "LastGUID".
        /// </summary>
        public const string String_First = "FirstGUID";

        public const string String_Last = "LastGUID";

        /// <summary>
        /// Same value as GUID_SerialPort, so Guid equality cannot tell the two apart, and a
        /// dictionary keyed by Guid can hold only one of them.
        /// </summary>
        public static readonly Guid GUID_First = new Guid("b1b85c5a-370d-11df-bda3-005056c00008");

        /// <summary>
        /// Guid.CompareTo orders by the leading 32-bit group first, unsigned. Under that ordering,
        /// every b1b85c value in this class, including three CAT_ fields, falls between GUID_First
        /// and this value.
        /// </summary>
        public static readonly Guid GUID_Last = new Guid("b1b86041-370d-11df-bda3-005056c00008");

        /// <summary>
        /// From here the object Guids share every group but the first. That first group rises by
        /// one per field, from 5a at this field to 7e at GUID_IXLConfigClass.
        /// </summary>
        public static readonly Guid GUID_SerialPort = new Guid("b1b85c5a-370d-11df-bda3-005056c00008");

        public static readonly Guid GUID_DF1 = new Guid("b1b85c5b-370d-11df-bda3-005056c00008");

        public static readonly Guid GUID_Modbus = new Guid("b1b85c5c-370d-11df-bda3-005056c00008");

        public static readonly Guid GUID_IOConfig = new Guid("b1b85c5d-370d-11df-bda3-005056c00008");

        public static readonly Guid GUID_IOAutoConfig = new Guid("b1b85c5e-370d-11df-bda3-005056c00008");

        public static readonly Guid GUID_StatusFile = new Guid("b1b85c5f-370d-11df-bda3-005056c00008");

        public static readonly Guid GUID_File = new Guid("b1b85c60-370d-11df-bda3-005056c00008");

        public static readonly Guid GUID_TrimPot = new Guid("b1b85c61-370d-11df-bda3-005056c00008");

        /// <summary>
        /// GUID_CIPObject (62) and GUID_CIPClass (70) are distinct values in this sequence.
        /// </summary>
        public static readonly Guid GUID_CIPObject = new Guid("b1b85c62-370d-11df-bda3-005056c00008");

        public static readonly Guid GUID_ASCII = new Guid("b1b85c63-370d-11df-bda3-005056c00008");

        public static readonly Guid GUID_USB = new Guid("b1b85c64-370d-11df-bda3-005056c00008");

        public static readonly Guid GUID_CompositeSerial = new Guid("b1b85c65-370d-11df-bda3-005056c00008");

        public static readonly Guid GUID_Port = new Guid("b1b85c66-370d-11df-bda3-005056c00008");

        public static readonly Guid GUID_RTCFile = new Guid("b1b85c67-370d-11df-bda3-005056c00008");

        public static readonly Guid GUID_MemoryModule = new Guid("b1b85c68-370d-11df-bda3-005056c00008");

        public static readonly Guid GUID_UPConfig = new Guid("b1b85c69-370d-11df-bda3-005056c00008");

        public static readonly Guid GUID_UPAutoConfig = new Guid("b1b85c6a-370d-11df-bda3-005056c00008");

        public static readonly Guid GUID_TechSupportFaultLog = new Guid("b1b85c6b-370d-11df-bda3-005056c00008");

        public static readonly Guid GUID_PHI = new Guid("b1b85c6c-370d-11df-bda3-005056c00008");

        public static readonly Guid GUID_DeviceInfo = new Guid("b1b85c6d-370d-11df-bda3-005056c00008");

        public static readonly Guid GUID_EDS = new Guid("b1b85c6e-370d-11df-bda3-005056c00008");

        /// <summary>
        /// Takes 6f in the sequence; the matching string constant above is named String_WCT.
        /// </summary>
        public static readonly Guid GUID_WallClockTime = new Guid("b1b85c6f-370d-11df-bda3-005056c00008");

        public static readonly Guid GUID_CIPClass = new Guid("b1b85c70-370d-11df-bda3-005056c00008");

        public static readonly Guid GUID_EmptyUP = new Guid("b1b85c71-370d-11df-bda3-005056c00008");

        public static readonly Guid GUID_MODBUSMAP = new Guid("b1b85c72-370d-11df-bda3-005056c00008");

        public static readonly Guid GUID_Identify = new Guid("b1b85c73-370d-11df-bda3-005056c00008");

        public static readonly Guid GUID_LCDOBJ = new Guid("b1b85c74-370d-11df-bda3-005056c00008");

        public static readonly Guid GUID_TCPIP = new Guid("b1b85c75-370d-11df-bda3-005056c00008");

        public static readonly Guid GUID_EthernetLink = new Guid("b1b85c76-370d-11df-bda3-005056c00008");

        public static readonly Guid GUID_CIPMotionStatus = new Guid("b1b85c77-370d-11df-bda3-005056c00008");

        public static readonly Guid GUID_CIPMotionEngineDiag = new Guid("b1b85c78-370d-11df-bda3-005056c00008");

        public static readonly Guid GUID_CIPMotion = new Guid("b1b85c79-370d-11df-bda3-005056c00008");

        /// <summary>
        /// The expansion I/O Guids take 7a, 7b and 7c in that order: auto config, config, input
        /// data.
        /// </summary>
        public static readonly Guid GUID_ExpansionIOAutoConfig = new Guid("b1b85c7a-370d-11df-bda3-005056c00008");

        public static readonly Guid GUID_ExpansionIOConfig = new Guid("b1b85c7b-370d-11df-bda3-005056c00008");

        public static readonly Guid GUID_ExpansionIOInputData = new Guid("b1b85c7c-370d-11df-bda3-005056c00008");

        public static readonly Guid GUID_IXLConfig = new Guid("b1b85c7d-370d-11df-bda3-005056c00008");

        public static readonly Guid GUID_IXLConfigClass = new Guid("b1b85c7e-370d-11df-bda3-005056c00008");

        /// <summary>
        /// The remote LCD pair takes 80 and 81; 7f is not used by any field in this class.
        /// </summary>
        public static readonly Guid GUID_RemoteLCDConfig = new Guid("b1b85c80-370d-11df-bda3-005056c00008");

        public static readonly Guid GUID_RemoteLCDBootConfig = new Guid("b1b85c81-370d-11df-bda3-005056c00008");

        // Bits 0-2 of the remote LCD control word hold its backlight mode (read by the remote LCD build check, 009).
        public const ushort REMOTE_LCDCONTROLWORD_BACKLIGHTMODE_BITS = 0x0007;

        /// <summary>
        /// GUID_DatalogConfig and GUID_RecipeConfig take 82 and 83 in the same family.
        /// </summary>
        public static readonly Guid GUID_DatalogConfig = new Guid("b1b85c82-370d-11df-bda3-005056c00008");

        public static readonly Guid GUID_RecipeConfig = new Guid("b1b85c83-370d-11df-bda3-005056c00008");

        /// <summary>
        /// Resumes at 88. CAT_MajorFault, CAT_Startup and CAT_NetworkDiagnostic already use 84, 85
        /// and 87 from this family.
        /// </summary>
        public static readonly Guid GUID_DataProtectionConfig = new Guid("b1b85c88-370d-11df-bda3-005056c00008");

        public static readonly Guid GUID_CIPFBMotion = new Guid("b1b85c89-370d-11df-bda3-005056c00008");

        public static readonly Guid GUID_MotionHSCApplicationCIP = new Guid("b1b85c8a-370d-11df-bda3-005056c00008");

        public static readonly Guid GUID_CIPFBMotionStatus = new Guid("b1b85c8b-370d-11df-bda3-005056c00008");

        public static readonly Guid GUID_HSCInstructionCIP = new Guid("b1b85c8c-370d-11df-bda3-005056c00008");

        /// <summary>
        /// 8d is the highest first group in the b1b85c family declared here.
        /// </summary>
        public static readonly Guid GUID_MiscellaneousConfig2 = new Guid("b1b85c8d-370d-11df-bda3-005056c00008");
        //
        // PAGES
        //

        public static readonly Guid CAT_Controller = new Guid("c7d859ac-6e74-11df-ace8-005056c00008");

        /// <summary>
        /// Page Guids share the c7d859xx-6e74 family but are not declared in value order;
        /// CAT_Controller above is ac, and this field is a0.
        /// </summary>
        public static readonly Guid CAT_General = new Guid("c7d859a0-6e74-11df-ace8-005056c00008");

        public static readonly Guid CAT_Memory = new Guid("c7d859a1-6e74-11df-ace8-005056c00008");

        public static readonly Guid CAT_Comms = new Guid("c7d859a2-6e74-11df-ace8-005056c00008");

        public static readonly Guid CAT_Serial = new Guid("c7d859a3-6e74-11df-ace8-005056c00008");

        public static readonly Guid CAT_USB = new Guid("c7d859a4-6e74-11df-ace8-005056c00008");

        public static readonly Guid CAT_EmbeddedIO = new Guid("c7d859a5-6e74-11df-ace8-005056c00008");

        public static readonly Guid CAT_UP = new Guid("c7d859a6-6e74-11df-ace8-005056c00008");

        /// <summary>
        /// Declared among the low a-range pages, but its c7 is the highest first group in the
        /// c7d859 family here.
        /// </summary>
        public static readonly Guid CAT_HscInstructionCounters = new Guid("c7d859c7-6e74-11df-ace8-005056c00008");

        /// <summary>
        /// CAT_UPInstance takes ab, between CAT_Protections-range values, and is declared right
        /// after CAT_UP's a6.
        /// </summary>
        public static readonly Guid CAT_UPInstance = new Guid("c7d859ab-6e74-11df-ace8-005056c00008");

        public static readonly Guid CAT_DateTime = new Guid("c7d859a7-6e74-11df-ace8-005056c00008");

        public static readonly Guid CAT_Interrupts = new Guid("c7d859a8-6e74-11df-ace8-005056c00008");

        public static readonly Guid CAT_Protections = new Guid("c7d859a9-6e74-11df-ace8-005056c00008");

        public static readonly Guid CAT_StartupFaults = new Guid("c7d859aa-6e74-11df-ace8-005056c00008");

        public static readonly Guid CAT_AddressMapping = new Guid("c7d859ad-6e74-11df-ace8-005056c00008");

        public static readonly Guid CAT_RTC = new Guid("c7d859ae-6e74-11df-ace8-005056c00008");

        public static readonly Guid CAT_Ethernet = new Guid("c7d859af-6e74-11df-ace8-005056c00008");

        public static readonly Guid CAT_InternetProt = new Guid("c7d859b0-6e74-11df-ace8-005056c00008");

        public static readonly Guid CAT_EthernetPort = new Guid("c7d859b1-6e74-11df-ace8-005056c00008");

        public static readonly Guid CAT_EthernetDiag = new Guid("c7d859b2-6e74-11df-ace8-005056c00008");

        public static readonly Guid CAT_Motion = new Guid("c7d859b3-6e74-11df-ace8-005056c00008");

        public static readonly Guid CAT_Axis = new Guid("c7d859b4-6e74-11df-ace8-005056c00008");

        public static readonly Guid CAT_MotionAxisGeneral = new Guid("c7d859b5-6e74-11df-ace8-005056c00008");

        public static readonly Guid CAT_MotionAxisMotorLoad = new Guid("c7d859b6-6e74-11df-ace8-005056c00008");

        public static readonly Guid CAT_MotionAxisLimits = new Guid("c7d859b7-6e74-11df-ace8-005056c00008");

        public static readonly Guid CAT_MotionAxisDynamics = new Guid("c7d859b8-6e74-11df-ace8-005056c00008");

        public static readonly Guid CAT_MotionAxisHoming = new Guid("c7d859b9-6e74-11df-ace8-005056c00008");

        /// <summary>
        /// CAT_ExpansionIO and CAT_ExpansionIOInstance take ba and bb, continuing the motion axis
        /// run from b3 to b9.
        /// </summary>
        public static readonly Guid CAT_ExpansionIO = new Guid("c7d859ba-6e74-11df-ace8-005056c00008");

        public static readonly Guid CAT_ExpansionIOInstance = new Guid("c7d859bb-6e74-11df-ace8-005056c00008");

        public static readonly Guid CAT_MotionAxisStatus = new Guid("c7d859bc-6e74-11df-ace8-005056c00008");

        public static readonly Guid CAT_RemoteLCD = new Guid("c7d859bd-6e74-11df-ace8-005056c00008");

        public static readonly Guid CAT_SDCard = new Guid("c7d859be-6e74-11df-ace8-005056c00008");

        public static readonly Guid CAT_Datalog = new Guid("c7d859bf-6e74-11df-ace8-005056c00008");

        public static readonly Guid CAT_Recipe = new Guid("c7d859c0-6e74-11df-ace8-005056c00008");

        public static readonly Guid CAT_LCDModule = new Guid("c7d859c1-6e74-11df-ace8-005056c00008");

        public static readonly Guid CAT_UPGeneral = new Guid("c7d859c2-6e74-11df-ace8-005056c00008");

        /// <summary>
        /// These three page Guids come from the b1b85c object family rather than the c7d859 page
        /// family, so the family alone does not separate them from object Guids.
        /// </summary>
        public static readonly Guid CAT_MajorFault = new Guid("b1b85c84-370d-11df-bda3-005056c00008");

        public static readonly Guid CAT_Startup = new Guid("b1b85c85-370d-11df-bda3-005056c00008");

        public static readonly Guid CAT_NetworkDiagnostic = new Guid("b1b85c87-370d-11df-bda3-005056c00008");

        /// <summary>
        /// The FB motion pages take c6, c3 and c4. They sit after CAT_UPGeneral's c2 and below
        /// CAT_HscInstructionCounters' c7.
        /// </summary>
        public static readonly Guid CAT_FBAxis = new Guid("c7d859c6-6e74-11df-ace8-005056c00008");

        public static readonly Guid CAT_FBMotionAxisGeneral = new Guid("c7d859c3-6e74-11df-ace8-005056c00008");

        public static readonly Guid CAT_FBMotionAxisMotorLoad = new Guid("c7d859c4-6e74-11df-ace8-005056c00008");

        /// <summary>
        /// Differs from CAT_Recipe only in its second group (6ec5 against 6e74), so the two are
        /// distinct Guids.
        /// </summary>
        public static readonly Guid CAT_FBMotionAxisLimits = new Guid("c7d859c0-6ec5-11df-ace8-005056c00008");
        //
        // Methods
        //

        public static readonly Guid GUID_BulkUpload = new Guid("ea382c19-3bd2-11df-bdb4-005056c00008");

        /// <summary>
        /// Method Guids share the ea382cxx-3bd2 family. Bulk upload and download take 19 and 1a;
        /// the rest lie between 08 and 17 and are declared out of numeric order.
        /// </summary>
        public static readonly Guid GUID_BulkDownload = new Guid("ea382c1a-3bd2-11df-bdb4-005056c00008");

        public static readonly Guid GUID_Upload = new Guid("ea382c0b-3bd2-11df-bdb4-005056c00008");

        public static readonly Guid GUID_Download = new Guid("ea382c0c-3bd2-11df-bdb4-005056c00008");

        /// <summary>
        /// Get, Set and Apply take 08, 09 and 0a, the lowest values in the method family.
        /// </summary>
        public static readonly Guid GUID_Get = new Guid("ea382c08-3bd2-11df-bdb4-005056c00008");

        public static readonly Guid GUID_Set = new Guid("ea382c09-3bd2-11df-bdb4-005056c00008");

        public static readonly Guid GUID_Apply = new Guid("ea382c0a-3bd2-11df-bdb4-005056c00008");

        public static readonly Guid GUID_AddTrimPot = new Guid("ea382c12-3bd2-11df-bdb4-005056c00008");

        public static readonly Guid GUID_Restore = new Guid("ea382c10-3bd2-11df-bdb4-005056c00008");

        public static readonly Guid GUID_Backup = new Guid("ea382c14-3bd2-11df-bdb4-005056c00008");

        /// <summary>
        /// Partial restore and the two fault log methods take 15, 16 and 17, following Backup's 14.
        /// </summary>
        public static readonly Guid GUID_Partial_restore = new Guid("ea382c15-3bd2-11df-bdb4-005056c00008");

        public static readonly Guid GUID_FaultLog_Restore = new Guid("ea382c16-3bd2-11df-bdb4-005056c00008");

        public static readonly Guid GUID_FaultLog_Backup = new Guid("ea382c17-3bd2-11df-bdb4-005056c00008");

        public static readonly Guid GUID_GetClass = new Guid("ea382c13-3bd2-11df-bdb4-005056c00008");

        public static readonly Guid GUID_GetAndClear = new Guid("ea382c0e-3bd2-11df-bdb4-005056c00008");

        /// <summary>
        /// Reset takes 0d and GetAndClear 0e; Restore above takes 10.
        /// </summary>
        public static readonly Guid GUID_Reset = new Guid("ea382c0d-3bd2-11df-bdb4-005056c00008");
        #endregion
    }
}
