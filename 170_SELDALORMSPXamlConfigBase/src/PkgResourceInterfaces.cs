using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml.Serialization;

namespace SELDALOR.MSP.XamlConfig.Base
{
    /// <summary>
    /// The localized strings of a package: a neutral resource file and its culture files.
    /// </summary>
    public interface IPkgResMgr
    {
        string GetString(string id, CultureInfo ci);

        IEnumerable<int> SupportedLCIDs { get; }

        IDictionary<string, string> GetAllLocalizedText(CultureInfo ci);

        IEnumerable<string> ResourceFiles { get; }
    }

    public interface IPkgResourceLoader
    {
        IPkgResMgr LoadPkgResource(string file);
    }

    /// <summary>
    /// Loads an object of type T from an XML file.
    /// </summary>
    public interface IXmlObjectLoader<T>
    {
        T LoadXmlObject(string file);
    }

    public static class XmlObjectLoaderExtensions
    {
        /// <summary>
        /// Reads the file with the XmlSerializer of T.
        /// </summary>
        public static T CreateInstance<T>(this IXmlObjectLoader<T> loader, string file)
        {
            using (FileStream stream = File.OpenRead(file))
            {
                return (T)new XmlSerializer(typeof(T)).Deserialize(stream);
            }
        }
    }
}
