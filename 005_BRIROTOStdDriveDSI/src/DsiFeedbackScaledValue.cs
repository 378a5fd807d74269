/*
 * Exposes the scaled feedback value, holding only the latest reading that the owning DsiFeedback
 * pushes in. Reads, writes, parsing and validation throw NotSupportedException. The readiness
 * checks come from the owning drive I/O, and the connection, event source and read source come
 * from its Node. Its data usage and printed values follow the owner's descriptor, so they rely on
 * LoadDefinitionData having set it.
 */
using System;
using BRIROTO.BasicObjects;

namespace BRIROTO.StdDrive.DSI
{
    internal class DsiFeedbackScaledValue : IDsiFeedbackValue<DsiScaledValue>, IDsiParameterValue<DsiScaledValue>
    {
        DsiFeedback m_owner;
        public DsiFeedbackScaledValue(DsiFeedback owner)
        {
            m_owner = owner;
            // Placeholder with the DateTime.MinValue timestamp, UnsignedShort type and divisor 1,
            // used until the owner loads its definition.
            this.LastRead = new KindredData<DsiScaledValue>(DateTime.MinValue, new DsiScaledValue(0, DsiParameterType.UnsignedShort, 1), 0.ToString(), 0, 0);

        }

        #region IReadableValue<DsiParamter> Members

        public IDsiFeedback ParameterItem
        {
            get { return this.m_owner; }
        }

        public CanWorkResult CanRead()
        {
            return this.m_owner.Owner.CanRead();
        }

        public CanWorkResult CanWrite()
        {
            return this.m_owner.Owner.CanWrite();
        }

        #endregion
        #region IChangingValue Members

        public KindredData<DsiScaledValue> LastRead { get; private set; }

        /// <summary>
        /// Stores the reference as given, with no check, copy or event.
        /// </summary>
        public void SetLastRead(KindredData<DsiScaledValue> lastRead)
        {
            this.LastRead = lastRead;
        }

        KindredData IChangingValue.LastRead
        {
            get { return this.LastRead; }
        }

        public IConnection Connection
        {
            get { return this.ParameterItem.Owner.Node.Connection; }
        }

        public IEventSource EventSource
        {
            get { return this.ParameterItem.Owner.Node; }
        }

        #endregion

        /// <summary>
        /// Reads the owner's Descriptor on every call: a divisor of 1 gives ReadNumber, and any
        /// other divisor, for example 10, gives Real.
        /// </summary>
        private DataUsage DetermineDataUsage()
        {
            if (m_owner.Descriptor.ScaleDivisor == 1)
            {
                return DataUsage.ReadNumber;
            }
            else
            {
                return DataUsage.Real;
            }
        }

        public DataUsage DataUsage
        {
            get { return DetermineDataUsage(); }
        }

        /// <summary>
        /// Readers are pointed to the node's StatusFeedback; the read methods here throw.
        /// </summary>
        public IReadableValue ReadSource
        {
            get { return this.ParameterItem.Owner.Node.StatusFeedback; }
        }

        IDsiParameterItem IDsiParameterValue<DsiScaledValue>.ParameterItem
        {
            get { return this.m_owner; }
        }


        public void BeginRead(MessagePriority priority, object userToken, Response<KindredData<DsiScaledValue>> callback)
        {
            throw new NotSupportedException();
        }

        public ResponseMessage<KindredData<DsiScaledValue>> SynchronousRead(MessagePriority priority)
        {
            throw new NotSupportedException();
        }

        public void BeginRead(MessagePriority priority, object userToken, Response callback)
        {
            throw new NotSupportedException();
        }

        ResponseMessage IReadableValue.SynchronousRead(MessagePriority priority)
        {
            throw new NotSupportedException();
        }

        #region IWritableValue<decimal> Members

        public void BeginWrite(DsiScaledValue data, MessagePriority priority, object userToken, Response<KindredData<DsiScaledValue>> callback)
        {
            throw new NotSupportedException();
        }

        public ResponseMessage<KindredData<DsiScaledValue>> SynchronousWrite(DsiScaledValue data, MessagePriority priority)
        {
            throw new NotSupportedException();
        }

        public ResultInfo TryParse(string strData, out KindredData<DsiScaledValue> data)
        {
            throw new NotSupportedException();
        }

        public ValidateResponse<DsiScaledValue> Validate(DsiScaledValue data)
        {
            throw new NotSupportedException();
        }


        #endregion

        #region IGraphableReal Members

        /// <summary>
        /// Formats through DsiScaledValue with the descriptor's type and divisor, the same way
        /// GetFullScaledData prints readings; the decimal overload uses plain ToString instead.
        /// </summary>
        public string GetPrintedValue(double value)
        {
            DsiScaledValue rawScaled = new DsiScaledValue(value, m_owner.Descriptor.ParameterType, m_owner.Descriptor.ScaleDivisor);

            return rawScaled.ToString();
        }

        public string GetPrintedValue(decimal value)
        {
            return value.ToString();
        }

        /// <summary>
        /// Nothing is saved; this always returns null.
        /// </summary>
        public object SaveValueAsConfigData(KindredData data)
        {
            return null;
        }

        #endregion
    }
}
