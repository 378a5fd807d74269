using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using ElnoVan;

namespace BRIROTO.StdDrive.DPI.NetworkIo
{
    /// <summary>
    /// The speed reference of the network I/O as its definition gives it:
    /// &lt;SpeedReference Parameter="n"&gt; with one child Port="p" Value="v" for each port.
    /// </summary>
    internal class DpiSpeedReference : IDpiSpeedReference
    {
        public DpiSpeedReference(XmlNode node)
        {
            Parameter = ushort.Parse(node.Attributes["Parameter"].Value, CultureInfo.InvariantCulture);
            SortedList<byte, int> values = new SortedList<byte, int>();
            foreach (XmlNode refNode in node.ChildNodes)
            {
                values.Add(byte.Parse(refNode.Attributes["Port"].Value, CultureInfo.InvariantCulture),
                    int.Parse(refNode.Attributes["Value"].Value, CultureInfo.InvariantCulture));
            }
            PortToParameterValue = new ReadOnlySortedList<byte, int>(values);
        }

        public ushort Parameter { get; private set; }

        public ReadOnlySortedList<byte, int> PortToParameterValue { get; private set; }
    }
}
