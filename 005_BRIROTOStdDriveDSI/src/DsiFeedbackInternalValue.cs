/*
 * Exposes the unscaled feedback value as a changing value that holds only the latest reading
 * pushed in by its owning DsiFeedback. It never reads or writes the drive itself: read, write,
 * parse and validate calls throw NotSupportedException. The readiness checks come from the owning
 * drive I/O, and the connection, event source and read source come from that owner's Node.
 */
using System;
using BRIROTO.BasicObjects;
using BRIROTO.StdDrive.DPI;
using ElnoVan;

namespace BRIROTO.StdDrive.DSI
{
    internal class DsiFeedbackInternalValue : IDsiFeedbackValue<DsiInternalValue>, IDsiParameterValue<DsiInternalValue>
    {
        /// <summary>
        /// Set once in the constructor; every other member reaches the drive through it.
        /// </summary>
        DsiFeedback m_owner;

        public DsiFeedbackInternalValue(DsiFeedback owner)
        {
            m_owner = owner;
            // Placeholder reading with the DateTime.MinValue timestamp and UnsignedShort type;
            // LoadDefinitionData replaces it with one that carries the descriptor's type.
            this.LastRead = new KindredData<DsiInternalValue>(DateTime.MinValue, new DsiInternalValue(0, DsiParameterType.UnsignedShort), 0.ToString(), 0, 0);
        }

        #region IReadableValue<DsiParamter> Members

        public IDsiFeedback ParameterItem
        {
            get { return this.m_owner; }
        }

        /// <summary>
        /// Readiness is taken from the owning drive I/O, so this value can be read exactly when
        /// that object can.
        /// </summary>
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

        public KindredData<DsiInternalValue> LastRead { get; private set; }

        /// <summary>
        /// Stores the reference as given, with no check, copy or event.
        /// </summary>
        public void SetLastRead(KindredData<DsiInternalValue> lastRead)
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

        public DataUsage DataUsage
        {
            get { return DataUsage.ReadNumber; }
        }

        public IReadableValue ReadSource
        {
            // Readers are pointed to the node's StatusFeedback; BeginRead and SynchronousRead here
            // throw.
            get { return this.ParameterItem.Owner.Node.StatusFeedback; }
        }



        IDsiParameterItem IDsiParameterValue<DsiInternalValue>.ParameterItem
        {
            get { return this.m_owner; }
        }


        public void BeginRead(MessagePriority priority, object userToken, Response<KindredData<DsiInternalValue>> callback)
        {
            throw new NotSupportedException();
        }

        public ResponseMessage<KindredData<DsiInternalValue>> SynchronousRead(MessagePriority priority)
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

        public void BeginWrite(DsiInternalValue data, MessagePriority priority, object userToken, Response<KindredData<DsiInternalValue>> callback)
        {
            throw new NotSupportedException();
        }

        public KindredData<DsiInternalValue> LastWritten
        {
            get { throw new NotSupportedException(); }
        }

        public ResponseMessage<KindredData<DsiInternalValue>> SynchronousWrite(DsiInternalValue data, MessagePriority priority)
        {
            throw new NotSupportedException();
        }

        public ResultInfo TryParse(string strData, out KindredData<DsiInternalValue> data)
        {
            throw new NotSupportedException();
        }

        public ValidateResponse<DsiInternalValue> Validate(DsiInternalValue data)
        {
            throw new NotSupportedException();
        }

        #endregion

        #region IGraphableReal Members

        /// <summary>
        /// Only the decimal overload formats; this double overload throws.
        /// </summary>
        public string GetPrintedValue(double value)
        {
            throw new NotSupportedException();
        }

        public string GetPrintedValue(decimal value)
        {
            return value.ToString();
        }

        public long XAxis_Long
        {
            get { return 0; }
        }

        /// <summary>
        /// Nothing is saved for this value; null is returned whatever the data.
        /// </summary>
        public object SaveValueAsConfigData(KindredData data)
        {
            return null;
        }


        #endregion
    }
}
