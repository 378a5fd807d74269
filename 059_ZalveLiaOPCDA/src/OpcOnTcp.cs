/*
 * Builds and parses binary request packets for three message families (ETCP, CIP and RSI) that are
 * exchanged with a remote resource over a stream. Each request class sets its request code and
 * request size, then a Send method copies the caller's arguments into fields and hands the stream
 * and reader to the inherited SendMessage. The BuildBodyForNet and ReadBodyFromNet overrides write
 * the outgoing body from those fields and parse reply fields back into them, which the read-only
 * properties then expose. Every Send method shares one error pattern: an IOException sets a
 * timeout status, any other exception sets a system-exception status, both are logged and
 * rethrown, and Dispose runs in a finally block. Each multi-byte field is written or read through
 * a branch on the host's byte order.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.IO.Ports;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using log4net;
using ZalveLia.OPC.Globalization;

namespace ZalveLia.OPC.DA
{
	//**********************************************************************************
	// This class describes the ETCP file upload request packet.
	//**********************************************************************************
	class EtcpUploadFilePacket : EtcpMessageProc
	{
		/// <summary>
		/// Request code for the file upload request, and the longest file ID accepted. A
		/// 32-character ID makes SendUploadFilePacket return false before anything is sent.
		/// </summary>
		const byte ISA_RQ_UPLOAD = 117;
		const byte MAX_FILE_NAME = 31;

		/// <summary>
		/// Always 0. It is the first byte of the outgoing body but is not read back from the reply.
		/// </summary>
		private byte reservedByte;
		private UInt16 resourceNumber;
		private UInt32 packetSize;
		private UInt32 packetOffset;
		/// <summary>
		/// Character count of fileID, set in SendUploadFilePacket and written as a single byte
		/// ahead of the characters.
		/// </summary>
		private byte fileIDsize;
		private string fileID;

		/// <summary>
		/// Filled only when a reply carries a packet size of zero. In that case the reply holds a
		/// file size instead of data.
		/// </summary>
		private UInt32 fileSize;
		/// <summary>
		/// Allocated by SendUploadFilePacket to the requested packet size. ReadBodyFromNet uses its
		/// length as the upper bound for the reply size, then replaces it with the bytes actually
		/// received.
		/// </summary>
		private byte[] packetData;

		public string FileID
		{
			get { return fileID; }
			set { fileID = value; }
		}

		public UInt16 ResourceNumber
		{
			get { return resourceNumber; }
			set { resourceNumber = value; }
		}
		public UInt32 PacketSize
		{
			get { return packetSize; }
			set { packetSize = value; }
		}
		public UInt32 PacketOffset
		{
			get { return packetOffset; }
			set { packetOffset = value; }
		}
		public UInt32 FileSize
		{
			get { return fileSize; }
		}
		public byte[] FileData
		{
			get { return packetData; }
		}

		/// <summary>
		/// requestSize is not set here because it depends on the file ID length.
		/// SendUploadFilePacket computes it.
		/// </summary>
		public EtcpUploadFilePacket()
			: base()
		{
			this.requestCode = ISA_RQ_UPLOAD;
			this.reservedByte = 0;
			this.resourceNumber = 1;
			this.packetSize = 0;
			this.packetOffset = 0;
			this.fileID = "";
			this.fileIDsize = 0;
			this.fileSize = 0;
		}

		public bool SendUploadFilePacket (System.Net.Sockets.NetworkStream theNetStream, BinaryReader br, 
										  UInt16 theResNumber, string theFileID, UInt32 theFilePacketSize, 
										  UInt32 theFilePacketOffset, UInt16 notificationID)
		{
			try
			{
				bool ok = true;

				// Example: an ID of 31 characters passes and one of 32 returns false. The early
				// return still runs Dispose through the finally block.
				if ( theFileID.Length > MAX_FILE_NAME )
				{
					return false;
				}

				this.fileID = theFileID;
				this.fileIDsize = (byte) theFileID.Length ;
				this.packetSize = theFilePacketSize;
				this.packetOffset = theFilePacketOffset;
				this.resourceNumber = theResNumber;
				// This buffer's length is the limit checked when the reply is parsed. A reply
				// larger than the requested packet size is therefore rejected.
				this.packetData = new byte[this.packetSize];
				this.fileSize = 0;

				// Size is 10 plus the 13 fixed body bytes plus one byte per ID character. For ID
				// "ab" the sum is 10+2+4+4+1+2+1+1 = 25. That matches 10 plus the 15 bytes
				// BuildBodyForNet writes for that ID (1+2+4+4+1+2+1).
				this.requestSize = 10;
				this.requestSize += 2; // sizeof(UInt16);
				this.requestSize += 4; // sizeof(UInt32);
				this.requestSize += 4; // sizeof(UInt32);
				this.requestSize += 1; // sizeof(UInt8);
				this.requestSize += (UInt32)theFileID.Length;
				this.requestSize += 1; // sizeof(UInt8);
				this.requestSize += 1; // sizeof(UInt8);

				// The bool from the inherited SendMessage is returned unchanged. Exceptions from
				// it reach the catch blocks below.
				ok = this.SendMessage(theNetStream, br, notificationID);				

				return ok;
			}
			catch ( System.IO.IOException ex)
			{
				this.etcpStatus = EtcpError.Etcp_Err_TimeOut;
				OpcForm.OPCLog.Error("SendUploadFilePacket : Timeout ", ex);
				throw;
			} 
			catch ( Exception ex)
			{
				this.etcpStatus = EtcpError.Etcp_Err_SystemException;
				OpcForm.OPCLog.Error("SendUploadFilePacket : Exception ", ex);
				throw;		
			} finally {
				// Runs on every exit path: normal return, the early false return for a long ID,
				// and after either rethrow.
				this.Dispose();
			}
		}

		//------------------------------------------------------------------------------
		// Build the body of the message for sending
		//------------------------------------------------------------------------------
		public override void BuildBodyForNet(BinaryWriter bw)
		{
			// Body order is reserved byte, resource number, packet size, packet offset, ID length
			// byte, ID characters, then a zero terminator. The length byte does not count the
			// terminator.
			bw.Write(this.reservedByte);

			// On little-endian hosts the extension writer is used. Otherwise BinaryWriter.Write is
			// called directly. Every multi-byte field in this file follows the same branch.
			if (BitConverter.IsLittleEndian) {
				bw.WriteLittleEndianUInt16(this.resourceNumber);
			} else {
				bw.Write (this.resourceNumber);
			}

			if (BitConverter.IsLittleEndian) {
				bw.WriteLittleEndianUInt32(this.packetSize);
			} else {
				bw.Write(this.packetSize);
			}

			if (BitConverter.IsLittleEndian) {
				bw.WriteLittleEndianUInt32(this.packetOffset);
			} else {
				bw.Write(this.packetOffset);
			}

			bw.Write(this.fileIDsize);
			char [] temChar = this.fileID.ToCharArray();
			// Write(char[]) encodes the characters with the writer's encoding, then the single
			// zero byte below closes the string.
			bw.Write(temChar);
			bw.Write((byte)0);							// 00 for the end of the string	
		}

		//------------------------------------------------------------------------------
		// Read the body of the message from the received message
		//------------------------------------------------------------------------------
		public override void ReadBodyFromNet(BinaryReader br)
		{
			// Resource 
			if (BitConverter.IsLittleEndian) {
				// The reply begins directly with the resource number. Unlike the request, it has
				// no leading reserved byte.
				this.resourceNumber = br.ReadLittleEndianUInt16 ();
			} else {
				this.resourceNumber = br.ReadUInt16();
			}
			
			// PacketSize
			if (BitConverter.IsLittleEndian) {
				this.packetSize = br.ReadLittleEndianUInt32 ();
			} else {
				this.packetSize  = br.ReadUInt32();
			}

			// PacketOffset
			if (BitConverter.IsLittleEndian) {
				this.packetOffset = br.ReadLittleEndianUInt32 ();
			} else {
				this.packetOffset= br.ReadUInt32();
			}

			// A zero packet size in the reply means the next four bytes are the total file size
			// and no data bytes follow. A nonzero size means that many data bytes follow instead.
			if ( this.packetSize == 0 )
			{
				// FileSize
				if (BitConverter.IsLittleEndian) {
					this.fileSize = br.ReadLittleEndianUInt32 ();
				} else {
					this.fileSize  = br.ReadUInt32();
				}
				
			} else
			{
				// If no buffer was allocated, the cap is int.MaxValue, so the (int) cast below
				// cannot go negative. Example: requesting 512 bytes and receiving a reply size of
				// 600 throws InvalidDataException before any data is read.
				UInt32 maxPacketSize = (this.packetData != null) ? (UInt32)this.packetData.Length : int.MaxValue;
				if ( this.packetSize > maxPacketSize )
				{
					throw new InvalidDataException("Upload packet size " + this.packetSize + " exceeds requested size " + maxPacketSize);
				}
				// BinaryReader.ReadBytes returns fewer bytes than asked if the stream ends first,
				// so the stored array can be shorter than packetSize.
				this.packetData =  br.ReadBytes((int)this.packetSize);
			}

			// After the data comes a length byte, then as many characters as the current fileID
			// holds, then a terminator byte. The characters read are not stored anywhere.
			this.fileIDsize = br.ReadByte();
            char [] tempChar = new char[this.fileID.Length];
			tempChar = br.ReadChars(tempChar.Length);

			// for the 00 at the end of the string
			br.ReadByte();		
		}
	}

	//**********************************************************************************
	// This class describes the ETCP resource get pou information request packet.
	//**********************************************************************************
	class EtcpResourceGetPouInfo : EtcpMessageProc
	{
		/// <summary>
		/// Request code for the resource POU information request, plus the two public code-type
		/// values reported in the reply. TIC is the default until a reply arrives.
		/// </summary>
		const byte ISA_RQ_RESPOU_INFOGET = 113;

		public const byte ISA_RESCODETYPE_TIC = 1;
		public const byte ISA_RESCODETYPE_SCC = 2;

		private byte reservedByte;
		private UInt16	resourceNumber;
		private UInt32	pouNumber;
		private byte resNameLength;
		private UInt32 resourceRdcc;
		private UInt32 resourceCrc;
		private UInt32 moduleCrc;
		private UInt32 moduleSize;
		private UInt32 compileDate;
		private UInt32 compileVersion;
		private UInt32 userVersion;
		/// <summary>
		/// The fields below are filled only by ReadBodyFromNet and are exposed through read-only
		/// properties.
		/// </summary>
		private bool isModified;
		private byte codeType;
		/// <summary>
		/// Starts at the no-resource mode and is reset to it before every send.
		/// </summary>
		private IsaResourceMode	resourceMode;
		private string resourceName;

		public UInt16 ResourceNumber
		{
			get { return this.resourceNumber; }
		}

		public UInt32 ResourceRdcc
		{
			get { return this.resourceRdcc; }
		}

		public UInt32 ResourceCrc
		{
			get { return this.resourceCrc; }			
		}

		public UInt32 ModuleCrc
		{
			get { return this.moduleCrc; }	
		}

		public UInt32 ModuleSize
		{
			get { return this.moduleSize; }	
		}

		public UInt32 CompileDate
		{
			get { return this.compileDate; }	
		}

		public UInt32 CompileVersion
		{
			get { return this.compileVersion; }	
		}

		public UInt32 UserVersion
		{
			get { return this.userVersion; }
		}

		public bool IsModified
		{
			get { return this.isModified; }	
		}

		public byte CodeType
		{
			get { return this.codeType; }	
		}

		public IsaResourceMode ResourceMode
		{
			get { return this.resourceMode; }	
		}

		public string ResourceName
		{
			get { return this.resourceName; }
		}

		/// <summary>
		/// Size 17 is 10 plus the 7 body bytes BuildBodyForNet writes (1 + 2 + 4).
		/// </summary>
		public EtcpResourceGetPouInfo()
			:base()
		{
			this.requestCode = ISA_RQ_RESPOU_INFOGET;
			this.requestSize = 17;

			this.reservedByte = 0;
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
		}
		
		/// <summary>
		/// Every reply field is reset before sending. Values from an earlier call on this instance
		/// therefore do not survive if no reply is parsed.
		/// </summary>
		public bool SendResourceGetPouInfo(System.Net.Sockets.NetworkStream theNetStream, BinaryReader br, UInt16 theResNumber, 
										   UInt32 thePouNumber, UInt16 notificationID)
		{
			try
			{
				bool ok = true;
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
				this.resourceNumber = theResNumber;
				this.pouNumber = thePouNumber;

				ok = this.SendMessage(theNetStream, br, notificationID);

				return ok;
			}
			catch ( System.IO.IOException ex)
			{
				this.etcpStatus = EtcpError.Etcp_Err_TimeOut;
				OpcForm.OPCLog.Error("SendResourceGetPouInfo : Timeout ", ex);
				throw;
			} 
			catch ( Exception ex)
			{
				this.etcpStatus = EtcpError.Etcp_Err_SystemException;
				OpcForm.OPCLog.Error("SendResourceGetPouInfo : Exception ", ex);
				throw;		
			} finally {
				this.Dispose();
			}

		}

		//------------------------------------------------------------------------------
		// Build the body of the message for sending
		//------------------------------------------------------------------------------
		public override void BuildBodyForNet(BinaryWriter bw)
		{
			// The first body byte comes from the inherited retCheck value cast to a byte, not from
			// reservedByte.
			bw.Write((byte )this.retCheck);

			if (BitConverter.IsLittleEndian) {
				bw.WriteLittleEndianUInt16(this.resourceNumber);
			} else {
				bw.Write (this.resourceNumber);
			}
			
			if (BitConverter.IsLittleEndian) {
				bw.WriteLittleEndianUInt32(this.pouNumber);
			} else {
				bw.Write(this.pouNumber);
			}
		}

		//------------------------------------------------------------------------------
		// Read the body of the message from the received message
		//------------------------------------------------------------------------------
		public override void ReadBodyFromNet(BinaryReader br)
		{
			// Resource Number
			if (BitConverter.IsLittleEndian) {
				// Reply layout: resource number, four reserved bytes that are discarded, seven
				// UInt32 values, a bool byte, a code-type byte, a signed mode byte, and a
				// length-prefixed name.
				this.resourceNumber = br.ReadLittleEndianUInt16 ();
			} else {
				this.resourceNumber = br.ReadUInt16();
			}
			
			this.reservedByte = br.ReadByte();
			this.reservedByte = br.ReadByte();
			this.reservedByte = br.ReadByte();
			this.reservedByte = br.ReadByte();

			// The seven UInt32 fields are read in a fixed order: RDCC, resource CRC, module CRC,
			// module size, compile date, compile version, user version. Reordering these reads
			// would shift every later field.
			if (BitConverter.IsLittleEndian) {
				this.resourceRdcc = br.ReadLittleEndianUInt32 ();
			} else {
				this.resourceRdcc = br.ReadUInt32();
			}
			if (BitConverter.IsLittleEndian) {
				this.resourceCrc = br.ReadLittleEndianUInt32 ();
			} else {
				this.resourceCrc = br.ReadUInt32();
			}
			if (BitConverter.IsLittleEndian) {
				this.moduleCrc = br.ReadLittleEndianUInt32 ();
			} else {
				this.moduleCrc = br.ReadUInt32();
			}
			if (BitConverter.IsLittleEndian) {
				this.moduleSize = br.ReadLittleEndianUInt32 ();
			} else {
				this.moduleSize = br.ReadUInt32();
			}
			if (BitConverter.IsLittleEndian) {
				this.compileDate = br.ReadLittleEndianUInt32 ();
			} else {
				this.compileDate = br.ReadUInt32();
			}
			if (BitConverter.IsLittleEndian) {
				this.compileVersion = br.ReadLittleEndianUInt32 ();
			} else {
				this.compileVersion = br.ReadUInt32();
			}
			if (BitConverter.IsLittleEndian) {
				this.userVersion = br.ReadLittleEndianUInt32 ();
			} else {
				this.userVersion = br.ReadUInt32();
			}

			// BinaryReader.ReadBoolean consumes one byte and yields true for any nonzero value.
			this.isModified = br.ReadBoolean();

			this.codeType = br.ReadByte();
			// The mode is read as a signed byte before the enum cast, so negative mode values can
			// be represented.
			this.resourceMode = (IsaResourceMode) br.ReadSByte();

			// resource name
			this.resNameLength = br.ReadByte();
			// The name is prefixed by its character count. Example: length byte 4 followed by
			// "RES1" yields ResourceName "RES1". A length of 0 yields an empty name.
			char [] tempChar = new char[this.resNameLength];
			tempChar = br.ReadChars(tempChar.Length);

			// for the 00 at the end of the string, if needed
			br.ReadByte();
			this.resourceName = new string(tempChar);
		}
	}

	//**********************************************************************************
	// This class describes the ETCP read variable request packet.
	//**********************************************************************************
	class EtcpReadVariableBlock : IEtcpBodySerialization
	{
		/// <summary>
		/// Serializes one variable entry in a read-variable exchange rather than a whole message.
		/// Both directions use the same 13-byte layout: address (4), type (1), array size (4),
		/// value (4).
		/// </summary>
		private UInt32 variableVirtualAddress;
		private IsaVariableIXLSimpleType variableType;
		private UInt32 arraySize;
		/// <summary>
		/// Set only by ReadBodyFromNet. A newly built block writes 0 here because nothing else
		/// assigns it.
		/// </summary>
		private UInt32 theValue;
		
		public UInt32 VariableVA
		{
			get { return this.variableVirtualAddress; }	
			set { this.variableVirtualAddress = value; }
		}

		public IsaVariableIXLSimpleType VariableType
		{
			get { return this.variableType; }	
			set {this.variableType = value; }	
		}

		public UInt32 ArraySize
		{
			get { return this.arraySize; }
			set { this.arraySize = value; }	
		}

		public UInt32 VariableValue
		{
			get { return this.theValue; }	
		}

		/// <summary>
		/// Leaves every field at zero, for use when the block is filled by ReadBodyFromNet.
		/// </summary>
		public EtcpReadVariableBlock()
			:base()
		{
		
		}

		/// <summary>
		/// Sets the address, type and array size for a request. The value stays 0.
		/// </summary>
		public EtcpReadVariableBlock(UInt32 varVA, IsaVariableIXLSimpleType varType, UInt32 arraySz)
		{
			this.variableVirtualAddress = varVA;
			this.variableType = varType;
			this.arraySize = arraySz;
		}

		//------------------------------------------------------------------------------
		// Body Serialization of EtcpReadVariableBlock
		//------------------------------------------------------------------------------
		public void BuildBodyForNet(BinaryWriter bw)
		{
			if (BitConverter.IsLittleEndian) {
				bw.WriteLittleEndianUInt32(this.variableVirtualAddress);
			} else {
				bw.Write (this.variableVirtualAddress);
			}

			// The type enum goes out as a single byte and comes back through a cast from one byte.
			bw.Write((byte)this.variableType);

			if (BitConverter.IsLittleEndian) {
				bw.WriteLittleEndianUInt32(this.arraySize);
			} else {
				bw.Write(this.arraySize);
			}

			if (BitConverter.IsLittleEndian) {
				bw.WriteLittleEndianUInt32(this.theValue);
			} else {
				bw.Write(this.theValue);
			}
		}

		public void ReadBodyFromNet(BinaryReader br)
		{
			if (BitConverter.IsLittleEndian) {
				this.variableVirtualAddress = br.ReadLittleEndianUInt32 ();
			} else {
				this.variableVirtualAddress = br.ReadUInt32();
			}
			
			this.variableType = (IsaVariableIXLSimpleType)br.ReadByte();
			
			if (BitConverter.IsLittleEndian) {
				this.arraySize = br.ReadLittleEndianUInt32 ();
			} else {
				this.arraySize = br.ReadUInt32();
			}
			
			if (BitConverter.IsLittleEndian) {
				this.theValue = br.ReadLittleEndianUInt32 ();
			} else {
				this.theValue = br.ReadUInt32();
			}
		}

	}

	//**********************************************************************************
	// This class describes password request packet.
	//**********************************************************************************
	class EtcpPasswordCheck : EtcpMessageProc
	{
		/// <summary>
		/// Request code for the password check request. Passwords longer than 8 characters are
		/// truncated, not rejected.
		/// </summary>
		const byte ISA_RQ_CONFPASSWD_CHECK = 121;
		const byte MAX_PWD_NAME = 8;

		/// <summary>
		/// Output of PasswordFunctions.EncryptPassword8, written verbatim as the whole request
		/// body.
		/// </summary>
		private byte[] passwordEncrypted;

		public EtcpPasswordCheck()
			: base()
		{
			this.requestCode = ISA_RQ_CONFPASSWD_CHECK;
			this.requestSize = 18;
		}

		public bool SendPasswordCheck(NetworkStream theNetStream, System.IO.BinaryReader br, string thePwd, UInt16 notificationID)
		{
			try
			{
				bool ok = true;
				// Example: "secret123" (9 characters) becomes "secret12" via Remove(8). Shorter
				// passwords pass through unchanged.
				if ( thePwd.Length > MAX_PWD_NAME )
				{
					thePwd = thePwd.Remove(MAX_PWD_NAME );
				}

				char [] thePassword = thePwd.ToCharArray();
				this.passwordEncrypted = PasswordFunctions.EncryptPassword8 (thePassword) ;

				ok = this.SendMessage(theNetStream, br, notificationID);

				return ok;
			}
			catch ( System.IO.IOException ex)
			{
				this.etcpStatus = EtcpError.Etcp_Err_TimeOut;
				OpcForm.OPCLog.Error("SendPasswordCheck : Timeout ", ex);
				throw;
			} 
			catch ( Exception ex)
			{
				this.etcpStatus = EtcpError.Etcp_Err_SystemException;
				OpcForm.OPCLog.Error("SendPasswordCheck : Exception ", ex);
				throw;		
			} finally {
				this.Dispose();
			}        
		}

		//------------------------------------------------------------------------------
		// Build the body of the message for sending
		//------------------------------------------------------------------------------
		public override void BuildBodyForNet(BinaryWriter bw)
		{
			// No length prefix is written. The body is exactly the bytes the encryption call
			// returned.
			bw.Write(this.passwordEncrypted);
		}

		//------------------------------------------------------------------------------
		// Read the body of the message from the received message
		//------------------------------------------------------------------------------
		public override void ReadBodyFromNet(BinaryReader br)
		{
		}
	}

	//**********************************************************************************
	// This class describes the ETCP resource allocate request packet.
	//**********************************************************************************
	class EtcpDownloadPouAlloc : EtcpMessageProc
	{
		/// <summary>
		/// Request code for the POU allocation request. Its body is empty, so the request size is
		/// the bare 10.
		/// </summary>
		const byte ISA_RQ_DWN_POU_ALLOC = 18;
		public EtcpDownloadPouAlloc()
			: base()
		{
			this.requestCode = ISA_RQ_DWN_POU_ALLOC;
			this.requestSize = 10;
		}

		/// <summary>
		/// Sends only the header-level request. The result is whatever SendMessage reports.
		/// </summary>
		public bool SendDownloadPouAlloc(NetworkStream theNetStream, BinaryReader br, UInt16 notificationID)
		{
			try
			{
				bool ok = true;

				ok = this.SendMessage(theNetStream, br, notificationID);

				return ok;
			}
			catch ( System.IO.IOException ex)
			{
				this.etcpStatus = EtcpError.Etcp_Err_TimeOut;
				OpcForm.OPCLog.Error("SendDownloadPouAlloc : Timeout ", ex);
				throw;
			} 
			catch ( Exception ex)
			{
				this.etcpStatus = EtcpError.Etcp_Err_SystemException;
				OpcForm.OPCLog.Error("SendDownloadPouAlloc : Exception ", ex);
				throw;		
			} finally {
				this.Dispose();
			}        
		}

		//------------------------------------------------------------------------------
		// Build the body of the message for sending
		//------------------------------------------------------------------------------
		public override void BuildBodyForNet(BinaryWriter bw)
		{
		}

		//------------------------------------------------------------------------------
		// Read the body of the message from the received message
		//------------------------------------------------------------------------------
		public override void ReadBodyFromNet(BinaryReader br)
		{
		}
	}

	//**********************************************************************************
	// This class describes the ETCP remove breakpoint request packet.
	//**********************************************************************************
	class EtcpDebugRemoveBreakpoint : EtcpMessageProc
	{
		/// <summary>
		/// Request code for the breakpoint removal request. Size 17 is 10 plus the 7 body bytes:
		/// reserved (1), POU number (2), step ID (4).
		/// </summary>
		const byte ISA_RQ_DBG_BKP_REM = 54;

		private byte reservedByte;
		private Str_breakpoint breakpointToRemove;

		public EtcpDebugRemoveBreakpoint()
			: base()
		{
			this.requestCode = ISA_RQ_DBG_BKP_REM;
			this.requestSize = 17;

			this.reservedByte = 0;
			// Default breakpoint values, replaced by the caller's breakpoint in
			// SendDebugRemoveBreakpoint.
			this.breakpointToRemove.pouNumber = 0;
			this.breakpointToRemove.stepID = 0;
		}

		public bool SendDebugRemoveBreakpoint(NetworkStream theNetStream, BinaryReader br, Str_breakpoint theBreakpoint, UInt16 notificationID)
		{
			try
			{
				bool ok = true;

				// The whole breakpoint value is stored before sending, and BuildBodyForNet reads
				// both of its fields from here.
				this.breakpointToRemove = theBreakpoint;

				ok = this.SendMessage(theNetStream, br, notificationID);

				return ok;
			}
			catch ( System.IO.IOException ex)
			{
				this.etcpStatus = EtcpError.Etcp_Err_TimeOut;
				OpcForm.OPCLog.Error("SendDebugRemoveBreakpoint : Timeout ", ex);
				throw;
			} 
			catch ( Exception ex)
			{
				this.etcpStatus = EtcpError.Etcp_Err_SystemException;
				OpcForm.OPCLog.Error("SendDebugRemoveBreakpoint : Exception ", ex);
				throw;		
			} finally {
				this.Dispose();
			}        
		}

		//------------------------------------------------------------------------------
		// Build the body of the message for sending
		//------------------------------------------------------------------------------
		public override void BuildBodyForNet(BinaryWriter bw)
		{
			bw.Write(this.reservedByte);

			// Both breakpoint fields share one byte-order branch: POU number as 16 bits, then step
			// ID as 32 bits.
			if (BitConverter.IsLittleEndian) {
				bw.WriteLittleEndianUInt16(this.breakpointToRemove.pouNumber);
				bw.WriteLittleEndianUInt32(this.breakpointToRemove.stepID);
			} else {
				bw.Write (this.breakpointToRemove.pouNumber);
				bw.Write (this.breakpointToRemove.stepID);
			}
		}

		//------------------------------------------------------------------------------
		// Read the body of the message from the received message
		//------------------------------------------------------------------------------
		public override void ReadBodyFromNet(BinaryReader br)
		{
		}
	}

	//**********************************************************************************
	// This class describes the CIP resource stop request packet.
	//**********************************************************************************
	class CipResourceStop: CipMessageProc
	{
		/// <summary>
		/// Request code for the CIP resource stop request. Its body is empty, so the size is 10.
		/// Errors set the inherited etcpStatus, as in the ETCP classes.
		/// </summary>
		const byte ISA_RQ_CTL_RESSTOP = 25;

		public CipResourceStop()
			: base()
		{
			this.requestCode = ISA_RQ_CTL_RESSTOP;
			this.requestSize = 10;
		}

		/// <summary>
		/// Carries no arguments beyond the stream, reader and notification ID. The stop request has
		/// no parameters.
		/// </summary>
		public bool SendResourceStop(NetworkStream theNetStream, BinaryReader br, UInt16 notificationID)	
		{
			try
			{
				bool ok = true;

				ok = this.SendMessage(theNetStream, br, notificationID);

				return ok;
			}
			catch ( System.IO.IOException ex)
			{
				this.etcpStatus = EtcpError.Etcp_Err_TimeOut;
				OpcForm.OPCLog.Error("SendResourceStop : Timeout ", ex);
				throw;
			} 
			catch ( Exception ex)
			{
				this.etcpStatus = EtcpError.Etcp_Err_SystemException;
				OpcForm.OPCLog.Error("SendResourceStop : Exception ", ex);
				throw;		
			} finally {
				this.Dispose();
			}
		}

		//------------------------------------------------------------------------------
		// Build the body of the message for sending
		//------------------------------------------------------------------------------
		public override void BuildBodyForNet(BinaryWriter bw)
		{
		}

		//------------------------------------------------------------------------------
		// Read the body of the message from the received message
		//------------------------------------------------------------------------------
		public override void ReadBodyFromNet(BinaryReader br)
		{
		}
	}

	//**********************************************************************************
	// This class describes the CIP debug execute step packet.
	//**********************************************************************************
	class CipDebugExecuteStep : CipMessageProc
	{
		/// <summary>
		/// Request code for the debug step execution request. Size 12 is 10 plus the reserved byte
		/// and the command byte.
		/// </summary>
		const byte ISA_RQ_DBG_EXECUTE = 56;

		private byte reservedByte;
		private IsaStepCommand stepCommand;

		public CipDebugExecuteStep()
			: base()
		{
			this.requestCode = ISA_RQ_DBG_EXECUTE;
			this.requestSize = 12;

			this.reservedByte = 0;
			// Unknown command until SendDebugExecuteStepCommand stores the caller's command.
			this.stepCommand = IsaStepCommand.IsaStepCmdUnknown;
		}

		public bool SendDebugExecuteStepCommand(NetworkStream theNetStream, System.IO.BinaryReader br, IsaStepCommand theStepCommand, UInt16 notificationID)
		{
			try
			{
				bool ok = true;

				this.stepCommand = theStepCommand;

				ok = this.SendMessage(theNetStream, br, notificationID);

				return ok;
			}
			catch ( System.IO.IOException ex)
			{
				this.etcpStatus = EtcpError.Etcp_Err_TimeOut;
				OpcForm.OPCLog.Error("SendDebugExecuteStepCommand : Timeout ", ex);
				throw;
			} 
			catch ( Exception ex)
			{
				this.etcpStatus = EtcpError.Etcp_Err_SystemException;
				OpcForm.OPCLog.Error("SendDebugExecuteStepCommand : Exception ", ex);
				throw;		
			} finally {
				this.Dispose();
			}
		}

		//------------------------------------------------------------------------------
		// Build the body of the message for sending
		//------------------------------------------------------------------------------
		public override void BuildBodyForNet(BinaryWriter bw)
		{
			bw.Write(this.reservedByte);
			// The step command enum is sent as a single byte after the reserved byte.
			bw.Write((byte)stepCommand);
		}

		//------------------------------------------------------------------------------
		// Read the body of the message from the received message
		//------------------------------------------------------------------------------
		public override void ReadBodyFromNet(BinaryReader br)
		{
		}
	}

	//**********************************************************************************
	// This class describes the RSI resource get RDCC request packet.
	//**********************************************************************************
	class RsiResourceGetRdcc : RsiMessageProc
	{
		/// <summary>
		/// Request code for the RSI RDCC query. For the RSI classes, size is 21 plus the body
		/// bytes, so 22 here covers the single reserved byte.
		/// </summary>
		const byte ISA_RQ_TGT_RDCCGET = 119;

		private UInt32 resourceRdcc;
		private byte reservedByte;
		public UInt32 ResourceRdcc
		{
			get { return this.resourceRdcc; }
		}

		public RsiResourceGetRdcc()
			: base()
		{
			this.requestCode = ISA_RQ_TGT_RDCCGET;
			this.requestSize = 22;

			this.reservedByte = 0;
			this.resourceRdcc = 0;
		}

		/// <summary>
		/// RSI requests take any Stream plus a destination resource number and an RSI channel.
		/// Errors go to rsiStatus instead of etcpStatus.
		/// </summary>
		public bool SendResourceGetRdcc(System.IO.Stream theNetStream, BinaryReader br, UInt16 destResNumber, UInt16 rsiChannel)
		{
			try
			{
				bool ok = true;

				// Reset so a failed exchange leaves ResourceRdcc at 0 rather than a value from an
				// earlier call.
				this.resourceRdcc = 0;

				ok = this.SendMessage(theNetStream, br, destResNumber, rsiChannel);

				return ok;
			}
			catch ( System.IO.IOException ex)
			{
				// Same handling as the ETCP requests, but recorded in the RSI status field.
				this.rsiStatus = RsiError.Rsi_Err_TimeOut;
				OpcForm.OPCLog.Error("SendResourceGetRdcc : Timeout ", ex);
				throw;
			} 
			catch ( Exception ex)
			{
				this.rsiStatus = RsiError.Rsi_Err_SystemException;
				OpcForm.OPCLog.Error("SendResourceGetRdcc : Exception ", ex);
				throw;		
			} finally {
				this.Dispose();
			}        
		}

		//------------------------------------------------------------------------------
		// Build the body of the message for sending
		//------------------------------------------------------------------------------
		public override void BuildBodyForNet(BinaryWriter bw)
		{
			bw.Write(this.reservedByte);
		}

		//------------------------------------------------------------------------------
		// Read the body of the message from the received message
		//------------------------------------------------------------------------------
		public override void ReadBodyFromNet(BinaryReader br)
		{
			// RDCC
			if (BitConverter.IsLittleEndian) {
				// The reply body is a single UInt32 RDCC value.
				this.resourceRdcc = br.ReadLittleEndianUInt32 ();
			} else {
				this.resourceRdcc = br.ReadUInt32();
			}
		}
	}

	//**********************************************************************************
	// This class describes the RSI cleanup RDCC request packet.
	//**********************************************************************************
	class RsiOnLineChangeClean : RsiMessageProc
	{
		/// <summary>
		/// Request code for the online-change cleanup request. Its body is empty, so the size is
		/// the bare 21.
		/// </summary>
		const byte ISA_RQ_DWNMDF_CLEAN = 33;

		public RsiOnLineChangeClean()
			: base()
		{
			this.requestCode = ISA_RQ_DWNMDF_CLEAN;
			this.requestSize = 21;
		}

		public bool SendOnLineChangeClean(System.IO.Stream theNetStream, BinaryReader br, UInt16 destResNumber, UInt16 rsiChannel)
		{
			try
			{
				bool ok = true;

				ok = this.SendMessage(theNetStream, br, destResNumber, rsiChannel);

				return ok;
			}
			catch ( System.IO.IOException ex)
			{
				this.rsiStatus = RsiError.Rsi_Err_TimeOut;
				OpcForm.OPCLog.Error("SendOnLineChangeClean : Timeout ", ex);
				throw;
			} 
			catch ( Exception ex)
			{
				this.rsiStatus = RsiError.Rsi_Err_SystemException;
				OpcForm.OPCLog.Error("SendOnLineChangeClean : Exception ", ex);
				throw;		
			} finally {
				this.Dispose();
			}        
		}

		//------------------------------------------------------------------------------
		// Build the body of the message for sending
		//------------------------------------------------------------------------------
		public override void BuildBodyForNet(BinaryWriter bw)
		{
		}

		//------------------------------------------------------------------------------
		// Read the body of the message from the received message
		//------------------------------------------------------------------------------
		public override void ReadBodyFromNet(BinaryReader br)
		{
		}
	}

	//**********************************************************************************
	// This class describes the RSI download DSA hot restart request packet.
	//**********************************************************************************
	class RsiHotRestartSave : RsiMessageProc
	{
		/// <summary>
		/// Request code for the hot restart save request. The size depends on the name length and
		/// is computed in SendHotRestartSave.
		/// </summary>
		const byte ISA_RQ_HOT_SAVE = 50;

		private byte reservedByte;
		private byte dsaNameSize;
		private string dsaName;

		public RsiHotRestartSave()
			: base()
		{
			this.requestCode = ISA_RQ_HOT_SAVE;
			this.reservedByte = 0;
			this.dsaNameSize = 0;
		}

		public bool SendHotRestartSave(System.IO.Stream theNetStream, BinaryReader br, string theDsaName, UInt16 destResNumber, UInt16 rsiChannel)
		{
			try
			{
				bool ok = true;

				// The name is stored before the length check, so a rejected name still replaces
				// the previous one in this instance.
				this.dsaName = theDsaName;

				// The length travels in one byte, so 255 characters is the maximum. A
				// 256-character name returns false without sending.
				if ( theDsaName.Length > 255)
				{
					return false;
				}
				this.dsaNameSize = (byte) theDsaName.Length ;

				// Size is 24 plus one byte per name character. For "DSA1" that is 28, which is 21
				// plus the 7 body bytes: reserved (1), length (1), four characters, terminator
				// (1).
				this.requestSize = 16;
				this.requestSize += 1; // sizeof(UInt8);
				this.requestSize += 1; // sizeof(UInt8);
				this.requestSize += 1; // sizeof(UInt8)
				this.requestSize += (UInt32)dsaName.Length;
				this.requestSize += 1; // sizeof(UInt8);
				this.requestSize += 4; // sizeof(UInt32)
				
				ok = this.SendMessage(theNetStream, br, destResNumber, rsiChannel);

				return ok;
			}
			catch ( System.IO.IOException ex)
			{
				this.rsiStatus = RsiError.Rsi_Err_TimeOut;
				OpcForm.OPCLog.Error("SendHotRestartSave : Timeout ", ex);
				throw;
			} 
			catch ( Exception ex)
			{
				this.rsiStatus = RsiError.Rsi_Err_SystemException;
				OpcForm.OPCLog.Error("SendHotRestartSave : Exception ", ex);
				throw;		
			} finally {
				this.Dispose();
			}        
		}

		//------------------------------------------------------------------------------
		// Build the body of the message for sending
		//------------------------------------------------------------------------------
		public override void BuildBodyForNet(BinaryWriter bw)
		{
			// Body order is reserved byte, name length byte, name characters, then a zero
			// terminator.
			bw.Write(this.reservedByte);
			bw.Write(dsaNameSize);
			char [] temChar = this.dsaName.ToCharArray();
			bw.Write(temChar);
			bw.Write((byte)0);		// 0 for the end of the string
		}

		//------------------------------------------------------------------------------
		// Read the body of the message from the received message
		//------------------------------------------------------------------------------
		public override void ReadBodyFromNet(BinaryReader br)
		{
		}
	}

	//**********************************************************************************
	// This class describes the RSI get IXL buffer size request packet.
	//**********************************************************************************
	class RsiGetIxlBufferSize : RsiMessageProc
	{
		/// <summary>
		/// Request code for the IXL buffer size query. Its body is empty, so the size is the bare
		/// 21.
		/// </summary>
		const byte ISA_RQ_TGT_GETIXLBUFSZ = 123;

		private UInt32 clientToServerBufferSize;
		private UInt32 serverToClientBufferSize;

		public RsiGetIxlBufferSize()
			: base()
		{
			this.requestCode = ISA_RQ_TGT_GETIXLBUFSZ;
			this.requestSize = 21;
		}

		public UInt32 ClientToServerBufferSize
		{
			get { return this.clientToServerBufferSize; }
		}

		public UInt32 ServerToClientBufferSize
		{
			get { return this.serverToClientBufferSize; }
		}

		public bool SendGetIxlBufferSize(System.IO.Stream theNetStream, BinaryReader br, UInt16 destResNumber, UInt16 rsiChannel)
		{
			try
			{
				bool ok = true;

				// Both sizes are reset so they read 0 if no reply is parsed.
				this.clientToServerBufferSize = 0;
				this.serverToClientBufferSize = 0;

				ok = this.SendMessage(theNetStream, br, destResNumber, rsiChannel);

				return ok;
			}
			catch ( System.IO.IOException ex)
			{
				this.rsiStatus = RsiError.Rsi_Err_TimeOut;
				OpcForm.OPCLog.Error("SendGetIxlBufferSize : Timeout ", ex);
				throw;
			} 
			catch ( Exception ex)
			{
				this.rsiStatus = RsiError.Rsi_Err_SystemException;
				OpcForm.OPCLog.Error("SendGetIxlBufferSize : Exception ", ex);
				throw;		
			} finally {
				this.Dispose();
			}        
		}

		//------------------------------------------------------------------------------
		// Build the body of the message for sending
		//------------------------------------------------------------------------------
		public override void BuildBodyForNet(BinaryWriter bw)
		{
		}

		//------------------------------------------------------------------------------
		// Read the body of the message from the received message
		//------------------------------------------------------------------------------
		public override void ReadBodyFromNet(BinaryReader br)
		{
			// clientToServerBufferSize
			if (BitConverter.IsLittleEndian) {
				// Two UInt32 values follow in a fixed order: client-to-server size first, then
				// server-to-client size.
				this.clientToServerBufferSize = br.ReadLittleEndianUInt32 ();
			} else {
				this.clientToServerBufferSize = br.ReadUInt32();
			}
			
			// serverToClientBufferSize
			if (BitConverter.IsLittleEndian) {
				this.serverToClientBufferSize = br.ReadLittleEndianUInt32 ();
			} else {
				this.serverToClientBufferSize = br.ReadUInt32();
			}
		}
	}

	//**********************************************************************************
	// This class describes the RSI download config packet request packet.
	//**********************************************************************************
	class RsiDownloadConfigPacket : RsiMessageProc
	{
		/// <summary>
		/// Request code for the configuration packet download. The size grows with the chunk length
		/// and is computed in SendDownloadConfigPacket.
		/// </summary>
		const byte ISA_RQ_DWN_CONF_PKT = 17;

		private byte reservedByte;
		private UInt32 configPacketOffset;
		private UInt32 configPacketSize;
		/// <summary>
		/// Chunk bytes supplied by the caller. The array is held, not copied, and written as-is.
		/// </summary>
		private byte[] configPacketData;

		public RsiDownloadConfigPacket()
			: base()
		{
			this.requestCode = ISA_RQ_DWN_CONF_PKT;
			this.reservedByte = 0;
			this.configPacketSize = 0;
			this.configPacketOffset = 0;
		}

		public bool SendDownloadConfigPacket(System.IO.Stream theNetStream, BinaryReader br, UInt32 cfgPacketOffset, byte[] cfgPacketData, UInt16 destResNumber, UInt16 rsiChannel)
		{
			try
			{
				bool ok = true;

				this.configPacketData = cfgPacketData;
				// The size comes from the array length. A null array throws here, which the
				// generic catch records as a system exception before rethrowing.
				this.configPacketSize = ( UInt32 ) cfgPacketData.Length;
				this.configPacketOffset = cfgPacketOffset;

				// Size is 32 plus the chunk length. For a 100-byte chunk that is 132, which is 21
				// plus the 111 body bytes: three reserved, size (4), offset (4), data (100).
				this.requestSize = 16;
				this.requestSize += 4;
				this.requestSize += 8; // 2 * sizeof(UInt32)
				this.requestSize += this.configPacketSize;
				this.requestSize += 4;//sizeof(UInt32);

				ok = this.SendMessage(theNetStream, br, destResNumber, rsiChannel);

				return ok;
			}
			catch ( System.IO.IOException ex)
			{
				this.rsiStatus = RsiError.Rsi_Err_TimeOut;
				OpcForm.OPCLog.Error("SendDownloadConfigPacket : Timeout ", ex);
				throw;
			} 
			catch ( Exception ex)
			{
				this.rsiStatus = RsiError.Rsi_Err_SystemException;
				OpcForm.OPCLog.Error("SendDownloadConfigPacket : Exception ", ex);
				throw;		
			} finally {
				this.Dispose();
			}        
		}

		//------------------------------------------------------------------------------
		// Build the body of the message for sending
		//------------------------------------------------------------------------------
		public override void BuildBodyForNet(BinaryWriter bw)
		{
			// Three reserved bytes lead the body, all written from the same zero field.
			bw.Write(this.reservedByte);
			bw.Write(this.reservedByte);

			bw.Write(this.reservedByte);

			if (BitConverter.IsLittleEndian) {
				bw.WriteLittleEndianUInt32(this.configPacketSize);
			} else {
				bw.Write(this.configPacketSize);
			}

			if (BitConverter.IsLittleEndian) {
				bw.WriteLittleEndianUInt32(this.configPacketOffset);
			} else {
				bw.Write(this.configPacketOffset);
			}

			// The data follows the offset with no extra prefix. The size field above is its only
			// length information.
			bw.Write(this.configPacketData);
		}

		//------------------------------------------------------------------------------
		// Read the body of the message from the received message
		//------------------------------------------------------------------------------
		public override void ReadBodyFromNet(BinaryReader br)
		{
			// Reply layout: two reserved bytes, then size and offset. No data bytes are read back,
			// so configPacketData keeps the caller's chunk.
			this.reservedByte = br.ReadByte();
			this.reservedByte = br.ReadByte();

			// configPacketSize
			if (BitConverter.IsLittleEndian) {
				this.configPacketSize = br.ReadLittleEndianUInt32 ();
			} else {
				this.configPacketSize  = br.ReadUInt32();
			}

			// configPacketOffset
			if (BitConverter.IsLittleEndian) {
				this.configPacketOffset = br.ReadLittleEndianUInt32 ();
			} else {
				this.configPacketOffset = br.ReadUInt32();
			}
		}
	}
}
