/*
 * Shared base for one scaling field of a DPI parameter, such as base, multiplier, divisor or
 * offset. It holds the owning parameter instance, the offline value and the LastRead value. Its
 * ReadSource is the owner's full online read, whose OnReadDone sets LastRead. Subclasses choose
 * the numeric type and supply the current offline value.
 */
using System;
using BRIROTO.BasicObjects;
using BRIROTO.StdDrive.DPI.BasicParameters;

namespace BRIROTO.StdDrive.DPI.Parameters
{
    abstract class DpiScaleValue<TData> : IDpiOnOffInfoValue<TData>
    {
        protected DpiParameterInstance m_owner;

        public DpiScaleValue(DpiParameterInstance owner)
        {
            m_owner = owner;
        }

        /// <summary>
        /// Convert.ToDecimal needs a numeric TData; a type it cannot convert makes this throw. The
        /// text form comes from the value's ToString.
        /// </summary>
        internal KindredData<TData> GetFullData(TData data, DateTime timeStamp)
        {
            return new KindredData<TData>(timeStamp, data, data.ToString(), Convert.ToDecimal(data));
        }


        public IDpiBasicParameterItem Owner
        {
            get { return m_owner; }
        }

        public KindredData<TData> OfflineValue { get; internal set; }
        /// <summary>
        /// The active offline value is simply the stored OfflineValue, with no separate active
        /// copy.
        /// </summary>
        public KindredData<TData> ActiveOfflineValue
        {
            get { return OfflineValue; }
        }

        public ushort ParameterInstance { get; internal set; }

        public KindredData<TData> LastRead { get; internal set; }
        /// <summary>
        /// The explicit interface member exposes the same LastRead as the untyped KindredData.
        /// </summary>
        KindredData IChangingValue.LastRead
        {
            get { return LastRead; }
        }

        public IEventSource EventSource
        {
            get { return m_owner.InternalOwner; }
        }

        public string GetPrintedValue(decimal value)
        {
            return value.ToString();
        }

        public DataUsage DataUsage
        {
            get { return DataUsage.System; }
        }

        public abstract KindredData<TData> TraceCurrentOfflineValue();


        /// <summary>
        /// Scale fields have no read of their own and are refreshed by the owner's full online
        /// read.
        /// </summary>
        public IReadableValue ReadSource
        {
            get { return m_owner.OnlineReadFull; }
        }

        public string GetPrintedValue(double value)
        {
            return value.ToString();
        }
    }
}
