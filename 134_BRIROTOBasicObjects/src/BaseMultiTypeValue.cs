/*
 * Gives a family of value types, each a subclass TMultiType, one shared scheme for equality and
 * ordering. Every binary operator, CompareTo and Equals sends the work to the abstract Equal or
 * Compare of whichever operand has the larger CurrentBaseType, and to the left operand on a tie.
 * When the right operand is asked, its answer is mirrored so the result still reads from the left
 * operand's side. Equals(object) and Equals(TMultiType) both end in operator ==, so one Equal
 * implementation serves every equality path.
 */
using System;

namespace BRIROTO.BasicObjects
{
    /// <summary>
    /// A class which represents multiple types of values that cannot use primitives as their base.
    /// A bit less performance as a generic virtual mechanism is used for comparisons.
    /// </summary>
    [Serializable]
    public abstract class BaseMultiTypeValue<TMultiType> : IBaseMultiTypeValue, IComparable<TMultiType>, IComparable, IEquatable<TMultiType>, IFormattable
        where TMultiType : BaseMultiTypeValue<TMultiType>
    {
        /// <summary>
        /// baseType ranks the instance for dispatch and cannot change after construction, since the
        /// setter is private.
        /// </summary>
        public BaseMultiTypeValue(uint baseType)
        {
            CurrentBaseType = baseType;
        }

        /// <summary>
        /// Called only on the operand whose CurrentBaseType is the larger, or on the left one on a
        /// tie, so an implementation only receives operands of equal or lower base type.
        /// </summary>
        protected abstract bool Equal(TMultiType other);

        public static bool operator ==(BaseMultiTypeValue<TMultiType> first, BaseMultiTypeValue<TMultiType> second)
        {
            // The same reference, including two nulls, counts as equal without calling Equal.
            if (object.ReferenceEquals(first, second))
            {
                return true;
            }
            else if ((object)first == null || (object)second == null)
            {
                // Exactly one side is null, so the operands are unequal; the casts to object keep
                // the null test from recursing into this operator.
                return false;
            }

            else if (second.CurrentBaseType > first.CurrentBaseType)
            {
                // Example: first has base type 1 and second has 3, so second.Equal(first) decides;
                // equality is symmetric, so nothing is flipped.
                return second.Equal((TMultiType)first);
            }
            else
            {
                return first.Equal((TMultiType)second);
            }
        }

        public static bool operator !=(BaseMultiTypeValue<TMultiType> first, BaseMultiTypeValue<TMultiType> second)
        {
            return !(first == second);
        }

        /// <summary>
        /// Returns negative, zero or positive when this is less than, equal to or greater than
        /// other; it is dispatched by the same rule as Equal.
        /// </summary>
        protected abstract int Compare(TMultiType other);

        public static bool operator <(BaseMultiTypeValue<TMultiType> first, BaseMultiTypeValue<TMultiType> second)
        {
            // An instance is never strictly less than itself.
            if (object.ReferenceEquals(first, second))
            {
                return false;
            }
            else if (first == null || second == null)
            {
                // Unlike ==, ordering against null throws. The first == null test goes through the
                // overloaded == above, which returns false when only one side is null.
                throw new ArgumentNullException();
            }
            else if (second.CurrentBaseType > first.CurrentBaseType)
            {
                // The comparison runs from second's side, so the sign is reversed: first < second
                // exactly when second.Compare(first) is positive.
                return second.Compare((TMultiType)first) > 0;
            }
            else
            {
                return first.Compare((TMultiType)second) < 0;
            }
        }

        public static bool operator >(BaseMultiTypeValue<TMultiType> first, BaseMultiTypeValue<TMultiType> second)
        {
            if (object.ReferenceEquals(first, second))
            {
                return false;
            }
            else if (first == null || second == null)
            {
                throw new ArgumentNullException();
            }
            else if (second.CurrentBaseType > first.CurrentBaseType)
            {
                // Mirrored: first > second when second.Compare(first) is negative.
                return second.Compare((TMultiType)first) < 0;
            }
            else
            {
                return first.Compare((TMultiType)second) > 0;
            }
        }

        public static bool operator <=(BaseMultiTypeValue<TMultiType> first, BaseMultiTypeValue<TMultiType> second)
        {
            if (object.ReferenceEquals(first, second))
            {
                // Reference-equal operands satisfy <= and >= without calling Compare.
                return true;
            }
            else if (first == null || second == null)
            {
                throw new ArgumentNullException();
            }
            else if (second.CurrentBaseType > first.CurrentBaseType)
            {
                // Mirrored like <: first <= second when second.Compare(first) is zero or positive.
                return second.Compare((TMultiType)first) >= 0;
            }
            else
            {
                return first.Compare((TMultiType)second) <= 0;
            }
        }

        public static bool operator >=(BaseMultiTypeValue<TMultiType> first, BaseMultiTypeValue<TMultiType> second)
        {
            if (object.ReferenceEquals(first, second))
            {
                return true;
            }
            else if (first == null || second == null)
            {
                throw new ArgumentNullException();
            }
            else if (second.CurrentBaseType > first.CurrentBaseType)
            {
                return second.Compare((TMultiType)first) <= 0;
            }
            else
            {
                return first.Compare((TMultiType)second) >= 0;
            }
        }

        /// <summary>
        /// ToString with full precision
        /// </summary>
        public abstract string ToString(string format, IFormatProvider formatProvider);

        /// <summary>
        /// Abstract, so every subclass must supply a hash code to go with its Equal.
        /// </summary>
        public abstract override int GetHashCode();

        public abstract override string ToString();

        public abstract ResultInfo TryCreateFromString(string value, out TMultiType result);

        public abstract ResultInfo TryCreateFromString(string value, IFormatProvider formatProvider, out TMultiType result);

        /// <summary>
        /// The rank that picks which operand's Equal or Compare runs.
        /// </summary>
        protected uint CurrentBaseType { get; private set; }

        public int CompareTo(TMultiType other)
        {
            // A null other throws ArgumentNullException instead of returning a value.
            if (other == null)
            {
                throw new ArgumentNullException("other");
            }

            if (other.CurrentBaseType > this.CurrentBaseType)
            {
                // Negating the other side's result keeps the sign relative to this. For example,
                // if other.Compare(this) returns 1, this sorts before other and -1 is returned.
                return -1 * other.Compare((TMultiType)this);
            }
            return Compare(other);
        }

        public sealed override bool Equals(object obj)
        {
            // A non-TMultiType obj becomes null through as, and Equals(null) then returns false
            // through operator ==.
            return Equals(obj as TMultiType);
        }

        public int CompareTo(object obj)
        {
            // An argument that is not a TMultiType throws ArgumentException, and so does null.
            if (!(obj is TMultiType))
            {
                throw new ArgumentException("obj");
            }
            return CompareTo((TMultiType)obj);
        }

        public bool Equals(TMultiType other)
        {
            // cast at first, IOW: overloaded operator
            return (TMultiType)this == other;
        }
    }

    /// <summary>
    /// The non-generic face of every BaseMultiTypeValue, so a generic type can be bound to any of them.
    /// </summary>
    public interface IBaseMultiTypeValue
    {
    }
}
