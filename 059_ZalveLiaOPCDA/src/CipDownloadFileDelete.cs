using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.IO;

namespace ZalveLia.OPC.DA
{
    /// <summary>
    /// Deletes a file on the controller by name.
    /// </summary>
    class CipDownloadFileDelete : CipMessageProc
    {
        private const byte ISA_RQ_DWN_FIL_DEL   = 0x3C; /* Delete a file										*/

        private const byte  MAX_FILE_NAME       = 0x1F; /* Max File Name                                        */


        private byte reservedByte;                              // Reserved and should be set to 0
        /// <summary>
        /// Always sent as exactly 31 characters followed by a null byte.
        /// </summary>
        private string fileName;                                // 31 char without '\0'

        public string FileName
        {
            set { this.fileName = value; }
            get { return this.fileName; }
        }

        public CipDownloadFileDelete(string theFileName)
        {
            requestCode = ISA_RQ_DWN_FIL_DEL;
            requestSize = EtcpMessageCode.ETCP_DWN_FIL_DEL_REQ_SIZE;
            reservedByte = 0;
            fileName = theFileName;
        }

        public bool SendDownloadFileDelete(NetworkStream theNetStream, BinaryReader br, UInt16 notificationID)
        {
            try
            {
                bool bResponse = true;
                bResponse = SendMessage(theNetStream, br, notificationID);
                return bResponse;
            }
            catch (System.IO.IOException ex)
            {
                etcpStatus = EtcpError.Etcp_Err_TimeOut;
                OpcForm.OPCLog.Error("SendDownloadFileDelete : Timeout ", ex);
                throw;
            }
            catch (Exception e)
            {
                etcpStatus = EtcpError.Etcp_Err_SystemException;
                OpcForm.OPCLog.Error("SendDownloadFileDelete : Exception ", e);
                throw;
            }
            finally
            {
                Dispose();
            }
        }

        #region EtcpMessageProc Implementation

        public override void BuildBodyForNet(BinaryWriter bw)
        {
            bw.Write(reservedByte);

            // Longer names are cut to 31 characters and shorter ones padded with zeros, as in the init
            // request. This also overwrites FileName, so the property returns the adjusted name after a send.
            if (fileName.Length > MAX_FILE_NAME)     // Max File Name 31 or 0x1F
                fileName = fileName.Remove(MAX_FILE_NAME);
            fileName = fileName.PadRight(MAX_FILE_NAME, '\0');

            // The name is written through BinaryWriter's default UTF-8 encoding, so non-ASCII
            // characters make the body longer than the fixed request size.
            char[] szfileName = fileName.ToCharArray();
            bw.Write(szfileName);
            bw.Write((byte)0);
        }

        #endregion

        #region EtcpMessageProc Implementation

        public override void ReadBodyFromNet(BinaryReader br)
        {
        }
        #endregion
    }
}
