/*
 * Loads the rating table's config data from XML with rating options but no rating code. It then
 * checks that saving writes the options back and adds no code element.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using BRIROTO.DataModel.Storage;
using BRIROTO.StdDrive.DPI.BasicParameters;
using ElnoVan;
using Xunit;

namespace DriveModels.Tests
{
    // J121.9: the active rating as a project keeps it.
    public class DpiRatingTableTests
    {
        [Fact]
        public void ARatingWithoutACodeIsSavedWithoutOne()
        {
            // The store type is not public, so it is created by name through its non-public
            // constructor.
            var store = (MelvizaModuleDataStore)Activator.CreateInstance(
                typeof(DpiParameterData).Assembly.GetType("BRIROTO.StdDrive.DPI.RatingTable.DpiRatingTableConfigData"), true);
            store.LoadData(new XmlReaderEx(XmlReader.Create(new StringReader("<RatingTable><RatingOptions>3</RatingOptions></RatingTable>"))));
            var saved = new StringBuilder();
            // Fragment conformance lets the writer accept output that is not a whole XML document.
            using (var writer = XmlWriter.Create(saved, new XmlWriterSettings { ConformanceLevel = ConformanceLevel.Fragment }))
                store.SaveData(writer);
            Assert.DoesNotContain("RatingCode", saved.ToString());
            Assert.Contains("RatingOptions", saved.ToString());
        }
    }
}
