// RSI form of EtcpResourceGetCapabilities (EtcpResourceGetCapabilities.cs): the same request, sent over the RSI link.
using System;
using System.IO;
using System.Net.Sockets;

namespace ZalveLia.OPC.DA
{
    /// <summary>
    /// Asks the resource for its version and capability flags; the reply fills the read-only
    /// properties.
    /// </summary>
    class RsiResourceGetCapabilities : RsiMessageProc
    {
        /// <summary>
        /// Request code sent in the message header by the base class.
        /// </summary>
        private const byte ISA_RQ_RES_CAP_GET = 120;     //  0x78
        /// <summary>
        /// Capability flags are bit masks tested against ResourceCapabilities; more than one may be
        /// set at once.
        /// </summary>
        public const uint ISA_RES_CAPS_STEP_DEBUG = 0x00000001;     // Indicates that Resource supports debug with source code on macro step
        public const uint ISA_RES_CAPS_LONG_JUMPS = 0x00000002;     // Indicates that debug can place breakpoints and execute long relative jumps
        public const uint ISA_RES_CAPS_ADDR_VARREFRESH = 0x00000004;     // This capability means that the add/refresh messages support links to absolute VA's
        public const uint ISA_RES_CAPS_NEW_BINDINGS = 0x00000008;     // This capability indicates that the new var-const inter connect and changed event notification api is supported
        public const uint ISA_RES_CAPS_LINT = 0x00000010;     // This capability indicates that the variables of data type LINT can be supported
        public const uint ISA_RES_CAPS_LREAL = 0x00000020;     // This capability indicates that the variables of data type LREAL can be supported
        public const uint ISA_RES_CAPS_INFOGET_EXT = 0x00000040;     // This capability is indicating that the module size and crcs are present in the rsi_info_get reply
        public const uint ISA_RES_CAPS_SOE = 0x00000080;     // This capability indicates that Resource has SOE capability
        public const uint ISA_RES_CAPS_MODBUS = 0x00000100;     // This capability indicates that Resource has MODBUS Master capability
        public const uint ISA_RES_CAPS_NEW_BIND_CONS_UPD = 0x00000200;     // This capability indicates that the add variables group can receive an empty array of bindings in order to retrieve the new consSeqCounter parameter
        public const uint ISA_RES_CAPS_LOCK_COMPLEX = 0x00000400;     // This capability indicates that the BP support the complex locks with special Data Type value
        public const uint ISA_RES_CAPS_OPT_TIC = 0x00000800;     // This capability indicates that the TIC file does not contain SFC diagrams and can be loaded without that information for a lighter debug interface application
        public const uint ISA_RES_CAPS_MICRO_CYC_TIME = 0x00001000;     // This capability indicates that the BP support a micro cyle execution time calculation used to optimize user applications and time mesurement inter call operations
        public const uint ISA_RES_CAPS_ENH_ONLINE_CHANGE = 0x00002000;     // This capability indicates that the BP support the online change faster mechanisms needing a different setup sequence
        public const uint ISA_RES_CAPS_SRV61850 = 0x00004000;     // This capability indicates that the BP is running the 61850 server

        private byte reservedByte;
        private byte resourceVersionMajor;
        private byte resourceVersionMinor;
        private uint resourceCapabilities;
        private uint reservedDword;

        public byte ResourceVersionMajor 
        {  
            get
            {
                return resourceVersionMajor;
            }
        }
        public byte ResourceVersionMinor
        {
            get
            {
                return resourceVersionMinor;
            }
        }
        public uint ResourceCapabilities
        {
            get
            {
                return resourceCapabilities;
            }
        }

#region Constructor 

        /// <summary>
        /// The constructor of the class.
        /// </summary>
        public RsiResourceGetCapabilities()
        {
            requestCode = ISA_RQ_RES_CAP_GET;
            // Fixed request size: the header plus the single reserved body byte.
            requestSize = (uint)11L;

            reservedByte = 0;
            resourceVersionMinor = 0;
            resourceVersionMajor = 0;
            resourceCapabilities = 0;
        }
#endregion 

        /// <summary>
        /// RsiResourceGetCapabilities. 
        /// </summary>
        public bool SendResourceGetCapabilities(System.IO.Stream theNetStream,BinaryReader br, ushort destResNumber, ushort rsiChannel)
        {
            try
            {
                bool commTest = true;
                // Results are cleared first so a failed or partial exchange leaves zeros rather
                // than an earlier reply.
                resourceVersionMajor = 0;
                resourceVersionMinor = 0;
                resourceCapabilities = 0;

                commTest = SendMessage(theNetStream, br, destResNumber, rsiChannel);

                return commTest;
            }
            catch (IOException excpt)
            {
                rsiStatus = RsiError.Rsi_Err_TimeOut;
                OpcForm.OPCLog.Error("SendResourceGetCapabilities : Timeout ", excpt);
                throw;
            }
            catch (Exception exp)
            {
                rsiStatus = RsiError.Rsi_Err_SystemException;
                OpcForm.OPCLog.Error("SendResourceGetCapabilities : Exception ", exp);

                throw;
            }
            finally
            {
                // Dispose runs on every path, including a false return and a rethrown exception.
                Dispose();
            }
        }
        public override void BuildBodyForNet(BinaryWriter bw)
        {
            bw.Write(reservedByte);
        }

        public override void ReadBodyFromNet(BinaryReader br)
        {
            // Reply layout: major, minor, a 32-bit capability word, then three 32-bit reserved
            // words that are read only to consume them.
            resourceVersionMajor = br.ReadByte();
            resourceVersionMinor = br.ReadByte();
            if (BitConverter.IsLittleEndian)
            {
                resourceCapabilities = br.ReadLittleEndianUInt32();
            }
            else
            {
                resourceCapabilities = br.ReadUInt32();
            }
            // The reserved words must still be read so that the stream stays aligned with the
            // reply length.
            if (BitConverter.IsLittleEndian)
            {
                reservedDword = br.ReadLittleEndianUInt32();
            }
            else
            {
                reservedDword = br.ReadUInt32();
            }
            if (BitConverter.IsLittleEndian)
            {
                reservedDword = br.ReadLittleEndianUInt32();
            }
            else
            {
                reservedDword = br.ReadUInt32();
            }
            if (BitConverter.IsLittleEndian)
            {
                reservedDword = br.ReadLittleEndianUInt32();
            }
            else
            {
                reservedDword = br.ReadUInt32();
            }
        }
    }
}
