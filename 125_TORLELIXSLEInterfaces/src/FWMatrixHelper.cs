using System;
using System.Collections.Generic;
using System.Linq;

namespace TORLELIX.SLE.Interfaces
{
    /// <summary>
    /// The following test sources should be used for all outputs associated with a test source.
    /// </summary>
    [Flags]
    public enum TestSourceTerminal : byte
    {
        None = 0x0,     //00
        Term12 = 0x1,   //01
        Term13 = 0x2,   //02 
        Term14 = 0x4,   //04
        Term15 = 0x8,   //08
        Term16 = 0x10,   //16
        Term17 = 0x20,   //32
    }

    /// <summary>
    /// Use this helper class to convert device parameters and UI display values.
    /// </summary>
    public static class FWMatrixHelper
    {
        #region Param to Display Value
        /// <summary>
        /// Converts SMF instance list to SMF LLA params
        /// </summary>
        /// <param name="smfInstanceIndexes">input->SMF instances</param>
        /// <param name="param0">output->param0</param>
        /// <param name="param1">output->param1</param>
        /// <param name="param2">output->param2</param>
        public static void ConvertSMFListToLLAParams(List<byte> smfInstanceIndexes, out byte param0, out byte param1, out byte param2)
        {
            // Sorts the caller's list in place, so the caller sees its order changed; the packed
            // bytes do not depend on the order.
            smfInstanceIndexes.Sort();

            // Bit n of param0 is instance n, bit n of param1 is instance n+8, bit n of param2 is
            // instance n+16. For example, instances {0, 3, 9, 17} give param0 = 0x09, param1 =
            // 0x02 and param2 = 0x02.
            byte tmp = 0;
            //Param 0 (for instances 7-0)
            foreach (var item in from e in smfInstanceIndexes where (e >= 0 && e <= 7) select e)
            {
                // Duplicate instances set the same bit again, so they collapse into one entry.
                // Values above 23 match none of the three filters and are dropped silently.
                tmp |= (byte)(1 << item);
            }
            param0 = tmp;

            tmp = 0;
            //Param 1 (for instances 15-8)
            foreach (var item in from e in smfInstanceIndexes where e >= 8 && e <= 15 select e)
            {
                tmp |= (byte)(1 << (item - 8));
            }

            param1 = tmp;

            tmp = 0;
            //Param 2 (for instances 23-16)
            foreach (var item in from e in smfInstanceIndexes where e >= 16 && e <= 23 select e)
            {
                tmp |= (byte)(1 << (item - 16));
            }
            param2 = tmp;
        }

        /// <summary>
        /// Converts BELMEMEX Reset SOF terminal list from combined params.
        /// </summary>
        /// <param name="param1">Parameter 1, can be a 0 itself</param>
        /// <param name="param2">Parameter 2, can be a 0 itself
        /// For reset SOF, only two parameters are used to building the terminal list. 
        /// </param>
        /// <returns></returns>
        public static List<byte> ConvertResetParamsToSOFList(byte param1, byte param2)
        {
            // Only two bytes carry reset terminals, so the third byte is passed as 0 and the list
            // can hold only entries 0-15.
            return ConvertLLAParamsToSMFList(param1, param2, 0);
        }

        /// <summary>
        /// Converts SMF LLA params to SMF instance list
        /// </summary>
        /// <param name="param0">input->param0</param>
        /// <param name="param1">input->param1</param>
        /// <param name="param2">input->param2</param>
        /// <returns>output->SMF instances</returns>
        public static List<byte> ConvertLLAParamsToSMFList(byte param0, byte param1, byte param2)
        {
            // Inverse of ConvertSMFListToLLAParams. The list comes back in ascending order with no
            // duplicates, and it is empty when all bytes are 0.
            List<byte> list = new List<byte>();
            for (byte i = 0; i < 8; i++)
            {
                byte value = (byte)(param0 & 0x01);
                if (value == 1) { list.Add(i); }
                // Shifting the copy right moves each higher bit down into bit 0 for the next pass,
                // so loop index i is the bit position.
                param0 = (byte)(param0 >> 1);
            }

            for (byte i = 0; i < 8; i++)
            {
                byte value = (byte)(param1 & 0x01);
                if (value == 1) { list.Add((byte)(i + 8)); }
                param1 = (byte)(param1 >> 1);
            }

            for (byte i = 0; i < 8; i++)
            {
                byte value = (byte)(param2 & 0x01);
                if (value == 1) { list.Add((byte)(i + 16)); }
                param2 = (byte)(param2 >> 1);
            }
            return list;
        }

        /// <summary>
        /// Converts list to byte params for BELMEMEX terminals supporting 3 params (24 terminals).
        /// </summary>
        /// <param name="outputs"></param>
        /// <param name="param2"></param>
        /// <param name="param3"></param>
        public static void ConvertTerminalListToParams(List<byte> outputs, out byte param2, out byte param3)
        {
            // Takes the third packed byte, for entries 16-23, and discards it, so only entries
            // 0-15 reach param2 and param3.
            byte param;

            ConvertSMFListToLLAParams(outputs, out param2, out param3, out param);
        }

        /// <summary>
        /// Converts back list for BELMEMEX terminals supporting 3 params (24 terminals).
        /// </summary>
        /// <param name="param2"></param>
        /// <param name="param3"></param>
        /// <returns></returns>
        public static List<byte> ConvertParamsToTermianlList(byte param2, byte param3)
        {
            // Reverses ConvertTerminalListToParams; the byte for entries 16-23 is treated as 0.
            return ConvertLLAParamsToSMFList(param2, param3, 0);
        }

        /// <summary>
        /// Converts List to Param for 8 terminals
        /// </summary>
        /// <param name="list">instances, it should be a list from 0</param>
        /// <param name="parameter">the result byte</param>
        public static void ConvertListToParam(List<byte> list, int listStartedIndex, out byte parameter)
        {
            // Sorts the caller's list in place. Each item is shifted by (item - listStartedIndex),
            // so items are expected to lie between listStartedIndex and listStartedIndex + 7. With
            // a start index of 12, the list {12, 14} gives 0x05.
            list.Sort();
            byte outputTorS = 0;
            foreach (var item in list)
            {
                // An item below listStartedIndex, or more than 7 above it, gives a shift outside
                // 0-7, and its bit does not land in the result byte.
                outputTorS |= (byte)(1 << (item - listStartedIndex));
            }
            parameter = outputTorS;
        }

        /// <summary>
        /// Shorthand for lists whose first terminal is 0.
        /// </summary>
        public static void ConvertListToParam(List<byte> list,  out byte parameter)
        {
            ConvertListToParam(list, 0, out parameter);
        }

        /// <summary>
        /// Converts Param to List for 8 terminals
        /// </summary>
        /// <param name="param"></param>
        /// <returns></returns>
        public static List<byte> ConvertParamToList(byte param)
        {
            // Bit i of param becomes entry i. For example, 0x05 gives {0, 2}.
            List<byte> list = new List<byte>();
            for (byte i = 0; i < 8; i++)
            {
                byte value = (byte)(param & 0x01);
                if (value == 1)
                {
                    list.Add(i);
                }
                param = (byte)(param >> 1);
            }
            return list;
        }
        

        /// <summary>
        /// Converts test sources to param 0. The parameters passed-in are terminal numbers.
        /// </summary>
        /// <param name="tsA"></param>
        /// <param name="tsB"></param>
        /// <param name="tsC"></param>
        /// <returns></returns>
        public static byte ConvertTestSourcesToSMFParam0(byte tsA, byte tsB, byte tsC)
        {
            // Any terminal number outside 12-17, including 0 for an unused source, maps to None
            // and adds no bit.
            var valueA = GetTestSourcesByValue(tsA);
            var valueB = GetTestSourcesByValue(tsB);
            var valueC = GetTestSourcesByValue(tsC);

            // The three sources are ORed together, so the order of A, B and C is not kept. If two
            // sources share a terminal, they collapse into one bit.
            var param0 = (byte)((byte)valueA | (byte)valueB | (byte)valueC);

            return param0;
        }

        /// <summary>
        /// Convert back test sources from Param0. The out parameters values are terminal numbers.
        /// </summary>
        /// <param name="param0"></param>
        /// <param name="ts1"></param>
        /// <param name="ts2"></param>
        /// <param name="ts3"></param>
        public static void ConvertSMFParam0ToTestSources(byte param0, out byte ts1, out byte ts2, out byte ts3)
        {
            // Uses the same values as the display terminal ids. The flags param0 1-6 indicates terminal 12-17 should be a test source if it's set.
           
            var returnTsKind = (TestSourceTerminal)param0;

            // Terminals are collected in ascending order, so ts1 is always the lowest set terminal
            // and not necessarily test source A.
            var terminalsList = new List<byte>();
            if ((returnTsKind & TestSourceTerminal.Term12) == TestSourceTerminal.Term12)
            {
                terminalsList.Add(12);
            }

            if ((returnTsKind & TestSourceTerminal.Term13) == TestSourceTerminal.Term13)
            {
                terminalsList.Add(13);
            }

            if ((returnTsKind & TestSourceTerminal.Term14) == TestSourceTerminal.Term14)
            {
                terminalsList.Add(14);
            }

            if ((returnTsKind & TestSourceTerminal.Term15) == TestSourceTerminal.Term15)
            {
                terminalsList.Add(15);
            }

            if ((returnTsKind & TestSourceTerminal.Term16) == TestSourceTerminal.Term16)
            {
                terminalsList.Add(16);
            }

            if ((returnTsKind & TestSourceTerminal.Term17) == TestSourceTerminal.Term17)
            {
                terminalsList.Add(17);
            }
            ts1 = 0;
            ts2 = 0;
            ts3 = 0;

            // Outputs not filled stay 0. If more than three bits are set, all three outputs are
            // left 0, not just the extra ones.
            switch (terminalsList.Count())
            {
                case 1:
                    ts1 = terminalsList[0];
                    break;
                case 2:
                    ts1 = terminalsList[0];
                    ts2 = terminalsList[1];
                    break;
                case 3:
                    ts1 = terminalsList[0];
                    ts2 = terminalsList[1];
                    ts3 = terminalsList[2];
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Contrary to ConvertSMFParam0ToTestSources, this function returns the test source terminal id by test source terminal name.
        /// So it returns either 0, or 12, or 13, or 14, or 15, or 16, or 17 indicates that the terminal is not used, or is used as specified test source terminal. 
        /// </summary>
        /// <param name="param0"></param>
        /// <param name="testSourceA"></param>
        /// <param name="testSourceB"></param>
        /// <param name="testSourceC"></param>
        public static void ConvertSMFParam0ToTestSourcesByKind(byte param0, out byte testSourceA, out byte testSourceB, out byte testSourceC)
        {
            // Unlike ConvertSMFParam0ToTestSources, each output is matched to its A, B or C kind,
            // so the order of the outputs is fixed by kind and not by terminal number.
            testSourceA = GetTestSourceValueByParam0(EmbededTerminalType.TestOutputA, param0);
            testSourceB = GetTestSourceValueByParam0(EmbededTerminalType.TestOutputB, param0);
            testSourceC = GetTestSourceValueByParam0(EmbededTerminalType.TestOutputC, param0);
        }

        /// <summary>
        /// This functions gets the terminal number allocated for the specified test source type.
        /// If the test source type cannot be found in the param0, 0 will be returned.
        /// </summary>
        /// <param name="testSourceType"></param>
        /// <param name="param0"></param>
        /// <returns></returns>
        private static byte GetTestSourceValueByParam0(EmbededTerminalType testSourceType, byte param0)
        {
            switch (testSourceType)
            {
                case EmbededTerminalType.TestOutputA:
                case EmbededTerminalType.TestOutputB:
                case EmbededTerminalType.TestOutputC:
                    byte testSourceA;
                    byte testSourceB;
                    byte testSourceC;
                    // Decodes the set terminals, then asks ValidationHelper which test-output kind
                    // each terminal number is. The first terminal that matches the requested kind
                    // is returned.
                    ConvertSMFParam0ToTestSources(param0, out testSourceA, out testSourceB, out testSourceC);
                    EmbededTerminalType terminalType = ValidationHelper.GetEmbededTerminalType(testSourceA);
                    if (terminalType == testSourceType)
                    {
                        return testSourceA;
                    }
                    
                    terminalType = ValidationHelper.GetEmbededTerminalType(testSourceB);
                    if (terminalType == testSourceType)
                    {
                        return testSourceB;
                    }

                    terminalType = ValidationHelper.GetEmbededTerminalType(testSourceC);
                    if (terminalType == testSourceType)
                    {
                        return testSourceC;
                    }

                    return 0;
                default:
                    // Any type other than the three test outputs is rejected, so callers may pass
                    // only those.
                    throw new ArgumentException("The passed in test source type must be TestOutputA, TestOutputB or TestOutputC.");
            }
        }
        #endregion
        #region Private Static Methods

        /// <summary>
        /// Converts test source terminal value to TestSourceTerminal enum
        /// This is a private method, the input param is an embedded output terminal value (12-17).
        /// </summary>
        /// <param name="tsValue"></param>
        /// <returns></returns>
        private static TestSourceTerminal GetTestSourcesByValue(byte tsValue)
        {
            // The terminal number maps to one flag bit. Values 12-17 match the TestSourceTerminal
            // members, and any other value gives None.
            switch (tsValue)
            {
                case 12:
                    return TestSourceTerminal.Term12;
                case 13:
                    return TestSourceTerminal.Term13;
                case 14:
                    return TestSourceTerminal.Term14;
                case 15:
                    return TestSourceTerminal.Term15;
                case 16:
                    return TestSourceTerminal.Term16;
                case 17:
                    return TestSourceTerminal.Term17;
                default:
                    return TestSourceTerminal.None;
            }
        }
        #endregion


        /// <summary>
        /// Converts BELMEMEX IG SMF and LLA instance list to  binary parameters
        /// </summary>
        /// <param name="smfInstanceList"></param>
        /// <param name="llaInstanceList"></param>
        /// <param name="param0"></param>
        /// <param name="param1"></param>
        /// <param name="param2"></param>
        /// <param name="param3"></param>
        /// <param name="param4"></param>
        public static void ConvertInputsListToLLBParams(List<byte> smfInstanceList, List<byte> llaInstanceList, out byte param0, out byte param1, out byte param2, out byte param3, out byte param4)
        {
            // The SMF list fills param0-param2 for entries 0-23. The LLA list fills only param3
            // and param4, so LLA entries 16-23 are discarded.
            ConvertSMFListToLLAParams(smfInstanceList, out param0, out param1, out param2);
            byte param5;
            ConvertSMFListToLLAParams(llaInstanceList, out param3, out param4, out param5);
        }

        /// <summary>
        /// Converts back BELMEMEX IG LLB inputs binary parameters to SMF and LLA instance list
        /// </summary>
        /// <param name="smfInstanceList"></param>
        /// <param name="llaInstanceList"></param>
        /// <param name="param0"></param>
        /// <param name="param1"></param>
        /// <param name="param2"></param>
        /// <param name="param3"></param>
        /// <param name="param4"></param>
        public static void ConvertLLBParamsToInputsList(byte param0, byte param1, byte param2, byte param3, byte param4, out List<byte> smfInstanceList, out List<byte> llaInstanceList)
        {
            // The third LLA byte is fixed at 0, which matches the two bytes written by
            // ConvertInputsListToLLBParams.
            byte param5 = 0;
            smfInstanceList = ConvertLLAParamsToSMFList(param0, param1, param2);
            llaInstanceList = ConvertLLAParamsToSMFList(param3, param4, param5);
        }
    }
}
