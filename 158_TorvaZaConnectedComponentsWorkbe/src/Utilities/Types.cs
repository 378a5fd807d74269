/*
 * Gives helpers for the built-in numeric types: tests for integer, unsigned and arithmetic types,
 * each integer type's range as a decimal, and parsing a string into any arithmetic type. A static
 * constructor builds the type lists, the range tables and a cache of each type's public static
 * TryParse(string, out T) found by reflection. The generic TryParse calls into that cache, and
 * IntegerTryParse is built on top of it. Ranges are kept as decimal because it holds both
 * long.MinValue and ulong.MaxValue exactly, so one type covers every listed integer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Contracts;
using System.Reflection;

namespace TorvaZa.ConnectedComponentsWorkbench.Utilities
{
    [SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline", Justification = "Suppressed to prohibit compile-time constant initialization.")]
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Basic Type extensions class. Although it references lots of classes, it uses them for minimal code.")]
    [SuppressMessage("Microsoft.Design", "CA1053:StaticHolderTypesShouldNotHaveConstructors", Justification = "Type has static constructor to initialize static readonly fields at runtime.")]
    public static class Types
    {
        /// <summary>
        /// Lowest value any listed integer type can hold; GetMinValue and GetMaxValue state their
        /// results are never below it.
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1802:UseLiteralsWhereAppropriate", Justification = "Suppressed to prohibit compile-time constant initialization.")]
        public static readonly decimal IntegerMinValue = long.MinValue;

        /// <summary>
        /// Highest value any listed integer type can hold; ulong.MaxValue is above long.MaxValue,
        /// so only a decimal field can hold it.
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1802:UseLiteralsWhereAppropriate", Justification = "Suppressed to prohibit compile-time constant initialization.")]
        public static readonly decimal IntegerMaxValue = ulong.MaxValue;

        private static readonly Type[] _integerTypes;

        private static readonly Type[] _unsignedTypes;

        private static readonly Type[] _arithmeticTypes;

        /// <summary>
        /// Keyed by the same eight types as _integerTypes; sbyte maps to -128 and each unsigned
        /// type maps to 0.
        /// </summary>
        [SuppressMessage("Microsoft.Security", "CA2104:Do not declare read only mutable reference types", Justification = "Field type is immutable.")]
        public static readonly Dictionary<Type, decimal> IntegerMinValues;

        [SuppressMessage("Microsoft.Security", "CA2104:Do not declare read only mutable reference types", Justification = "Field type is immutable.")]
        public static readonly Dictionary<Type, decimal> IntegerMaxValues;

        /// <summary>
        /// Static field initializers run before this body. The arrays must be assigned before the
        /// TryParse loop, because ArithmeticTypes clones _arithmeticTypes and would throw if it
        /// were still null.
        /// </summary>
        static Types()
        {
            _integerTypes = new Type[] { typeof(int), typeof(uint), typeof(short), typeof(ushort), typeof(long), typeof(ulong), typeof(byte), typeof(sbyte) };
            _unsignedTypes = new Type[] { typeof(uint), typeof(ushort), typeof(ulong), typeof(byte) };
            _arithmeticTypes = new Type[] { typeof(int), typeof(uint), typeof(short), typeof(ushort), typeof(long), typeof(ulong), typeof(byte), typeof(sbyte), typeof(float), typeof(double), typeof(decimal) };

            IntegerMinValues = new Dictionary<Type, decimal>
            {
                { typeof(int), int.MinValue },
                { typeof(uint), uint.MinValue },
                { typeof(short), short.MinValue },
                { typeof(ushort), ushort.MinValue },
                { typeof(long), long.MinValue },
                { typeof(ulong), ulong.MinValue },
                { typeof(byte), byte.MinValue },
                { typeof(sbyte), sbyte.MinValue }
            };

            IntegerMaxValues = new Dictionary<Type, decimal>
            {
                { typeof(int), int.MaxValue },
                { typeof(uint), uint.MaxValue },
                { typeof(short), short.MaxValue },
                { typeof(ushort), ushort.MaxValue },
                { typeof(long), long.MaxValue },
                { typeof(ulong), ulong.MaxValue },
                { typeof(byte), byte.MaxValue },
                { typeof(sbyte), sbyte.MaxValue }
            };

            TryParseMethods = new Dictionary<Type, MethodInfo>();
            foreach (Type type in ArithmeticTypes)
            {
                // MakeByRefType gives the out-parameter type, so only the TryParse(string, out T)
                // overload matches and overloads that take NumberStyles are skipped. A type with
                // no match stays out of the cache, and TryParse<T> then throws for it.
                MethodInfo method = type.GetMethod("TryParse", BindingFlags.Static | BindingFlags.Public, null, new Type[] { typeof(string), type.MakeByRefType() }, null);
                if (method != null)
                    TryParseMethods.Add(type, method);
            }
        }

        public static Type[] IntegerTypes
        {
            [Pure]
            get
            {
                Contract.Ensures(Contract.Result<Type[]>() != null);
                // Every call returns a fresh copy, so a caller can change the array without
                // touching the shared list; each call allocates a new array.
                return (Type[])_integerTypes.Clone();
            }
        }

        public static Type[] UnsignedTypes
        {
            [Pure]
            get
            {
                Contract.Ensures(Contract.Result<Type[]>() != null);
                return (Type[])_unsignedTypes.Clone();
            }
        }

        public static Type[] ArithmeticTypes
        {
            [Pure]
            get
            {
                Contract.Ensures(Contract.Result<Type[]>() != null);
                return (Type[])_arithmeticTypes.Clone();
            }
        }

        [Pure]
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Type extension method.")]
        public static bool IsInteger(this Type type)
        {
            // A null type gives false because no entry equals null; each call scans a new copy of
            // the eight types.
            return IntegerTypes.Contains(type);
        }

        [Pure]
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Type extension method.")]
        public static bool IsUnsigned(this Type type)
        {
            // byte counts as unsigned and sbyte does not, so typeof(sbyte) is an integer type here
            // but not an unsigned one.
            return UnsignedTypes.Contains(type);
        }

        [Pure]
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Type extension method.")]
        public static bool IsArithmetic(this Type type)
        {
            bool isArithmetic = ArithmeticTypes.Contains(type);

            return isArithmetic;
        }

        [Pure]
        public static decimal GetMinValue<TInteger>()
            where TInteger : struct, IComparable, IComparable<TInteger>, IConvertible, IEquatable<TInteger>, IFormattable
        {
            Contract.Ensures(Contract.Result<decimal>() >= IntegerMinValue);
            Contract.Ensures(Contract.Result<decimal>() <= IntegerMaxValue);

            Type type = typeof(TInteger);
            // The generic constraints also admit float, double and decimal, so this runtime check
            // is what restricts the method to integers: GetMinValue<double>() throws
            // TypeMismatchException, while GetMinValue<sbyte>() returns -128.
            if (!type.IsInteger())
            {
                throw new TypeMismatchException(type, IntegerTypes);
            }

            return IntegerMinValues[type];
        }

        [Pure]
        public static decimal GetMaxValue<TInteger>()
            where TInteger : struct, IComparable, IComparable<TInteger>, IConvertible, IEquatable<TInteger>, IFormattable
        {
            Contract.Ensures(Contract.Result<decimal>() >= IntegerMinValue);
            Contract.Ensures(Contract.Result<decimal>() <= IntegerMaxValue);

            Type type = typeof(TInteger);
            if (!type.IsInteger())
            {
                throw new TypeMismatchException(type, IntegerTypes);
            }

            return IntegerMaxValues[type];
        }

        [Pure]
        public static bool IsInteger(this decimal number)
        {
            // Truncate drops the fraction toward zero, so 3.0m gives true, while 2.5m and -2.5m
            // (truncated to -2) give false.
            return number == decimal.Truncate(number);
        }

        [Pure]
        public static bool IntegerTryParse(this string s, out decimal result)
        {
            Contract.Ensures(Contract.Result<bool>() == true || Contract.ValueAtReturn(out result) == 0);

            bool parsed = false;
            decimal integer = 0;

            long signedInteger;
            // The long attempt runs first, so negative values and values up to long.MaxValue take
            // this path. Only larger values, up to ulong.MaxValue, fall through to the ulong
            // attempt. For example "-5" yields -5 and "18446744073709551615" yields that value;
            // text outside both ranges, or text that is not an integer, leaves result at 0 and
            // returns false.
            if (s.TryParse(out signedInteger))
            {
                parsed = true;
                integer = signedInteger;
            }
            else
            {
                ulong unsignedInteger;
                if (s.TryParse(out unsignedInteger))
                {
                    parsed = true;
                    integer = unsignedInteger;
                }
            }

            result = integer;
            return parsed;
        }

        [Pure]
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Invalid warning.")]
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Invalid warning.")]
        public static bool TryParse<T>(this string s, out T result)
            where T : struct, IComparable, IComparable<T>, IConvertible, IEquatable<T>, IFormattable
        {
            Contract.Ensures(Contract.Result<bool>() == true || Contract.ValueAtReturn(out result).Equals(default(T)));

            Type type = typeof(T);
            // Only types whose TryParse was found by the static constructor are cached; for any
            // other T this throws TypeMismatchException, passing it the supported types.
            if (!TryParseMethods.ContainsKey(type))
                throw new TypeMismatchException(type, TryParseMethods.Keys);

            // Reflection cannot bind an out argument directly, so the value is boxed into
            // parameters[1] and Invoke writes the parsed value back into that slot. The slot is
            // unboxed only on success, so a failed parse leaves result at default(T).
            result = default(T);
            object[] parameters = new object[] { s, result };
            bool parsed = (bool)TryParseMethods[type].Invoke(null, parameters);

            if (parsed == true)
                result = (T)(parameters[1]);

            return parsed;
        }

        /// <summary>
        /// Filled once by the static constructor and read by TryParse&lt;T&gt;; its keys are the
        /// arithmetic types that expose TryParse(string, out T).
        /// </summary>
        private static Dictionary<Type, MethodInfo> TryParseMethods;

        [Pure]
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Type extension method.")]
        public static bool IsNullable(this Type type)
        {
            // Matches only constructed forms of Nullable<T>, so typeof(int?) gives true,
            // typeof(int) gives false, and a null type gives false instead of throwing.
            return (type != null) && type.IsGenericType && (type.GetGenericTypeDefinition() == typeof(Nullable<>));
        }
    }
}
