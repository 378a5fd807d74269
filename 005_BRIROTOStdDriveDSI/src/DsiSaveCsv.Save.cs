using System.Collections.Generic;
using System.IO;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel.UseFile;

namespace BRIROTO.StdDrive.DSI
{
    /// <summary>
    /// The saving half of DsiSaveCsv: one line a parameter of the module (number, name, value, units).
    /// </summary>
    internal partial class DsiSaveCsv
    {
        public FileSaveAmount SaveAmount
        {
            get { return FileSaveAmount.Module; }
        }

        public void Save(string file)
        {
            List<IDsiParameters> parameterSets;
            Owner.Data_GetAllOfInterface(out parameterSets);
            using (StreamWriter writer = new StreamWriter(file))
            {
                writer.WriteLine("Number,Name,Value,Units");
                foreach (IDsiParameters parameters in parameterSets)
                {
                    foreach (IDsiParameterItem item in parameters.Parameters.Values)
                    {
                        // A parameter with nothing read yet has a null LastRead and is written
                        // with an empty value field.
                        KindredData value = ((IChangingValue)item.ScaledValue).LastRead;
                        writer.WriteLine(string.Join(",", item.Number.ToString(), CsvField(item.Name),
                            CsvField(value == null ? string.Empty : value.Value_String), CsvField(item.Units)));
                    }
                }
            }
        }

        /// <summary>
        /// Quotes a field holding a comma, quote or newline and doubles its quotes, so a"b,c
        /// becomes "a""b,c". Null is written as an empty field.
        /// </summary>
        private static string CsvField(string text)
        {
            text = text ?? string.Empty;
            return text.IndexOfAny(new[] { ',', '"', '\n' }) < 0 ? text : "\"" + text.Replace("\"", "\"\"") + "\"";
        }
    }
}
