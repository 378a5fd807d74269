using System;
using System.Collections.Generic;
using ElnoVan;
using BRIROTO.BasicObjects;

namespace BRIROTO.DataModel.ConfigXml
{
	/// <summary>
	/// Matches an ID part against a header character and a sorted list of inclusive hex ranges.
	/// Text form is "H-lo-hi;v;...", for example "A-10-1F;30" matches A-part numbers 0x10 to 0x1F
	/// and 0x30.
	/// </summary>
	internal class IdPartRange
	{
        private const char NullChar = (char)0;

        /// <summary>
        /// Full range of ModuleIds, matches every ID
        /// </summary>
        public static readonly IdPartRange FullRange = new IdPartRange()
        {
            HeaderChar = (char)0,
            m_ranges = new List<ValuePair<ulong, ulong>>() { new ValuePair<ulong, ulong>(0, UInt64.MaxValue) }
        };

        /// <summary>
        /// (char)0 is a wildcard that matches any header, as FullRange shows.
        /// </summary>
        public char HeaderChar { get; private set; }
        private List<ValuePair<ulong, ulong>> m_ranges;

        public static ResponseMessage<IdPartRange> TryParse(string str)
        {
            UInt64 start = UInt64.MinValue;
            UInt64 end = UInt64.MinValue;
            // The shortest input is a header, a separator and one digit, such as "A-5".
            if (string.IsNullOrEmpty(str) || str.Length < 3 || str[0].Equals(NullChar))
            {
                // need at least header, dash and value
                return new ResponseMessage<IdPartRange>(new ResultInfo(new ResultInfoErrorText(My.Resources.Resources.Header_InvalidValue, string.Empty)));
            }

            IdPartRange rtnval = new IdPartRange();
            rtnval.HeaderChar = str[0];
            rtnval.m_ranges = new List<ValuePair<ulong, ulong>>();

            // Drops the header and the separator character after it, whatever that character is.
            str = str.Substring(2);
            string[] ranges = str.Split(';');
            foreach (string range in ranges)
            {
                string[] splitRange = range.Split('-');
                // Split always returns at least one element, so only the upper bound can trigger.
                // Text such as "1-2-3" is rejected.
                if (splitRange.Length < 1 || splitRange.Length > 2)
                {
                    return new ResponseMessage<IdPartRange>(new ResultInfo(new ResultInfoErrorText(My.Resources.Resources.Header_InvalidValue, string.Empty)));
                }

                if (!Math2.TryParseHex(splitRange[0], out start))
                {
                    return new ResponseMessage<IdPartRange>(new ResultInfo(new ResultInfoErrorText(My.Resources.Resources.Header_InvalidValue, string.Empty)));
                }

                if (splitRange.Length == 2)
                {
                    //there was a dash in it
                    if (!Math2.TryParseHex(splitRange[1], out end))
                    {
                        return new ResponseMessage<IdPartRange>(new ResultInfo(new ResultInfoErrorText(My.Resources.Resources.Header_InvalidValue, string.Empty)));
                    }
                }
                else
                {
                    // A single value is stored as a range that starts and ends at that value.
                    end = start;
                }
                rtnval.m_ranges.Add( new ValuePair<ulong,ulong>(start, end) );
            }
            // sort the ranges
            rtnval.m_ranges.Sort((a, b) => a.Value1.CompareTo(b.Value1));

            return new ResponseMessage<IdPartRange>(rtnval,DateTime.UtcNow);
        }

        /// <summary>
        /// Finds the last range whose start is not above the number, then checks the number against
        /// that range's end. For ranges 10-1F and 30, 0x25 maps to 10-1F and fails the end check.
        /// </summary>
        public bool IsInRange(ModuleCatalogIdPart part)
        {
            // make sure the header matches (or the in range is the default
            if( (HeaderChar != part.HeaderChar)
                && (HeaderChar != (char)0) )
            {
                // The header check comes first, so a numeric match with a different header is
                // never accepted.
                return false;
            }

            // get the probable part range
            int pos = m_ranges.BinarySearch(new ValuePair<ulong,ulong>(part.Number,0), (a,b)=> a.Value1.CompareTo(b.Value1) );
            // if the part doesnt match, get the preceeding match
            if( pos < 0 )
            {
                // change to an absolute position
                pos = ~pos;
                // match the preceeding script
                pos--;
                // get out of jail card
                if (pos < 0)
                {
                    // preceeds all ranges
                    return false;
                }
            }
            // at this point, the 'pos' contains a range
            ValuePair<ulong, ulong> range = m_ranges[pos];

            return ((part.Number >= range.Value1)
                && (part.Number <= range.Value2));
        }
	} // End Class IdPartRange 
}
