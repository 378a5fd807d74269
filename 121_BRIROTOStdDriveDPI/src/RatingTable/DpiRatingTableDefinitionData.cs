/*
 * Stores a rating option bit mask and the rating table XML. The table XML is kept as raw bytes in
 * a ChunkedMemoryStream and, on load, is also parsed into a DpiRatingTableXml. LoadData resets
 * both stored values, fills them from child elements, then rewinds the stream and parses it.
 * SaveData writes the mask and copies the stream back out as a nested element.
 */
using System.IO;
using System.Text;
using System.Xml;
using BRIROTO.DataModel.Storage;
using ElnoVan;

namespace BRIROTO.StdDrive.DPI.RatingTable {
   public class DpiRatingTableDefinitionData : MelvizaModuleDataStore {
      private const string XmlRatingOptionBitMask = "RatingOptionBitMask";
      private const string XmlRatingTableXmlString = "RatingTableXmlString";

      public RatingOptionBitMask RatingOptionBitMask;
      /// <summary>
      /// Holds the table XML as compact UTF-8 with no indentation or declaration. LoadData replaces
      /// it with a new stream each time.
      /// </summary>
      public ChunkedMemoryStream RatingTableXmlString;
      public DpiRatingTableXml RatingTableXmlData;

      public override void LoadData(XmlReaderEx reader) {
         RatingOptionBitMask = RatingOptionBitMask.None;
         RatingTableXmlString = new ChunkedMemoryStream();

         foreach(string xmlChildName in reader.ChildNodes) {
            switch(reader.Name) {
               case XmlRatingOptionBitMask: {
                  string bitMaskText = reader.ReadElementContentAsString();
                  byte bitMask;
                  if(!Math2.TryParseHex(bitMaskText, out bitMask))
                     throw new System.Exception("Unable to read parse rating option bit mask in DB: " + bitMaskText);
                  RatingOptionBitMask = (RatingOptionBitMask)bitMask;
               }break;
               case XmlRatingTableXmlString: {
                  // CloseOutput is false, so closing this writer flushes into the stream but
                  // leaves it open for the parse after the loop.
                  XmlWriter writer = XmlWriter.Create(RatingTableXmlString, new XmlWriterSettings() {
                     CloseOutput = false,
                     Encoding = Encoding.UTF8,
                     NewLineChars = string.Empty,
                     IndentChars = string.Empty,
                     Indent = false,
                     NewLineOnAttributes = false,
                     OmitXmlDeclaration = true
                  });
                  // Steps past the wrapper element so that the copied subtree is the inner element
                  // rather than the wrapper itself.
                  reader.ReadStartElement();
                  writer.WriteNode(reader.ReadSubtree(), false);
                  writer.Close();
               }break;
            }
         }
         // Writing left the position after the copied bytes, so the stream is rewound to let the
         // parser start at the beginning.
         RatingTableXmlString.Position = 0;
         RatingTableXmlData = new DpiRatingTableXml(new XmlReaderEx(XmlReader.Create(RatingTableXmlString)));
      }

      public override void SaveData(XmlWriter writer) {
         // A zero mask is omitted, and LoadData treats a missing element as None.
         if(RatingOptionBitMask != 0)
            writer.WriteElementString(XmlRatingOptionBitMask, Math2.ToHexString((byte)RatingOptionBitMask));


         if(RatingTableXmlString.IsNotNull() && RatingTableXmlString.Length > 0) {
            writer.WriteStartElement(XmlRatingTableXmlString);
            // Parsing on load consumed the stream, so it is rewound before being copied.
            RatingTableXmlString.Position = 0;
            // CloseInput is false so that closing this reader keeps the stream open for later
            // saves.
            XmlReader reader = XmlReader.Create(RatingTableXmlString, new XmlReaderSettings() { CloseInput = false, IgnoreWhitespace = true });
            writer.WriteNode(reader, false);
            reader.Close();
         }
      }
   }
}
