/*
 * Requests information on a resource and one of its POUs, then parses a reply holding the resource
 * number, checksums, module size, compile data, version values, a modified flag, the code type,
 * the mode and a length-prefixed name. SendResourceGetPouInfo resets every reply field to its
 * constructor default, stores the two request numbers and calls SendMessage. BuildBodyForNet
 * writes the request body, and ReadBodyFromNet fills the fields that the read-only properties
 * expose. Until ReadBodyFromNet has run, the properties report the defaults.
 */
using System;
using System.IO;
using System.Net.Sockets;


namespace ZalveLia.OPC.DA
{
    class CipResourceGetPouInfo : CipMessageProc
    {
        private const byte ISA_RQ_RESPOU_INFOGET = 0x71; // Returns information on a resource and one of its POUs.
        /// <summary>
        /// Code type values to compare against CodeType; TIC is also the value held before a reply
        /// is parsed.
        /// </summary>
        public const byte ISA_RESCODETYPE_TIC = 1;     // Code type for the requested resource is TIC
        public const byte ISA_RESCODETYPE_SCC = 2;     // Code type for the requested resource is SCC

        private byte reservedByte;  // Reserved for align on Dword or as reserved bytes
        private UInt16 resourceNumber;
        /// <summary>
        /// Sent in the request only; the reply does not carry it, so it keeps the caller's number.
        /// </summary>
        private UInt32 pouNumber;
        private UInt32 resourceRdcc;
        private UInt32 resourceCrc;
        private UInt32 moduleCrc;
        private UInt32 moduleSize;
        private UInt32 compileDate;
        private UInt32 compileVersion;
        private UInt32 userVersion;
        private bool isModified;
        /// <summary>
        /// Length prefix read from the reply; being one byte, it limits the name to 255 chars.
        /// </summary>
        private byte resNameLength;
        private byte codeType;
        private IsaResourceMode resourceMode;
        private string resourceName;

        public UInt16 ResourceNumber
        {
            get
            {
                return resourceNumber;
            }
        }
        public UInt32 ResourceRdcc
        {
            get
            {
                return resourceRdcc;
            }
        }
        public UInt32 ResourceCrc
        {
            get
            {
                return resourceCrc;
            } 
        }
        public UInt32 ModuleCrc
        {
            get
            {
                return moduleCrc;
            } 
        }
        public UInt32 ModuleSize
        {
            get
            {
                return moduleSize;
            }
        }
        public UInt32 CompileDate
        {
            get
            {
                return compileDate;
            }
        }
        public UInt32 CompileVersion
        {
            get
            {
                return compileVersion;
            }
        }
        public UInt32 UserVersion
        {
            get
            {
                return userVersion;
            }
        }
        public bool IsModified
        {
            get
            {
                return isModified;
            }
        }
        public byte CodeType
        {
            get
            {
                return codeType;
            }
        }
        public IsaResourceMode ResourceMode
        {
            get
            {
                return resourceMode;
            }
        }
        public string ResourceName
        {
            get
            {
                return resourceName;
            }
        }

#region Constructor 

        /// <summary>
        /// The constructor of the class.
        /// </summary>
        public CipResourceGetPouInfo()
        {
            requestCode = ISA_RQ_RESPOU_INFOGET;
            // 17 is ten more than the seven body bytes: one leading byte, the two-byte resource
            // number and the four-byte POU number.
            requestSize = (uint)17L;

            reservedByte = 0;

            resourceRdcc = 0;
            resourceCrc = 0;
            moduleCrc = 0;
            moduleSize = 0;
            compileDate = 0;
            compileVersion = 0;
            userVersion = 0;
            isModified = false;     
            codeType = ISA_RESCODETYPE_TIC; // TIC by default;
            resourceMode = IsaResourceMode.IsaResModeNoResource;
            resourceName = "";
        }
#endregion 

        /// <summary>
        /// CipResourceGetPouInfo. 
        /// </summary>
        public bool SendResourceGetPouInfo(NetworkStream theNetStream, BinaryReader br,
                                            UInt16 theResNumber, UInt32 thePouNumber, UInt16 notificationID)
        {
            try
            {
                bool commTest = true;

                // Clears results left by an earlier call on this instance before the new request
                // goes out.
                resourceRdcc = 0;
                resourceCrc = 0;
                moduleCrc = 0;
                moduleSize = 0;
                compileDate = 0;
                compileVersion = 0;
                userVersion = 0;
                isModified = false;
                codeType = ISA_RESCODETYPE_TIC; // TIC by default;
                resourceMode = IsaResourceMode.IsaResModeNoResource;
                resourceName = "";

                // Stored just before SendMessage so BuildBodyForNet writes the caller's numbers.
                resourceNumber = theResNumber;
                pouNumber = thePouNumber;

                commTest = SendMessage(theNetStream, br, notificationID);

                return commTest;
            }
            catch (IOException excpt)
            {
                etcpStatus = EtcpError.Etcp_Err_TimeOut;
                OpcForm.OPCLog.Error("SendResourceGetPouInfo : Timeout ", excpt);
                throw;
            }
            catch (Exception exp)
            {
                etcpStatus = EtcpError.Etcp_Err_SystemException;
                OpcForm.OPCLog.Error("SendResourceGetPouInfo : Exception ", exp);
                throw;
            }
            finally
            {
                // Runs on every exit path, including after a rethrow.
                Dispose();
            }
        }
        public override void BuildBodyForNet(BinaryWriter bw)
        {
            bw.Write((byte)retCheck);
            if (BitConverter.IsLittleEndian)
            {
                bw.WriteLittleEndianUInt16(resourceNumber);
            }
            else
            {
                bw.Write(resourceNumber);
            }
            if (BitConverter.IsLittleEndian)
            {
                bw.WriteLittleEndianUInt32(pouNumber);
            }
            else
            {
                bw.Write(pouNumber);
            }
        }

        public override void ReadBodyFromNet(BinaryReader br)
        {
            if (BitConverter.IsLittleEndian)
            {
                // The resource number from the reply overwrites the one that was sent.
                resourceNumber = br.ReadLittleEndianUInt16();
            }
            else
            {
                resourceNumber = br.ReadUInt16();
            }

            // Four reserved bytes are read and discarded so that the following four-byte values
            // start at the right place.
            reservedByte = br.ReadByte();
            reservedByte = br.ReadByte();
            reservedByte = br.ReadByte();
            reservedByte = br.ReadByte();

            // Seven four-byte values follow in a fixed order: RDCC, resource CRC, module CRC,
            // module size, compile date, compile version and user version. Reading them in another
            // order would shift every later field.
            if (BitConverter.IsLittleEndian)
            {
                resourceRdcc = br.ReadLittleEndianUInt32();
            }
            else
            {
                resourceRdcc = br.ReadUInt32();
            }
            if (BitConverter.IsLittleEndian)
            {
                resourceCrc = br.ReadLittleEndianUInt32();
            }
            else
            {
                resourceCrc = br.ReadUInt32();
            }
            if (BitConverter.IsLittleEndian)
            {
                moduleCrc = br.ReadLittleEndianUInt32();
            }
            else
            {
                moduleCrc = br.ReadUInt32();
            }
            if (BitConverter.IsLittleEndian)
            {
                moduleSize = br.ReadLittleEndianUInt32();
            }
            else
            {
                moduleSize = br.ReadUInt32();
            }
            if (BitConverter.IsLittleEndian)
            {
                compileDate = br.ReadLittleEndianUInt32();
            }
            else
            {
                compileDate = br.ReadUInt32();
            }
            if (BitConverter.IsLittleEndian)
            {
                compileVersion = br.ReadLittleEndianUInt32();
            }
            else
            {
                compileVersion = br.ReadUInt32();
            }
            if (BitConverter.IsLittleEndian)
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
            // The mode is read as a signed byte, so raw values 128 to 255 become negative before
            // the cast to IsaResourceMode.
            resourceMode = (IsaResourceMode)br.ReadSByte();

            // Convert byte array to string
            resNameLength = br.ReadByte();
            // Example: a length byte of 4 followed by "RES1" and a zero byte gives ResourceName
            // "RES1"; a length of 0 gives an empty name but still reads the terminator.
            char[] strIn = new char[resNameLength];
            strIn = br.ReadChars(strIn.Length);
            // The zero byte after the name is read and dropped so the reader ends past the whole
            // body.
            br.ReadByte();
            // ReadChars returns fewer chars if the stream ends first, so the name can be shorter
            // than resNameLength.
            resourceName = new String(strIn);

        }
    }
}
