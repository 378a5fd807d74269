/*
 * A mutable generic pair with value equality: two pairs are equal when both members are equal by
 * their types' default comparers, and the hash combines both members.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace ElnoVan
{
    [Serializable]
    [DebuggerDisplay("{Value1} - {Value2}")]
    [DebuggerStepThrough]
    public struct ValuePair<TVal1, TVal2> : IEquatable<ValuePair<TVal1, TVal2>>
    {
        public TVal1 Value1 { get; set; }
        public TVal2 Value2 { get; set; }

        public ValuePair(TVal1 value1, TVal2 value2)
            : this()
        {
            Value1 = value1;
            Value2 = value2;
        }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            // A boxed pair with other type arguments, or any other type, is never equal.
            if (!(obj is ValuePair<TVal1, TVal2>))
            {
                return false;
            }
            return Equals((ValuePair<TVal1, TVal2>)obj);
        }

        /// <summary>
        /// Computed from the current values, so setting Value1 or Value2 changes the hash.
        /// </summary>
        public override int GetHashCode()
        {
            return IntHashAlgorithm.GetHashCode(Value1, Value2);
        }

        public bool Equals(ValuePair<TVal1, TVal2> other)
        {
            // The default equality comparer is used, so a null reference-type value compares
            // without throwing.
            if (!EqualityComparer<TVal1>.Default.Equals(Value1, other.Value1))
            {
                return false;
            }
            return EqualityComparer<TVal2>.Default.Equals(Value2, other.Value2);
        }
    }
}
