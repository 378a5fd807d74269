/*
 * Serializes and parses a reply body of an error number followed by one byte of return check and
 * one byte of integrity flag. BuildBodyForNet and ReadBodyFromNet keep the same field order, so a
 * body written by one reads back into the same values through the other.
 */
using System;
using System.IO;

namespace ZalveLia.OPC.DA
{
    /// <summary>
    /// This class is used for messages that only return CIP_Generic_11_answer structure
    /// </summary>
    internal class CipGenericAnswerBody : ICipBodySerialization
    {
        #region -- Member Variable --

        private uint errNo;
        private IsaReturnedCheck rc_Trc;				//Return value from TIC/ISA for this request (ISA_RC...)
        private byte integrityFlag;

        #endregion

        #region -- Properties --

        public uint ErrNo { get { return errNo; } }
        public IsaReturnedCheck Rc_Trc { get { return rc_Trc; } }
        public byte IntegrityFlag { get { return integrityFlag; } set { integrityFlag = value; } }

        #endregion

        public CipGenericAnswerBody()
        {
            // These defaults describe a successful answer, so an instance whose body is never read
            // reports no error.
            errNo = 0;
            rc_Trc = IsaReturnedCheck.ISA_RC_SUCCESSFUL;
        }

        #region ICipBodySerialization Members

        public void BuildBodyForNet(BinaryWriter bw)
        {
            // The host byte order chooses between the little-endian helper and the plain
            // BinaryWriter call for the 32-bit error number; the reader below makes the same
            // choice.
            if (System.BitConverter.IsLittleEndian)
            {
                bw.WriteLittleEndianUInt32(errNo);
            }
            else
            {
                bw.Write(errNo);
            }

            bw.Write((byte)rc_Trc);
            bw.Write(integrityFlag);
        }

        public void ReadBodyFromNet(BinaryReader br)
        {
            if (System.BitConverter.IsLittleEndian)
            {
                errNo = br.ReadLittleEndianUInt32();
            }
            else
            {
                errNo = br.ReadUInt32();
            }

            // The byte is cast to the enum without validation, so a value with no matching member
            // still produces an IsaReturnedCheck.
            rc_Trc = (IsaReturnedCheck)br.ReadByte();
            integrityFlag = br.ReadByte();
        }

        #endregion
    }
}
