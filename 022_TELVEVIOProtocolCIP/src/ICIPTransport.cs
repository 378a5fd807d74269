/*
 * Declares the single-method transport contract that both drivers implement, plus a FileInfo
 * struct holding a file's name, size, flags, unique ID, CRC and three timestamps.
 */
using System;

namespace TELVEVIO.Protocol.CIP
{
    public struct FileInfo
    {
        public string Name;
        public UInt64 FileSize;
        public UInt32 Flags;
        public UInt64 UniqueID;
        public UInt32 CRC;
        public UInt64 TimestampCreation;
        public UInt64 TimestampLastAccess;
        public UInt64 TimestampLastWrite;
    }

    public interface ICIPTransport
    {
        CIPResponse SendMessage(uint service, uint classCode, uint instance, uint attribute, byte[] data);
    }
}
