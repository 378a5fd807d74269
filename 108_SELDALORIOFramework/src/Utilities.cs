using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace SELDALOR.IOFramework
{
    /// <summary>
    /// Utilities for IO Module framework
    /// </summary>
    public class Utilities
    {
        /// <summary>
        /// Revision values pack the major part times 256 plus the minor part, so the minor part
        /// must stay below 256 to round-trip.
        /// </summary>
        private const ushort FormatRevScale = 256;
        static log4net.ILog logger_ = log4net.LogManager.GetLogger(System.Reflection.MethodInfo.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// process exception
        /// </summary>
        /// <param name="ex">exception</param>  
        public static  void ProcessException(Exception ex)
        {
            logger_.ErrorFormat("IOFramework Exception: {0}. ", ex.Message);
            logger_.DebugFormat("IOFramework Stack Trace: {0}. ", ex.StackTrace);
            // Rethrows after logging, so the caller still sees the exception; "throw ex" restarts
            // the stack trace at this line, which is why the trace is logged first.
            throw ex; // rethrow
        }

        /// <summary>
        /// Generate a series revision word (revision field of the INFO record)
        /// </summary>
        /// <param name="seriesStr">series string</param>
        /// <param name="majorRev">major revision that OpenModbus version supports</param>
        /// <param name="minorRev">minor revision that OpenModbus version supports (1-6)</param>
        /// <param name="bautRate">baud rate OpenModbus version supports</param>
        /// <returns></returns>
        public static ushort GenerateSeriesRevisionWord(string seriesStr, byte majorRev, byte minorRev, byte bautRate)
        {
            // Bits 15-14 baud rate, bits 13-10 minor revision, bits 9-5 major revision, bits 4-0
            // series; values wider than their field are masked off, not rejected.
            ushort series = 0;

            // revision bit field
            series |= (ushort)((bautRate << 14) & 0xC000);
            series |= (ushort)((minorRev << 10) & 0x3C00);
            series |= (ushort)((majorRev << 5) & 0x03E0);

            // series string 
            char[] charArray = seriesStr.ToCharArray();
            // Reads the series letters as base-26 digits with 'A' as 0, so "A" gives 0, "B" gives
            // 1 and "BA" gives 26.
            ushort tempNum = 0;
            for (int i = 0; i < charArray.Length; i++)
            {
                // Each character must be an upper-case letter; other characters make (temp - 0x41)
                // wrap and give a meaningless digit.
                byte temp = (byte)charArray[i];
                tempNum = (ushort)((tempNum) * (26) + (ushort)(temp - 0x41));
            }
            // Only the low 5 bits are kept, so series values of 32 or more alias smaller ones;
            // "BA" (26) fits, "BG" (32) encodes as 0, the same as "A".
            series |= (ushort)(tempNum & 0x1F);

            return series;
        }

        /// <summary>
        /// Parse series revision word
        /// </summary>
        /// <param name="seriesRev">series string</param>
        /// <param name="seriesStr">parsed series string</param>
        /// <param name="majorRev">a majorRev</param>
        /// <param name="minorRev">a minorRev</param>
        /// <param name="bautRate">a bautRate</param>
        public static void ParseSeriesRevisionWord(ushort seriesRev, out string seriesStr, out byte majorRev, out byte minorRev, out byte bautRate)
        {
            // Outputs are initialised first because every out parameter must be assigned before
            // the method returns.
            seriesStr = string.Empty;
            majorRev = 0;
            minorRev = 0;
            bautRate = 0;

            // The do-while emits at least one letter, so a series field of 0 yields "A", and 26
            // yields "BA".
            byte tempNum = (byte)(seriesRev & 0x1F);
            byte result = (byte)(tempNum % 26);
            do
            {
                seriesStr = string.Format("{0}{1}", (char)(result + 0x41), seriesStr);
                tempNum = (byte)((tempNum) / 26);
                result = (byte)(tempNum % 26);
            }
            while (tempNum != 0);

            // Field positions and widths match GenerateSeriesRevisionWord; change both together.
            majorRev = (byte)((seriesRev >> 5) & 0x1F);
            minorRev = (byte)((seriesRev >> 10) & 0x0F);
            bautRate = (byte)((seriesRev >> 14) & 0x03);
        }

        /// <summary>
        /// generate revision value indepented from revison field structure in data records
        /// 
        /// it just for providing natural reading format
        /// </summary>
        /// <param name="preVaue">pre value of 999.999</param>
        ///  <param name="postValue">post value of 999.999</param>
        /// <returns>revison value</returns>
        public static ushort GenerateRevisionValue(ushort preVaue, ushort postValue)
        {
            // Example: 2 and 5 give 2 * 256 + 5 = 517. Results above 65535 wrap silently because
            // of the ushort cast.
            return (ushort)(preVaue * FormatRevScale + postValue);
        }

        ///  <summary>
        ///  get revision value indepented from revison field structure in data records
        ///  
        ///  it just for providing natural reading format
        ///  </summary>
        ///   <param name="value">pre value of 999.999</param>
        ///  <returns>revison string</returns>
        public static string GetRevisionValue(ushort value)
        {
            // Example: 517 gives 2 and 5, formatted as "2.005" with the minor part padded to three
            // digits.
            ushort preVaue = (ushort)(value / FormatRevScale);
            ushort postValue = (ushort)(value % FormatRevScale);
            return string.Format("{0:D}.{1:D3}", preVaue, postValue);
        }

        /// <summary>
        /// Get Major Rev Value
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static string GetMajorRevsionValue(ushort value)
        {
            // Returns only the major part, so 517 gives "2".
            ushort preVaue = (ushort)(value / FormatRevScale);
            return preVaue.ToString();
        }

        /// <summary>
        /// find a module by series & latest minor revision & max baudrate
        /// </summary>
        /// <param name="ioModuleList">input lists</param>
        /// <returns>out paramter</returns>
        public static IIOModule FindSingleModule(IEnumerable<IIOModule> ioModuleList)
        {
            // A null list gives null; an empty list also ends with null because maxModule is never
            // set.
            if (ioModuleList == null)
                return null;

            IIOModule maxModule = null;
            foreach (IIOModule temp in ioModuleList)
            {
                // The first default-revision module wins at once, whatever revision the modules
                // before or after it have.
                if (temp.IsDefaultRevision)
                    return temp.Clone();

                // Each module is compared against null on the first pass, so CompareTo must treat
                // null as smaller for any module to be picked.
                if (temp.CompareTo(maxModule) > 0)
                    maxModule = temp;
            }

            // The result is always a clone, so the caller can change it without touching the list
            // entries.
            if (maxModule == null)
                return null;
            else
                return maxModule.Clone();
        }
    }
}
