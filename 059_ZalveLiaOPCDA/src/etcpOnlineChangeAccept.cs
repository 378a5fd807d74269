/*
 * Accepts an online change on the controller by sending a 32-bit save options mask. The mask comes
 * from the constructor, which defaults to ISA_SPC_RESMDF_SAVE, or from SaveOptions.
 * SendOnLineChangeAccept passes it to the inherited SendMessage and disposes the instance
 * afterwards. ReadBodyFromNet replaces the stored mask with the one in the answer, so a reused
 * instance next sends the controller's echoed value.
 */
using System;
using System.Net.Sockets;
using System.IO;

namespace ZalveLia.OPC.DA
{
    class EtcpOnLineChangeAccept : EtcpMessageProc
    {
        const byte ISA_RQ_DWNMDF_DLT_ACCEPT = 34;   /** Request code for command downLoad_MDF(Accept) : code 34 (0x22) */

        #region DwnMDF_Dlt(Accept) commands
        /// <summary>
        /// Each of these values is a single bit that can be OR-ed, except ISA_SPC_RESALLSAVE, which
        /// equals ISA_SPC_RESCODE_SAVE | ISA_SPC_RESMDF_SAVE (1 | 2 = 3).
        /// </summary>
        const uint ISA_SPC_RESCODE_SAVE  =0x00000001; /** Save Code                             */
        const uint ISA_SPC_RESMDF_SAVE   =0x00000002; /** Save Code (for OnLine Change)         */
        const uint ISA_SPC_RESSYM_SAVE   =0x00000004; /** Save the symbol file                  */
        const uint ISA_SPC_RESALLSAVE    =0x00000003; /** Save code and the symbol file         */
	    #endregion

        #region class data
        uint saveOptions;
        #endregion

        #region class properties

        public uint SaveOptions
        {
            set { saveOptions = value; }
            get { return saveOptions; }
        }

        #endregion

        public EtcpOnLineChangeAccept()
        {
            this.requestCode = ISA_RQ_DWNMDF_DLT_ACCEPT;
            // A fixed size, because the body holds only the 4-byte mask.
            requestSize = 14; /* Request Size of DwnMDF_Dlt(Accept) : 14Bytes */

            saveOptions = ISA_SPC_RESMDF_SAVE;
        }

        /// <summary>
        /// Takes a mask built from the flags above; for example, 1 | 4 = 5 selects code save plus
        /// symbol file save.
        /// </summary>
        public EtcpOnLineChangeAccept(uint saveOpt)
        {
            this.requestCode = ISA_RQ_DWNMDF_DLT_ACCEPT;
            requestSize = 14; /* Request Size of DwnMDF_Dlt(Accept) : 14Bytes */

            this.saveOptions = saveOpt;
        }

        /// <summary>
        /// Sends whatever saveOptions holds at the time of the call; nothing is reset before the
        /// send.
        /// </summary>
        public bool SendOnLineChangeAccept(NetworkStream theNetStream, BinaryReader br, UInt16 notificationID)
        {
            try
            {
                bool bRetVal = true;
                bRetVal = SendMessage(theNetStream, br, notificationID);
                return bRetVal;
            }
            catch (IOException e)
            {
                this.etcpStatus = EtcpError.Etcp_Err_TimeOut;
                OpcForm.OPCLog.Error("SendOnLineChangeAccept : Timeout ", e);
                throw;
            }
            catch (Exception e)
            {
                this.etcpStatus = EtcpError.Etcp_Err_SystemException;
                OpcForm.OPCLog.Error("SendOnLineChangeAccept : Exception ", e);
                throw;
            }
            finally
            {
                Dispose();
            }
        }

        public override void BuildBodyForNet(BinaryWriter bw)
        {
            if (BitConverter.IsLittleEndian == true)
                bw.WriteLittleEndianUInt32(saveOptions);
            else
                bw.Write(saveOptions);
        }

        public override void ReadBodyFromNet(BinaryReader br)
        {
            if (BitConverter.IsLittleEndian == true)
            saveOptions = br.ReadLittleEndianUInt32();
            else
                saveOptions = br.ReadUInt32();
        }
    }
}
