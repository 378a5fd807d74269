/*
 * Sends a 32-bit CRC delta to the target through the base class message exchange and ignores the
 * reply body. SendOnLineChangeCrcAdd stores the value first so that BuildBodyForNet writes it. It
 * logs and rethrows failures with a status code and disposes the object on every exit path.
 */
namespace ZalveLia.OPC.DA
{
    using System;
    using System.IO;

    /// <summary>
    /// This class performs uploading the Database CRC on the target
    /// </summary>
    internal class RsiOnLineChangeCrcAdd : RsiMessageProc
    {
        // RQ message code
        private const byte ISA_RQ_DWNMDF_RDBCRCADD = 46;

        private byte reservedByte1 ;
        private byte reservedByte2 ;
        /// <summary>
        /// Written as the last four bytes of the request body; it is set by the send method or
        /// through the DeltaCRC property.
        /// </summary>
        private UInt32 deltaCRC ;

        #region Properties

        public UInt32 DeltaCRC
        {
            get { return this.deltaCRC ; }
            set { this.deltaCRC = value ; }
        }
        #endregion Properties

        /// <summary>
        /// Constructor
        /// </summary>
        public RsiOnLineChangeCrcAdd()
            : base()
        {
            // Set the request code
            requestCode = ISA_RQ_DWNMDF_RDBCRCADD ;

            // Set the request size
            requestSize = 27 ;  // 26 + 1

            // Initialize the class
            reservedByte1 = 0 ;
            // The two reserved bytes are fixed at 0 and 1 here and go out in that order on every
            // request.
            reservedByte2 = 1 ;

            deltaCRC = 0 ;
        }

        public bool SendOnLineChangeCrcAdd(Stream theNetStream, 
                                   BinaryReader br,
                                   UInt32 theDeltaCRC,
                                   UInt16 destResNumber, 
                                   UInt16 rsiChannel)
        {
            try
            {
                bool status = true ;

                // Must be stored before SendMessage because the body is built from this field; it
                // overwrites any value set through DeltaCRC.
                this.deltaCRC = theDeltaCRC ;
                status = this.SendMessage(theNetStream, br, destResNumber, rsiChannel) ;

                return status ;
            }
            catch (System.IO.IOException e)
            {
                // An IOException maps to the timeout status and any other exception to the
                // system-exception status; both are logged and rethrown.
                this.rsiStatus = RsiError.Rsi_Err_TimeOut ;
                OpcForm.OPCLog.Error("SendOnLineChangeCrcAdd : Timeout ", e) ;
                throw ;
            }
            catch (System.Exception e)
            {
                this.rsiStatus = RsiError.Rsi_Err_SystemException ;
                OpcForm.OPCLog.Error("SendOnLineChangeCrcAdd : Exception ", e) ;
                throw ;
            }
            finally
            {
                // Dispose runs after a successful send as well as after a failure.
                this.Dispose() ;
            }
        }

        /// <summary>
        /// The body is six bytes: the two reserved bytes, then deltaCRC, with the write helper
        /// chosen by host byte order.
        /// </summary>
        public override void BuildBodyForNet(BinaryWriter bw)
        {
            bw.Write(this.reservedByte1) ;
            bw.Write(this.reservedByte2) ;

            if(BitConverter.IsLittleEndian) //Convert to big endian
                bw.WriteLittleEndianUInt32(deltaCRC);
            else
                bw.Write(deltaCRC);
        }

        /// <summary>
        /// Whatever reply body arrives is left unread, so only the outcome of SendMessage matters.
        /// </summary>
        public override void ReadBodyFromNet(BinaryReader br)
        {
            // no need to read answer
        }
    }
}
