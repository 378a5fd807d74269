/*
 * Holds one field of a complex type: its name, type, VA offset and string size, all set by the
 * constructor and open to change through public setters.
 */
using System;

namespace ZalveLia.OPC.DA
{
    public class IsaProFieldOfComplexType
    {
        public string Name { get; set; }
        public IsaProType FieldType { get; set; }
        public UInt32 VAOffset { get; set; }
        public UInt32 FieldStringSize { get; set; }

        public IsaProFieldOfComplexType(string name, IsaProType fieldType,
            UInt32 vAOffset, UInt32 fieldStringSize)
        {
            Name = name;
            FieldType = fieldType;
            VAOffset = vAOffset;
            FieldStringSize = fieldStringSize;
        }

    }

}
