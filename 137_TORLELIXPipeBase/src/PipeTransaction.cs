using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using System.Diagnostics;
using TORLELIX.Logger;

namespace TORLELIX.PipeBase
{
    /// <summary>
    /// Base object used to send messages over a PipeLink.
    /// Contains the results of the request processing.
    /// </summary>
    [System.Serializable()]
    public abstract class PipeTransaction
    {
        /// <summary>
        /// the logger implementation for this class
        /// </summary>
        private static BELMEMEXLogger logger_;

        /// <summary>
        /// Property allowing derived classes access to the base class logger object
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        protected static BELMEMEXLogger Logger
        {
            // The logger is created on first use and then reused for all transactions. The
            // declaring type is always PipeTransaction, even when a derived class calls it.
            get
            {
                if (logger_ == null)
                {
                    // Create a one-time logger.
                    logger_ = BELMEMEXLogger.GetLogger(MethodInfo.GetCurrentMethod().DeclaringType);
                }

                return logger_;
            }
        }

        /// <summary>
        /// Default constructor.
        /// 
        /// </summary>
        public PipeTransaction()
        {
            // This list must never be null. GetHResult and PipeMultiTransaction read and append to
            // it without checking.
            this.AdditionalStatus = new List<uint>();
        }

        /// <summary>
        /// Communicates with the PipeServer to handle the transaction request data and to obtain the response.
        /// This method is called by the PipeServer during its request handling thread (IncomingMsgProcessingLoop),
        /// so it must not attempt to recursively call USSLabPipeClient.SendMessage() or it will DEADLOCK.
        /// 
        /// For normal requests, Execute does not throw exceptions. Instead the caller checks the GeneralStatus flag for errors.
        /// 
        /// </summary>
        /// <param name="server"></param>
        public virtual void Execute(IPipeServer server)
        {
        }

        /// <summary>
        /// Returns a boolean flag indicating if the Execution of this transaction 
        /// performed without GeneralStatus or Additional status errors.
        /// 
        /// </summary>
        /// <returns></returns>
        public virtual bool Succeeded()
        {
            // Return true if there are no status errors
            return GeneralStatus == 0 && ErrorObject == null;
        }

        /// <summary>
        /// When a GeneralStatus error is returned, the comms driver has also logged
        /// a reportable error.  It will be queued in here.  Make read only to others.
        /// 
        /// </summary>
        public BELMEMEXErrorObject ErrorObject { get; protected set; }

        /// <summary>
        /// Method to produce log entry for critical errors.  Adds to
        /// the transaction queue, so that it can be reported later to the caller.
        /// Attempts not to use overhead of formatting until this function is called.
        /// 
        /// </summary>
        /// <param name="error"></param>
        /// <param name="msg"></param>
        public void AddErrorObject(long error, string msg)
        {
            // The message and code are only wrapped here. Formatting happens when the logger or
            // caller calls ToString.
            AddErrorObject(new BELMEMEXErrorObject(error, msg));
        }

        /// <summary>
        /// Overload for inheritance chain errors
        /// 
        /// </summary>
        /// <param name="errObj"></param>
        public void AddErrorObject(BELMEMEXErrorObject errObj)
        {
            // This replaces any earlier error, so only the latest error is kept.
            ErrorObject = errObj;

            // The error object is passed to the logger as is, so its ToString override decides the
            // text.
            Logger.Debug(ErrorObject);

            // Could not even speak to the device.  Report transport problem
            GeneralStatus = PipeConstants.UnspecifiedCommError;
        }

        /// <summary>
        /// unsigned 8-bit fenlero return code, or user-defined error (> 0x80000000)
        /// 
        /// </summary>
        public uint GeneralStatus { get; set; }

        /// <summary>
        /// cip status code, or user-defined additional information
        /// 
        /// </summary>
        public List<uint> AdditionalStatus { get; set; }

        /// <summary>
        /// Compute CIP result code based on general & extended status
        /// 
        /// </summary>
        /// <returns></returns>
        public uint GetHResult()
        {
            // An empty list means no extended status, so the result is 0, the same as success.
            if (AdditionalStatus.Count == 0)
            {
                return 0;
            }

            const uint E_FAIL = 0x80004005;

            // Should only be 4 entries in result additional status
            if (AdditionalStatus.Count == 4)
            {
                // Four extended CIP status codes
                byte[] converted = new byte[4];
                // An entry above 255 cannot be translated and gives E_FAIL. Each entry
                // must hold a single byte.
                for (int i = 0; i < 4; i++)
                {
                    if (AdditionalStatus[i] > byte.MaxValue)
                    {
                        return E_FAIL;
                    }
                    // Byte order follows the machine's endianness. On little-endian, {0x05, 0x00,
                    // 0x00, 0x80} gives 0x80000005. Any count other than 0 or 4 gives E_FAIL.
                    converted[i] = Convert.ToByte(AdditionalStatus[i]);
                }

                // Build HRESULT from four status codes
                return BitConverter.ToUInt32(converted, 0);
            }

            // Cannot translate
            return E_FAIL;
        }

        /// <summary>
        /// Performs a deep copy of this object.
        /// 
        /// Serializes this object into memory, then constructs a new
        /// object from the deserializer.
        /// 
        /// </summary>
        /// <returns></returns>
        public PipeTransaction DeepCopy()
        {
            // Every object reachable from this transaction must be [Serializable], including Data
            // and ErrorObject. Otherwise Serialize throws SerializationException.
            BinaryFormatter formatter = new BinaryFormatter();
            using (Stream stream = new MemoryStream())
            {
                formatter.Serialize(stream, this);
                // The stream is rewound so Deserialize reads from the start rather than at end of
                // stream.
                stream.Position = 0;
                // The copy keeps the runtime type, so a derived transaction comes back as the same
                // derived type.
                return (PipeTransaction)formatter.Deserialize(stream);
            }
        }
    }
}
