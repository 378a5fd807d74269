// ETCP form of CipHotRestartSave (CipHotRestartSave.cs): the same request, sent over the ETCP link.
using System;
using System.Net.Sockets;
using System.IO;

namespace ZalveLia.OPC.DA
{
    /// <summary>
    /// Asks the controller to create a named save area for hot restart.
    /// </summary>
    class EtcpHotRestartSave: EtcpMessageProc
    {
        private const byte  ISA_RQ_HOT_SAVE         = 0x32;     /* Request DSA creation for hot restart			*/


        #region Fields creation
        private byte reservedByte;                              // Reserved and should be set to 0
        private byte dsaNameSize;                               // Max Size DSA Name - 31
        private string dsaName;                                 // DSA Name to create
        #endregion

        public EtcpHotRestartSave()
        {
            requestCode = ISA_RQ_HOT_SAVE;
            reservedByte = 0;
            dsaNameSize = 0;
        }

        public bool SendHotRestartSave(NetworkStream theNetStream, BinaryReader br, string theDsaName, UInt16 notificationID)
        {
            try
            {
                bool bResponse = true;

                dsaName = theDsaName;
                // The length must fit in the single length byte. Because a string's length is
                // never negative, only lengths 0 to 255 pass.
                if (dsaName.Length > 255 )
                    return false;
                dsaNameSize = (byte)dsaName.Length;

                // Header, then two counted bytes, then the reserved byte, the length byte, the
                // name and two more bytes. A 5-character name gives header size plus 10.
                requestSize = EtcpMessageCode.ETCP_RQ_HDR_SIZE;         // Send Message has not CIP Header
                requestSize++;
                requestSize++;                                          // Reserved
                requestSize++;                                          // Length Dsa Name
                requestSize += (UInt32)dsaName.Length;                  // DSA Name
                requestSize++;
                requestSize++;                                          // Zero null terminated string

                bResponse = SendMessage(theNetStream, br, notificationID);
                return bResponse;
            }
            catch (System.IO.IOException ex)
            {
                etcpStatus = EtcpError.Etcp_Err_TimeOut;
                OpcForm.OPCLog.Error("SendHotRestartSave : Timeout ", ex);
                throw;
            }
            catch (Exception e)
            {
                etcpStatus = EtcpError.Etcp_Err_SystemException;
                OpcForm.OPCLog.Error("SendHotRestartSave : Exception ", e);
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
            bw.Write(dsaNameSize);
            char[] szdsaName = dsaName.ToCharArray();
            // The name is written through BinaryWriter's default UTF-8 encoding, so a non-ASCII
            // name takes more bytes than dsaName.Length.
            bw.Write(szdsaName);
            // Null terminator after the name.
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
