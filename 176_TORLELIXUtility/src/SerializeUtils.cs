using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

namespace TORLELIX.Utility
{
    /// <summary>
    /// Objects as text (binary serialization in Base64), e.g. to carry them in drag and drop data.
    /// </summary>
    public static class SerializeUtils
    {
        public static string Serialize(object value)
        {
            using (MemoryStream stream = new MemoryStream())
            {
                new BinaryFormatter().Serialize(stream, value);
                return Convert.ToBase64String(stream.ToArray());
            }
        }

        /// <summary>
        /// Reads an object written by Serialize; null or empty text gives default(T).
        /// </summary>
        public static T Deserialize<T>(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return default(T);
            }
            using (MemoryStream stream = new MemoryStream(Convert.FromBase64String(text)))
            {
                return (T)new BinaryFormatter().Deserialize(stream);
            }
        }
    }
}
