/*
 * Holds one parameter's configured 16-bit value and stores it in XML as a hex Value attribute.
 * LoadData zeroes Value, then offers every attribute and child of the element to virtual handlers.
 * Each handler reports whether it took the name, so derived types can add more, and names no
 * handler takes are skipped. A null ItemType means the container writes no ParType attribute.
 */
using System;
using System.Xml;
using ElnoVan;

namespace BRIROTO.StdDrive.DSI
{
	class DsiParameterItemConfigDataV2
	{
		public const string XmlValue = "Value";

		public UInt16 Value;

		#region Configuration Data Access and Virtual Overrides
		public virtual string ItemType
		{
			get
			{
				return null;
			}
		}

		internal virtual protected void SaveAttrData(XmlWriter writer)
		{
			writer.WriteAttributeString(XmlValue, Value.ToHexString());
		}

		internal virtual protected void SaveChildData(XmlWriter writer)
		{ }


		internal virtual protected void LoadData(XmlReaderEx reader, System.Version version)
		{
			Value = 0;

			bool handled;
			foreach (var attribute in reader.Attributes)
			{
				HandleAttrRead(reader, reader.Name, out handled);
			}
			foreach (var child in reader.ChildNodes)
			{
				HandleChildRead(reader, reader.Name, out handled);
			}

		}

		internal virtual protected void HandleChildRead(XmlReaderEx reader, string name, out bool handled)
		{
			handled = false;
		}

		internal virtual protected void HandleAttrRead(XmlReaderEx reader, string name, out bool handled)
		{
			string valueString;

			handled = true;
			switch (name)
			{
				case XmlValue:
					valueString = reader.Value;
					// Text that isn't valid hex throws, which ends the whole load.
					if (!Math2.TryParseHex(valueString, out Value))
					{
						throw new Exception("Unable to parse parameter value from file: " + valueString);
					}
					break;
				default:
					handled = false;
					break;
			}
		}


		#endregion
	}

}
