/*
 * Lets the user save a module to a file in any registered export format that accepts it. It
 * collects every registered FileImportExport creator and drops those reporting the module as
 * incompatible. The rest become a save-dialog filter, and the format the user picks writes the
 * module to the chosen path.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel;
using BRIROTO.DataModel.UseFile;
using BRIROTO.GUI.IBaseUserControl;
using BRIROTO.GUI.Utilities;
using ElnoVan;

namespace BRIROTO.GUI.Correlation.MelvizaCorrelation
{
    public class ExportFile
    {
        private Module m_exportFrom;

        private string m_exportFileName;

        public void ExportData(Module exportFrom, IUDCHost host)
        {
            if (exportFrom.IsNull())
            {
                throw new ArgumentNullException("exportFrom", "this method isn't set up to import a new Node.");
            }

            m_exportFrom = exportFrom;

            List<FileImportExport> exportData = InitialIdCreator.GetAllInitialIdCreators<FileImportExport>();
            // Sorting keeps the filter entries alphabetical; the filter is built in this list's
            // order, so a dialog FilterIndex maps straight back to an entry here.
            exportData.Sort(CompareFileImportExportByDescription);
            // Walks backwards so RemoveAt never shifts an item that is still to be checked.
            for (int i = exportData.Count - 1; i >= 0; i--)
            {
                if (exportData[i].CanExport(exportFrom) == NodeCompatibility.Incompatible)
                {
                    exportData.RemoveAt(i);
                }
            }

            // Each format adds a description and pattern pair, e.g. description D and extension .x
            // give "D|*.x|".
            StringBuilder fileFormat = new StringBuilder();
            foreach(FileImportExport item in exportData)
            {
                fileFormat.Append(item.ExportFileExtensionDescription);
                fileFormat.Append("|*");
                fileFormat.Append(item.ExportFileExtension);
                fileFormat.Append('|');
            }
            // This check must precede the trim below, because shortening an empty builder would
            // set Length to -1 and throw.
            if (exportData.Count == 0)
            {
                MessageBox.Show(Win32WindowWrapper.CurrentProcessWindow, "No file format can export this data.");
                return;
            }
            // Drops the final '|' so the filter ends on a pattern.
            fileFormat.Length--;

            using (SaveFileDialog saveFile = new SaveFileDialog())
            {
                saveFile.Filter = fileFormat.ToString();
                saveFile.CheckFileExists = false;
                DialogResult response = saveFile.ShowDialog(Win32WindowWrapper.CurrentProcessWindow);
                if (response != DialogResult.OK)
                {
                    return;
                }
                m_exportFileName = saveFile.FileName;
                // FilterIndex is 1-based, so filter entry 1 maps to exportData[0].
                int fileFormatIndex = saveFile.FilterIndex - 1;
                if (fileFormatIndex < 0)
                {
                    return;
                }

                // Passes the Node and Module flags combined; any error in the returned ResultInfo
                // is shown over the main window.
                ResultInfo exportValue = exportData[fileFormatIndex].Export(exportFrom, NodeCompatibility.Node | NodeCompatibility.Module,
                                                                            m_exportFileName);
                TaskManager.ShowIfError(exportValue, Win32WindowWrapper.CurrentProcessWindow);
            }
        }

        private static int CompareFileImportExportByDescription(FileImportExport x, FileImportExport y)
        {
            return String.Compare(x.ExportFileExtensionDescription, y.ExportFileExtensionDescription);
        }
    }
}
