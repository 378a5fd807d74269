using System;
using Softing.OPCToolbox;
using Softing.OPCToolbox.Server;

namespace ZalveLia.OPC.DA
{
	/// <summary>
	/// Class extending DaRequest with ZalveLia Specficic data and methods
	/// </summary>
    public class IsaRequest : DaRequest
    {
        /// <summary>
        /// IsaRequest constructor
        /// </summary>
        /// <param name="transactionType"></param>
        /// <param name="sessionHandle"></param>
        /// <param name="aDaAddressSpaceElement"></param>
        /// <param name="propertyID"></param>
        /// <param name="requestHandle"></param>
        public IsaRequest(
            EnumTransactionType transactionType,
            IntPtr sessionHandle,
            DaAddressSpaceElement aDaAddressSpaceElement,
            int propertyID,
            IntPtr requestHandle
            )
            : base(transactionType, sessionHandle, aDaAddressSpaceElement, propertyID, requestHandle)
        {
            // Every request starts with no ISA transaction until this property is set.
            IsaTransactionType = EtcpRequestCode.IsaNoRequest;
        }

        /// <summary>
        /// The element of the request as the ZalveLia element it always is.
        /// </summary>
        public new ZalveLiaDaAddressSpaceElement AddressSpaceElement
        {
            // The cast throws InvalidCastException if the element is not a
            // ZalveLiaDaAddressSpaceElement. Because the property is declared with new, it applies
            // only through an IsaRequest reference.
            get { return (ZalveLiaDaAddressSpaceElement)base.AddressSpaceElement; }
        }

        internal virtual EtcpRequestCode IsaTransactionType
        {
            get;
            set;
        }
    }
}
