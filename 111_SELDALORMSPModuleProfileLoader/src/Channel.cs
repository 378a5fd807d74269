/*
 * Holds the layout and settings of one channel. The constructor copies every argument into a
 * property whose setter is private, and no other code in the class assigns them.
 */
using SELDALOR.MSP.ModuleProfileLoader.Base;

namespace SELDALOR.MSP.ModuleProfileLoader
{
    internal class Channel : IChannel
    {
        /// <summary>
        /// Each argument goes to the property of the same name, except offset, which is stored as
        /// OffsetPosition rather than as WordOffset or BitOffset.
        /// </summary>
        public Channel(string name, ushort numOfWords, ushort wordOffset, ushort numOfBits, ushort bitOffset, DataType dataType, IOType ioType, bool readOnly, ushort value, ushort offset, bool monitored)
        {
            Name = name;
            NumOfWords = numOfWords;
            WordOffset = wordOffset;
            NumOfBits = numOfBits;
            BitOffset = bitOffset;
            DataType = dataType;
            IOType = ioType;
            ReadOnly = readOnly;
            Value = value;
            // The offset parameter is kept apart from the word and bit offsets given earlier in
            // the argument list.
            OffsetPosition = offset;
            Monitored = monitored;
        }

        public string Name { get; private set; }

        public ushort NumOfWords { get; private set; }

        public ushort WordOffset { get; private set; }

        public ushort NumOfBits { get; private set; }

        public ushort BitOffset { get; private set; }

        public DataType DataType { get; private set; }

        public IOType IOType { get; private set; }

        public bool ReadOnly { get; private set; }

        public ushort Value { get; private set; }

        public ushort OffsetPosition { get; private set; }

        public bool Monitored { get; private set; }
    }
}
