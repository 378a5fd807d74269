/*
 * Reads and writes a six-byte body: a four-byte error number, a one-byte return check and a
 * one-byte integrity flag. BuildBodyForNet and ReadBodyFromNet use the same field order, so a body
 * written by one is read back by the other.
 */
using System;
using System.IO;

namespace ZalveLia.OPC.DA
{
    class EtcpGenericAnswerBody : IEtcpBodySerialization
    {
        private UInt32 errNo;
        private IsaReturnedCheck rc_Trc;
        private byte integrityFlag;

        public uint ErrNo
        {
            get
            {
                return errNo;

            }
        }
        public IsaReturnedCheck Rc_Trc
        {
            get
            {
                return rc_Trc;
            }
        }

        public byte IntegrityFlag
        {
            get
            {
                return integrityFlag;
            }
            set
            {
                integrityFlag = value;
            }
        }

        /// <summary>
        /// integrityFlag is not set here and stays 0 until it is set or read.
        /// </summary>
        public EtcpGenericAnswerBody()
        {
            errNo = 0;
            rc_Trc = IsaReturnedCheck.ISA_RC_SUCCESSFUL;
        }
#region IEtcpBodySerialization Members

        public void BuildBodyForNet(BinaryWriter bw)
        {
            if (BitConverter.IsLittleEndian)
            {
                bw.WriteLittleEndianUInt32(errNo);
            }
            else
            {
                bw.Write(errNo);
            }
            // The enum is sent as one byte, so only its low eight bits go out.
            bw.Write((byte)rc_Trc);
            bw.Write(integrityFlag);
        }

        public void ReadBodyFromNet(BinaryReader br)
        {
            if (BitConverter.IsLittleEndian)
            {
                errNo = br.ReadLittleEndianUInt32();
            }
            else
            {
                errNo = br.ReadUInt32();
            }
            // The byte is cast without a range check, so values outside IsaReturnedCheck are kept
            // as they are.
            rc_Trc = (IsaReturnedCheck)br.ReadByte();
            integrityFlag = br.ReadByte();
        }
        #endregion
    }
}
