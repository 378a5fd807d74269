/*
 * Sends an enhanced I/O lock request for a block of memory given by a virtual address and a size.
 * SendIoLockEnh stores both values and sends them through the base RSI SendMessage with the
 * destination resource and channel. On failure it records a status code and rethrows, and it calls
 * Dispose in every case. The answer body is not parsed, so the boolean from SendMessage is the
 * only result.
 */
using System;
using System.IO;

namespace ZalveLia.OPC.DA
{
    /// <summary>
    /// Summary description for RsiLock.
    /// </summary>
    internal class RsiLock : RsiMessageProc
    {
        // ISA RSI MESSAGE CODE

        private const byte ISA_RQ_IO_LOCK_ENH = 62;				// Lock response packets issued by the engine (enhanced)

        // ISA VARIABLES
        // Request packet
        private byte reservedByte;
        private UInt32 varVA;
        private UInt32 varSize;

        // FONCTIONS
        public RsiLock()
        {
            requestCode = ISA_RQ_IO_LOCK_ENH;
            // Fixed at 30 bytes. The body below contributes 9 of them: one reserved byte, then the
            // address and the size at four bytes each.
            requestSize = 30;
            reservedByte = 0;
            varVA = 0;
            varSize = 0;
        }

        public bool SendIoLockEnh(Stream theNetStream, BinaryReader br,
                                    UInt32 theVA, UInt32 theSize, UInt16 destResNumber, UInt16 rsiChannel)
        {
            try
            {
                bool returnValue = true;

                varVA = theVA;
                varSize = theSize;
                returnValue = base.SendMessage(theNetStream, br, destResNumber, rsiChannel);//RSITELEGRAM

                return returnValue;
            }
            catch (IOException e)
            {
                //Timeout on netwok
                rsiStatus = RsiError.Rsi_Err_TimeOut;
                OpcForm.OPCLog.Error("SendIoLockEnh : Timeout ", e);
                throw;
            }
            catch (Exception e) // most likely the network socket was closed (connection lost)
            {
                //connection lost
                rsiStatus = RsiError.Rsi_Err_SystemException;
                OpcForm.OPCLog.Error("SendIoLockEnh : Exception ", e);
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
            if (BitConverter.IsLittleEndian) BinaryStreamExtension.WriteLittleEndianUInt32(bw, varVA); else
                bw.Write(varVA);
            if (BitConverter.IsLittleEndian) BinaryStreamExtension.WriteLittleEndianUInt32(bw, varSize); else
                bw.Write(varSize);
        }

        /// <summary>
        /// Empty: the answer body is not read.
        /// </summary>
        public override void ReadBodyFromNet(BinaryReader br)
        {
        }
    }
}
