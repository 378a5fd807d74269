/*
 * Collects shared constants for the IO framework: folder and file names, a registry path, a
 * default image name, and string keys for configuration items, grouped by serial port, ASCII mode,
 * DF1 and trimpot settings. The keys act as item names; IOModuleDataAccessor compares names
 * against IOConfigDataName to decide which item returns the raw config bytes. As const fields, the
 * values are copied into referencing assemblies at compile time, so a change takes effect only
 * after those callers are rebuilt.
 */
using System;

namespace SELDALOR.IOFramework
{
    /// <summary>
    /// Static and stateless; it only supplies compile-time values and cannot be instantiated.
    /// </summary>
    public static class Definitions
    {
        ////////////////////////////////////////////////                             
        /// key information
        ////////////////////////////////////////////////
        public const string ModulePackageDir = "ModulesToLoad";
        /// <summary>
        /// A bare file name with no directory; the code that opens it decides the location.
        /// </summary>
        public const string DictionaryFile = "IOModuleDictionary.xml";
        // registry key name
        public const string RegKeyName = @"SOFTWARE\Fenlevio Automation\CCW\ACP\1.1";
        //reserved Image
        public const string DefImageName = "DefExpModule.png";

        ////////////////////////////////////////////////
        /// Framework common setting for all 
        ////////////////////////////////////////////////
        public const string IOConfigDataName = "7DD0EB59-6620-4c2e-8BE3-29B3BBE332ED";

        //serial port dependent info
        public const string SerialBaudRate = "898afd33-7a57-4ed0-9c5f-f7638c2b0623";
        /// <summary>
        /// Where keys are compared with == as in IOModuleDataAccessor, the match is an exact,
        /// case-sensitive string comparison, so the text must be kept character for character,
        /// including letter case.
        /// </summary>
        public const string SerialParity = "35369e3a-b890-405b-8f9f-422a77407ab9";
        public const string SerialDataBits = "2ecd7e8e-eb71-48ea-a6a4-a49c9978546d";
        public const string SerialStopBits = "7f6af61c-75ae-49de-af81-c49a22d25f5e";
        public const string SerialComDriver = "0cdad358-d20c-4731-b577-0754f2a47f86";
        public const string SerialRTSOffDelay = "7950ff12-43f1-4c98-85e4-8baf8ee6df9b";
        public const string SerialRTSSendDelay = "fcba9f9e-54a1-4d5a-82ae-eda5370afa59";

        // SerialControlLine struct = [ HDBitMask(1 byte), HDDelay (2 bytes), Reserved (1 byte), DDEBitMask (1 byte) ]
        public const string SerialControlLine = "7c97097f-436a-4f89-912f-ddb43de5300d";

        /// <summary>
        /// Keys must differ from one another; two equal values would make their items
        /// indistinguishable to any lookup by name.
        /// </summary>
        public const string SerialRemoteModeChangeFlag = "22c2ceaf-ee60-438c-84ae-d45942ae2a78";
        public const string SerialModeChangeAttentionChar = "ba48291d-6a8d-4f13-98c0-4aabd1e5c2dc";
        public const string SerialSystemModeChar = "e55f0094-f43a-49f1-aa88-216dc56fb960";
        public const string SerialUserModeChar = "349ac3e9-6cf4-4d30-91c1-fcb6ad42fe38";
        public const string SerialDCDDelay = "533b18c0-6f4a-4082-a4bc-1e383a08d6e9";
        public const string SerialHardwareImplementation = "54dea7e6-e491-4222-8480-dcbc692f85a9";

        // ASCII character mode setting
        public const string ASCIIXONXOFFEnable = "e8be9a9d-0869-43bc-a310-3c6e3a3cafeb";
        public const string ASCIIDeletionMode = "a4ecf8d6-ab09-4e66-85f0-92009c1b92ee";
        public const string ASCIIEchoMode = "ac298353-3c55-4dca-a099-fec091604802";
        public const string ASCIINumTermiChars = "954c42aa-f081-420c-ab2c-8bbbc53521b0";
        public const string ASCIITermiChars = "c5f41049-4110-41b0-a714-1ca7d2cb678a";
        public const string ASCIINumAppendChars = "4163efef-dde2-4e18-9031-21c725c5a747";
        public const string ASCIIAppendChars = "4e760a7f-627f-42c6-b001-9cc7049f833a";
        public const string ASCIIBufferSize = "a51218a8-0993-4ce9-9ba0-9019296acee3";

        // DF1 duplicate detection on/off
        public const string DF1DuplicateDetection = "7e444d71-4f4b-46d0-8cdd-9fe96dec8a53";

        // Analog Trimpot settings on 2080-TRIMPOT4
        public const string TrimPortNoOfTrimPot = "392e94c6-fdd8-4e11-a107-fb3d0cbc091b";
        public const string TrimPotID = "f43a77ab-d643-4c3f-9197-d8ac73174807";
        public const string TrimPotLowerLimit = "c2a5373d-24ef-4832-bbdf-ab643a3d461a";
        public const string TrimPotUpperLimit = "65774f30-19cd-48b6-a20a-065afb9cc0c1";
        public const string TrimPotValue = "786d49ee-4bab-49f6-83a8-a02d7ca18946";

        /// <summary>
        /// invaidate Module ID
        /// </summary>
        public const UInt16 InvalidPhysicalID = 0x00;

        /// <summary>
        /// Indicator of support all UP Slot
        /// </summary>
        public const UInt16 SupportAllSlot = 0xFF;

    }
}
