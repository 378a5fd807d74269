/*
 * Asks the target for its name, a 16-bit version and its operating system name, and parses them
 * from fixed-width fields in the answer. SendGetSystemInfo clears the three results and sends
 * through the base RSI SendMessage with the destination resource and channel. It calls Dispose on
 * every path. The results are read afterwards through the read-only properties.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace ZalveLia.OPC.DA
{
    /// <summary>
    /// Summary description for RsiGetSystemInfo.
    /// </summary>
    internal class RsiGetSystemInfo : RsiMessageProc
    {
        // ISA RSI MESSAGE CODE

        private const byte ISA_RQ_CMG_GET_SYSTEM_INFO = 111;
        /// <summary>
        /// Width, in characters, of both the name field and the OS field in the answer.
        /// </summary>
        private const byte ANSWER_NAME_SIZE = 15;

        // ISA VARIABLES
        // Request packet
        private byte reservedByte;
        // Answer packet

        private string targetName;
        private UInt16 targetVersion;
        private string targetOS;

        public string TargetName
        {
            get
            {
                return targetName;
            }
        }

        public string TargetOS
        {
            get
            {
                return targetOS;
            }
        }

        public ushort TargetVersion
        {
            get
            {
                return targetVersion;
            }
        }
        // FONCTIONS
        public RsiGetSystemInfo()
        {
            requestCode = ISA_RQ_CMG_GET_SYSTEM_INFO;
            requestSize = 25;
            reservedByte = 0;
            targetName = "";
            targetVersion = 0;
            targetOS = "";
        }

        public bool SendGetSystemInfo(Stream theNetStream, BinaryReader br, UInt16 destResNumber, UInt16 rsiChannel)
        {
            try
            {
                bool returnValue = true;

                // Cleared first, so a send whose answer is never parsed leaves empty values rather
                // than values from an earlier call.
                targetName = "";
                targetVersion = 0;
                targetOS = "";
                returnValue = base.SendMessage(theNetStream, br, destResNumber, rsiChannel);//RSITELEGRAM

                return returnValue;
            }
            catch (IOException e)
            {
                //Timeout on netwok
                rsiStatus = RsiError.Rsi_Err_TimeOut;
                OpcForm.OPCLog.Error("SendGetSystemInfo : Timeout ", e);
                throw;
            }
            catch (Exception e) // most likely the network socket was closed (connection lost)
            {
                //connection lost
                rsiStatus = RsiError.Rsi_Err_SystemException;
                OpcForm.OPCLog.Error("SendGetSystemInfo : Exception ", e);
                throw;
            }
            finally
            {
                Dispose();
            }
        }

        /// <summary>
        /// The body is four zero bytes, and requestSize is fixed at 25.
        /// </summary>
        public override void BuildBodyForNet(BinaryWriter bw)
        {
            bw.Write(reservedByte);
            bw.Write(reservedByte);
            bw.Write(reservedByte);
            bw.Write(reservedByte);
        }

        /// <summary>
        /// Expected answer layout: two skipped bytes, a 15-character name, one end marker, a
        /// two-byte version, a 15-character OS name and one end marker. With one byte per
        /// character, that totals 36 bytes.
        /// </summary>
        public override void ReadBodyFromNet(BinaryReader br)
        {
            reservedByte = br.ReadByte();
            reservedByte = br.ReadByte();
            char[] chars = new char[ANSWER_NAME_SIZE];
            chars = br.ReadChars(chars.Length);
            // The string keeps all 15 characters. Nothing trims padding, so shorter names keep
            // their trailing filler characters.
            string resultString = new string(chars);
            targetName = resultString;
            reservedByte = br.ReadByte(); // this is the end of name marker '\0'C
            if (BitConverter.IsLittleEndian) targetVersion = br.ReadLittleEndianUInt16(); else
                targetVersion = br.ReadUInt16();
            // Reuses the length of the array that ReadChars returned for the name, which is 15
            // when the full name field was read.
            chars = br.ReadChars(chars.Length);
            string os = new string(chars);
            targetOS = os;
            reservedByte = br.ReadByte(); // this is the end of name marker '\0'C
        }
    }
}
