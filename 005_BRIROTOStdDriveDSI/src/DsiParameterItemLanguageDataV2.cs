/*
 * Holds a parameter's display name and, in the enum variant, texts for its byte values, moving
 * both to and from XML. LoadData resets the name and hands each attribute and child to virtual
 * handlers. The enum variant adds an Enumerations child made of Enum elements, each with a hex Val
 * and a Text.
 */
namespace BRIROTO.StdDrive.DSI
{
	using System;
	using System.Collections.Generic;
	using System.Xml;
	using BRIROTO.BasicObjects;
	using BRIROTO.DataModel;
	using ElnoVan;

	class DsiParameterItemLanguageDataV2
	{
		public const string XmlName = "Name";

		public string Name;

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
			writer.WriteAttributeString(XmlName, Name);
		}

		internal virtual protected void SaveChildData(XmlWriter writer)
		{ }


		internal virtual protected void LoadData(XmlReaderEx reader, System.Version version)
		{
			Name = string.Empty;

			bool handled;
			foreach (var attribute in reader.Attributes)
			{
				// Handlers take the name from the reader, not from the loop variable.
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
			handled = true;
			switch (name)
			{
				case XmlName:
					Name = reader.Value;
					break;
				default:
					handled = false;
					break;
			}
		}


		#endregion
	}

	class DsiParameterItemEnumLanguageDataV2 : DsiParameterItemLanguageDataV2
	{
		public const string XmlEnumType = "Enum";
		public const string XmlEnumerations = "Enumerations";
		/// <summary>
		/// Same string as XmlEnumType: one names the ParType value, the other names the element of
		/// each enumeration entry.
		/// </summary>
		public const string XmlEnum = "Enum";
		public const string XmlVal = "Val";
		public const string XmlText = "Text";

		public Dictionary<byte, string> Enumerations;

		#region Overrides
		public override string ItemType
		{
			get
			{
				return XmlEnumType;
			}
		}

		internal override protected void LoadData(XmlReaderEx reader, Version version)
		{
			// The dictionary must exist before base.LoadData, because that call reaches
			// HandleChildRead, which fills it.
			Enumerations = new Dictionary<byte, string>();
			base.LoadData(reader, version);
		}

		internal override protected void SaveChildData(XmlWriter writer)
		{
			base.SaveChildData(writer);

			// The Enumerations element is written even when the dictionary is empty, and entries
			// come out in the dictionary's enumeration order.
			writer.WriteStartElement(XmlEnumerations);
			foreach (var enumData in this.Enumerations)
			{
				writer.WriteStartElement(XmlEnum);
				writer.WriteAttributeString(XmlVal, enumData.Key.ToHexString());
				writer.WriteAttributeString(XmlText, enumData.Value);
				writer.WriteEndElement();
			}
			writer.WriteEndElement();
		}

		internal override protected void HandleChildRead(XmlReaderEx reader, string name, out bool handled)
		{
			base.HandleChildRead(reader, name, out handled);
			// A name the base already took isn't read again here.
			if (handled)
			{
				return;
			}
			switch (name)
			{
				case XmlEnumerations:
					ReadEnumerations(reader);
					handled = true;
					break;
			}
		}

		private void ReadEnumerations(XmlReaderEx reader)
		{
			byte key = 0;
			string name;

			foreach (var sub in reader.ChildNodes)
			{
				// Child elements with other names are passed over.
				if (reader.Name == XmlEnum)
				{
					if (!reader.MoveToAttribute(XmlVal))
					{
						throw new Exception("No Value for Enumeration");
					}
					// A Val that doesn't parse as a byte throws and ends the load.
					if (!Math2.TryParseHex(reader.Value, out key))
					{
						throw new Exception("Enumeration Key in DB isn't a byte: " + reader.Value);
					}

					if (!reader.MoveToAttribute(XmlText))
					{
						throw new Exception("No Text for Enumeration");
					}
					name = reader.Value;
					// A repeated Val overwrites the earlier text, so the last entry wins.
					Enumerations[key] = name;
				}
			}
		}

		#endregion

	}


}
