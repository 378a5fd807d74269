#define WRITE_LOGS

using System;
using System.IO;
using System.Net.Sockets;

namespace ZalveLia.OPC.DA
{
    /// <summary>
    /// Summary description for CipHotRestartRestore.
    /// </summary>
    internal class CipHotRestartRestore:  CipMessageProc
    {
        private const byte ISA_RQ_HOT_REALIZE = 49;

        bool safeRestore;
        uint errorInfo;

        public bool SafeRestore
        {
            get { return safeRestore; }
            set { safeRestore = value; }
        }

        public uint ErrorInfo
        {
            get { return errorInfo; }
        }
        /// <summary>
        /// The body is a single byte, the safe-restore flag, so requestSize is fixed here once.
        /// </summary>
        public CipHotRestartRestore()
        {
            requestCode = ISA_RQ_HOT_REALIZE;	// the request code for our task.
            requestSize = MSG_FIXED_HEADER_SIZE;// minimal requestSize is the size of the fix header.
            requestSize += 1;                   // plus the size of data to send.
            safeRestore = true;     //by default
        }
        
		public bool SendHotRestartRestore(
			NetworkStream theNetStream, 
			BinaryReader br,
            bool theSafeFlag,
            ushort notificationID
			)
		{
		    try 
			{
				bool result = true;
                safeRestore = theSafeFlag;
                // By default we suppose the restore is OK.
                errorInfo = 0;             
				result = SendMessage(theNetStream, br, notificationID);
				return result;
            
			}
			    catch (IOException ex)
			{
				etcpStatus = EtcpError.Etcp_Err_TimeOut;
				OpcForm.OPCLog.Error("SendHotRestartRestore : Timeout ", ex);
				throw;
            }
			catch (Exception ex) 
			{
                etcpStatus = EtcpError.Etcp_Err_SystemException;
                OpcForm.OPCLog.Error("SendHotRestartRestore : Exception ", ex);
				throw;
			}
			finally 
			{
				// Dispose runs after every send, whether it succeeded or threw.
				Dispose();
			}
		}

        /* IEtcpByteConvertion Interface */
        public override void BuildBodyForNet(BinaryWriter bw)
        {
            // BinaryWriter writes a bool as one byte, 1 for true and 0 for false. This is the one
            // byte added to requestSize.
            bw.Write(safeRestore);
        }

        public override void ReadBodyFromNet(BinaryReader br)
        {
			// The reply body is only the 4-byte error information.
			if (BitConverter.IsLittleEndian) 
			{
				errorInfo =   br.ReadLittleEndianUInt32();    // 4 bytes errorInfo
			}
			else 
			{
				errorInfo =   br.ReadUInt32();                // 4 bytes errorInfo
			}
       }
    }
}
