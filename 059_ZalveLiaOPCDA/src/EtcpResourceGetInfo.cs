/*
 * Requests information about one resource on the target and decodes the answer into read-only
 * properties. SendResourceGetInfo clears every decoded field, stores the requested number and
 * calls the inherited SendMessage; BuildBodyForNet supplies the request body and ReadBodyFromNet
 * parses the answer. Dispose runs in a finally block after every outcome.
 */
using System;
using System.IO;
using System.Net.Sockets;

namespace ZalveLia.OPC.DA
{
    #region Resource get info messages
    /// <summary>
    /// Resource Get Info Message preparation
    /// <br>Object contains Body of OPC->ET-TCP message requesting information about the ZalveLia LL IL application</br>
    /// <br>located at TCP/IP target ISP-35 Series. It also decodes the ET-Tcp acknowledged message from the target.</br>
    /// </summary>
    internal class EtcpResourceGetInfo : EtcpMessageProc
    {
        /// <summary>
        /// Request code stored in the inherited requestCode by the constructor.
        /// </summary>
        private const byte ISA_RQ_RES_INFOGET = 0x70;

        // Code type 
        public const byte ISA_RESCODETYPE_TIC = 0x01;
        /// <summary>
        /// Possible code type values; ISA_RESCODETYPE_TIC is the default until an answer sets
        /// codeType.
        /// </summary>
        public const byte ISA_RESCODETYPE_SCC = 0x02;


        // attributes
        private byte reservedByte;
        private UInt16 resourceNumber;
        /// <summary>
        /// Character count read from the answer just before the name; being a byte, it limits the
        /// name to 255 characters.
        /// </summary>
        private Byte resNameLength;
        private UInt32 resourceRdcc;
        private UInt32 resourceCrc;
        private UInt32 moduleCrc;
        private UInt32 moduleSize;
        private UInt32 compileDate;
        private UInt32 compileVersion;
        private UInt32 userVersion;
        private Boolean isModified;
        private Byte codeType;
        /// <summary>
        /// Starts as IsaResModeNoResource, which is what ResourceMode reports until an answer has
        /// been decoded.
        /// </summary>
        private IsaResourceMode resourceMode;
        private String resourceName;

        // Properties Read only
        public UInt16 ResourceNumber { get { return resourceNumber; } }
        public UInt32 ResourceRdcc { get { return resourceRdcc; } }
        public UInt32 ResourceCrc { get { return resourceCrc; } }
        public UInt32 ModuleCrc { get { return moduleCrc; } }
        public UInt32 ModuleSize { get { return moduleSize; } }
        public UInt32 CompileDate { get { return compileDate; } }
        public UInt32 CompileVersion { get { return compileVersion; } }
        public UInt32 UserVersion { get { return userVersion; } }
        public Boolean IsModified { get { return isModified; } }
        public Byte CodeType { get { return codeType; } }
        public IsaResourceMode ResourceMode { get { return resourceMode; } }
        public String ResourceName { get { return resourceName; } }

        // public methods
        // the constructor
        public EtcpResourceGetInfo()
        {
            requestCode = ISA_RQ_RES_INFOGET;
            requestSize = 17;
            reservedByte = 0x00;
            resourceNumber = 0;
            resourceRdcc = 0;
            resourceCrc = 0;
            moduleCrc = 0;
            moduleSize = 0;
            compileDate = 0;
            compileVersion = 0;
            userVersion = 0;
            isModified = false;
            codeType = ISA_RESCODETYPE_TIC;
            resourceMode = IsaResourceMode.IsaResModeNoResource;
            resourceName = "";
        }
        /// <summary>
        /// This call formats a resource get info request and reads back the answer.
        /// </summary>
        /// <param name="theNetStream">NetWork Stream</param>
        /// <param name="br">Binary Reader</param>
        /// <param name="resNumber">Resource pr application number or zero(0)</param>
        /// <param name="notificationID">Notification id</param>
        /// <returns>TRUE if function success</returns>
        public bool SendResourceGetInfo(NetworkStream theNetStream, BinaryReader br, UInt16 resNumber, UInt16 notificationID)
        {
            Boolean bAnswer = true;
            // Every decoded field is reset first, so after a failed or thrown send the properties
            // show defaults rather than an earlier answer.
            resourceRdcc = 0;
            resourceCrc = 0;
            moduleCrc = 0;
            moduleSize = 0;
            compileDate = 0;
            compileVersion = 0;
            userVersion = 0;
            isModified = false;
            codeType = ISA_RESCODETYPE_TIC;
            resourceMode = IsaResourceMode.IsaResModeNoResource;
            resourceName = "";
            // Requested number, written into the request body; a decoded answer overwrites it with
            // the number the target reports.
            resourceNumber = resNumber;

            try
            {
                bAnswer = base.SendMessage(theNetStream, br, notificationID);
                return bAnswer;
            }
            catch (IOException ioe)
            {
                etcpStatus = EtcpError.Etcp_Err_TimeOut;
                OpcForm.OPCLog.Error("SendResourceGetInfo : Timeout ", ioe);
                throw;
            }
            catch (Exception e)
            {
                etcpStatus = EtcpError.Etcp_Err_SystemException;
                OpcForm.OPCLog.Error("SendResourceGetInfo : Exception ", e);
                throw;
            }
            finally
            {
                // Runs after success, failure and exceptions alike.
                this.Dispose();
            }
        }

        /// <summary>
        /// Body creation for object message
        /// </summary>
        /// <param name="bw">Binary Writer</param>
        public override void BuildBodyForNet(BinaryWriter bw)
        {
            // Request body is 7 bytes: the inherited retCheck value as one byte, the 16-bit
            // resource number, then four zero reserved bytes.
            bw.Write((byte)retCheck);
            if (BitConverter.IsLittleEndian)
                bw.WriteLittleEndianUInt16(resourceNumber);
            else
                bw.Write(resourceNumber);
            bw.Write(reservedByte);
            bw.Write(reservedByte);
            bw.Write(reservedByte);
            bw.Write(reservedByte);
        }

        /// <summary>
        /// Body of resource get info return message decode
        /// </summary>
        /// <param name="br">Binary reader</param>
        public override void ReadBodyFromNet(BinaryReader br)
        {
            // Answer layout: resource number, four reserved bytes, seven 32-bit values, then flag,
            // code type, mode, name length, name and a trailing zero; with one byte per character
            // a four-character name gives 2 + 4 + 28 + 4 + 4 + 1 = 43 bytes.
            if (BitConverter.IsLittleEndian)
                resourceNumber = br.ReadLittleEndianUInt16();
            else
                resourceNumber = br.ReadUInt16();
            // The reserved bytes are read only to move past them; reservedByte ends up holding the
            // last one.
            reservedByte = br.ReadByte();
            reservedByte = br.ReadByte();
            reservedByte = br.ReadByte();
            reservedByte = br.ReadByte();
            if (BitConverter.IsLittleEndian)
                resourceRdcc = br.ReadLittleEndianUInt32();
            else
                resourceRdcc = br.ReadUInt32();
            if (BitConverter.IsLittleEndian)
                resourceCrc = br.ReadLittleEndianUInt32();
            else
                resourceCrc = br.ReadUInt32();
            if (BitConverter.IsLittleEndian)
                moduleCrc = br.ReadLittleEndianUInt32();
            else
                moduleCrc = br.ReadUInt32();
            if (BitConverter.IsLittleEndian)
                moduleSize = br.ReadLittleEndianUInt32();
            else
                moduleSize = br.ReadUInt32();
            if (BitConverter.IsLittleEndian)
                compileDate = br.ReadLittleEndianUInt32();
            else
                compileDate = br.ReadUInt32();
            if (BitConverter.IsLittleEndian)
                compileVersion = br.ReadLittleEndianUInt32();
            else
                compileVersion = br.ReadUInt32();
            if (BitConverter.IsLittleEndian)
                userVersion = br.ReadLittleEndianUInt32();
            else
                userVersion = br.ReadUInt32();
            // ReadBoolean treats any nonzero byte as true.
            isModified = br.ReadBoolean();
            codeType = br.ReadByte();
            // The mode is read as a signed byte before the cast, so a wire value of 0xFF becomes
            // -1.
            resourceMode = (IsaResourceMode)br.ReadSByte();
            resNameLength = br.ReadByte();
            // The array only supplies the count; ReadChars returns a new array, which is shorter
            // if the stream ends early.
            char[] ch = new char[resNameLength];
            // Counts characters, not bytes, decoded with the reader's encoding.
            ch = br.ReadChars(ch.Length);
            // Consumes the terminator so the reader is left after the whole answer body.
            br.ReadByte(); //Read last 0
            String strResName = new string(ch);

            resourceName = strResName;
        }
    }
    #endregion
}
