/*
 * Sends a request that adds a 32-bit CRC to the engine's CRC table, using the same store, send and
 * dispose pattern as the other messages. SendOnLineChangeCrcAdd copies its CRC argument into the
 * field that BuildBodyForNet writes, and the answer body is not parsed.
 */
using System;
using System.IO;
using System.Net.Sockets;

namespace ZalveLia.OPC.DA
{
    /// <summary>
    /// Summary description for EtcpOnLineChangeCrcAdd.
    /// </summary>
    internal class EtcpOnLineChangeCrcAdd : EtcpMessageProc
    {
        // ISA RSI MESSAGE CODE

        private const byte ISA_RQ_DWNMDF_RDBCRCADD = 46;		// Add readable CRC sections to the CRC table

        // ISA VARIABLES
        // Request packet
        private byte reservedByte1;
        private byte reservedByte2;
        private UInt32 deltaCRC;
        /// <summary>
        /// Whatever is set here is replaced by the argument of SendOnLineChangeCrcAdd before
        /// sending, so setting it beforehand does not change what is sent.
        /// </summary>
        public uint DeltaCRC
        {
            get
            {
                return deltaCRC;
            }
            set
            {
                deltaCRC = value;
            }
        }
        // FONCTIONS
        public EtcpOnLineChangeCrcAdd()
        {
            requestCode = ISA_RQ_DWNMDF_RDBCRCADD;
            // Fixed at 16 bytes. The body written below accounts for 6 of them: two single bytes
            // and the four-byte CRC.
            requestSize = 16;//sizeof(IsaRdbCrcAdd);//16 bytes
            reservedByte1 = 0;
            // The second leading byte is sent as 1, while the first is sent as 0.
            reservedByte2 = 1;
            deltaCRC = 0;
        }

        // Send EtcpOnLineChangeCrcAdd...
        public bool SendOnLineChangeCrcAdd(NetworkStream theNetStream, BinaryReader br,
                                                    UInt32 theDeltaCRC, UInt16 notificationID)
        {
            try
            {
                bool returnValue = true;

                deltaCRC = theDeltaCRC;
                returnValue = base.SendMessage(theNetStream, br, notificationID);

                return returnValue;
            }
            catch (IOException e)
            {
                //Timeout on netwok
                etcpStatus = EtcpError.Etcp_Err_TimeOut;
                OpcForm.OPCLog.Error("SendOnLineChangeCrcAdd : Timeout ", e);
                throw;
            }
            catch (Exception e) // most likely the network socket was closed (connection lost)
            {
                //connection lost
                etcpStatus = EtcpError.Etcp_Err_SystemException;
                OpcForm.OPCLog.Error("SendOnLineChangeCrcAdd : Exception ", e);
                throw;
            }
            finally
            {
                // Called on every path, including after a catch block has rethrown.
                Dispose();
            }
        }
        public override void BuildBodyForNet(BinaryWriter bw)
        {
            bw.Write(reservedByte1);
            bw.Write(reservedByte2);
            if (BitConverter.IsLittleEndian) BinaryStreamExtension.WriteLittleEndianUInt32(bw, deltaCRC); else
                bw.Write(deltaCRC);
        }

        public override void ReadBodyFromNet(BinaryReader br)
        {
        }
    }
}
