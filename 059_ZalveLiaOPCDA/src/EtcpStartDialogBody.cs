// ETCP form of CipStartDialogBody (ZalveLia.protocol.tcp.cip_CipMessage.cs): the same request, sent over the ETCP link.
using System.Net.Sockets;
using System;
using System.IO;
using Softing.OPCToolbox;

namespace ZalveLia.OPC.DA
{
    /// <summary>
    /// The start dialog body is resource number, flag 0xAA, client number, dialog version and flag
    /// 0xAA, in that wire order; the two flags frame the fields.
    /// </summary>
    class EtcpStartDialogBody : ICipBodySerialization {
        private UInt16 resourceNumber;
        private byte integrityFlag1;
        private UInt16 clientNumber;
        private UInt32 dialogVersion;
        private byte integrityFlag2;

        /// <summary>
        /// The parameterless constructor leaves both integrity flags at 0 rather than 0xAA.
        /// </summary>
        public EtcpStartDialogBody() { }
        public EtcpStartDialogBody(UInt16 resNum, UInt16 clientNum, UInt32 dlgVer)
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
    }
}
