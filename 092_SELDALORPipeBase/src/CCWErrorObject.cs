/*
 * Error records that a pipe transaction attaches when a send fails, each holding a numeric code, a
 * message and a ResponseFailed flag that starts true. The base class carries the sentinel codes
 * for communication failures, and the subclasses separate CIP status replies with their
 * additional-status bytes, driver errors, exceptions, IXL replies and named-pipe errors, mostly
 * differing in how ToString renders them. IsConnected reports false only for a plain base-class
 * error carrying ERR_NOTCONNECTED. Every type is serializable, so it survives the binary deep copy
 * of the transaction that holds it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationServiceInterface;
using BRIROTO.Comm;
using BRIROTO.BasicObjects;

namespace SELDALOR.PipeBase
{
    [Serializable]
    public class CCWErrorObject
    {
        /// <summary>
        /// The sentinels sit at the top of the 32-bit range, well above any byte-sized CIP general
        /// status that also lands in ErrorCode.
        /// </summary>
        public const long ERR_NOTCONNECTED = 0xFFFFFFFF;
        public const long ERR_COMMSNORESPONSE = 0xFFFFFFFE;
        public const long ERR_UNSPECIFIED_COMMSERROR = 0xFFFFFFFD;

        public CCWErrorObject(long error, string msg)
        {
            Message = msg;
            ErrorCode = error;
            ResponseFailed = true;
        }

        public string Message { get; private set; }
        public long ErrorCode { get; private set; }

        public bool ResponseFailed { get; protected set; }

        public bool IsConnected() 
        { 
            // The exact type check matters: a CCWIXLErrorObject built with ERR_IXLREPLY has the
            // same value 0xFFFFFFFF yet still counts as connected.
            if (this.GetType() == typeof(CCWErrorObject) && 
                ErrorCode == ERR_NOTCONNECTED)
            { return false; }
            return true;
        }

        public override string ToString()
        {
            return String.Format("0x{0:x8} - {1}", ErrorCode, Message);
        }
    }


    [Serializable]
    public class CCWCipErrorObject : CCWErrorObject
    {
        public List<byte> AdditionalStatus { get; private set; }

        /// <summary>
        /// The byte general status widens into the base ErrorCode, and a null additional-status
        /// array becomes an empty list, so ExtendedError and ToString need no null check.
        /// </summary>
        public CCWCipErrorObject(byte generalStatus, string msg, byte[] additionalStatus)
            : base(generalStatus, msg)
        {
            GeneralStatus = generalStatus;
            if (additionalStatus == null)
            {
                AdditionalStatus = new List<byte>();
            }
            else
            {
                AdditionalStatus = new List<byte>(additionalStatus);
            }
        }

        public byte GeneralStatus { get; private set; }

        /// <summary>
        /// For example, general status 0x1F with additional bytes 05 00 gives 0x05, while a zero
        /// general status or an empty list gives 0.
        /// </summary>
        public byte ExtendedError
        {
            get
            {
                if ((this.GeneralStatus != 0) && 
                    (this.AdditionalStatus.Count > 0))
                {
                    return this.AdditionalStatus[0];
                }
                return 0;
            }
        }

        public override string ToString()
        {
            return String.Format("0x{0:x8} - {1} GeneralStatus: {2}", ErrorCode, Message, (AdditionalStatus == null) ? "<empty>" : BitConverter.ToString(AdditionalStatus.ToArray()).Replace("-", " "));
        }

    }

    [Serializable]
    public class CCWRSLinxErrorObject : CCWErrorObject
    {
        public CCWRSLinxErrorObject(long error, string msg)
            : base(error, msg)
        { }


        public override string ToString()
        {
            return String.Format("GeneralStatus: 0x{0:x8} {1}", ErrorCode, Message);
        }
    }

    [Serializable]
    public class CCWExceptionErrorObject : CCWErrorObject
    {
        public CCWExceptionErrorObject(long error, string msg)
            : base(error, msg)
        { }
    }

    [Serializable]
    public class CCWIXLErrorObject : CCWErrorObject
    {
        public const long ERR_IXLREPLY = 0xFFFFFFFF;

        public CCWIXLErrorObject(long error, string msg)
            : base(error, msg)
        { 
            // Unlike every other error type here, an IXL reply is recorded with ResponseFailed
            // false.
            ResponseFailed = false;
        }
    }

    [Serializable]
    public class CCWNamedPipeErrorObject : CCWErrorObject
    {
        public CCWNamedPipeErrorObject(long error, string msg)
            : base(error, msg)
        {
            ResponseFailed = true;
        }
    }
}
