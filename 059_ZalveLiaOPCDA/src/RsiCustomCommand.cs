/*
 * Sends a server command, request code 61, with a command code and exactly four parameters through
 * RsiMessageProc, and parses the reply into a server state, a return code and a return-code
 * string. SendCustomCommand clears the reply fields, stores the arguments and calls SendMessage.
 * BuildBodyForNet serializes the stored values, and ReadBodyFromNet fills the three reply
 * properties. Errors set rsiStatus, are logged and rethrown, and Dispose runs in finally.
 */
using System;
using System.IO;

namespace ZalveLia.OPC.DA
{
    class RsiCustomCommand : RsiMessageProc
    {
        const byte ISA_RQ_SRV_CMD = 61;

        private byte  reservedByte;
        private UInt32 commandCode;
        private UInt32 param1;
        private UInt32 param2;
        private UInt32 param3;
        private UInt32 param4;

        private UInt32 serverState;
        private UInt32 returnCode;
        private String rcSring;

        public UInt32 ServerState
        {
            get { return serverState; }
        }
        public UInt32 ReturnCode
        {
            get { return returnCode; }
        }
        public String ReturnCodeString
        {
            get { return rcSring; }
        }

        public RsiCustomCommand()
            : base()
        {
            requestCode = ISA_RQ_SRV_CMD;
            requestSize = 42;
            reservedByte = 0;

            commandCode = 0;
            param1 = 0;
            param2 = 0;
            param3 = 0;
            param4 = 0;

            serverState = 0;
            returnCode = 0;
            // "nil" is what ReturnCodeString reports until a reply has been parsed.
            rcSring = "nil";
        }

        public bool SendCustomCommand(Stream theNetStream, BinaryReader br, UInt32 theCommand, UInt32[] theParameters, UInt16 destResNumber, UInt16 rsiChannel)
        {
            try
            {
                bool retVal = true;

                // Returns false without sending when the array does not hold exactly four values.
                // A null array throws here, is caught as a system exception, logged and rethrown.
                if (theParameters.Length != 4) return false;

                commandCode = theCommand;
                param1 = theParameters[0];
                param2 = theParameters[1];
                param3 = theParameters[2];
                param4 = theParameters[3];

                // Clearing the reply fields before sending keeps a failed call from reporting the
                // previous command's state and return code.
                serverState = 0;
                returnCode = 0;
                rcSring = "nil";

                retVal &= SendMessage(theNetStream, br, destResNumber, rsiChannel);
                return retVal;
            }
            catch (IOException e)
            {
                rsiStatus = RsiError.Rsi_Err_TimeOut;
                OpcForm.OPCLog.Error("SendCustomCommand : Timeout ", e);
                throw;
            }
            catch (Exception e)
            {
                rsiStatus = RsiError.Rsi_Err_SystemException;
                OpcForm.OPCLog.Error("SendCustomCommand : Exception ", e);
                throw;
            }
            finally
            {
                Dispose();
            }
        }
        public override void BuildBodyForNet(BinaryWriter bw)
        {
            // Body layout is one reserved byte, then the command code and param1 to param4 as
            // 32-bit values, 21 bytes in all.
            bw.Write(reservedByte);

            if (BitConverter.IsLittleEndian) bw.WriteLittleEndianUInt32(commandCode); 
            else bw.Write(commandCode);
            if (BitConverter.IsLittleEndian) bw.WriteLittleEndianUInt32(param1); 
            else bw.Write(param1);
            if (BitConverter.IsLittleEndian) bw.WriteLittleEndianUInt32(param2); 
            else bw.Write(param2); ;
            if (BitConverter.IsLittleEndian) bw.WriteLittleEndianUInt32(param3); 
            else bw.Write(param3);
            if (BitConverter.IsLittleEndian) bw.WriteLittleEndianUInt32(param4); 
            else bw.Write(param4);
        }
        public override void ReadBodyFromNet(BinaryReader br)
        {
            // The reply holds the server state, then the return code, then a zero-terminated
            // character string.
            if (BitConverter.IsLittleEndian) serverState = br.ReadLittleEndianUInt32();
            else serverState = br.ReadUInt32();
            if (BitConverter.IsLittleEndian) returnCode = br.ReadLittleEndianUInt32();
            else returnCode = br.ReadUInt32();

            // The string is seeded with a dummy 'A' that is removed afterwards. The loop stops at
            // a zero char or once 256 chars follow the seed, and in that case the terminator is
            // left unread.
            char ch = 'A';
            String s = new string(ch, 1);
            do 
            {
                ch = br.ReadChar();
                if (ch != 0) s += ch;
            } while (ch != 0 && s.Length <= 256);            
            // Removing the seed leaves only the received text, which is upper-cased invariantly,
            // so "ok" followed by a zero char becomes "OK".
            rcSring = s.Remove(0, 1);
            rcSring = rcSring.ToUpperInvariant();
        }
    }
}
