/*
 * Holds one parameter's saved configuration: an optional value and an optional link, each read
 * from and written to hex attributes of the ParamX element. LoadData clears both, then passes
 * every attribute to HandleAttrRead and every child to HandleChildRead, both of which subclasses
 * can override. SaveAttrData writes only the fields that have values, so null round-trips as a
 * missing attribute.
 */
using System;
using System.Xml;
using ElnoVan;

namespace BRIROTO.StdDrive.DPI.Parameters
{
    internal class DpiParameterInstanceConfigData
    {
        private const string XmlValue = @"Value";
        private const string XmlLink = @"Link";

        public uint? Value;
        public ushort? Link;

        public virtual string ItemType
        {
            get { return null; }
        }

        internal protected virtual void LoadData(XmlReaderEx reader, Version version)
        {
            // Reset first so a reused instance does not keep a value or link that the new element
            // lacks.
            Value = null;
            Link = null;

            bool handled;
            foreach (string attrNode in reader.Attributes)
            {
                HandleAttrRead(reader, reader.Name, out handled);
            }
            foreach (string childrenNode in reader.ChildNodes)
            {
                HandleChildRead(reader, reader.Name, out handled);
            }
        }

        protected virtual void HandleAttrRead(XmlReaderEx reader, string name, out bool handled)
        {
            // The flag starts true and only the default case clears it, so an override can call
            // this first and handle just the names left unhandled.
            handled = true;
            switch (name)
            {
                case XmlValue:
                    ReadValue(reader);
                    break;
                case XmlLink:
                    ReadLink(reader);
                    break;
                default:
                    handled = false;
                    break;
            }
        }
        
        private void ReadLink(XmlReaderEx reader)
        {
            ushort offlineLinkId;
            // Runs while the reader sits on the Link attribute, so reader.Value is that
            // attribute's text; non-hex text throws instead of leaving Link null.
            if (!Math2.TryParseHex(reader.Value, out offlineLinkId))
            {
                throw new Exception(@"Unable to parse parameter link from file: " + reader.Value);
            }
            Link = offlineLinkId;
        }

        private void ReadValue(XmlReaderEx reader)
        {
            uint offlineValue;
            if (!Math2.TryParseHex(reader.Value, out offlineValue))
            {
                throw new Exception(@"Unable to parse parameter value from file: " + reader.Value);
            }
            Value = offlineValue;
        }

        protected virtual void HandleChildRead(XmlReaderEx reader, string name, out bool handled)
        {
            // No children are recognised here, so every child element is ignored unless a subclass
            // overrides this.
            handled = false;
        }

        internal protected virtual void SaveAttrData(XmlWriter writer)
        {
            if (Value.HasValue)
            {
                writer.WriteAttributeString(XmlValue, Math2.ToHexString(Value.Value));
            }
            if (Link.HasValue)
            {
                writer.WriteAttributeString(XmlLink, Math2.ToHexString(Link.Value));
            }
        }

        /// <summary>
        /// Writes nothing because this class has no child data; subclasses that add child elements
        /// override it.
        /// </summary>
        internal protected virtual void SaveChildData(XmlWriter writer)
        {
        }
    }
}
