/*
 * Immutable value holders and the tokens that pass them to callbacks. KindredData keeps a UTC
 * timestamp with a string, a double and a decimal form of one value; KindredData<TData> adds a
 * typed value. Instances never change after construction: ChangeTime and ClearTimeStamp return new
 * copies. Base equality compares the one form picked by a DataUsage, while the generic type
 * compares only its typed value. UpdateToken pairs a caller's token with a callback of
 * KindredData<TData>, and UpdateTokenData also carries the data itself.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace BRIROTO.BasicObjects
{
    public class UpdateToken<TData>
    {
        public object UserToken { get; set; }
        public Response<KindredData<TData>> Callback { get; set; }

        public UpdateToken(object userToken, Response<KindredData<TData>> callback)
        {
            UserToken = userToken;
            Callback = callback;
        }
    }

    public class UpdateTokenData<TData> : UpdateToken<TData>
    {
        public KindredData<TData> Data { get; set; }

        public UpdateTokenData(object userToken, KindredData<TData> data, Response<KindredData<TData>> callback)
            : base (userToken, callback)
        {
            Data=data;
        }
    }

    [DebuggerStepThrough]
    public class KindredData
    {
        public DateTime UtcTimeStamp { get; private set; }
        public string Value_String { get; private set; }
        public double Value_Real { get; private set; }
        public decimal Value_Integer { get; private set; }

        /// <summary>
        /// Fills every field with the same defaults the other constructors use for values they are
        /// not given: DateTime.MinValue, an empty string and zeros. The generic
        /// KindredData&lt;TData&gt;(TData) constructor reaches this one.
        /// </summary>
        protected KindredData()
        {
            // DateTime.MinValue marks "no timestamp", the same value ClearTimeStamp writes.
            UtcTimeStamp = DateTime.MinValue;
            Value_String = string.Empty;
            Value_Real = 0.0;
            Value_Integer = 0;
        }

        public KindredData(DateTime utcTimeStamp)
        {
            UtcTimeStamp = utcTimeStamp;
            Value_String = string.Empty;
            Value_Real = 0.0;
            Value_Integer = 0;
        }

        public KindredData(string value_String)
        {
            UtcTimeStamp = DateTime.MinValue;
            Value_String = value_String;
            Value_Real = 0.0;
            Value_Integer = 0;
        }

        public KindredData(string value_String, double Value_Real)
        {
            UtcTimeStamp = DateTime.MinValue;
            Value_String = value_String;
            // The parameter has the property's name, so this. is required; without it the
            // parameter would be assigned to itself and the property would stay at 0.0.
            this.Value_Real = Value_Real;
            Value_Integer = 0;
        }

        public KindredData(string value_String, decimal Value_Integer)
        {
            UtcTimeStamp = DateTime.MinValue;
            Value_String = value_String;
            this.Value_Integer = Value_Integer;
            Value_Real = 0.0;
        }

        public KindredData(DateTime utcTimeStamp, string value_String)
        {
            UtcTimeStamp = utcTimeStamp;
            Value_String = value_String;
            Value_Real = 0.0;
            Value_Integer = 0;
        }

        public KindredData(DateTime utcTimeStamp, string value_String, double Value_Real)
        {
            UtcTimeStamp = utcTimeStamp;
            Value_String = value_String;
            this.Value_Real = Value_Real;
            Value_Integer = 0;
        }

        public KindredData(DateTime utcTimeStamp, string value_String, decimal Value_Integer)
        {
            UtcTimeStamp = utcTimeStamp;
            Value_String = value_String;
            this.Value_Integer = Value_Integer;
            Value_Real = 0.0;
        }

        public KindredData(DateTime utcTimeStamp, string value_String, double Value_Real, decimal Value_Integer)
        {
            UtcTimeStamp = utcTimeStamp;
            Value_String = value_String;
            this.Value_Integer = Value_Integer;
            this.Value_Real = Value_Real;
        }

        /// <summary>
        /// Copies the other three forms with a new timestamp and leaves this instance untouched.
        /// </summary>
        public KindredData ChangeTime(DateTime utcTimeStamp)
        {
            return new KindredData(utcTimeStamp, Value_String, Value_Real, Value_Integer);
        }
        public KindredData ClearTimeStamp()
        {
            return new KindredData(DateTime.MinValue, Value_String, Value_Real, Value_Integer);
        }

        /// <summary>
        /// Compares only the form that the usage selects, and never the timestamp. For example, two
        /// values with string "A" and reals 1.0 and 2.0 are equal under OnlyTrendable and unequal
        /// under RealGraph. A null other and any usage not listed here give false.
        /// </summary>
        public virtual bool Equals(KindredData other, DataUsage dataUsage)
        {
            if (ReferenceEquals(other, null))
                return false;

            var otherKindredData = other;
            switch (dataUsage)
            {
                case DataUsage.OnlyTrendable:
                    return Value_String == otherKindredData.Value_String;
                case DataUsage.IntegerGraph:
                    return Value_Integer == otherKindredData.Value_Integer;
                case DataUsage.RealGraph:
                    // Doubles are compared with ==, so a NaN never equals another NaN.
                    return Value_Real == otherKindredData.Value_Real;
                default:
                    return false;
            }
        }

        public override string ToString()
        {
            return Value_String;
        }
    }

    [DebuggerStepThrough]
    public class KindredData<TData> : KindredData, IEquatable<KindredData<TData>>
    {
        public TData Value_Data { get; private set; }

        /// <summary>
        /// Lets a KindredData&lt;TData&gt; be used directly wherever a TData is expected, yielding
        /// Value_Data.
        /// </summary>
        public static implicit operator TData(KindredData<TData> data)
        {
            return data.Value_Data;
        }

        public KindredData(TData value_Data)
        {
            Value_Data = value_Data;
        }

        public KindredData(TData value_Data, string value_String)
            : base(value_String)
        {
            Value_Data = value_Data;
        }
        public KindredData(TData value_Data, string value_String, double Value_Real)
            : base(value_String, Value_Real)
        {
            Value_Data = value_Data;
        }

        public KindredData(TData value_Data, string value_String, decimal Value_Integer)
            : base(value_String, Value_Integer)
        {
            Value_Data = value_Data;
        }

        /// <summary>
        /// Chains to the timestamped constructor with DateTime.MinValue, so the result matches the
        /// other overloads that are given no time.
        /// </summary>
        public KindredData(TData value_Data, string value_String, double Value_Real, decimal Value_Integer)
            : this(DateTime.MinValue, value_Data, value_String, Value_Real, Value_Integer)
        {
            
        }

        public KindredData(DateTime utcTimeStamp, TData value_Data)
            : base(utcTimeStamp)
        {
            Value_Data = value_Data;
        }

        public KindredData(DateTime utcTimeStamp, TData value_Data, string value_String)
            : base(utcTimeStamp, value_String)
        {
            Value_Data = value_Data;
        }
        public KindredData(DateTime utcTimeStamp, TData value_Data, string value_String, double Value_Real)
            : base(utcTimeStamp, value_String, Value_Real)
        {
            Value_Data = value_Data;
        }

        public KindredData(DateTime utcTimeStamp, TData value_Data, string value_String, decimal Value_Integer)
            : base(utcTimeStamp, value_String, Value_Integer)
        {
            Value_Data = value_Data;
        }

        /// <summary>
        /// An integer given as the last value is the integer form, as with the decimal overload.
        /// </summary>
        public KindredData(DateTime utcTimeStamp, TData value_Data, string value_String, long Value_Integer)
            : this(utcTimeStamp, value_Data, value_String, (decimal)Value_Integer)
        {
        }

        public KindredData(DateTime utcTimeStamp, TData value_Data, string value_String, double Value_Real, decimal Value_Integer)
            : base (utcTimeStamp, value_String, Value_Real, Value_Integer)
        {
            Value_Data = value_Data;
        }

        /// <summary>
        /// Overrides the base comparison and ignores dataUsage, comparing only Value_Data through
        /// the default comparer, which handles null. A plain KindredData, or one with another
        /// TData, is never equal, even when the string and numeric forms match.
        /// </summary>
        public override bool Equals(KindredData other, DataUsage dataUsage)
        {
            var otherConverted = other as KindredData<TData>;
            if (ReferenceEquals(otherConverted, null))
                return false;
            return EqualityComparer<TData>.Default.Equals(Value_Data, otherConverted.Value_Data);
        }

        /// <summary>
        /// Hides the base method rather than overriding it. A call made through a KindredData-typed
        /// reference runs the base version and returns a plain KindredData without Value_Data.
        /// </summary>
        public new KindredData<TData> ChangeTime(DateTime utcTimeStamp)
        {
            return new KindredData<TData>(utcTimeStamp, Value_Data, Value_String, Value_Real, Value_Integer);
        }

        public new KindredData<TData> ClearTimeStamp()
        {
            return new KindredData<TData>(DateTime.MinValue, Value_Data, Value_String, Value_Real, Value_Integer);
        }

        #region IEquatable<KindredData<TData>> Members

        /// <summary>
        /// Equality rests on Value_Data alone, so two instances with different timestamps or string
        /// forms but equal data are equal. The reference check covers two null values, and after it
        /// a single null means unequal.
        /// </summary>
        public bool Equals(KindredData<TData> other)
        {
            if (ReferenceEquals(other, null))
                return false;

            if (ReferenceEquals(Value_Data, other.Value_Data))
                return true;
            if (ReferenceEquals(Value_Data, null) || ReferenceEquals(other.Value_Data, null))
                return false;
            return Value_Data.Equals(other.Value_Data);
        }

        /// <summary>
        /// An object of any other type becomes null through the as cast and so compares unequal.
        /// </summary>
        public override bool Equals(object obj)
        {
            return this.Equals(obj as KindredData<TData>);
        }

        /// <summary>
        /// Hashes only Value_Data, which keeps the hash in step with Equals; a null value hashes to
        /// 0.
        /// </summary>
        public override int GetHashCode()
        {
            if (ReferenceEquals(Value_Data, null))
                return 0;
            return Value_Data.GetHashCode();
        }

        #endregion

        /// <summary>
        /// Returns the typed value's text, not Value_String as the base does.
        /// </summary>
        public override string ToString()
        {
            return Value_Data.ToString();
        }
    }

}
