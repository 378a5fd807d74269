/*
 * Asks the controller to launch a resource with a command line; this class reads nothing from the
 * answer body. SendLaunchResource stores the resource number and command line, derives requestSize
 * from the command line length and calls the inherited SendMessage, disposing the instance
 * afterwards. BuildBodyForNet writes a reserved byte, the 2-byte number, the command line
 * characters and a terminating zero byte.
 */
using System;
using System.Net.Sockets;
using System.IO;
//-----------------------------------------------------------------------------

namespace ZalveLia.OPC.DA
{
    class CipLaunchResource : CipMessageProc
    {
        const byte ISA_RQ_CMG_KER_LAUNCH = 0x50; /** Request Code of ResourceLaunch: Code 80 (0x50)  */
        #region class data
        byte reservedByte;
        UInt16 resourceNumber;
        string commandLine;
        #endregion

        public CipLaunchResource()
        {
            this.requestCode = ISA_RQ_CMG_KER_LAUNCH;
            reservedByte = 0;
        }

        public bool SendLaunchResource(NetworkStream theNetStream, BinaryReader br,
            UInt16 resNumber, string cmdLine, UInt16 notificationID)
        {
            try
            {
                bool bRetVal = true;
                resourceNumber = resNumber;
                commandLine = cmdLine;
                // The total is 14 plus the command line length (8 + 1 + 1 + 2 + length + 1 + 1);
                // for example, "run" gives 17. A null cmdLine throws at the Length read and is
                // logged and rethrown.
                requestSize = 8;

                requestSize += 1;   //  reserved bitty bucket
                requestSize += 1;   // resource number is 1byte on 68360
                requestSize += 2;   // resource number is 2byte on 386
                requestSize += (UInt32)cmdLine.Length;
                requestSize += 1;   // end of line

                /* number of the packet calculated at runtime  */
                requestSize += 1;   /* Event Password                :  1 Byte  */

                bRetVal = SendMessage(theNetStream, br, notificationID);

                return bRetVal;
            }
            catch (IOException e)
            {
                this.etcpStatus = EtcpError.Etcp_Err_TimeOut;
                OpcForm.OPCLog.Error("SendResourceLaunch : Timeout ", e);
                throw;
            }
            catch (Exception e)
            {
                this.etcpStatus = EtcpError.Etcp_Err_SystemException;
                OpcForm.OPCLog.Error("SendResourceLaunch : Exception ", e);
                throw;
            }
            finally
            {
                Dispose();
            }
        }

        public override void BuildBodyForNet(BinaryWriter bw)
        {
            bw.Write(this.reservedByte); /* reservedBtite */

            if (BitConverter.IsLittleEndian == true)
                bw.WriteLittleEndianUInt16(resourceNumber);
            else
                bw.Write(resourceNumber);
            // The byte count matches the character count only while the writer's encoding gives
            // each character one byte, as UTF-8 and ASCII do for ASCII text.
            char[] charBuffer = this.commandLine.ToCharArray();
            bw.Write(charBuffer);    // 1 char per byte (ASCII)
            bw.Write((byte)0);        // null at the end.
        }

        /// <summary>
        /// The answer has no fields that this request uses.
        /// </summary>
        public override void ReadBodyFromNet(BinaryReader br)
        {

        }
    }
}
//-----------------------------------------------------------------------------
