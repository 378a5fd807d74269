using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace JALROTIX.PVcReportViewerLibrary
{
    /// <summary>
    /// Writes the report definition of a table subreport (one column per field of
    /// ReportSettings) and puts localized texts into the embedded report definitions.
    /// </summary>
    public class RdlGenerator
    {
        private static readonly XNamespace Rdl = "http://schemas.microsoft.com/sqlserver/reporting/2008/01/reportdefinition";

        public ReportSettings ReportSettings { get; set; }

        public void WriteXml(Stream stream)
        {
            // A null field list gives a data set with no fields and a table with no columns.
            List<string> fields = ReportSettings.Fields ?? new List<string>();
            var doc = new XDocument(new XElement(Rdl + "Report",
                new XElement(Rdl + "DataSets", new XElement(Rdl + "DataSet", new XAttribute("Name", ReportSettings.DataSetName ?? string.Empty),
                    new XElement(Rdl + "Fields", fields.Select(f => new XElement(Rdl + "Field", new XAttribute("Name", f), new XElement(Rdl + "DataField", f)))))),
                new XElement(Rdl + "Body", new XElement(Rdl + "ReportItems", new XElement(Rdl + "Tablix", new XAttribute("Name", "Table"),
                    new XElement(Rdl + "DataSetName", ReportSettings.DataSetName ?? string.Empty),
                    new XElement(Rdl + "NoRowsMessage", ReportSettings.NoRowsMessage ?? string.Empty),
                    new XElement(Rdl + "TablixColumns", fields.Select(f => new XElement(Rdl + "TablixColumn", new XElement(Rdl + "Value", "=Fields!" + f + ".Value")))))))));
            doc.Save(stream);
        }

        /// <summary>Replaces each "@@Key@@" of a definition with the report string of that key.</summary>
        public static Stream TranslateReport(Stream definition)
        {
            string text;
            // Disposing the reader also closes the caller's definition stream.
            using (var reader = new StreamReader(definition))
                text = reader.ReadToEnd();
            // Only word characters match, so a marker such as "@@a-b@@" stays as it is. The lookup
            // uses the current UI culture. An unknown key is replaced by the bare key, e.g.
            // "@@Foo@@" becomes "Foo".
            text = Regex.Replace(text, "@@(\\w+)@@", m => PVcReportViewerLibraryStrRes.ResourceManager.GetString(m.Groups[1].Value) ?? m.Groups[1].Value);
            // The result is always UTF-8, whatever the input encoding was, and the new stream
            // starts at position 0.
            return new MemoryStream(System.Text.Encoding.UTF8.GetBytes(text));
        }
    }

    /// <summary>Texts of the report viewer.</summary>
    public class ReportCustomMessageClass : Microsoft.Reporting.WinForms.IReportViewerMessages
    {
        public string NoRowsMessage
        {
            get { return PVcReportViewerLibraryStrRes.NoRows; }
        }
    }
}
