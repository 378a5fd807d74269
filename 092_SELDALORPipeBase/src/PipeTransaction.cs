/*
 * Base for work sent through a pipe server: a subclass's Execute fills GeneralStatus,
 * AdditionalStatus and, on failure, an error object, and Succeeded reads them back. Recording an
 * error always forces GeneralStatus to 0xFF, the unspecified communication error.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Diagnostics;
using SELDALOR.Logger;
using System.Reflection;

namespace SELDALOR.PipeBase
{
    [Serializable]
    public abstract class PipeTransaction
    {
        /// <summary>
        /// Static, so it is shared by all transactions and left out of serialization.
        /// </summary>
        protected static CCWLogger logger_ = CCWLogger.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        public PipeTransaction()
        {
            AdditionalStatus = new List<uint>();
        }

        /// <summary>
        /// The base does nothing, leaving status 0 and no error, so Succeeded is true.
        /// </summary>
        public virtual void Execute(IPipeServer server)
        {

        }

        public virtual bool Succeeded()
        {
            return ((GeneralStatus == 0) && (ErrorObject == null));
        }

        public CCWErrorObject ErrorObject { get; protected set;}

        public void AddErrorObject(long error, string msg)
        {
            AddErrorObject(new CCWErrorObject(error, msg));
        }

        public void AddErrorObject(CCWErrorObject errObj)
        {
            // A later error replaces an earlier one, so only the last is kept.
            ErrorObject = errObj;
            logger_.Debug(ErrorObject);
            GeneralStatus = PipeConstants.UnspecifiedCommError;
        }

        public uint GeneralStatus { get; set; }
        public List<uint> AdditionalStatus { get; set; }

        /// <summary>
        /// Four additional status entries are taken as the little-endian bytes of one value; for
        /// example 0x05,0x00,0x04,0x80 gives 0x80040005 on a little-endian host. Any entry above
        /// 255 cannot be translated and gives 0x80040005.
        /// </summary>
        public uint GetHResult()
        {
            if (AdditionalStatus.Count == 0)
            {
                // No additional status yields 0 rather than an error code.
                return 0;
            }
            if (AdditionalStatus.Count == 4)
            {
                byte[] vsErrnoBytes = new byte[4];
                for (int i = 0; i < 4; i++)
                {
                    if (AdditionalStatus[i] > byte.MaxValue)
                    {
                        return 0x80040005;
                    }
                    vsErrnoBytes[i] = Convert.ToByte(AdditionalStatus[i]);
                }
                uint vsErrno = BitConverter.ToUInt32(vsErrnoBytes, 0);
                return vsErrno;
            }
            else
            {
                return 0x80040005;
            }
        }

        /// <summary>
        /// Copies through a binary serialization round trip, so every object reached must be marked
        /// [Serializable], as the transaction and error types here are; the copy shares no
        /// references with this object.
        /// </summary>
        public PipeTransaction DeepCopy()
        {
            BinaryFormatter bf = new BinaryFormatter();
            using (Stream ms = new MemoryStream())
            {
                bf.Serialize(ms, this);
                ms.Position = 0;
                return (PipeTransaction)bf.Deserialize(ms);
            }
        }
    }
}
