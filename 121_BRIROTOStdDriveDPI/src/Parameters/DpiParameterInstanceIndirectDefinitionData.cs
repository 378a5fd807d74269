/*
 * Adds a selector list to the definition data for parameter instances of item type "Indirect". The
 * list is a set of ushort values stored as one hex list in a SelectorList child element. LoadData
 * creates an empty list before the base load runs, so HandleChildRead always has a list to append
 * to and a file without the element yields an empty list. Child names the base already handles are
 * left to it, and saving writes the element only when the list has entries.
 */
using System;
using System.Collections.Generic;
using ElnoVan;
using System.Xml;

namespace BRIROTO.StdDrive.DPI.Parameters
{
    internal class DpiParameterInstanceIndirectDefinitionData : DpiParameterInstanceDefinitionData
    {
        public const string XmlIndirectType = "Indirect";

        private const string XmlSelectorList = "SelectorList";
        public List<ushort> SelectorList;

        public override string ItemType
        {
            get
            {
                return DpiParameterInstanceIndirectDefinitionData.XmlIndirectType;
            }
        }

        protected internal override void LoadData(XmlReaderEx reader, Version version)
        {
            // The list has to exist before base.LoadData, because any SelectorList child read
            // during that call is appended to it.
            this.SelectorList = new List<ushort>();
            base.LoadData(reader, version);
        }

        protected override void HandleChildRead(XmlReaderEx reader, string name, out bool handled)
        {
            base.HandleChildRead(reader, name, out handled);
            if (handled)
                return;
            string str = name;
            if (str == null)
                return;
            // Names other than SelectorList leave handled as the base set it, so the caller can
            // treat them as unhandled.
            if (!(str == XmlSelectorList))
                return;
            this.ReadSelectorList(reader);
            handled = true;
        }

        private void ReadSelectorList(XmlReaderEx reader)
        {
            string s = reader.ReadElementContentAsString();
            List<ushort> objList;
            // Text that can't be parsed aborts the whole load, and the exception message carries
            // the raw text.
            if (!Math2.TryParseHexList(s, out objList))
                throw new Exception("Indirect Selector List can't be parsed: " + s);
            // AddRange appends, so several SelectorList elements are joined into one list in file
            // order.
            this.SelectorList.AddRange(objList);
        }

        protected internal override void SaveChildData(XmlWriter writer)
        {
            base.SaveChildData(writer);
            // An empty list writes no element, and reloading then produces an empty list again, so
            // a save and reload round-trip gives the same data.
            if (this.SelectorList.Count == 0)
                return;
            writer.WriteElementString(DpiParameterInstanceIndirectDefinitionData.XmlSelectorList, Math2.ToHexList(SelectorList));
        }
    }
}
