using System;
using System.IO;

namespace ZalveLia.OPC.DA
{
    /// <summary>
    /// Read Variable Block used both in read and in write
    /// <br>This class defines a data object for Reading/Writing data values with type, virtual</br>
    /// <br>address and array size. This object is marshaled as an array</br>
    /// <br>of data objects in the read body call.</br>
    /// </summary>
    internal class CipReadVariableBlock : ICipBodySerialization
    {
        /// <summary>
        /// One block: 32-bit VA, type byte, 32-bit array size, 32-bit value, 13 bytes in both
        /// directions.
        /// </summary>
        private UInt32 variableVirtualAddress;
        private IsaVariableIXLSimpleType variableType;
        private UInt32 arraySize;
        private UInt32 theValue;

        // Properties Read/Write
        public UInt32 VariableVA
        {
            get { return variableVirtualAddress; }
            set { variableVirtualAddress = value; }
        }
        public IsaVariableIXLSimpleType VariableType
        {
            get { return variableType; }
            set { variableType = value; }
        }
        public UInt32 ArraySize
        {
            get { return arraySize; }
            set { arraySize = value; }
        }

        // Properties Read only
        public UInt32 VariableValue { get { return theValue; } }


        // public methods
        // the constructors
        public CipReadVariableBlock()
        { }
        /// <summary>
        /// The value is left at 0; only reads from the network set it.
        /// </summary>
        public CipReadVariableBlock(UInt32 varVA, IsaVariableIXLSimpleType varType, UInt32 arraySz)
        {
            variableVirtualAddress = varVA;
            variableType = varType;
            arraySize = arraySz;
        }
        #region ICipBodySerialization Members

        /// <summary>
        /// Body of Read Variable Block formating to network stream
        /// </summary>
        /// <param name="bw">Binary Writer stream</param>
        public void BuildBodyForNet(BinaryWriter bw)
        {
            // Field order here must mirror ReadBodyFromNet.
            if (BitConverter.IsLittleEndian)
                bw.WriteLittleEndianUInt32(variableVirtualAddress);
            else
                bw.Write(variableVirtualAddress);
            bw.Write((byte)variableType);
            if (BitConverter.IsLittleEndian)
                bw.WriteLittleEndianUInt32(arraySize);
            else
                bw.Write(arraySize);
            if (BitConverter.IsLittleEndian)
                bw.WriteLittleEndianUInt32(theValue);
            else
                bw.Write(theValue);
        }

        /// <summary>
        /// Body of Read Variable Block decoding from network stream
        /// </summary>
        /// <param name="br">Binary Reader stream</param>
        public void ReadBodyFromNet(BinaryReader br)
        {
            if (BitConverter.IsLittleEndian)
                variableVirtualAddress = br.ReadLittleEndianUInt32();
            else
                variableVirtualAddress = br.ReadUInt32();
            // The type byte is cast unchecked, so unknown codes give enum values with no name.
            variableType = (IsaVariableIXLSimpleType)br.ReadByte();
            if (BitConverter.IsLittleEndian)
                arraySize = br.ReadLittleEndianUInt32();
            else
                arraySize = br.ReadUInt32();
            // Four bytes are consumed on both paths, which keeps the position of whatever
            // follows.
            if (BitConverter.IsLittleEndian)
                theValue = br.ReadLittleEndianUInt32();
            else
                theValue = br.ReadUInt32();
        }

        #endregion
    }
}
