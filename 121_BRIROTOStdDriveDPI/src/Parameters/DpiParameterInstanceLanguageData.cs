/*
 * Holds a parameter's display name and units as attributes of its element. LoadData resets both to
 * empty strings, then passes each attribute to HandleAttrRead and each child to HandleChildRead,
 * which subclasses override to add their own data. The save methods are split in the same way into
 * attribute data and child data.
 */
using System;
using System.Xml;
using BRIROTO.DataModel.Storage;
using ElnoVan;

namespace BRIROTO.StdDrive.DPI.Parameters
{
    internal class DpiParameterInstanceLanguageData
    {
        public const string XmlName = @"Name";
        public const string XmlUnits = @"Units";

        public string Name;
        public string Units;

        /// <summary>
        /// Null means no type tag; subclasses return their own tag.
        /// </summary>
        public virtual string ItemType
        {
            get { return null; }
        }

        internal protected virtual void SaveAttrData(XmlWriter writer)
        {
            // Name is always written, even when empty; Units is written only when non-empty, and
            // the empty default in LoadData makes a missing Units attribute read back the same.
            writer.WriteAttributeString(XmlName, Name);
            if (!String.IsNullOrEmpty(Units))
            {
                writer.WriteAttributeString(XmlUnits, Units);
            }
        }

        internal protected virtual void SaveChildData(XmlWriter writer)
        {
        }

        internal protected virtual void LoadData(XmlReaderEx reader, Version version)
        {
            // Reset so values from an earlier load do not survive when the new element lacks the
            // attribute.
            Name = String.Empty;
            Units = String.Empty;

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

        internal protected virtual void HandleChildRead(XmlReaderEx reader, string name, out bool handled)
        {
            // The base recognises no children; subclasses override this, since the load loop calls
            // it for every child.
            handled = false;
        }

        internal protected virtual void HandleAttrRead(XmlReaderEx reader, string name, out bool handled)
        {
            handled = true;
            switch (name)
            {
                case XmlName:
                    Name = reader.Value;
                    break;
                case XmlUnits:
                    Units = reader.Value;
                    break;
                default:
                    handled = false;
                    break;
            }
        }

    }
}
