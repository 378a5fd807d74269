using System;
using System.IO;
using System.Net.Sockets;


namespace ZalveLia.OPC.DA
{
	/// <summary>
	/// Summary description for CipCustomCommandClass.
	/// 061228 mirror command
	/// </summary>
		

	internal class CipCustomCommand : CipMessageProc
	{
		private byte reservedByte;
		private uint commandCode;
		private uint param1;
		private uint param2;
		private uint param3;
		private uint param4;
		private uint serverState;
		private uint returnCode;
		private string rcSring;
		

		private const byte ISA_RQ_SRV_CMD = 61;

		/// <summary>
		/// These codes are separate from EtcpCustomCommand's own. The IEC61850 stop value here is
		/// 32, where that class uses 26.
		/// </summary>
		public const uint ISA_SRV_CMD_RQ_START_FOV		= 22;
		public const uint ISA_SRV_CMD_RQ_STOP_FOV		= 23;
        public const uint ISA_SRV_CMD_RQ_MIRROR_STATE = 24;
        public const uint ISA_SRV_CMD_RQ_IEC61850_START = 25;
        public const uint ISA_SRV_CMD_RQ_IEC61850_STOP = 32;
		
		#region properties
		/// <summary>
		/// Response of a custom command message
		/// 4 d Server State
		/// 4 d Return code
		/// char array to receive 'ok' or 'abort'
		/// </summary>
		public uint ServerState
		{
			get
			{
				return this.serverState;
			}
		}
		/// <summary>
		/// Custom return code
		/// </summary>
		public uint ReturnCode
		{
			get
			{
				return this.returnCode;
			}
		}
		/// <summary>
		/// custom return code description
		/// </summary>
		public string ReturnCodeString
		{
			get
			{
				return this.rcSring;

			}
		}

		#endregion


		/// <summary>
		/// Custom command request message
		/// 1 c Reserved byte
		/// 4 d Command code
		/// 4 d Param1
		/// 4 d Param2
		/// 4 d Param3
		/// 4 d Param4
		/// </summary>
		/// <param name="resNum">resource number</param>
		public CipCustomCommand(ushort resNum)
		{
			this.requestCode			= ISA_RQ_SRV_CMD;
			// 8 + 2 + 1 + 4 * 5 = 31 bytes. The body is the reserved byte, the command code and
			// four 4-byte parameters.
			this.requestSize			= 8 + 2 + 1 + 4 + 4 + 4 + 4 + 4;	
			this.reservedByte			= 0;
			this.commandCode			= 0;
			this.param1				= 0;
			this.param2				= 0;
			this.param3				= 0;
			this.param4				= 0;
			this.serverState			= 0;
			this.returnCode			= 0;
			// "nil" stands until a description has been read from an answer.
			this.rcSring				= "nil";


		}	

		/// <summary>
		/// Send the SendCustomCommand message to Server, then read the Server answer
		/// </summary>
		/// <param name="theNetStream"></param>
		/// <param name="br"></param>
		/// <param name="theCommand">custom command ID</param>
		/// <param name="theParameters">array of task parameters</param>
		/// <param name="notificationID">opc notification ID </param>
		/// <returns>true when the operation is successfull</returns>
		public bool SendCustomCommand(NetworkStream theNetStream, BinaryReader br, 
			uint theCommand, uint[] theParameters, ushort notificationID )
		{
			
			try
			{
				bool retVal = true;

				//prepare parameters
				if (theParameters.Length != 4)
				{
					//error
					return false;
				}

				// This line is reached only with exactly four parameters. Any other length returns
				// false without sending.
				this.commandCode	= theCommand;
				
				this.param1			= theParameters[0];
				this.param2			= theParameters[1];
				this.param3			= theParameters[2];
				this.param4			= theParameters[3];

				// Results from an earlier send are cleared before this one.
				this.serverState	= 0;
				this.returnCode		= 0;
				this.rcSring		= "nil";

				retVal = SendMessage(theNetStream, br, notificationID);

				return retVal; //we got an answer from server
			}
			catch (IOException ex) 
			{
				this.etcpStatus = EtcpError.Etcp_Err_TimeOut;
				OpcForm.OPCLog.Error("SendCustomCommand : Timeout " , ex);
				throw;

			}
			catch (Exception ex) 
			{
				this.etcpStatus = EtcpError.Etcp_Err_SystemException;
				OpcForm.OPCLog.Error("SendCustomCommand : Exception " , ex);
				throw;
			}
			finally
			{
				Dispose();
			}
		}



		/// <summary>
		/// Write the body of the SendCustomCommand message in network container
		/// 1 c Reserved byte
		/// 4 d Command code
		/// 4 d Param1
		/// 4 d Param2
		/// 4 d Param3
		/// 4 d Param4
		/// </summary>
		/// <param name="bw"></param>
		public override void BuildBodyForNet(BinaryWriter bw)
		{
			bw.Write(this.reservedByte);

			// The fields must go out in the order command code, param1 to param4, each 4 bytes, to
			// match the request layout.
			if (BitConverter.IsLittleEndian)
			{
				bw.WriteLittleEndianUInt32(this.commandCode);
			}
			else
			{
				bw.Write(this.commandCode);
			}
			
			if (BitConverter.IsLittleEndian)
			{
				bw.WriteLittleEndianUInt32(this.param1);
			}
			else
			{
				bw.Write(this.param1);
			}
			
			if (BitConverter.IsLittleEndian)
			{
				bw.WriteLittleEndianUInt32(this.param2);
			}
			else
			{
				bw.Write(this.param2);
			}
			
			if (BitConverter.IsLittleEndian)
			{
				bw.WriteLittleEndianUInt32(this.param3);
			}
			else
			{
				bw.Write(this.param3);
			}
			
			if (BitConverter.IsLittleEndian)
			{
				bw.WriteLittleEndianUInt32(this.param4);
			}
			else
			{
				bw.Write(this.param4);
			}
			
		}
		
		/// <summary>
		/// Read the body of the network container
		///4 d Server State
		///4 d Return code
		///r s 'ok' or 'abort'
		/// </summary>
		/// <param name="br"></param>
		public override void ReadBodyFromNet(BinaryReader br)
		{
			if (BitConverter.IsLittleEndian)
			{
				this.serverState = br.ReadLittleEndianUInt32();
			}
			else
			{
				this.serverState = br.ReadUInt32();
			}
			
			if (BitConverter.IsLittleEndian)
			{
				this.returnCode = br.ReadLittleEndianUInt32();
			}
			else
			{
				this.returnCode = br.ReadUInt32();
			}
			

			//read the description of the return code
			char chR = 'A';
			// The string is seeded with 'A' so it is never empty, and that first character is
			// stripped below. Reading 'o', 'k', 0 gives "OK".
			string rcCharStr = new string(chR, 1);
			
			// The loop ends only when a zero character is read.
			do
			{
				// ReadChar decodes through the reader's encoding, so one character may use more
				// than one byte.
				chR = br.ReadChar();
				if (chR != 0)
				{
					rcCharStr = rcCharStr + chR;
				}

			}while (  ((chR != 0) || (rcCharStr.Length > 256) ) );

			this.rcSring = rcCharStr.Remove(0,1);
			this.rcSring = this.rcSring.ToUpperInvariant();
		}



	}//CipCustomCommand
}//ns
