// CIP form of EtcpHotRestartLoad (EtcpHotRestartLoad.cs): the same request, sent over the CIP link.
using System;
using System.IO;
using System.Net.Sockets;

namespace ZalveLia.OPC.DA
{
    /// <summary>
    /// Request that loads a hot restart image identified by a DSA name; the reply body is empty.
    /// </summary>
    internal class CipHotRestartLoad : CipMessageProc
    {
        private const byte ISA_RQ_HOT_LOAD = 51;
        private byte reservedByte;
        private byte dsaNameSize;
        private string dsaName;

        /// <summary>
        /// Constructor of the CipHotRestartLoad Class
        /// </summary>
        public CipHotRestartLoad()
            : base()
        {
            this.requestCode = ISA_RQ_HOT_LOAD;
            this.reservedByte = 0;
            this.dsaNameSize = 0;
        }

        /// <summary>
        /// Send the Hot Restart Load request and Receive the response
        /// </summary>
        /// <param name="theNetStream">i communication network stream</param>
        /// <param name="br">i network stream reader</param>
        /// <param name="theDsaName">i the DSA name</param>
        /// <param name="notificationID">i a client refence number for asynchronous service call</param>
        /// <returns>false if a fatal internal error had occurred</returns>
        public bool SendHotRestartLoad(NetworkStream theNetStream, BinaryReader br, string theDsaName, ushort notificationID)
        {
            try
            {
                bool status = true;

                // The name length goes out as a single byte, so names over 255 characters are
                // refused before anything is sent.
                if (theDsaName.Length > 255)
                    return false;

                this.dsaNameSize = Convert.ToByte(theDsaName.Length);
                this.dsaName = theDsaName;
                // Size is built from 8, three single bytes, the name characters and two more
                // bytes; a 10-character name gives 8 + 3 + 10 + 2 = 23.
                this.requestSize = 8;
                this.requestSize++;
                this.requestSize++;
                this.requestSize++;
                this.requestSize += (uint)this.dsaName.Length;
                this.requestSize++;
                this.requestSize++;
                status = this.SendMessage(theNetStream, br, notificationID);

                return status;
            }
            catch (System.IO.IOException io)
            {
                this.etcpStatus = EtcpError.Etcp_Err_TimeOut;             // report the error
                OpcForm.OPCLog.Error("SendHotRestartLoad : Timeout ", io);
                throw;
            }
            catch (Exception ex)
            {
                this.etcpStatus = EtcpError.Etcp_Err_SystemException;     // report the error
                OpcForm.OPCLog.Error("SendHotRestartLoad : Exception ", ex);
                throw;
            }
            finally
            {
                this.Dispose();
            }
        }

        /// <summary>
        /// Build the body of the frame
        /// </summary>
        /// <param name="bw">i BinaryWriter thar representes the body of the frame</param>
        public override void BuildBodyForNet(BinaryWriter bw)
        {
            bw.Write(this.reservedByte);
            bw.Write(this.dsaNameSize);
            char[] asc;
            asc = this.dsaName.ToCharArray();
            // BinaryWriter writes these characters with its own encoding, so the byte count
            // matches the name length only while each character encodes to one byte.
            bw.Write(asc);

            // A terminating zero byte follows the name and is counted in the request size.
            bw.Write((byte)'\0');
        }

        /// <summary>
        /// Read the body of the frame from the net stream
        /// </summary>
        /// <param name="br">i BinaryReader that contains the body of the frame</param>
        public override void ReadBodyFromNet(BinaryReader br)
        {
        }
    }
}
