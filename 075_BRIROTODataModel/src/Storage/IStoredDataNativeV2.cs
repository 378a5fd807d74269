/*
 * Declares how an object saves its data to XML and loads it back through an XmlReaderEx.
 */
using System.Xml;
using ElnoVan;

namespace BRIROTO.DataModel.Storage
{
    public interface IStoredDataNativeV2
    {
        void SaveData(XmlWriter writer);
        void LoadData(XmlReaderEx reader);
    }
}
