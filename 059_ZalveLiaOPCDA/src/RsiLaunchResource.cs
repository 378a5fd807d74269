// RSI form of EtcpLaunchResource (EtcpLaunchResource.cs): the same request, sent over the RSI link.
using System;
using System.IO;
using System.Net.Sockets;

namespace ZalveLia.OPC.DA
{
	/// <summary>
	/// Summary description for RsiLaunchResource.
	/// 060605 ajout de requestSize += 1/2/n committer vers 8.3
	/// </summary>
	internal class RsiLaunchResource : RsiMessageProc
	{
		private const byte ISA_RQ_CMG_KER_LAUNCH = 80;
	
		/// <summary>
		/// Request the local host node to launch a resource : 
		/// the ISA_RQ_CMG_KER_LAUNCH request message
		///	size is (8 + 1 + 1 + 2 + cmdLe + 1 + 1)
		///      cmdLe is the size of the command line name
		/// 
		/// 1 c Reserved byte (set to 0)
		/// 2 w Resource number to launch
		/// n s Command line
		/// 1   EGL_NULL_TERMINATE			
		/// </summary>
		public RsiLaunchResource()
		{
			this.requestCode = ISA_RQ_CMG_KER_LAUNCH;
			this.reservedByte = 0;
		}

		/// <summary>
		/// Send the ISA_RQ_CMG_KER_LAUNCH message to Server, then read the Server answer
		/// </summary>
		/// <param name="theNetStream"></param>
		/// <param name="br"></param>
		/// <param name="resNumber">resource number to launch</param>
		/// <param name="cmdLine">command line to launch </param>
		/// <param name="notificationID">TID</param>
		/// <returns></returns>
		public bool SendLaunchResource(System.IO.Stream theNetStream, BinaryReader br, 
			ushort resNumber, string cmdLine, ushort destResNumber, ushort rsiChannel)
		{
			
			try
			{
				bool retVal = true;
				this.resourceNumber = resNumber;
				// cmdLine must not be null. Its Length is read just below, and BuildBodyForNet
				// calls ToCharArray on it.
				this.commandLine = cmdLine;

				// The size depends on the command line, so it is recomputed on every send instead
				// of in the constructor. For example, "run" gives 8 + 1 + 1 + 2 + 3 + 1 + 1 = 17.
				this.requestSize = 8;		//EtcpRequestHeader
				this.requestSize += 1;			//	reservedByte
				this.requestSize += 1;			//	1 c Reserved byte (set to 0)
				this.requestSize += 2;			//	2 w Resource number to launch
				// This counts characters. It equals the bytes written only when every character
				// encodes to a single byte.
				this.requestSize += (uint) cmdLine.Length;		//	n s Command line
				this.requestSize += 1;			//	1 null to terminat ethe command line
				this.requestSize += 1;			//	byte : presence of input file

				retVal = SendMessage(theNetStream, br, destResNumber, rsiChannel);

				return retVal; //we got an answer from server
			}
			catch (IOException ex) 
			{
				this.rsiStatus = RsiError.Rsi_Err_TimeOut;
				OpcForm.OPCLog.Error("SendResourceLaunch : Timeout " , ex);
				throw;

			}
			catch (Exception ex) 
			{
				this.rsiStatus = RsiError.Rsi_Err_SystemException;
				OpcForm.OPCLog.Error("SendResourceLaunch : Exception " , ex);
				throw;
			}
			finally
			{
				Dispose();
			}
		}

		/// <summary>
		/// Write the body of the ISA_RQ_CMG_KER_LAUNCH message in network container
		/// </summary>
		/// <param name="bw"></param>
		public override void BuildBodyForNet(BinaryWriter bw)
		{
			bw.Write(this.reservedByte);
			
			if (BitConverter.IsLittleEndian)
			{
				bw.WriteLittleEndianUInt16(this.resourceNumber);
			}
			else
			{
				bw.Write(this.resourceNumber);
			}

			char[] cmdLineArray = this.commandLine.ToCharArray();
			bw.Write(cmdLineArray);
			// The string has no length prefix, so this zero byte marks its end.
			bw.Write((byte)0);				//EGL_NULL_TERMINATE
		}
		
		/// <summary>
		/// Read the body of the network container, no body in this answer
		/// </summary>
		/// <param name="br"></param>
		public override void ReadBodyFromNet(BinaryReader br)
		{

		}
		

		private byte reservedByte;
		private ushort resourceNumber;
		private string commandLine;
		
		
	}
}
