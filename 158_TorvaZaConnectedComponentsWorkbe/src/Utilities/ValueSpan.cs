using System;

namespace TorvaZa.ConnectedComponentsWorkbench.Utilities
{
    /// <summary>Generic value span class containing a minimum value and a maximum value between which a value lies if the <see cref="Contains" /> method returns <see langword="true" />.</summary>
    public struct ValueSpan<T> : IEquatable<ValueSpan<T>>
        where T : IComparable<T>
    {
        /// <summary>The minimum value.</summary>
        public T Min;
        /// <summary>Indicates if the minimum value is included.</summary>
        public bool IncludeMin;
        /// <summary>The maximum value.</summary>
        public T Max;
        /// <summary>Indicates if the maximum value is included.</summary>
        public bool IncludeMax;

        /// <summary>Constructor for value span.</summary>
        /// <param name="min">The minimum value.</param>
        /// <param name="max">The maximum value.</param>
        public ValueSpan(T min, T max)
            : this(min, true, max, true)
        {}

        /// <summary>Constructor for value span.</summary>
        /// <param name="min">The minimum value.</param>
        /// <param name="includeMin">Indicates if the minimum value is included.</param>
        /// <param name="max">The maximum value.</param>
        /// <param name="includeMax">Indicates if the maximum value is included.</param>
        public ValueSpan(T min, bool includeMin, T max, bool includeMax)
        {
            Min = min;
            IncludeMin = includeMin;
            Max = max;
            IncludeMax = includeMax;
        }

        /// <summary>Indicates if a specified value lies within the span bounded by the minimum and maximum values depending on if the minimum or maximum values are included.</summary>
        /// <param name="value">Value in question.</param>
        /// <returns>
        /// If value lies within the span then true is returned, otherwise false.
        /// </returns>
        public bool Contains(T value)
        {
            bool contained = false;
            
            if(!ReferenceEquals(value, null))
            {
                // A null bound counts as open on that side, so the value is always inside it
                // whether or not that end is included.
                int minComp = ReferenceEquals(Min, null) ? 1 : value.CompareTo(Min);
                int maxComp = ReferenceEquals(Max, null) ? -1 : value.CompareTo(Max);

                // A value equal to a bound is inside only when that bound is included. A null
                // value is never contained.
                contained =    (minComp > 0 || (IncludeMin && minComp == 0))
                            && (maxComp < 0 || (IncludeMax && maxComp == 0));
            }

            return contained;
        }

        /// <summary>Indicates whether this instance of ValueSpan is equal to another instance in respect to their Min, Max, IncludeMin and IncludeMax values.</summary>
        /// <param name="other">An instance of ValueSpan to compare with this instance.</param>
        /// <returns>
        /// <see langword="true" /> if the other instance has the same values as this instance; otherwise, <see langword="false" />.
        /// </returns>
        public bool Equals(ValueSpan<T> other)
        {
            bool? areMinEqual = default(bool?);
            bool? areMaxEqual = default(bool?);

            // Reference checks run only for reference types. For value types both flags stay unset
            // and CompareTo decides.
            if (!typeof(T).IsValueType)
            {
                // Both null, or the same instance, counts as equal without calling CompareTo,
                // which would throw on a null receiver.
                if (ReferenceEquals(Min, other.Min))
                {
                    areMinEqual = true;
                }
                else if (ReferenceEquals(Min, null) || ReferenceEquals(other.Min, null))
                {
                    areMinEqual = false;
                }

                if (ReferenceEquals(Max, other.Max))
                {
                    areMaxEqual = true;
                }
                else if (ReferenceEquals(Max, null) || ReferenceEquals(other.Max, null))
                {
                    areMaxEqual = false;
                }
            }

            if (!areMinEqual.HasValue)
            {
                areMinEqual = Min.CompareTo(other.Min) == 0;
            }

            if (!areMaxEqual.HasValue)
            {
                areMaxEqual = Max.CompareTo(other.Max) == 0;
            }

            return     areMinEqual.Value && (IncludeMin == other.IncludeMin)
                    && areMaxEqual.Value && (IncludeMax == other.IncludeMax);
        }

        /// <summary>Indicates whether this instance of ValueSpan is equal to another instance in respect to their Min, Max, IncludeMin and IncludeMax values.</summary>
        /// <param name="obj">An instance of ValueSpan to compare with this instance.</param>
        /// <returns>
        /// <see langword="true" /> if the other instance has the same values as this instance; otherwise, <see langword="false" />.
        /// </returns>
        public override bool Equals(object obj)
        {
            bool equals = false;

            // An exact type check, so a boxed ValueSpan with a different T is never equal.
            if (obj != null && obj.GetType() == typeof(ValueSpan<T>))
            {
                equals = this.Equals((ValueSpan<T>)obj);
            }

            return(equals);
        }

        /// <summary>Gets the hash code values for this instance of ValueSpan.</summary>
        /// <returns>
        /// A 32-bit signed integer that is the hash code for this <see cref="ValueSpan&lt;T&gt;" />.
        /// </returns>
        public override int GetHashCode()
        {
            // A null Min or Max hashes as zero, since Equals accepts null bounds.
            long mHC = ReferenceEquals(Min, null) ? 0 : Min.GetHashCode();
            long iMHC = IncludeMin.GetHashCode();
            long xHC = ReferenceEquals(Max, null) ? 0 : Max.GetHashCode();
            long iXHC = IncludeMax.GetHashCode();

            // The four hash codes are widened to long before shifting so the shifted bits are not
            // lost, then the high and low halves are folded together into an int.
            long hc = mHC ^ (iMHC << 8) ^ (xHC << 16) ^ (iXHC << 24);

            return unchecked((int)(((hc & 0xFFFFFFFF) ^ (hc >> 32))));
        }


        /// <summary>Returns a <see cref="T:System.String" /> that represents the current <see cref="ValueSpan&lt;T&gt;" />.</summary>
        /// <returns>
        /// A <see cref="T:System.String" /> that represents the current <see cref="ValueSpan&lt;T&gt;" />.
        /// </returns>
        public override string ToString()
        {
            return string.Format("{0}{1}, {2}{3}",
                IncludeMin ? "[" : "(",
                Min != null ? Min.ToString() : "<null>",
                Max != null ? Max.ToString() : "<null>",
                IncludeMax ? "]" : ")");
        }
    }
}
