/*
 * Requests information about one resource number and decodes the reply into read-only properties.
 * SendResourceGetInfo resets every result field, stores the requested number and hands off to the
 * inherited SendMessage. BuildBodyForNet and ReadBodyFromNet override the base class's body hooks.
 * An IOException is recorded as a timeout and any other exception as a system exception; both are
 * logged and rethrown, and Dispose runs in the finally block whatever the outcome.
 */
using System;
using System.IO;

namespace ZalveLia.OPC.DA
{
    internal class RsiResourceGetInfo : RsiMessageProc
    {
        private const byte ISA_RQ_RES_INFOGET	= 112; // Get resource information

        /// <summary>
        /// These are the code-type values. ISA_RESCODETYPE_TIC is also the value that codeType is
        /// reset to before each request.
        /// </summary>
        public const byte ISA_RESCODETYPE_TIC	= 1;
        public const byte ISA_RESCODETYPE_SCC	= 2;
        
        #region -- Member Variable --

        private byte reservedByte; // vector of reserved bytes
        private ushort resourceNumber; //the data echoed from the command. Useless
        /// <summary>
        /// Taken from the reply, this value sets how many name characters are read. Because it is a
        /// single byte, a name is at most 255 characters.
        /// </summary>
        private byte resNameLength; // resource name to display

        private uint resourceRdcc;
        private uint resourceCrc;
        private uint moduleCrc;
        private uint moduleSize;
        private uint compileDate;
        private uint compileVersion;
        private uint userVersion;
        private bool isModified;
        private byte codeType;
        private IsaResourceMode resourceMode;
        private string resourceName;

        #endregion

        #region -- Properties --

        public ushort ResourceNumber { get { return resourceNumber; } }

        public uint ResourceRdcc { get { return resourceRdcc; } }
        public uint ResourceCrc { get { return resourceCrc; } }
        public uint ModuleCrc { get { return moduleCrc; } }
        public uint ModuleSize { get { return moduleSize; } }
        public uint CompileDate { get { return compileDate; } }
        public uint CompileVersion { get { return compileVersion; } }
        public uint UserVersion { get { return userVersion; } }
        public bool IsModified { get { return isModified; } }
        public byte CodeType { get { return codeType; } }
        public IsaResourceMode ResourceMode { get { return resourceMode; } }
        public string ResourceName { get { return resourceName; } }

        #endregion

        public RsiResourceGetInfo()
        {
            requestCode		= ISA_RQ_RES_INFOGET;
            requestSize			= 28; //# of bytes sent + 1 dummy
            
            reservedByte		= 0;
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
        /// Send the resource get info message
        /// </summary>
        /// <param name="theNetStream">the stream to use for network message</param>
        /// <returns>True if success or False</returns>
        public bool SendResourceGetInfo(Stream theNetStream, 
            BinaryReader br,
            ushort resNumber, 
            ushort destResNumber, 
            ushort rsiChannel)
        {
            try
            {
                bool functionReturnValue = true;

                // Results are cleared before sending, so if the send fails or throws, the
                // properties show defaults rather than values left from an earlier reply on this
                // instance.
                resourceRdcc		= 0;
                resourceCrc			= 0;
                moduleCrc			= 0;
                moduleSize			= 0;
                compileDate			= 0;
                compileVersion		= 0;
                userVersion			= 0;
                isModified			= false;
                codeType			= ISA_RESCODETYPE_TIC;
                resourceMode		= IsaResourceMode.IsaResModeNoResource;
                resourceName		= "";

                // The requested number goes into the request body, while destResNumber and
                // rsiChannel address the message itself.
                resourceNumber		= resNumber;

                //send the message
                functionReturnValue = SendMessage(theNetStream, br, destResNumber, rsiChannel);
                return functionReturnValue;
            }
            catch (System.IO.IOException ex)
            {
                rsiStatus = RsiError.Rsi_Err_TimeOut;
                OpcForm.OPCLog.Error("SendResourceGetInfo : Timeout ", ex);
                throw;
            }
            catch (Exception ex)
            {
                rsiStatus = RsiError.Rsi_Err_SystemException;
                OpcForm.OPCLog.Error("SendResourceGetInfo : Exception ", ex);
                throw;
            }
            finally
            {
                Dispose();
            }
        }

        #region RsiMessageProc Members

        public override void BuildBodyForNet(BinaryWriter bw)
        {
            // The request body is one byte from retCheck, then the 16-bit resource number, then
            // four zero padding bytes.
            bw.Write((byte)retCheck);

            if (System.BitConverter.IsLittleEndian)
            {
                bw.WriteLittleEndianUInt16(resourceNumber);
            }
            else
            {
                bw.Write(resourceNumber);
            }

            bw.Write(reservedByte); // dummy
            bw.Write(reservedByte); // dummy
            bw.Write(reservedByte); // dummy
            bw.Write(reservedByte); // dummy
        }

        public override void ReadBodyFromNet(BinaryReader br)
        {
            // The reply is read in this exact order: the echoed resource number, four reserved
            // bytes, and seven 32-bit values (RDCC, resource CRC, module CRC, module size, compile
            // date, compile version, user version). After those come the modified flag, code type,
            // mode, name length, the name characters and one trailing byte.
            if (System.BitConverter.IsLittleEndian)
            {
                resourceNumber = br.ReadLittleEndianUInt16();
            }
            else
            {
                resourceNumber = br.ReadUInt16();
            }

            reservedByte	= br.ReadByte();
            reservedByte	= br.ReadByte();
            reservedByte	= br.ReadByte();
            reservedByte	= br.ReadByte();


            if (System.BitConverter.IsLittleEndian)
            {
                resourceRdcc = br.ReadLittleEndianUInt32();
            }
            else
            {
                resourceRdcc = br.ReadUInt32();
            }

            if(System.BitConverter.IsLittleEndian)
            {
                resourceCrc		= br.ReadLittleEndianUInt32();
            }
            else
            {
                resourceCrc		= br.ReadUInt32();
            }

            if (System.BitConverter.IsLittleEndian)
            {
                moduleCrc		= br.ReadLittleEndianUInt32();
            }
            else
            {
                moduleCrc		= br.ReadUInt32();
            }

            if (System.BitConverter.IsLittleEndian)
            {
                moduleSize = br.ReadLittleEndianUInt32();
            }
            else
            {
                moduleSize = br.ReadUInt32();
            }

            if (System.BitConverter.IsLittleEndian)
            {
                compileDate = br.ReadLittleEndianUInt32();
            }
            else
            {
                compileDate = br.ReadUInt32();
            }

            if (System.BitConverter.IsLittleEndian)
            {
                compileVersion = br.ReadLittleEndianUInt32();
            }
            else
            {
                compileVersion = br.ReadUInt32();
            }

            if (System.BitConverter.IsLittleEndian)
            {
                userVersion = br.ReadLittleEndianUInt32();
            }
            else
            {
                userVersion = br.ReadUInt32();
            }

            // ReadBoolean treats any nonzero byte as true.
            isModified = br.ReadBoolean();
            codeType = br.ReadByte();

            // The mode is read as a signed byte before the cast, so 0xFF becomes -1. A value with
            // no enum member is still accepted.
            resourceMode = (IsaResourceMode)(br.ReadSByte());
            resNameLength = br.ReadByte(); // resource name length
            
            //recover the resname
            char[] theResNameAsChar = new char[resNameLength];
            theResNameAsChar = brMS.ReadChars(theResNameAsChar.Length);

            // The byte after the name is consumed so that reading ends past the body; its value is
            // not checked.
            byte wasteLastZero = br.ReadByte();

            string theResName = new string(theResNameAsChar);
            resourceName = theResName;
        }

        #endregion
    }
}
