/*
 * Fulfils the module data store load and save contract while reading and writing no data.
 */
using System.Xml;
using BRIROTO.DataModel.Storage;
using ElnoVan;

namespace BRIROTO.StdDrive.DPI.RatingTable {
   internal class DpiRatingTableLanguageData : MelvizaModuleDataStore  {
      public override void LoadData(XmlReaderEx reader) {
      }

      public override void SaveData(XmlWriter writer) {
      }
   }
}
