using System;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;
using TorvaZa.ConnectedComponentsWorkbench.Utilities;

namespace SELDALOR.Micro800.Controller.AccessDataSvc
{
    /// <summary>
    /// Reads and writes an HSC instruction counter in the controller's file data: big-endian words
    /// Id, Mode, IsCounterWork, RingOrLinear, InvertZInput, Dinv, Dinh, TouchProbe, Preset, Hold and
    /// UserUnitValue, then the double words NumberOfPulse, TimePeriod and PulsePerUserUnit.
    /// </summary>
    public static class HscCounterDataAccess
    {
        /// <summary>
        /// 11 words and 3 double words make CounterSize 22 + 12 = 34 bytes; data needs at least
        /// offset + 34 bytes, or the copy throws.
        /// </summary>
        private const int Words = 11;
        private const int DoubleWords = 3;

        /// <summary>Bytes of one counter.</summary>
        public const int CounterSize = (Words * 2) + (DoubleWords * 4);

        public static void Write(HSCInstructionModeCounter counter, byte[] data, int offset)
        {
            // The order here sets the offsets that Read uses; each cast keeps only the low 16
            // bits.
            ushort[] words =
            {
                (ushort)counter.Id, (ushort)counter.Mode, (ushort)(counter.IsCounterWork ? 1 : 0),
                (ushort)counter.RingOrLinear, (ushort)counter.InvertZInput, (ushort)counter.Dinv,
                (ushort)counter.Dinh, (ushort)counter.TouchProbe, (ushort)counter.Preset,
                (ushort)counter.Hold, (ushort)counter.UserUnitValue
            };
            for (int i = 0; i < Words; i++)
            {
                // Word i goes to offset + 2i, so Hold, the tenth word, lands at offset + 18.
                WriteWord(data, offset + (i * 2), words[i]);
            }

            // The double words start right after the words, at offset + 22, with no padding.
            int dwordOffset = offset + (Words * 2);
            WriteDoubleWord(data, dwordOffset, counter.NumberOfPulse);
            WriteDoubleWord(data, dwordOffset + 4, counter.TimePeriod);
            WriteDoubleWord(data, dwordOffset + 8, counter.PulsePerUserUnit);
        }

        public static void Read(HSCInstructionModeCounter counter, byte[] data, int offset)
        {
            // Read starts at offset + 2 and leaves the counter's Id unchanged.
            counter.Mode = ReadWord(data, offset + 2);
            counter.IsCounterWork = ReadWord(data, offset + 4) != 0;
            counter.RingOrLinear = (CounterType)ReadWord(data, offset + 6);
            counter.InvertZInput = (InvertZInputMode)ReadWord(data, offset + 8);
            counter.Dinv = (DinvMode)ReadWord(data, offset + 10);
            counter.Dinh = (DinhMode)ReadWord(data, offset + 12);
            counter.TouchProbe = (TPMode)ReadWord(data, offset + 14);
            counter.Preset = (PresetMode)ReadWord(data, offset + 16);
            counter.Hold = (HoldMode)ReadWord(data, offset + 18);
            counter.UserUnitValue = (UserUnitMode)ReadWord(data, offset + 20);
            int dwordOffset = offset + (Words * 2);
            counter.NumberOfPulse = ReadDoubleWord(data, dwordOffset);
            counter.TimePeriod = ReadDoubleWord(data, dwordOffset + 4);
            counter.PulsePerUserUnit = ReadDoubleWord(data, dwordOffset + 8);
        }

        // The words are big-endian: 158's BigEndian swaps them from and to BitConverter's order on a little-endian
        // machine, as the workbench's are.
        public static void WriteWord(byte[] data, int offset, ushort value)
        {
            Array.Copy(BitConverter.GetBytes(BigEndian.SwapUInt16(value)), 0, data, offset, 2);
        }

        public static ushort ReadWord(byte[] data, int offset)
        {
            return BigEndian.SwapUInt16(BitConverter.ToUInt16(data, offset));
        }

        private static void WriteDoubleWord(byte[] data, int offset, uint value)
        {
            Array.Copy(BitConverter.GetBytes(BigEndian.SwapUInt32(value)), 0, data, offset, 4);
        }

        private static uint ReadDoubleWord(byte[] data, int offset)
        {
            return BigEndian.SwapUInt32(BitConverter.ToUInt32(data, offset));
        }
    }
}
