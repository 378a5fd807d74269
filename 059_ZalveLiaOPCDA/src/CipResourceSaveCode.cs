#define WRITE_LOGS

using System;
using System.IO;
using System.Net.Sockets;

namespace ZalveLia.OPC.DA
{
    /// <summary>
    /// Summary description for CipResourceSaveCode.
    /// </summary>
    internal class CipResourceSaveCode : CipMessageProc
    {
        uint saveFlags;
        readonly byte ISA_RQ_CTL_RESSAVE = 26;	// 0X1A for CIP only
        
		
        /// <summary>
        /// Without flags, saveFlags stays 0 until SendResourceSaveCode sets it.
        /// </summary>
        public CipResourceSaveCode()
        {		
            // the request code for our task.
			requestCode = ISA_RQ_CTL_RESSAVE;
			// minimal requestSize is the size of the fix header.
			requestSize = MSG_FIXED_HEADER_SIZE;	
			// plus the size of data to send.
			requestSize += 4;
        }

        /// <summary>
        /// Both constructors fix the body at 4 bytes, which hold the flags.
        /// </summary>
        public CipResourceSaveCode(
			uint theSaveFlags	// 4 bytes composed of ISA_CMGE_... flags 
			)
       {		
            // the request code for our task.
			requestCode = ISA_RQ_CTL_RESSAVE;
			// minimal requestSize is the size of the fix header.
			requestSize = MSG_FIXED_HEADER_SIZE;	
			// plus the size of data to send.
			requestSize += 4;
			saveFlags = theSaveFlags;   
       }

		/// <summary>
		/// The flags argument replaces any value given to the constructor.
		/// </summary>
		public bool SendResourceSaveCode(
			NetworkStream theNetStream, 
			BinaryReader br,
            ushort notificationID,
			uint theSaveFlags	                        // 4 bytes composed of ISA_CMGE... flags.
            )
		{
		    try 
			{
		        saveFlags = theSaveFlags;               // The flags to send with the message
				bool result = true;
				result = SendMessage(theNetStream, br, notificationID);
				return result;
            
			}
			    catch (IOException ex)
			{
				etcpStatus = EtcpError.Etcp_Err_TimeOut;
                OpcForm.OPCLog.Error("SendResourceSaveCode : Timeout ", ex);
				throw;
            }
			catch (Exception ex) 
			{
                etcpStatus = EtcpError.Etcp_Err_SystemException;
                OpcForm.OPCLog.Error("SendResourceSaveCode : Exception ", ex);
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
		    if (BitConverter.IsLittleEndian) 
			{
				bw.WriteLittleEndianUInt32(					// 4 bytes size UInt32
					saveFlags			                    // the flags to send
					);
			}
			else 
			{
				bw.Write(					                // 4 bytes size UInt32
					saveFlags			                    // the flags to send
					);
			}
        }

        /// <summary>
        /// The reply is read back into saveFlags. After a send, the field holds the flags returned,
        /// not those sent.
        /// </summary>
        public override void ReadBodyFromNet(BinaryReader br)
        {
            if (BitConverter.IsLittleEndian)
            {
                saveFlags = br.ReadLittleEndianUInt32();    // 4 bytes saveFlags
            }
            else
            {
                saveFlags = br.ReadUInt32();                // 4 bytes saveFlags
            }
        }
    }
}
