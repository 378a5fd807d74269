using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace ElnoVan
{
    /// <summary>
    /// Serializes stuff the best way we know how. Standard for serializing stuff.
    /// </summary>
    public static class DefaultFormatter
    {
        /// <summary>
        /// One formatter instance is created once and shared by every call to both methods below.
        /// </summary>
        static readonly BinaryFormatter s_formatter = new BinaryFormatter();
        /// <summary>
        /// Deserializes the object from the stream.
        /// </summary>
        /// <param name="serializationStream">The serialization stream.</param>
        /// <returns>object</returns>
        public static object Deserialize(Stream serializationStream)
        {
            // Reads one object graph starting at the stream's current position. The result comes
            // back as object, so callers cast it to the type they expect.
            return s_formatter.Deserialize(serializationStream);
        }
        /// <summary>
        /// Serializes the given object to the stream.
        /// </summary>
        /// <param name="serializationStream">The serialization stream.</param>
        /// <param name="graph">The graph.</param>
        public static void Serialize(Stream serializationStream, object graph)
        {
            // Writes the whole graph reachable from the given object, starting at the stream's
            // current position.
            s_formatter.Serialize(serializationStream, graph);
        }
    }
}
