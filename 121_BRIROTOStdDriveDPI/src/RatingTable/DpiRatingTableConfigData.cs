using System;
using System.Xml;
using BRIROTO.DataModel.Storage;
using ElnoVan;

namespace BRIROTO.StdDrive.DPI.RatingTable {
   //This is a database of all the ratings the application knows about.
   //It is not associated with a drive/adapter.
   internal class DpiRatingTableConfigData : MelvizaModuleDataStore {
      private const string XmlRatingCode = "RatingCode";
      private const string XmlRatingOptions = "RatingOptions";
      private const string XmlRatingText = "RatingText";
      private const string XmlCatalogText = "CatalogText";
      private const string XmlDescriptiveText = "DescriptiveText";

      //Rating code = The 'DD' digits in the 'CCC-DD' rating model number
      //Rating options = Special options supported (see CIP spec)
      //Rating text = e.g.380V AC 3Ph 60Hz
      //Catalog number text = The full catalog numberA (e.g., 25F-B012P104)
      //Descriptive text = e.g. PF4.2, 12A, 9.6HP @ 480V AC, Flng Fwd PumpJack, Cover, IP66 Enclosure, w/LCD Keypad

      //Note: All the null values included here are invalid values that would not normally appear in a DPI Rating Table Definition object
      //Note2: This class used to contain an XmlDocument object, but the memory foot-print was too large, so I changed it to replicate the
      //      data in DpiRatingTableDefinitionData.
      public uint? RatingCode;
      public byte? RatingOptions;
      public string RatingText;
      public string CatalogText;
      public string DescriptiveText;


      /// <summary>
      /// Every field is reset before reading so a reused instance never keeps values from an
      /// earlier load; elements missing from the XML leave codes and options null (not set) and
      /// the texts empty.
      /// </summary>
      public override void LoadData(XmlReaderEx reader) {
         RatingCode = null;
         RatingOptions = null;
         RatingText = string.Empty;
         CatalogText = string.Empty;
         DescriptiveText = string.Empty;

         // Elements are matched by reader.Name, so their order in the file does not matter and
         // unknown elements are skipped.
         foreach(string xmlChildName in reader.ChildNodes) {
            switch(reader.Name) {
               case XmlRatingCode: {
                  string ratingCodeText = reader.ReadElementContentAsString();
                  uint ratingCode;
                  // Codes and options are stored as hex text, so a value that is not valid hex
                  // aborts the whole load rather than being skipped.
                  if(!Math2.TryParseHex(ratingCodeText, out ratingCode))
                     throw new Exception("Unable to parse rating code from file: " + ratingCodeText);
                  RatingCode = ratingCode;
               }break;
               case XmlRatingOptions: {
                  string ratingOptionsText = reader.ReadElementContentAsString();
                  byte ratingOptions;
                  // Parsing into a byte means a hex value above FF fails here and throws like any
                  // other unparsable text.
                  if(!Math2.TryParseHex(ratingOptionsText, out ratingOptions))
                     throw new Exception("Unable to parse rating options from file: " + ratingOptionsText);
                  RatingOptions = ratingOptions;
               }break;
               case XmlRatingText:
                  RatingText = reader.ReadElementContentAsString();
               break;
               case XmlCatalogText:
                  CatalogText = reader.ReadElementContentAsString();
               break;
               case XmlDescriptiveText:
                  DescriptiveText = reader.ReadElementContentAsString();
               break;
            }
         }
      }

      public override void SaveData(XmlWriter writer) {
         // Null marks a field as not set, so it is left out of the XML; a value of 0 is still
         // written, because only null is tested.
         if(RatingCode != null)
            writer.WriteElementString(XmlRatingCode, Math2.ToHexString(RatingCode.Value));

         if(RatingOptions != null)
            writer.WriteElementString(XmlRatingOptions, Math2.ToHexString(RatingOptions.Value));

         // Empty and null texts are both omitted, so on reload they come back as empty strings.
         if(!string.IsNullOrEmpty(RatingText))
            writer.WriteElementString(XmlRatingText, RatingText);

         if(!string.IsNullOrEmpty(CatalogText))
            writer.WriteElementString(XmlCatalogText, CatalogText);

         if(!string.IsNullOrEmpty(DescriptiveText))
            writer.WriteElementString(XmlDescriptiveText, DescriptiveText);
      }
   }
}
