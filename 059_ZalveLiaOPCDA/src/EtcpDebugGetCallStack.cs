#define WRITE_LOGS

using System;
using System.IO;
using System.Net.Sockets;

namespace ZalveLia.OPC.DA
{
    /// <summary>
    /// Summary description for EtcpDebugGetCallStack.
    /// </summary>
    internal class EtcpDebugGetCallStack : EtcpMessageProc
    {

        private const byte  ISA_RQ_DBG_CALLSTACK_GET     = 57;
        /// <summary>
        /// This is both the capacity of callStackList and the maximum count sent in the request, so
        /// the two always stay equal.
        /// </summary>
        private const ushort MAX_CALL_STACK_ENTRY_IN_LIST = 32;
        public const byte  ISA_RESCODETYPE_TIC  = 1;
        public const byte  ISA_RESCODETYPE_SCC  = 2;

        byte reservedByte;
        ushort callStackEntryStartRank;
        ushort callStackEntryTotalCount;
        ushort callStackEntryCountInList;
        Str_call_stack[] callStackList;
        bool  stackOverflow;

        // list Index
        int index;

        /* 
        Properties 
        */
        public ushort CallStackEntryTotalCount
        {
            get { return callStackEntryTotalCount; }
        }
        public ushort CallStackEntryCountInList
        {
            get { return callStackEntryCountInList; }
        }
        public bool StackOverflow
        {
            get { return stackOverflow; }
        }
        public ushort CallStackEntryMaxCountInLIst
        {
            get { return MAX_CALL_STACK_ENTRY_IN_LIST; }
        }
        /// <summary>
        /// Returns the current entry and advances, but stops at the last one. Once the end is
        /// reached, every further read returns the last entry again. With an empty list it returns
        /// an all-zero entry. Call ResetListIndex to iterate again.
        /// </summary>
        public Str_call_stack NextCallStackEntry
        {
            get
            {
                if (callStackEntryCountInList != 0)
                {
                    Str_call_stack returnStr = callStackList[index];
                    if (index < (callStackEntryCountInList - 1))
                    {
                        index++;
                    }
                    return returnStr;
                }
                else
                {
                    Str_call_stack returnEmpty;
                    returnEmpty.pouNumber = 0;
                    returnEmpty.sfcVA = 0;
                    returnEmpty.codeType = 0;
                    returnEmpty.instanceVA = 0;
                    return returnEmpty;
                }
            }
        }

        public EtcpDebugGetCallStack()
        {		
            requestCode             = ISA_RQ_DBG_CALLSTACK_GET; // the request code for our task.
			requestSize             = MSG_FIXED_HEADER_SIZE;	// minimal requestSize is the size of the fix header.
			requestSize             += 1+2+2;	                // plus the reserved byte, the start rank and the max count.
			reservedByte            = 0;		                // data to send (here reserved byte)
			callStackEntryStartRank = 0;		                
            callStackEntryCountInList = 0;
            callStackEntryTotalCount = 0;
            callStackList           = new Str_call_stack[MAX_CALL_STACK_ENTRY_IN_LIST];
            stackOverflow           = false;
            index                   = 0;
        }

        public void ResetListIndex()
        {
            index = 0;
        }

		public bool SendDebugGetCallStack(
			NetworkStream theNetStream, 
			BinaryReader br,
            ushort theStartRank,
            ushort notificationID
			)
		{
		    try 
			{
				bool result = true;
                // Counts, overflow flag and index are cleared so that, if no reply body is read,
                // the properties describe an empty list.
                callStackEntryTotalCount  = 0;
                callStackEntryCountInList = 0;
                stackOverflow = false;
                index = 0;
			    callStackEntryStartRank = theStartRank;
				result = SendMessage(theNetStream, br, notificationID);
				return result;
            
			}
			    catch (IOException ex)
			{
				etcpStatus = EtcpError.Etcp_Err_TimeOut;
                OpcForm.OPCLog.Error("SendDebugGetCallStack : Timeout ", ex);
				throw;
            }
			catch (Exception ex) 
			{
                etcpStatus = EtcpError.Etcp_Err_SystemException;
                OpcForm.OPCLog.Error("SendDebugGetCallStack : Exception ", ex);
				throw;
			}
			finally 
			{
				Dispose();
			}
		}


        /* IEtcpByteConvertion Interface */
        public override void BuildBodyForNet(BinaryWriter bw)
        {
            bw.Write(reservedByte);             // 1 byte reserved

			// The body order is reserved byte, start rank, then maximum count, 5 bytes in all to
			// match requestSize.
			if (BitConverter.IsLittleEndian) 
			{
				bw.WriteLittleEndianUInt16(					// 2 bytes UInt16
					callStackEntryStartRank     // sort rank to start with
					);
			}
			else 
			{
				bw.Write(					// 2 bytes UInt16
					callStackEntryStartRank     // sort rank to start with
					);
			}
            if (BitConverter.IsLittleEndian)
            {
                bw.WriteLittleEndianUInt16(					// 2 bytes UInt16
                    MAX_CALL_STACK_ENTRY_IN_LIST     // Maximum number of call stack entry to return.
                    );
            }
            else
            {
                bw.Write(					// 2 bytes UInt16
                    MAX_CALL_STACK_ENTRY_IN_LIST     // Maximum number of call stack entry to return.
                    );
            }
        }

        public override void ReadBodyFromNet(BinaryReader br)
        {
			// The reply echoes a start rank, which overwrites the one sent.
			if (BitConverter.IsLittleEndian) 
			{
				callStackEntryStartRank = 			        //2 bytes ushort start rank
					br.ReadLittleEndianUInt16();            
			}
			else 
			{
				callStackEntryStartRank = 			        //2 bytes ushort start rank
					br.ReadUInt16();                        
			}
			if (BitConverter.IsLittleEndian) 
			{
				callStackEntryTotalCount = 			       //2 bytes ushort stack entry total count
					br.ReadLittleEndianUInt16();           
			}
			else 
			{
				callStackEntryTotalCount = 			       //2 bytes ushort stack entry total count
					br.ReadUInt16();                       
			}
			ushort receivedCountInList;
			if (BitConverter.IsLittleEndian) 
			{
				receivedCountInList = 			   //2 bytes ushort stack entry count in list
					br.ReadLittleEndianUInt16();           
			}
			else 
			{
				receivedCountInList = 			  //2 bytes ushort stack entry count in list
					br.ReadUInt16();                      
			}
			// The overflow flag sits between the counts and the entries. Reading it elsewhere
			// would misalign every entry.
			stackOverflow = br.ReadBoolean();              //1 byte bool stack overflow
            // The list keeps at most 32 entries, while the reply may announce more.
            callStackEntryCountInList = (ushort)Math.Min(receivedCountInList, callStackList.Length);
            // Every announced entry is read, 14 bytes each, even past capacity, so the stream
            // stays aligned. With 40 announced, 560 bytes are read and 32 are kept.
            for (ushort i=0 ;i < receivedCountInList ; i++)
            {
                Str_call_stack entry;
			    if (BitConverter.IsLittleEndian) 
			    {
                    entry.pouNumber = br.ReadLittleEndianUInt16();// 2 bytes pou number
				    entry.sfcVA     = br.ReadLittleEndianUInt32();// 4 bytes sfc number
                    entry.codeType  = br.ReadLittleEndianUInt32();// 4 bytes code type number
                    entry.instanceVA = br.ReadLittleEndianUInt32();// 4 bytes instance number
                   
			    }
			    else 
			    {
                    entry.pouNumber = br.ReadUInt16();	// 2 bytes pou number
				    entry.sfcVA     = br.ReadUInt32();	// 4 bytes sfc number
                    entry.codeType  = br.ReadUInt32();	// 4 bytes code type number
                    entry.instanceVA = br.ReadUInt32();	// 4 bytes instance number
                  
                }
                // Entries beyond capacity are consumed and dropped.
                if (i < callStackList.Length)
                {
                    callStackList[i] = entry;
                }
            }
        }
    }
}
