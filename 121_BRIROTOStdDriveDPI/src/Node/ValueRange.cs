/*
 * Holds a range of comparable values read from XML and tests values against it. The range kind
 * decides the test: Any accepts everything, Value needs equality with Min, and MinMax is inclusive
 * at both ends. None, or any other kind, accepts nothing.
 */
using System;
using System.Xml;

using ElnoVan;
using BRIROTO.DataModel;

namespace BRIROTO.StdDrive.DPI.Node
{
    internal class ValueRange<T>
        where T : IComparable<T>, IEquatable<T>
    {
        public RangeType RangeType
        {
            get;
            private set;
        }

        public T Min
        {
            get;
            private set;
        }

        public T Max
        {
            get;
            private set;
        }

        /// <summary>
        /// Accepts either text content, read as a single value, or a MinMax child with Min and Max
        /// attributes. On false, valueRange is None and may hold a partly parsed Min, which callers
        /// replace. A node whose first child is not text and that has no MinMax child also gives
        /// false.
        /// </summary>
        public static bool GetValueRange(XmlNode node, DpiNodeXml.TryParseDel<T> tryParse, out ValueRange<T> valueRange)
        {
            valueRange = new ValueRange<T>(RangeType.None);
            valueRange.Min = default(T);
            valueRange.Max = default(T);
            if (!node.HasChildNodes)
            {
                return false;
            }

            T tempValue;
            // Only the first child decides the text form, but the whole InnerText is parsed.
            if (node.ChildNodes[0] is XmlText)
            {
                if (!tryParse(node.InnerText, out tempValue))
                {
                    return false;
                }

                valueRange.Min = tempValue;
                valueRange.Max = tempValue;
                valueRange.RangeType = RangeType.Value;

                return true;
            }

            XmlNode minMaxNode = DpiNodeXml.GetChildNode(node, "MinMax");
            if (!Object.ReferenceEquals(minMaxNode, null))
            {
                XmlAttribute attr = minMaxNode.Attributes["Min"];
                if (Object.ReferenceEquals(attr, null) ||
                    !tryParse(attr.Value, out tempValue))
                {
                    return false;
                }
                valueRange.Min = tempValue;

                attr = minMaxNode.Attributes["Max"];
                if (Object.ReferenceEquals(attr, null) ||
                    !tryParse(attr.Value, out tempValue))
                {
                    return false;
                }
                valueRange.Max = tempValue;

                valueRange.RangeType = RangeType.MinMax;

                return true;
            }
            
            return false;
        }

        public ValueRange(RangeType type)
        {
            RangeType = type;
        }
        
        public bool IsInRange(T value)
        {
            switch (RangeType)
            {
                case RangeType.Any:
                    return true;

                case RangeType.Value:
                    return value.Equals(Min);
                
                case RangeType.MinMax:
                    // Nothing checks that Min is at most Max, so a range with Min above Max
                    // matches nothing. Example: Min 2, Max 5 accepts 2 and 5 but not 6.
                    return ((value.CompareTo(Min) >= 0) && (value.CompareTo(Max) <= 0));
            }

            return false;
        }
    }
}
