// ETCP form of CipDownloadFileInit (CipDownloadFileInit.cs): the same request, sent over the ETCP link.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;

namespace ZalveLia.OPC.DA
{
    /// <summary>
    /// Starts a file download; the name is sent in a fixed 31-character field.
    /// </summary>
    class EtcpDownloadFileInit : EtcpMessageProc
    {
        private const byte ISA_RQ_DWN_FIL_INIT = 0x3A;  // Download Project

        private const byte MAX_FILE_NAME = 31;          // Length of Prj name 

        private byte reservedByte;
        private string fileName;

        public string FileName
        {
            get
            {
                return fileName;
            }
            set
            {
                fileName = value;
            }
        }

        #region Constructor

        /// <summary>
        /// The constructor of the class.
        /// </summary>
        /// <param name="theFileName">Name of file.</param>
        public EtcpDownloadFileInit(string theFileName)
        {
            requestCode = ISA_RQ_DWN_FIL_INIT;
            
            // Fixed size: header, a reserved byte, the 31-character name and a terminating zero.
            requestSize = (uint)43L;

            reservedByte = 0;
            
            fileName = theFileName;
        }
        #endregion

        /// <summary>
        /// EtcpDownloadFileInit. 
        /// </summary>
        public bool SendDownloadFileInit(NetworkStream theNetStream, BinaryReader br, UInt16 notificationID)
        {

            try
            {
                bool commTest = true;

                commTest = SendMessage(theNetStream, br, notificationID);

                return commTest;
            }
            catch (IOException excpt)
            {
                etcpStatus = EtcpError.Etcp_Err_TimeOut;
                OpcForm.OPCLog.Error("SendDownloadFileInit : Timeout ", excpt);
                throw;
            }
            catch (Exception exp)
            {
                etcpStatus = EtcpError.Etcp_Err_SystemException;
                OpcForm.OPCLog.Error("SendDownloadFileInit : Exception ", exp);
                throw;
            }
            finally
            {
                Dispose();
            }
        }
      
        public override void BuildBodyForNet(BinaryWriter bw)
        {
            bw.Write(reservedByte);
			
			// Longer names are cut to 31 characters, and the stored FileName is changed too.
			if (fileName.Length > MAX_FILE_NAME)
			{
				fileName = fileName.Remove(MAX_FILE_NAME);
			}
			
			// Shorter names are padded with zero characters so the field is always 31 wide;
			// example: a 10-character name gets 21 zeros.
			char[] charArray = new char[MAX_FILE_NAME-fileName.Length];
			string remainDataString = new string(charArray);
			
			fileName = fileName + remainDataString;
			
            char [] strIn = fileName.ToCharArray();   
          
            bw.Write(strIn);              

            // Terminating zero after the padded name.
            bw.Write((byte) 0);   
        }

        public override void ReadBodyFromNet(BinaryReader br)
        {

        }
       
    }
}
