using System;
using System.IO;
using System.Net.Sockets;

namespace ZalveLia.OPC.DA
{
    /// <summary>
    /// Reply body of a connect exchange: a leading 32-bit word that is read and kept, then the
    /// dialog version.
    /// </summary>
    internal class CipConnectAnswerFrame : ICipBodySerialization
    {
        private uint nullDword;
        private uint dialogVersion;

        public uint DialogVersion
        {
            get { return dialogVersion; }
        }

        /// <summary>
        /// Constructor of the CipConnectAnswerFrame Class
        /// </summary>
        public CipConnectAnswerFrame()
        {
        }

        //ICipBodySerialization Members

        /// <summary>
        /// Build the body of the frame
        /// </summary>
        /// <param name="bw">i BinaryWriter thar representes the body of the frame</param>
        public void BuildBodyForNet(BinaryWriter bw)
        {
        }

        /// <summary>
        /// Read the body of the frame from the net stream
        /// </summary>
        /// <param name="br">i BinaryReader that contains the body of the frame</param>
        public void ReadBodyFromNet(BinaryReader br)
        {
            // This first word must be read so the stream reaches the dialog version.
            if (BitConverter.IsLittleEndian)
                this.nullDword = br.ReadLittleEndianUInt32();
            else
                this.nullDword = br.ReadUInt32();
            if (BitConverter.IsLittleEndian)
                this.dialogVersion = br.ReadLittleEndianUInt32();
            else
                this.dialogVersion = br.ReadUInt32();
        }
    }
}
