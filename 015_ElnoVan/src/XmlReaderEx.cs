using System.Collections.Generic;
using System.Xml;

namespace ElnoVan
{
    /// <summary>
    /// An XmlReader over another reader that adds walks over the child elements and the
    /// attributes of the current element.
    /// </summary>
    public class XmlReaderEx : XmlReader
    {
        private readonly XmlReader m_reader;

        // Counts the moves from node to node, so ChildNodes can tell whether its caller read
        // the child it was handed.
        private long m_moves;

        public XmlReaderEx(XmlReader reader)
        {
            m_reader = reader;
        }

        /// <summary>
        /// Walks the child elements of the current element (of the first element when reading
        /// has not started) and yields the name of each while the reader stands on it. A child
        /// the caller does not read is skipped. At the end the reader stands after the element.
        /// </summary>
        public IEnumerable<string> ChildNodes
        {
            get
            {
                if (ReadState == ReadState.Initial)
                    Read();
                MoveToElement();
                MoveToContent();
                if (NodeType != XmlNodeType.Element)
                    yield break;
                int depth = Depth;
                if (IsEmptyElement)
                {
                    Read();
                    yield break;
                }
                Read();
                while (true)
                {
                    MoveToElement();
                    while (!EOF && (Depth > depth + 1 || (Depth == depth + 1 && NodeType != XmlNodeType.Element)))
                        Read();
                    if (EOF || Depth <= depth)
                        break;
                    long moves = m_moves;
                    yield return Name;
                    if (moves == m_moves)
                        Skip();
                }
                if (!EOF && Depth == depth && NodeType == XmlNodeType.EndElement)
                    Read();
            }
        }

        /// <summary>
        /// Walks the attributes of the current element and yields the name of each while the
        /// reader stands on it; at the end the reader is back on the element.
        /// </summary>
        public IEnumerable<string> Attributes
        {
            get
            {
                if (ReadState == ReadState.Initial)
                    Read();
                MoveToElement();
                MoveToContent();
                if (MoveToFirstAttribute())
                {
                    do
                    {
                        yield return Name;
                    }
                    while (MoveToNextAttribute());
                    MoveToElement();
                }
            }
        }

        public override bool Read()
        {
            m_moves++;
            return m_reader.Read();
        }

        public override XmlNodeType NodeType { get { return m_reader.NodeType; } }
        public override string LocalName { get { return m_reader.LocalName; } }
        public override string Name { get { return m_reader.Name; } }
        public override string NamespaceURI { get { return m_reader.NamespaceURI; } }
        public override string Prefix { get { return m_reader.Prefix; } }
        public override string Value { get { return m_reader.Value; } }
        public override int Depth { get { return m_reader.Depth; } }
        public override string BaseURI { get { return m_reader.BaseURI; } }
        public override bool IsEmptyElement { get { return m_reader.IsEmptyElement; } }
        public override int AttributeCount { get { return m_reader.AttributeCount; } }
        public override bool EOF { get { return m_reader.EOF; } }
        public override ReadState ReadState { get { return m_reader.ReadState; } }
        public override XmlNameTable NameTable { get { return m_reader.NameTable; } }
        public override string GetAttribute(string name) { return m_reader.GetAttribute(name); }
        public override string GetAttribute(string name, string namespaceURI) { return m_reader.GetAttribute(name, namespaceURI); }
        public override string GetAttribute(int i) { return m_reader.GetAttribute(i); }
        public override bool MoveToAttribute(string name) { return m_reader.MoveToAttribute(name); }
        public override bool MoveToAttribute(string name, string ns) { return m_reader.MoveToAttribute(name, ns); }
        public override bool MoveToFirstAttribute() { return m_reader.MoveToFirstAttribute(); }
        public override bool MoveToNextAttribute() { return m_reader.MoveToNextAttribute(); }
        public override bool MoveToElement() { return m_reader.MoveToElement(); }
        public override bool ReadAttributeValue() { return m_reader.ReadAttributeValue(); }
        public override string LookupNamespace(string prefix) { return m_reader.LookupNamespace(prefix); }
        public override void ResolveEntity() { m_reader.ResolveEntity(); }

        public override void Close()
        {
            m_reader.Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                ((System.IDisposable)m_reader).Dispose();
            base.Dispose(disposing);
        }
    }
}
