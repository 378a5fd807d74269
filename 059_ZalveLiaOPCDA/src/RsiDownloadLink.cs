using System;
using System.IO;

namespace ZalveLia.OPC.DA
{
    /// <summary>
    /// Summary description for RsiDownloadLink.
    /// </summary>
    internal class RsiDownloadLink : RsiMessageProc
    {
        // ISA RSI MESSAGE CODE
        private const byte ISA_RQ_DWN_LINK = 23;		// Link download request packets 
        // ISA VARIABLES
        // Request packet

        private const uint ISA_SPC_RESCODE_SAVE = 1;	// application code still saved im memory 
        /// <summary>
        /// These are bit flags and can be ORed together. RESALLSAVE combines the code and dwnMdf
        /// flags but leaves out the symbol flag.
        /// </summary>
        private const uint ISA_SPC_RESMDF_SAVE = 2;		// dwnMdf still saved in memory
        private const uint ISA_SPC_RESSYM_SAVE = 4;		// symbol file still saved in memory
        private const uint ISA_SPC_RESALLSAVE = (ISA_SPC_RESCODE_SAVE | ISA_SPC_RESMDF_SAVE);

        private uint saveOptions;

        public uint SaveOptions
        {
            get
            {
                return saveOptions;
            }
            set
            {
                saveOptions = value;
            }
        }

        // FUNCTIONS
        public RsiDownloadLink()
        {
            requestCode = ISA_RQ_DWN_LINK;
            requestSize = 25;//sizeof(IsaSpecdat);
            // By default only the application-code flag is requested.
            saveOptions = ISA_SPC_RESCODE_SAVE;
        }

        public RsiDownloadLink(uint saveOpt)
        {
            requestCode = ISA_RQ_DWN_LINK;
            requestSize = 25;//sizeof(IsaSpecdat);
            saveOptions = saveOpt;
        }

        public bool SendDownloadLink(Stream theNetStream, BinaryReader br, UInt16 destResNumber, UInt16 rsiChannel)
        {
            try
            {
                bool returnValue = true;

                returnValue = base.SendMessage(theNetStream, br, destResNumber, rsiChannel);//RSITELEGRAM

                return returnValue;
            }
            catch (IOException e)
            {
                //Timeout on netwok
                rsiStatus = RsiError.Rsi_Err_TimeOut;
                OpcForm.OPCLog.Error("SendDownloadLink : Timeout ", e);
                throw;
            }
            catch (Exception e) // most likely the network socket was closed (connection lost)
            {
                //connection lost
                rsiStatus = RsiError.Rsi_Err_SystemException;
                OpcForm.OPCLog.Error("SendDownloadLink : Exception ", e);
                throw;
            }
            finally
            {
                Dispose();
            }
        }

        public override void BuildBodyForNet(BinaryWriter bw)
        {
            // The body is only the 4-byte option mask, sent little-endian.
            if (BitConverter.IsLittleEndian) BinaryStreamExtension.WriteLittleEndianUInt32(bw, saveOptions); else
                bw.Write(saveOptions);
        }

        public override void ReadBodyFromNet(BinaryReader br)
        {
            // The answer overwrites SaveOptions with the mask the engine returns.
            if (BitConverter.IsLittleEndian) SaveOptions = BinaryStreamExtension.ReadLittleEndianUInt32(br); else
                SaveOptions = br.ReadUInt32();
        }
    }
}
