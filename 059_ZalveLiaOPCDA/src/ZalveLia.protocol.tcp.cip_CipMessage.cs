using System.Net.Sockets;
using System;
using System.IO;
using Softing.OPCToolbox;

namespace ZalveLia.OPC.DA {
    /// <summary>
    /// The start dialog body is resource number, flag 0xAA, client number, dialog version and flag
    /// 0xAA, in that wire order; the two flags frame the fields.
    /// </summary>
    class CipStartDialogBody : ICipBodySerialization {
        private UInt16 resourceNumber;
        private byte integrityFlag1;
        private UInt16 clientNumber;
        private UInt32 dialogVersion;
        private byte integrityFlag2;

        /// <summary>
        /// The parameterless constructor leaves both integrity flags at 0 rather than 0xAA.
        /// </summary>
        public CipStartDialogBody() { }
        public CipStartDialogBody(UInt16 resNum, UInt16 clientNum, UInt32 dlgVer)
        {
            resourceNumber = resNum;
            integrityFlag1 = 0xAA;
            clientNumber = clientNum;
            dialogVersion = dlgVer;
            integrityFlag2 = 0xAA;
        }

        #region Overrided from ICipBodySerialization
        public void BuildBodyForNet(BinaryWriter bw) {
            // Write the resource ID in the message.
            if (BitConverter.IsLittleEndian) // Convert to Big-Endian format
            {
                bw.WriteLittleEndianUInt16(resourceNumber);
            } else {
                bw.Write(resourceNumber);
            }
            // Write the integrity flags in the message.
            bw.Write(integrityFlag1);
            // Write the client number in the message.
            if (BitConverter.IsLittleEndian) // Convert to Big-Endian format
            {
                bw.WriteLittleEndianUInt16(clientNumber);
            } else {
                bw.Write(clientNumber);
            }
            // Write the Dialog version in the message.
            if (BitConverter.IsLittleEndian) // Convert to Big-Endian format
            {
                bw.WriteLittleEndianUInt32(dialogVersion);
            } else {
                bw.Write(dialogVersion);
            }
            // Write the integrity flags in the message.
            bw.Write(integrityFlag2);
        }

        public void ReadBodyFromNet(BinaryReader br) { } // ERROR : This method is not used.
        #endregion
    }   // End of class CipStartDialogBody

    /// <summary>
    /// Resource restore sends header only (size 10) with an empty body; the shared send path sets
    /// etcpStatus, logs and rethrows on failure.
    /// </summary>
    class CipResourceRestore : CipMessageProc {
        private const byte ISA_RQ_CTL_RESRESTORE = 0x1b;

        public CipResourceRestore() {
            requestCode = ISA_RQ_CTL_RESRESTORE;
            requestSize = 10;
        }
        public bool SendResourceRestore(NetworkStream theNetStream, BinaryReader br, ushort notificationID) {
            try {
                bool returnResult = true;

                // Send the request
                returnResult = SendMessage(theNetStream, br, notificationID);

                return returnResult;
            } catch (IOException e) {
                etcpStatus = EtcpError.Etcp_Err_TimeOut;
                OpcForm.OPCLog.Error("SendResourceRestore : Timeout ", e);
                throw;
            } catch (Exception e) {
                etcpStatus = EtcpError.Etcp_Err_SystemException;
                OpcForm.OPCLog.Error("SendResourceRestore : Exception ", e);
                throw;
            } finally {
                Dispose();
            }
        }
        #region Overrided from ICipBodySerialization
        public override void BuildBodyForNet(BinaryWriter bw) { } // ERROR : This method is not used
        public override void ReadBodyFromNet(BinaryReader br) { } // ERROR : This method is not used
        #endregion
    }   // End of class CipResourceRestore 
}
