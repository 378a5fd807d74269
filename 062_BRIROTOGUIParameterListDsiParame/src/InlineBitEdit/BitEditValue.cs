using BRIROTO.StdDrive.DSI;

namespace BRIROTO.GUI.ParameterList.DsiParameterList.InlineBitEdit
{
    /// <summary>
    /// Cell value that pairs a bit-enumerated parameter with its formatted bit string. Two values are equal
    /// only if they refer to the same item and hold identical text.
    /// </summary>
    public class BitEditValue
    {
        public IDsiParameterEnumItem Item { get; private set; }
        public string ScaledValue { get; private set; }

        public BitEditValue(IDsiParameterEnumItem item, string scaledValue)
        {
            this.Item = item;
            this.ScaledValue = scaledValue;
        }

        public override string ToString()
        {
            return ScaledValue;
        }

        public override int GetHashCode()
        {
            // The item may be null, for example when the value is built from plain text. Only the
            // text then affects the hash.
            int ret = 0;
            if (Item != null)
            {
                ret = Item.GetHashCode();
            }
            ret ^= ScaledValue.GetHashCode();
            return ret;
        }

        public override bool Equals(object obj)
        {
            return obj is BitEditValue && (obj as BitEditValue).Item == this.Item && (obj as BitEditValue).ScaledValue == this.ScaledValue;
        }
    }
}
