/*
 * Static math and number-text helpers. They count set bits and find the lowest or highest set bit
 * of a uint. They pick the smaller or larger of two DateTime, TimeSpan or Version values, and
 * round or format a double to a number of significant digits. They also convert integers and
 * floats to and from hex, decimal and bit strings, singly or as comma-separated lists. The class
 * keeps no state besides the shared Version0 field, so methods can be called in any order. Every
 * list parser splits on commas and hands each item to a single-value parser; hex and decimal text
 * uses the invariant culture.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Text;
using Globalization = System.Globalization.CultureInfo;
using System.Linq;

namespace ElnoVan
{
    /// <summary>
    /// Extension methods on standard datatypes pertaining to math related functions
    /// </summary>
    [CLSCompliant( false )]
    public static class Math2
    {
        #region Version extensions

        /// <summary>
        /// Shared 0.0 version; Version is immutable, so one instance can serve every caller.
        /// TryParseVersion does not hand this instance out on failure but builds its own new
        /// Version(), which compares equal to it.
        /// </summary>
        public static readonly Version Version0 = new Version( 0, 0 );

        #endregion

        #region Statistical functions
        #region Bit functions

        /// <summary>
        /// Number of bits in a uint that are set
        /// </summary>
        public static uint GetNumberOfBitsSet( uint value )
        {
            // Extract# bits in each 2bit tuple, assign to tuple and shift one next bit into place
            value = value - ( ( value >> 1 ) & 0x55555555 );
            // Extract# 2bits in each nibble and add them together, assigning tot he nibble
            value = ( value & 0x33333333 ) + ( ( value >> 2 ) & 0x33333333 );
            // & = clear high bits which are garbage, then sum...56bits is max value so no more
            //   overflow will occur
            // so that only 1 byte has result, then shift to extract it
            return ( ( ( value + ( value >> 4 ) & 0x0F0F0F0F ) * 0x01010101 ) >> 24 );
        }

        /// <summary>
        /// Returns 32 if no bits are set
        /// </summary>
        /// 
        public static int LeastSignificantBitSet( uint value )
        {
            // Overlays the int view U on the float F so the float's bit pattern can be read
            // directly instead of converted numerically.
            FloatInt f = new FloatInt();
            f.F = ( value & -value ); // widens to long, keeping only the lowest set bit
            // Bits 23 to 30 of a positive float hold the exponent biased by 127, and for a power
            // of two that exponent is the bit index. Example: value 12 (binary 1100) keeps 4,
            // which as a float is 2^2 with biased exponent 129, so the result is 2.
            int exp = ( f.U >> 23 ) - 127;
            // zero has a biased exponent of 0, so no bit is set
            return exp == -127 ? 32 : exp;
        }

        /// <summary>
        /// Lets a double be written and read as two 32-bit halves; which of U1 and U2 holds the
        /// sign, exponent and high mantissa bits depends on byte order, so callers must branch on
        /// BitConverter.IsLittleEndian.
        /// </summary>
        [StructLayout( LayoutKind.Explicit )]
        private struct DoubleIntInt
        {
            [FieldOffset( 0 )]
            public double D;

            [FieldOffset( 0 )]
            public Int32 U1;

            [FieldOffset( 4 )]
            public Int32 U2;
        }

        /// <summary>
        /// Returns -1 if no bits are set
        /// </summary>
        /// 
        public static int MostSignificantBitSet( uint value )
        {
            // ulong for log conversion with highest bit clear
            // http://en.wikipedia.org/wiki/Binary_logarithm
            // integer implementation doesn't exist, so convert to floating point with conversion from 32bit integer
            // to 64bit IEEE 754 float
            if ( value == 0 )
                return -1;
            // Builds the double 2^52 + value straight from bits: the high word 0x43300000 gives
            // biased exponent 1075 (1023 + 52) with empty high mantissa bits, and the low word
            // puts value in the bottom 32 mantissa bits.
            DoubleIntInt conv = new DoubleIntInt();
            // On little-endian hardware offset 4 (U2) is the high word of the double; on
            // big-endian it is offset 0 (U1), so the two branches swap which field gets which
            // half.
            if ( BitConverter.IsLittleEndian )
            {
                conv.U2 = 0x43300000;
                conv.U1 = (Int32)value;
            }
            else
            {
                conv.U1 = 0x43300000;
                conv.U2 = (Int32)value;
            }

            // Subtracting 2^52 (4503599627370496) leaves exactly value as a normalized double, so
            // the exponent field now equals the index of the highest set bit plus 1023.
            conv.D -= 4503599627370496.0;

            // Shifting the high word right by 20 drops its 20 mantissa bits and leaves the 11-bit
            // exponent, the sign being 0; removing the bias 1023 gives the bit index. Example:
            // value 5 becomes 5.0 = 1.25 x 2^2, exponent 1025, result 2; value 0x80000000 gives
            // 31.
            return ( BitConverter.IsLittleEndian ? ( ( conv.U2 >> 20 ) - 1023 ) : ( ( conv.U1 >> 20 ) - 1023 ) );
        }
        #endregion


        #region Min/Max
        /// <summary>
        /// When both arguments are equal, Min returns second and Max returns first; the TimeSpan
        /// and Version overloads follow the same tie rule.
        /// </summary>
        public static DateTime Min( DateTime first, DateTime second )
        {
            return first < second ? first : second;
        }

        public static DateTime Max( DateTime first, DateTime second )
        {
            return first < second ? second : first;
        }

        public static TimeSpan Min( TimeSpan first, TimeSpan second )
        {
            return first < second ? first : second;
        }

        public static TimeSpan Max( TimeSpan first, TimeSpan second )
        {
            return first < second ? second : first;
        }

        /// <summary>
        /// Uses Version's &lt; operator, which compares Major, Minor, Build and Revision in that
        /// order; an unset Build or Revision is -1 and so sorts below 0, making 1.0 smaller than
        /// 1.0.0.
        /// </summary>
        public static Version Min( Version first, Version second )
        {
            return first < second ? first : second;
        }

        public static Version Max( Version first, Version second )
        {
            return first < second ? second : first;
        }

        #endregion
        #region Rounding with significant digits

        /// <summary>
        /// Rounds to significantDigits significant digits, optionally capped at maxPastDecimalPoint
        /// decimal places, where 0 means no cap. When the last significant digit lies right of the
        /// decimal point, Math.Round rounds by decimal place. Otherwise the value is divided by a
        /// power of ten to at most 1 in size, rounded there and multiplied back.
        /// </summary>
        public static double Round( double value, ushort significantDigits, ushort maxPastDecimalPoint )
        {
            // significantDigits is unsigned, so this check only rejects 0.
            if ( significantDigits <= 0 )
                throw new ArgumentOutOfRangeException( "sigDigits", "significant digits must be at least 1" );

            // Log10 gives negative infinity for 0, NaN for NaN and infinity for infinite input;
            // all of these return value unchanged.
            double numDigits = Math.Log10( Math.Abs( value ) );
            if ( Double.IsNaN( numDigits ) ||
                Double.IsInfinity( numDigits ) )
                return value;

            // This is now the decimal place of the last significant digit, positive meaning right
            // of the point. Example: 0.012345 with 2 digits gives floor(-1.91) = -2, so 1 - (-2) =
            // 3 places, rounding to 0.012.
            numDigits = ( ( significantDigits - 1 ) - Math.Floor( numDigits ) );

            // Math.Round accepts at most 15 decimals, so values that would need more, such as very
            // small numbers, are returned unrounded.
            if ( numDigits > 15 )
                return value;
            if ( numDigits > 0 )
            {
                // A positive cap can only lower the place count: 0.012345 with 2 digits and cap 2
                // rounds to 0.01 instead of 0.012.
                if ( maxPastDecimalPoint > 0 )
                    numDigits = Math.Min( numDigits, maxPastDecimalPoint );

                return Math.Round( value, (int)numDigits, MidpointRounding.AwayFromZero );
            }
            // Reached when numDigits is 0 or less, and the cap plays no part here. Example:
            // 1234.5678 with 3 digits gives powerOfTen 10000; 0.12345678 rounds to 0.123 and
            // scales back to about 1230.
            double powerOfTen = Math.Pow( 10, Math.Ceiling( Math.Log10( Math.Abs( value ) ) ) );
            return Math.Round( value / powerOfTen, significantDigits, MidpointRounding.AwayFromZero ) * powerOfTen;
        }

        /// <summary>
        /// Formats Round's result with a fixed-point F specifier whose decimal count is recomputed
        /// the same way, so trailing significant zeros are shown: 0.1 with 3 digits gives F3 and
        /// prints 0.100. NaN and infinities skip rounding and use the plain ToString.
        /// </summary>
        public static string ToString( this double value, IFormatProvider formatProvider, ushort significantDigits, ushort maxPastDecimalPoint )
        {
            if ( Double.IsNaN( value ) ||
                Double.IsInfinity( value ) )
                return value.ToString( formatProvider );

            double roundedValue = Round( value, significantDigits, maxPastDecimalPoint );
            // For 0 the log is negative infinity, which makes this positive infinity; a cap then
            // replaces it with the cap, otherwise the range check below falls back to F0.
            double numDigits = ( ( significantDigits - 1 ) - Math.Floor( Math.Log10( Math.Abs( value ) ) ) );

            if ( maxPastDecimalPoint > 0 )
                numDigits = Math.Min( numDigits, maxPastDecimalPoint );

            // Negative counts, where rounding already cleared digits left of the point, print
            // without decimals: 1234.5678 with 3 digits prints 1230. Counts of 100 or more,
            // including infinity, also use F0.
            if ( numDigits >= 0 && numDigits < 100 )
                return roundedValue.ToString( "F" + numDigits.ToString( Globalization.InvariantCulture ), formatProvider );
            else
                return roundedValue.ToString( "F0", formatProvider );
        }

        #endregion

        #region Version strings

        /// <summary>
        /// Returns true with the parsed version, or false with a new 0.0 version; the catch takes
        /// every exception the Version constructor throws.
        /// </summary>
        public static bool TryParseVersion( string versionText, out Version version )
        {
            // A bare major number such as "3" becomes "3.0", since the Version string constructor
            // needs at least major and minor. This check runs before the try block, so a null
            // string throws instead of returning false.
            if(!versionText.Contains( '.' ))
                versionText += ".0";

            try
            {
                version = new Version( versionText );
                return true;
            }
            catch
            {
                version = new Version();
                return false;
            }
        }

        /// <summary>
        /// format takes placeholders {0} to {3} for Major, Minor, Build and Revision; version 1.2
        /// with "{0}.{1}.{2}" gives "1.2.-1", because an unset Build is -1.
        /// </summary>
        public static string ToString( this Version version, string format )
        {
            return String.Format( Globalization.InvariantCulture, format,
                version.Major, version.Minor, version.Build, version.Revision );
        }

        #endregion
        #region Char byte conversions

        /// <summary>
        /// Pads the base-2 digits to the full 8-bit width, so 5 becomes 00000101.
        /// </summary>
        public static string ToBitString( this byte value )
        {
            return Convert.ToString( value, 2 ).PadLeft( 8, '0' );
        }

        public static string ToBitString( this ushort value )
        {
            // Convert.ToString has base-2 overloads only for byte, short, int and long, so the
            // unsigned value is cast to the signed type of the same width. Negative signed values
            // print as their two's complement bits, so 0xFFFF still gives sixteen 1s rather than a
            // minus sign.
            return Convert.ToString( (short)value, 2 ).PadLeft( 16, '0' );
        }

        public static string ToBitString( this uint value )
        {
            // 0x80000000 already yields 32 characters through the int cast, so PadLeft only adds
            // zeros for smaller values.
            return Convert.ToString( (int)value, 2 ).PadLeft( 32, '0' );
        }

        public static string ToBitString( this ulong value )
        {
            return Convert.ToString( (long)value, 2 ).PadLeft( 64, '0' );
        }

        #endregion

        #endregion

        #region Float/int convert

        /// <summary>
        /// X without a width prints no leading zeros: 10 gives A and 0x0F gives F. In the signed
        /// overloads below, negative values print as two's complement at their own width, so sbyte
        /// -1 gives FF and short -1 gives FFFF.
        /// </summary>
        public static string ToHexString( this byte value )
        {
            return value.ToString( "X", Globalization.InvariantCulture );
        }


        public static string ToHexString( this sbyte value )
        {
            return value.ToString( "X", Globalization.InvariantCulture );
        }

        public static string ToHexString( this ushort value )
        {
            return value.ToString( "X", Globalization.InvariantCulture );
        }

        public static string ToHexString( this short value )
        {
            return value.ToString( "X", Globalization.InvariantCulture );
        }

        public static string ToHexString( this uint value )
        {
            return value.ToString( "X", Globalization.InvariantCulture );
        }

        public static string ToHexString( this int value )
        {
            return value.ToString( "X", Globalization.InvariantCulture );
        }

        public static string ToHexString( this ulong value )
        {
            return value.ToString( "X", Globalization.InvariantCulture );
        }

        public static string ToHexString( this long value )
        {
            return value.ToString( "X", Globalization.InvariantCulture );
        }

        /// <summary>
        /// Prints the hex of whatever BitConvert.ToUInt32 returns for the value; the TryParseHex
        /// overload with a float out parameter goes the other way through BitConvert.ToSingle.
        /// </summary>
        public static string ToHexString( this float value )
        {
            return BitConvert.ToUInt32( value ).ToString( "X", Globalization.InvariantCulture );
        }

        public static string ToHexString( this double value )
        {
            return BitConvert.ToUInt64( value ).ToString( "X", Globalization.InvariantCulture );
        }


        /// <summary>
        /// HexNumber accepts hex digits with surrounding whitespace but neither a 0x prefix nor a
        /// sign; a null or unparsable string returns false with result 0.
        /// </summary>
        public static bool TryParseHex( this string s, out byte result )
        {
            return byte.TryParse( s, NumberStyles.HexNumber, Globalization.InvariantCulture, out result );
        }

        /// <summary>
        /// For signed types the digits are read as two's complement at the type's width, so FF
        /// gives -1, and text from the matching ToHexString parses back to the same value.
        /// </summary>
        public static bool TryParseHex( this string s, out sbyte result )
        {
            return sbyte.TryParse( s, NumberStyles.HexNumber, Globalization.InvariantCulture, out result );
        }


        public static bool TryParseHex( this string s, out ushort result )
        {
            return ushort.TryParse( s, NumberStyles.HexNumber, Globalization.InvariantCulture, out result );
        }

        public static bool TryParseHex( this string s, out short result )
        {
            return short.TryParse( s, NumberStyles.HexNumber, Globalization.InvariantCulture, out result );
        }


        public static bool TryParseHex( this string s, out uint result )
        {
            return uint.TryParse( s, NumberStyles.HexNumber, Globalization.InvariantCulture, out result );
        }

        public static bool TryParseHex( this string s, out int result )
        {
            return int.TryParse( s, NumberStyles.HexNumber, Globalization.InvariantCulture, out result );
        }


        public static bool TryParseHex( this string s, out ulong result )
        {
            return ulong.TryParse( s, NumberStyles.HexNumber, Globalization.InvariantCulture, out result );
        }

        public static bool TryParseHex( this string s, out long result )
        {
            return long.TryParse( s, NumberStyles.HexNumber, Globalization.InvariantCulture, out result );
        }


        /// <summary>
        /// Parses the text as a 32-bit pattern and then turns it into a float through
        /// BitConvert.ToSingle; a parse failure sets result to 0 and returns false.
        /// </summary>
        public static bool TryParseHex( this string s, out float result )
        {
            uint bits;
            if ( !uint.TryParse( s, NumberStyles.HexNumber, Globalization.InvariantCulture, out bits ) )
            {
                result = 0;
                return false;
            }

            result = BitConvert.ToSingle( bits );
            return true;
        }

        public static bool TryParseHex( this string s, out double result )
        {
            ulong bits;
            if ( !ulong.TryParse( s, NumberStyles.HexNumber, Globalization.InvariantCulture, out bits ) )
            {
                result = 0;
                return false;
            }

            result = BitConvert.ToDouble( bits );
            return true;
        }


        /// <summary>
        /// Writes each value in hex followed by a comma, then cuts the last comma off: [1, 255]
        /// gives 1,FF, and an empty sequence gives an empty string.
        /// </summary>
        public static string ToHexList( this IEnumerable<byte> values )
        {
            StringBuilder str = new StringBuilder();
            foreach ( byte value in values )
            {
                str.Append( value.ToString( "X", Globalization.InvariantCulture ) );
                str.Append( ',' );
            }

            // The length check stops an empty sequence from setting the builder length to -1,
            // which would throw.
            if ( str.Length > 0 )
                str.Length--;
            return str.ToString();
        }


        public static string ToHexList( this IEnumerable<sbyte> values )
        {
            StringBuilder str = new StringBuilder();
            foreach ( sbyte value in values )
            {
                str.Append( value.ToString( "X", Globalization.InvariantCulture ) );
                str.Append( ',' );
            }

            if ( str.Length > 0 )
                str.Length--;
            return str.ToString();
        }


        public static string ToHexList( this IEnumerable<ushort> values )
        {
            StringBuilder str = new StringBuilder();
            foreach ( ushort value in values )
            {
                str.Append( value.ToString( "X", Globalization.InvariantCulture ) );
                str.Append( ',' );
            }

            if ( str.Length > 0 )
                str.Length--;
            return str.ToString();
        }


        public static string ToHexList( this IEnumerable<short> values )
        {
            StringBuilder str = new StringBuilder();
            foreach ( short value in values )
            {
                str.Append( value.ToString( "X", Globalization.InvariantCulture ) );
                str.Append( ',' );
            }

            if ( str.Length > 0 )
                str.Length--;
            return str.ToString();
        }


        public static string ToHexList( this IEnumerable<uint> values )
        {
            StringBuilder str = new StringBuilder();
            foreach ( uint value in values )
            {
                str.Append( value.ToString( "X", Globalization.InvariantCulture ) );
                str.Append( ',' );
            }

            if ( str.Length > 0 )
                str.Length--;
            return str.ToString();
        }


        public static string ToHexList( this IEnumerable<int> values )
        {
            StringBuilder str = new StringBuilder();
            foreach ( int value in values )
            {
                str.Append( value.ToString( "X", Globalization.InvariantCulture ) );
                str.Append( ',' );
            }

            if ( str.Length > 0 )
                str.Length--;
            return str.ToString();
        }


        public static string ToHexList( this IEnumerable<ulong> values )
        {
            StringBuilder str = new StringBuilder();
            foreach ( ulong value in values )
            {
                str.Append( value.ToString( "X", Globalization.InvariantCulture ) );
                str.Append( ',' );
            }

            if ( str.Length > 0 )
                str.Length--;
            return str.ToString();
        }


        public static string ToHexList( this IEnumerable<long> values )
        {
            StringBuilder str = new StringBuilder();
            foreach ( long value in values )
            {
                str.Append( value.ToString( "X", Globalization.InvariantCulture ) );
                str.Append( ',' );
            }

            if ( str.Length > 0 )
                str.Length--;
            return str.ToString();
        }


        /// <summary>
        /// Writes the BitConvert.ToUInt32 hex for each float, the same text ToHexString gives for a
        /// single float, so TryParseHexList with a float list can read it back.
        /// </summary>
        public static string ToHexList( this IEnumerable<float> values )
        {
            StringBuilder str = new StringBuilder();
            foreach ( float value in values )
            {
                float tempValue = value;
                str.Append( BitConvert.ToUInt32( tempValue ).ToString( "X", Globalization.InvariantCulture ) );
                str.Append( ',' );
            }

            if ( str.Length > 0 )
                str.Length--;
            return str.ToString();
        }

        public static string ToHexList( this IEnumerable<double> values )
        {
            StringBuilder str = new StringBuilder();
            foreach ( double value in values )
            {
                double tempValue = value;
                str.Append( BitConvert.ToUInt64( tempValue ).ToString( "X", Globalization.InvariantCulture ) );
                str.Append( ',' );
            }

            if ( str.Length > 0 )
                str.Length--;
            return str.ToString();
        }


        /// <summary>
        /// Splits on commas, dropping empty entries, and parses each item with TryParseHex: "1,,FF"
        /// yields [1, 255], and an empty string yields an empty list and true. The first bad item
        /// returns false, with values keeping the items parsed before it. A null string throws,
        /// since Split is called on it.
        /// </summary>
        public static bool TryParseHexList( this string s, out List<byte> values )
        {
            values = new List<byte>();
            // HexNumber allows whitespace around items, but an item of only spaces is not an empty
            // entry, so "1, ,2" fails.
            foreach ( string item in s.Split( new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries ) )
            {
                byte temp;
                if ( !Math2.TryParseHex( item, out temp ) )
                    return false;

                values.Add( temp );
            }

            return true;
        }

        public static bool TryParseHexList( this string s, out List<sbyte> values )
        {
            values = new List<sbyte>();
            foreach ( string item in s.Split( new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries ) )
            {
                sbyte temp;
                if ( !Math2.TryParseHex( item, out temp ) )
                    return false;

                values.Add( temp );
            }

            return true;
        }


        public static bool TryParseHexList( this string s, out List<ushort> values )
        {
            values = new List<ushort>();
            foreach ( string item in s.Split( new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries ) )
            {
                ushort temp;
                if ( !Math2.TryParseHex( item, out temp ) )
                    return false;

                values.Add( temp );
            }

            return true;
        }

        public static bool TryParseHexList( this string s, out List<short> values )
        {
            values = new List<short>();
            foreach ( string item in s.Split( new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries ) )
            {
                short temp;
                if ( !Math2.TryParseHex( item, out temp ) )
                    return false;

                values.Add( temp );
            }

            return true;
        }


        public static bool TryParseHexList( this string s, out List<uint> values )
        {
            values = new List<uint>();
            foreach ( string item in s.Split( new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries ) )
            {
                uint temp;
                if ( !Math2.TryParseHex( item, out temp ) )
                    return false;

                values.Add( temp );
            }

            return true;
        }

        public static bool TryParseHexList( this string s, out List<int> values )
        {
            values = new List<int>();
            foreach ( string item in s.Split( new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries ) )
            {
                int temp;
                if ( !Math2.TryParseHex( item, out temp ) )
                    return false;

                values.Add( temp );
            }

            return true;
        }


        public static bool TryParseHexList( this string s, out List<ulong> values )
        {
            values = new List<ulong>();
            foreach ( string item in s.Split( new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries ) )
            {
                ulong temp;
                if ( !Math2.TryParseHex( item, out temp ) )
                    return false;

                values.Add( temp );
            }

            return true;
        }

        public static bool TryParseHexList( this string s, out List<long> values )
        {
            values = new List<long>();
            foreach ( string item in s.Split( new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries ) )
            {
                long temp;
                if ( !Math2.TryParseHex( item, out temp ) )
                    return false;

                values.Add( temp );
            }

            return true;
        }


        /// <summary>
        /// Each item is a 32-bit pattern in hex, not a decimal float, so this reads the output of
        /// ToHexList for floats; the double overload does the same with 64-bit patterns.
        /// </summary>
        public static bool TryParseHexList( this string s, out List<float> values )
        {
            values = new List<float>();
            foreach ( string item in s.Split( new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries ) )
            {
                float temp;
                if ( !Math2.TryParseHex( item, out temp ) )
                    return false;

                values.Add( temp );
            }

            return true;
        }

        public static bool TryParseHexList( this string s, out List<double> values )
        {
            values = new List<double>();
            foreach ( string item in s.Split( new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries ) )
            {
                double temp;
                if ( !Math2.TryParseHex( item, out temp ) )
                    return false;

                values.Add( temp );
            }

            return true;
        }

        /// <summary>
        /// D with the invariant culture keeps output independent of the current culture; negative
        /// values in the signed overloads use a plain minus sign.
        /// </summary>
        public static string ToDecString( this byte value )
        {
            return value.ToString( "D", Globalization.InvariantCulture );
        }


        public static string ToDecString( this sbyte value )
        {
            return value.ToString( "D", Globalization.InvariantCulture );
        }

        public static string ToDecString( this ushort value )
        {
            return value.ToString( "D", Globalization.InvariantCulture );
        }

        public static string ToDecString( this short value )
        {
            return value.ToString( "D", Globalization.InvariantCulture );
        }

        public static string ToDecString( this uint value )
        {
            return value.ToString( "D", Globalization.InvariantCulture );
        }

        public static string ToDecString( this int value )
        {
            return value.ToString( "D", Globalization.InvariantCulture );
        }

        public static string ToDecString( this ulong value )
        {
            return value.ToString( "D", Globalization.InvariantCulture );
        }

        public static string ToDecString( this long value )
        {
            return value.ToString( "D", Globalization.InvariantCulture );
        }

        /// <summary>
        /// Joins ToDecString results with commas and trims the final one; an empty sequence gives
        /// an empty string.
        /// </summary>
        public static string ToDecList( this IEnumerable<byte> values )
        {
            StringBuilder str = new StringBuilder();
            foreach ( byte value in values )
            {
                str.Append( value.ToDecString() );
                str.Append( ',' );
            }

            if ( str.Length > 0 )
                str.Length--;
            return str.ToString();
        }

        public static string ToDecList( this IEnumerable<sbyte> values )
        {
            StringBuilder str = new StringBuilder();
            foreach ( sbyte value in values )
            {
                str.Append( value.ToDecString() );
                str.Append( ',' );
            }

            if ( str.Length > 0 )
                str.Length--;
            return str.ToString();
        }


        public static string ToDecList( this IEnumerable<ushort> values )
        {
            StringBuilder str = new StringBuilder();
            foreach ( ushort value in values )
            {
                str.Append( value.ToDecString() );
                str.Append( ',' );
            }

            if ( str.Length > 0 )
                str.Length--;
            return str.ToString();
        }

        public static string ToDecList( this IEnumerable<short> values )
        {
            StringBuilder str = new StringBuilder();
            foreach ( short value in values )
            {
                str.Append( value.ToDecString() );
                str.Append( ',' );
            }

            if ( str.Length > 0 )
                str.Length--;
            return str.ToString();
        }


        public static string ToDecList( this IEnumerable<uint> values )
        {
            StringBuilder str = new StringBuilder();
            foreach ( uint value in values )
            {
                str.Append( value.ToDecString() );
                str.Append( ',' );
            }

            if ( str.Length > 0 )
                str.Length--;
            return str.ToString();
        }

        public static string ToDecList( this IEnumerable<int> values )
        {
            StringBuilder str = new StringBuilder();
            foreach ( int value in values )
            {
                str.Append( value.ToDecString() );
                str.Append( ',' );
            }

            if ( str.Length > 0 )
                str.Length--;
            return str.ToString();
        }


        public static string ToDecList( this IEnumerable<ulong> values )
        {
            StringBuilder str = new StringBuilder();
            foreach ( ulong value in values )
            {
                str.Append( value.ToDecString() );
                str.Append( ',' );
            }

            if ( str.Length > 0 )
                str.Length--;
            return str.ToString();
        }

        public static string ToDecList( this IEnumerable<long> values )
        {
            StringBuilder str = new StringBuilder();
            foreach ( long value in values )
            {
                str.Append( value.ToDecString() );
                str.Append( ',' );
            }

            if ( str.Length > 0 )
                str.Length--;
            return str.ToString();
        }


        /// <summary>
        /// Declared without this, so it is called as Math2.TryParseDecList rather than as an
        /// extension on string. Empty entries are skipped, and parsing stops at the first bad item,
        /// leaving the earlier items in values.
        /// </summary>
        public static bool TryParseDecList( string s, out List<byte> values )
        {
            values = new List<byte>();
            foreach ( string item in s.Split( new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries ) )
            {
                byte temp;
                // NumberStyles.Number allows surrounding whitespace and a leading or trailing
                // sign, so " -5" passes for signed types, while hex digits and 0x text fail.
                if ( !byte.TryParse( item, NumberStyles.Number, Globalization.InvariantCulture, out temp ) )
                    return false;

                values.Add( temp );
            }

            return true;
        }

        public static bool TryParseDecList( string s, out List<sbyte> values )
        {
            values = new List<sbyte>();
            foreach ( string item in s.Split( new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries ) )
            {
                sbyte temp;
                if ( !sbyte.TryParse( item, NumberStyles.Number, Globalization.InvariantCulture, out temp ) )
                    return false;

                values.Add( temp );
            }

            return true;
        }

        public static bool TryParseDecList( string s, out List<ushort> values )
        {
            values = new List<ushort>();
            foreach ( string item in s.Split( new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries ) )
            {
                ushort temp;
                if ( !ushort.TryParse( item, NumberStyles.Number, Globalization.InvariantCulture, out temp ) )
                    return false;

                values.Add( temp );
            }

            return true;
        }

        public static bool TryParseDecList( string s, out List<short> values )
        {
            values = new List<short>();
            foreach ( string item in s.Split( new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries ) )
            {
                short temp;
                if ( !short.TryParse( item, NumberStyles.Number, Globalization.InvariantCulture, out temp ) )
                    return false;

                values.Add( temp );
            }

            return true;
        }

        public static bool TryParseDecList( string s, out List<uint> values )
        {
            values = new List<uint>();
            foreach ( string item in s.Split( new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries ) )
            {
                uint temp;
                if ( !uint.TryParse( item, NumberStyles.Number, Globalization.InvariantCulture, out temp ) )
                    return false;

                values.Add( temp );
            }

            return true;
        }

        public static bool TryParseDecList( string s, out List<int> values )
        {
            values = new List<int>();
            foreach ( string item in s.Split( new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries ) )
            {
                int temp;
                if ( !int.TryParse( item, NumberStyles.Number, Globalization.InvariantCulture, out temp ) )
                    return false;

                values.Add( temp );
            }

            return true;
        }

        public static bool TryParseDecList( string s, out List<ulong> values )
        {
            values = new List<ulong>();
            foreach ( string item in s.Split( new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries ) )
            {
                ulong temp;
                if ( !ulong.TryParse( item, NumberStyles.Number, Globalization.InvariantCulture, out temp ) )
                    return false;

                values.Add( temp );
            }

            return true;
        }

        public static bool TryParseDecList( string s, out List<long> values )
        {
            values = new List<long>();
            foreach ( string item in s.Split( new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries ) )
            {
                long temp;
                if ( !long.TryParse( item, NumberStyles.Number, Globalization.InvariantCulture, out temp ) )
                    return false;

                values.Add( temp );
            }

            return true;
        }

        /// <summary>
        /// Overlays an int on a float at offset 0 so LeastSignificantBitSet can read the float's
        /// raw bits.
        /// </summary>
        [StructLayout( LayoutKind.Explicit )]
        private struct FloatInt
        {
            [FieldOffset( 0 )]
            public float F;

            [FieldOffset( 0 )]
            public int U;
        }

        /// <summary>
        /// NumberStyles.Number has no exponent flag, so text such as 1E5 fails; the invariant
        /// culture means the decimal point must be a period.
        /// </summary>
        public static bool TryParseDecList( string s, out List<float> values )
        {
            values = new List<float>();
            foreach ( string item in s.Split( new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries ) )
            {
                float temp;
                if ( !float.TryParse( item, NumberStyles.Number, Globalization.InvariantCulture, out temp ) )
                    return false;

                values.Add( temp );
            }

            return true;
        }

        public static bool TryParseDecList( string s, out List<double> values )
        {
            values = new List<double>();
            foreach ( string item in s.Split( new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries ) )
            {
                double temp;
                if ( !double.TryParse( item, NumberStyles.Number, Globalization.InvariantCulture, out temp ) )
                    return false;

                values.Add( temp );
            }

            return true;
        }

        /// <summary>
        /// Same splitting and style rules as the float and double lists; decimal parsing keeps the
        /// decimal digits exactly, without binary rounding.
        /// </summary>
        public static bool TryParseDecList( string s, out List<decimal> values )
        {
            values = new List<decimal>();
            foreach ( string item in s.Split( new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries ) )
            {
                decimal temp;
                if ( !decimal.TryParse( item, NumberStyles.Number, Globalization.InvariantCulture, out temp ) )
                    return false;

                values.Add( temp );
            }

            return true;
        }

        #endregion

        #region Parsing

        /// <summary>
        /// Returns true with the parsed value, or false with guid left as Guid.Empty.
        /// </summary>
        public static bool TryParseGuid( string guidText, out Guid guid )
        {
            guid = Guid.Empty;
            // Null, empty and wrong-length text returns false before the constructor is tried; the
            // length test rejects the 32-digit and braced forms (32 and 38 characters) and admits
            // the hyphenated form with 32 digits and four hyphens.
            if ( String.IsNullOrEmpty( guidText ) || guidText.Length != 36 )
                return false;

            // Format and overflow errors from the constructor are caught and end in false; any
            // other exception propagates.
            try
            {
                guid = new Guid( guidText );
                return true;
            }
            catch ( FormatException )
            {
            }
            catch ( OverflowException )
            {
            }
            return false;
        }


        /// <summary>
        /// Each item may be decimal or 0x-prefixed hex, chosen item by item by TryParseInteger, so
        /// "10,0x10" yields [10, 16]. An item with a space before 0x, as in "1, 0x2", takes the
        /// decimal path and fails.
        /// </summary>
        public static bool TryParseIntList( string s, out List<byte> values )
        {
            values = new List<byte>();
            foreach ( string item in s.Split( new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries ) )
            {
                byte temp;
                if ( !Math2.TryParseInteger( item, out temp ) )
                    return false;

                values.Add( temp );
            }

            return true;
        }

        public static bool TryParseIntList( string s, out List<sbyte> values )
        {
            values = new List<sbyte>();
            foreach ( string item in s.Split( new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries ) )
            {
                sbyte temp;
                if ( !Math2.TryParseInteger( item, out temp ) )
                    return false;

                values.Add( temp );
            }

            return true;
        }


        public static bool TryParseIntList( string s, out List<ushort> values )
        {
            values = new List<ushort>();
            foreach ( string item in s.Split( new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries ) )
            {
                ushort temp;
                if ( !Math2.TryParseInteger( item, out temp ) )
                    return false;

                values.Add( temp );
            }

            return true;
        }

        public static bool TryParseIntList( string s, out List<short> values )
        {
            values = new List<short>();
            foreach ( string item in s.Split( new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries ) )
            {
                short temp;
                if ( !Math2.TryParseInteger( item, out temp ) )
                    return false;

                values.Add( temp );
            }

            return true;
        }


        public static bool TryParseIntList( string s, out List<uint> values )
        {
            values = new List<uint>();
            foreach ( string item in s.Split( new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries ) )
            {
                uint temp;
                if ( !Math2.TryParseInteger( item, out temp ) )
                    return false;

                values.Add( temp );
            }

            return true;
        }

        public static bool TryParseIntList( string s, out List<int> values )
        {
            values = new List<int>();
            foreach ( string item in s.Split( new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries ) )
            {
                int temp;
                if ( !Math2.TryParseInteger( item, out temp ) )
                    return false;

                values.Add( temp );
            }

            return true;
        }


        public static bool TryParseIntList( string s, out List<ulong> values )
        {
            values = new List<ulong>();
            foreach ( string item in s.Split( new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries ) )
            {
                ulong temp;
                if ( !Math2.TryParseInteger( item, out temp ) )
                    return false;

                values.Add( temp );
            }

            return true;
        }

        public static bool TryParseIntList( string s, out List<long> values )
        {
            values = new List<long>();
            foreach ( string item in s.Split( new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries ) )
            {
                long temp;
                if ( !Math2.TryParseInteger( item, out temp ) )
                    return false;

                values.Add( temp );
            }

            return true;
        }

        /// <summary>
        /// Parses decimal text, or hexadecimal text when prefixed with 0x
        /// </summary>
        /// 
        public static bool TryParseInteger( string valueText, out byte value )
        {
            value = 0;
            // The prefix test ignores case, so 0x and 0X both work, but it looks at the very first
            // characters, so leading whitespace sends hex text to the decimal path. A null string
            // throws here. After the prefix HexNumber reads the rest, so "0x" alone or "0x-1"
            // fails.
            if ( valueText.StartsWith( "0x", StringComparison.OrdinalIgnoreCase ) )
                return byte.TryParse( valueText.Substring( 2 ), NumberStyles.HexNumber, Globalization.InvariantCulture, out value );

            // NumberStyles.Integer allows surrounding whitespace and a leading sign, so " -12 "
            // parses for the signed types and fails for the unsigned ones.
            return byte.TryParse( valueText, NumberStyles.Integer, Globalization.InvariantCulture, out value );
        }

        public static bool TryParseInteger( string valueText, out sbyte value )
        {
            value = 0;
            // Hex digits are read as two's complement at the type's width, so "0xFF" gives -1
            // here, while the decimal text "255" fails for sbyte.
            if ( valueText.StartsWith( "0x", StringComparison.OrdinalIgnoreCase ) )
                return sbyte.TryParse( valueText.Substring( 2 ), NumberStyles.HexNumber, Globalization.InvariantCulture, out value );

            return sbyte.TryParse( valueText, NumberStyles.Integer, Globalization.InvariantCulture, out value );
        }


        public static bool TryParseInteger( string valueText, out ushort value )
        {
            value = 0;
            if ( valueText.StartsWith( "0x", StringComparison.OrdinalIgnoreCase ) )
                return ushort.TryParse( valueText.Substring( 2 ), NumberStyles.HexNumber, Globalization.InvariantCulture, out value );

            return ushort.TryParse( valueText, NumberStyles.Integer, Globalization.InvariantCulture, out value );
        }

        public static bool TryParseInteger( string valueText, out short value )
        {
            value = 0;
            if ( valueText.StartsWith( "0x", StringComparison.OrdinalIgnoreCase ) )
                return short.TryParse( valueText.Substring( 2 ), NumberStyles.HexNumber, Globalization.InvariantCulture, out value );

            return short.TryParse( valueText, NumberStyles.Integer, Globalization.InvariantCulture, out value );
        }


        public static bool TryParseInteger( string valueText, out uint value )
        {
            value = 0;
            if ( valueText.StartsWith( "0x", StringComparison.OrdinalIgnoreCase ) )
                return uint.TryParse( valueText.Substring( 2 ), NumberStyles.HexNumber, Globalization.InvariantCulture, out value );

            return uint.TryParse( valueText, NumberStyles.Integer, Globalization.InvariantCulture, out value );
        }

        public static bool TryParseInteger( string valueText, out int value )
        {
            value = 0;
            if ( valueText.StartsWith( "0x", StringComparison.OrdinalIgnoreCase ) )
                return int.TryParse( valueText.Substring( 2 ), NumberStyles.HexNumber, Globalization.InvariantCulture, out value );

            return int.TryParse( valueText, NumberStyles.Integer, Globalization.InvariantCulture, out value );
        }


        public static bool TryParseInteger( string valueText, out ulong value )
        {
            value = 0;
            if ( valueText.StartsWith( "0x", StringComparison.OrdinalIgnoreCase ) )
                return ulong.TryParse( valueText.Substring( 2 ), NumberStyles.HexNumber, Globalization.InvariantCulture, out value );

            return ulong.TryParse( valueText, NumberStyles.Integer, Globalization.InvariantCulture, out value );
        }

        public static bool TryParseInteger( string valueText, out long value )
        {
            value = 0;
            if ( valueText.StartsWith( "0x", StringComparison.OrdinalIgnoreCase ) )
                return long.TryParse( valueText.Substring( 2 ), NumberStyles.HexNumber, Globalization.InvariantCulture, out value );

            return long.TryParse( valueText, NumberStyles.Integer, Globalization.InvariantCulture, out value );
        }

        #endregion
    }
}
