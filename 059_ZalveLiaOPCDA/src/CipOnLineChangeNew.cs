/*
 * Sends the request that announces a delta download to the engine. The caller passes a delta type
 * and a total size, and the answer supplies a delta ID and the largest packet size the engine
 * accepts. SendOnLineChangeNew copies its arguments into the fields that BuildBodyForNet writes
 * after the message header. ReadBodyFromNet fills the answer fields, which the read-only DeltaID
 * and MaxPacketSize properties expose after the call returns.
 */
using System;
using System.IO;
using System.Net.Sockets;

namespace ZalveLia.OPC.DA
{
    /// <summary>
    /// Summary description for CipOnLineChangeNew.
    /// </summary>
    internal class CipOnLineChangeNew : CipMessageProc
    {
        // ISA CIP MESSAGE CODE
        private const byte ISA_RQ_DWNMDF_DLT_NEW = 31;		// Tell the engine that we are about 
        // to download the delta partial packets

        public const byte ISA_MDF_DLTTYP_POU = 1;		// Types of POU
        public const byte ISA_MDF_DLTTYP_CST = 2;		// constant table
        public const byte ISA_MDF_DLTTYP_CNF = 3;		// configuration table
        public const byte ISA_MDF_DLTTYP_UPD = 4;		// Begin download of delta Update data


        // ISA VARIABLES
        // Request packet

        private byte reservedByte;
        private byte deltaType;
        private UInt32 deltaSize;

        // Answer pakcet
        private UInt32 maxPacketSize;
        private UInt16 deltaID;

        public byte DeltaType
        {
            get
            {
                return deltaType;
            }
            set
            {
                deltaType = value;
            }
        }

        public UInt32 DeltaSize
        {
            get
            {
                return deltaSize;
            }
            set
            {
                deltaSize = value;
            }
        }


        public UInt16 DeltaID
        {
            get { return deltaID; }
        }

        public UInt32 MaxPacketSize
        {
            get { return maxPacketSize; }
        }

        // FONCTIONS
        public CipOnLineChangeNew()
        {
            requestCode = ISA_RQ_DWNMDF_DLT_NEW;
            // The body is 6 bytes: one reserved byte, one delta-type byte and the four-byte delta
            // size, added to the header part.
            requestSize = SIZEOF_CIP_MSG_HEADERPART + 6;//isa_dnlDltNew;
            reservedByte = 0;
            deltaSize = 0;
            maxPacketSize = 0;
        }

        public bool SendOnLineChangeNew(NetworkStream theNetStream, BinaryReader br,
                                            byte theDeltaTypeToDownload, UInt32 theDeltaSizeToDownload, UInt16 notificationID)
        {
            try
            {
                bool returnValue = true;

                // Cleared before sending so that, if no answer is parsed, MaxPacketSize reads 0
                // rather than a value left from an earlier call. deltaID is not cleared.
                maxPacketSize = 0;
                deltaType = theDeltaTypeToDownload;
                deltaSize = theDeltaSizeToDownload;
                returnValue = base.SendMessage(theNetStream, br, notificationID);

                return returnValue;
            }
            catch (IOException e)
            {
                //Timeout on netwok
                etcpStatus = EtcpError.Etcp_Err_TimeOut;
                OpcForm.OPCLog.Error("SendOnLineChangeNew : Timeout ", e);
                throw;

            }
            catch (Exception e) // most likely the network socket was closed (connection lost)
            {
                //connection lost
                etcpStatus = EtcpError.Etcp_Err_SystemException;
                OpcForm.OPCLog.Error("SendOnLineChangeNew : Exception ", e);
                throw;
            }
            finally
            {
                // Runs on success and on both catch paths, so every call ends with Dispose even
                // when the exception is rethrown.
                Dispose();
            }
        }

        public override void BuildBodyForNet(BinaryWriter bw)
        {
            bw.Write(reservedByte);
            bw.Write(deltaType);
            // On little-endian hosts the size goes through the BinaryStreamExtension helper; on
            // other hosts BinaryWriter.Write is used directly. The same choice is made for every
            // multi-byte field in these messages.
            if (BitConverter.IsLittleEndian) BinaryStreamExtension.WriteLittleEndianUInt32(bw, deltaSize); else
                bw.Write(deltaSize);
        }

        /// <summary>
        /// The answer body is 12 bytes in this order: reserved byte, delta type, delta size (4),
        /// maximum packet size (4) and delta ID (2). The echoed type and size overwrite the values
        /// that were sent.
        /// </summary>
        public override void ReadBodyFromNet(BinaryReader br)
        {
            reservedByte = br.ReadByte();
            deltaType = br.ReadByte();
            if (BitConverter.IsLittleEndian) deltaSize = BinaryStreamExtension.ReadLittleEndianUInt32(br); else
                deltaSize = br.ReadUInt32();
            if (BitConverter.IsLittleEndian) maxPacketSize = BinaryStreamExtension.ReadLittleEndianUInt32(br); else
                maxPacketSize = br.ReadUInt32();
            if (BitConverter.IsLittleEndian) deltaID = br.ReadLittleEndianUInt16(); else
                deltaID = br.ReadUInt16();
        }
    }
}
