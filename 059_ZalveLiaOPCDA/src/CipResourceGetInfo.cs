/*
 * Fetches descriptive data for one resource by number: CRCs, module size, compile and user
 * versions, the modified flag, code type, mode and name. SendResourceGetInfo resets every reply
 * field to the constructor defaults, sets the requested number and calls the inherited
 * SendMessage. BuildBodyForNet and ReadBodyFromNet are the overrides that write the request body
 * and decode the reply. The read-only properties then expose whatever the last decoded reply held,
 * or the defaults if none was decoded.
 */
using System;
using System.IO;
using System.Net.Sockets;

namespace ZalveLia.OPC.DA
{
    internal class CipResourceGetInfo : CipMessageProc
    {
        private const byte ISA_RQ_RES_INFOGET = 112;
        /// <summary>
        /// Possible codeType values. TIC is the value codeType holds until a reply overwrites it.
        /// </summary>
        public const byte ISA_RESCODETYPE_TIC = 1;
        public const byte ISA_RESCODETYPE_SCC = 2;
        private byte reservedByte;
        private ushort resourceNumber;
        /// <summary>
        /// Length prefix of the name as read from the reply. It bounds how many characters
        /// ReadBodyFromNet takes, so the name is at most 255 characters.
        /// </summary>
        private byte resNameLength;
        private uint resourceRdcc;
        private uint resourceCrc;
        private uint moduleCrc;
        private uint moduleSize;
        private uint compileDate;
        private uint compileVersion;
        private uint userVersion;
        private bool isModified;
        private byte codeType;
        /// <summary>
        /// Filled from a signed byte, so any value in the reply, including a negative one, becomes
        /// an IsaResourceMode even when it matches no named member.
        /// </summary>
        private IsaResourceMode resourceMode;
        private String resourceName;

        public ushort ResourceNumber
        {
            get { return resourceNumber; }
        }

        public uint ResourceRdcc
        {
            get { return resourceRdcc; }
        }

        public uint ResourceCrc
        {
            get { return resourceCrc; }
        }

        public uint ModuleCrc
        {
            get { return moduleCrc; }
        }

        public uint ModuleSize
        {
            get { return moduleSize; }
        }

        public uint CompileDate
        {
            get { return compileDate; }
        }

        public uint CompileVersion
        {
            get { return compileVersion; }
        }

        public uint UserVersion
        {
            get { return userVersion; }
        }
        public bool IsModified
        {
            get { return isModified; }
        }

        public byte CodeType
        {
            get { return codeType; }
        }

        public IsaResourceMode ResourceMode
        {
            get { return resourceMode; }
        }

        public String ResourceName
        {
            get { return resourceName; }
        }

        /// <summary>
        /// Constructor of the CipResourceGetInfo Class
        /// </summary>
        public CipResourceGetInfo()
            : base()
        {
            this.requestCode = ISA_RQ_RES_INFOGET;
            this.requestSize = 17;
            this.reservedByte = 0;
            this.resourceNumber = 0;
            this.resourceRdcc = 0;
            this.resourceCrc = 0;
            this.moduleCrc = 0;
            this.moduleSize = 0;
            this.compileDate = 0;
            this.compileVersion = 0;
            this.userVersion = 0;
            this.isModified = false;
            // These defaults stand for an empty result: code type TIC, no resource and an empty
            // name.
            this.codeType = ISA_RESCODETYPE_TIC;
            this.resourceMode = IsaResourceMode.IsaResModeNoResource;
            this.resourceName = "";
        }

        /// <summary>
        /// Send the Resource Get Info request and Receive the response
        /// </summary>
        /// <param name="theNetStream">i communication network stream</param>
        /// <param name="br">i network stream reader</param>
        /// <param name="resNumber">i the number of the ZalveLia resource</param>
        /// <param name="notificationID">i a client refence number for asynchronous service call</param>
        /// <returns>false if a fatal internal error had occurred</returns>
        public bool SendResourceGetInfo(NetworkStream theNetStream, BinaryReader br, ushort resNumber, ushort notificationID)
        {
            try
            {
                bool status = true;

                // Resetting every output field before sending keeps values from an earlier call
                // from showing through if this reply is not decoded.
                this.resourceRdcc = 0;
                this.resourceCrc = 0;
                this.moduleCrc = 0;
                this.moduleSize = 0;
                this.compileDate = 0;
                this.compileVersion = 0;
                this.userVersion = 0;
                this.isModified = false;
                this.codeType = ISA_RESCODETYPE_TIC;
                this.resourceMode = IsaResourceMode.IsaResModeNoResource;
                this.resourceName = "";
                // Set last. ReadBodyFromNet later replaces it with the number echoed in the reply.
                this.resourceNumber = resNumber;
                status = this.SendMessage(theNetStream, br, notificationID);

                return status;
            }
            catch (System.IO.IOException io)
            {
                this.etcpStatus = EtcpError.Etcp_Err_TimeOut;             // report the error
                OpcForm.OPCLog.Error("SendResourceGetInfo : Timeout ", io);
                throw;
            }
            catch (Exception ex)
            {
                this.etcpStatus = EtcpError.Etcp_Err_SystemException;     // report the error
                OpcForm.OPCLog.Error("SendResourceGetInfo : Exception ", ex);
                throw;
            }
            finally
            {
                // Runs after every call, whether it returned or rethrew.
                this.Dispose();
            }
        }


        /// <summary>
        /// Build the body of the frame
        /// </summary>
        /// <param name="bw">i BinaryWriter thar representes the body of the frame</param>
        public override void BuildBodyForNet(System.IO.BinaryWriter bw)
        {
            // Request body is 7 bytes: retCheck cast to a byte, the 16-bit resource number, then
            // four zero reserved bytes.
            bw.Write((byte)retCheck);
            if (BitConverter.IsLittleEndian)
                bw.WriteLittleEndianUInt16(this.resourceNumber);
            else
                bw.Write(this.resourceNumber);
            bw.Write(this.reservedByte);
            bw.Write(this.reservedByte);
            bw.Write(this.reservedByte);
            bw.Write(this.reservedByte);

        }

        /// <summary>
        /// Read the body of the frame from the net stream
        /// </summary>
        /// <param name="br">i BinaryReader that contains the body of the frame</param>
        public override void ReadBodyFromNet(System.IO.BinaryReader br)
        {
            // Reply layout: a 16-bit resource number, four reserved bytes, then seven 32-bit
            // values in field order (resourceRdcc, resourceCrc, moduleCrc, moduleSize,
            // compileDate, compileVersion, userVersion), each read through the host-dependent
            // branch.
            if (BitConverter.IsLittleEndian)
                this.resourceNumber = br.ReadLittleEndianUInt16();
            else
                this.resourceNumber = br.ReadUInt16();
            // The reserved bytes are read only to advance the stream; reservedByte ends up holding
            // the last of them.
            this.reservedByte = br.ReadByte();
            this.reservedByte = br.ReadByte();
            this.reservedByte = br.ReadByte();
            this.reservedByte = br.ReadByte();
            if (BitConverter.IsLittleEndian)
                this.resourceRdcc = br.ReadLittleEndianUInt32();
            else
                this.resourceRdcc = br.ReadUInt32();
            if (BitConverter.IsLittleEndian)
                this.resourceCrc = br.ReadLittleEndianUInt32();
            else
                this.resourceCrc = br.ReadUInt32();
            if (BitConverter.IsLittleEndian)
                this.moduleCrc = br.ReadLittleEndianUInt32();
            else
                this.moduleCrc = br.ReadUInt32();
            if (BitConverter.IsLittleEndian)
                this.moduleSize = br.ReadLittleEndianUInt32();
            else
                this.moduleSize = br.ReadUInt32();
            if (BitConverter.IsLittleEndian)
                this.compileDate = br.ReadLittleEndianUInt32();
            else
                this.compileDate = br.ReadUInt32();
            if (BitConverter.IsLittleEndian)
                this.compileVersion = br.ReadLittleEndianUInt32();
            else
                this.compileVersion = br.ReadUInt32();
            if (BitConverter.IsLittleEndian)
                this.userVersion = br.ReadLittleEndianUInt32();
            else
                this.userVersion = br.ReadUInt32();
            // One byte each for the modified flag (any non-zero byte reads as true), the code type
            // and the mode, in that order.
            this.isModified = br.ReadBoolean();
            this.codeType = br.ReadByte();
            this.resourceMode = (IsaResourceMode)br.ReadSByte();
            // The name is length-prefixed: one length byte, then that many characters, then one
            // more byte that is read and dropped. If each character is one byte, a 5-character
            // name takes 7 bytes in total.
            this.resNameLength = br.ReadByte();
            char[] chars = new char[this.resNameLength];
            // ReadChars decodes with the reader's encoding, so the number of bytes consumed
            // depends on that encoding. The preallocated array is replaced by the one ReadChars
            // returns.
            chars = br.ReadChars(chars.Length);
            br.ReadByte();
            String name = new String(chars);
            this.resourceName = name;

        }
    }
}
