/*
 * Keeps one module-data payload as opaque XML in an in-memory buffer, without interpreting it.
 * LoadData copies the reader's whole current node into the buffer, and SaveData writes that node's
 * inner XML back into the caller's writer. A store that was never loaded writes nothing.
 */
using System.Xml;
using BRIROTO.DataModel.Storage;
using ElnoVan;
using BRIROTO.GUI.Utilities;

namespace BRIROTO.DataModel.Package
{
    class MelvizaBasicModuleDataStore : MelvizaModuleDataStore
    {
        ChunkedMemoryStream m_data = null;

        public override void SaveData(XmlWriter writer)
        {
            if (m_data.IsNull())
                return;
            // Rewind first, because LoadData leaves the position at the end of the buffer.
            m_data.Position = 0;
            var reader = StorePackage.GetStandardReader(m_data);
            // Read moves onto the wrapping element that LoadData captured, so ReadInnerXml returns
            // only its content and the wrapper is not written a second time inside the caller's
            // element.
            reader.Read();
            writer.WriteRaw(reader.ReadInnerXml());
            reader.Close();
        }

        public override void LoadData(XmlReaderEx reader)
        {
            // The buffer is reused across loads. Truncating it keeps the end of an earlier, longer
            // payload from following a shorter one.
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
