/*
 * Holds a node's payload as a verbatim XML copy. LoadData replaces the buffer with the reader's
 * current node. SaveData later writes back only the children of that captured element. Nothing is
 * written until a load has happened.
 */
using System.Xml;
using BRIROTO.DataModel.Storage;
using ElnoVan;
using BRIROTO.GUI.Utilities;

namespace BRIROTO.DataModel.Package
{
    /// <summary>
    /// Node counterpart of MelvizaBasicModuleDataStore, holding the node payload as raw XML.
    /// </summary>
    class MelvizaBasicNodeStore : MelvizaNodeStore
    {
        ChunkedMemoryStream m_data = null;

        public override void SaveData(XmlWriter writer)
        {
            // A store that was never loaded contributes an empty section.
            if (m_data.IsNull())
                return;
            
            m_data.Position = 0;
            var reader = StorePackage.GetStandardReader(m_data);
            // This positions the reader on the captured wrapper element so that only its inner XML
            // is emitted.
            reader.Read();
            writer.WriteRaw(reader.ReadInnerXml());
            reader.Close();
        }

        public override void LoadData(XmlReaderEx reader)
        {
            // Truncate rather than reallocate, so repeated loads reuse one buffer and keep no
            // leftover bytes.
            if (m_data.IsNotNull())
                m_data.SetLength(0);
            else
                m_data = new ChunkedMemoryStream();

            m_data.Position = 0;
            // get writer
            var writer = StorePackage.GetSubPartWriter(m_data);
            writer.WriteNode(reader, false);
            writer.Flush();
            writer.Close();
        }
    }
}
