using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Interop;
using BRIROTO.BasicObjects;
using BRIROTO.DataModel.UseFile;
using ElnoVan;

namespace BRIROTO.GUI.Correlation.MelvizaCorrelation
{
    /// <summary>
    /// Interaction logic for ImportAsWindow.xaml
    /// </summary>
    public partial class ImportAsWindow : Window
    {
        public ImportAsWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// used when there are two import methods for the same file type.
        /// </summary>
        /// <param name="fileName">The name of the file to select the import type for</param>
        /// <param name="importData">The list of the various import legal types</param>
        /// <returns>A -1 if the user cancels, or the index of the list that was selected</returns>
        public static int Disambiguate(string fileName, List<FileImportExport> importData)
        {
            FileInfo fileInfo = new FileInfo(fileName);
            string extension = fileInfo.Extension;
            List<FileImportExport> possibleLegalExtensions = new List<FileImportExport>();
            foreach (FileImportExport importItem in importData)
            {
                if (MatchesExtension(importItem.ImportFileExtension, extension))
                {
                    possibleLegalExtensions.Add(importItem);
                }
            }
            if (possibleLegalExtensions.Count == 1)
            {
                return importData.IndexOf(possibleLegalExtensions[0]);
            }
            ImportAsWindow window = new ImportAsWindow();
            WindowInteropHelper windowLocation = new WindowInteropHelper(window);
            // Sets the owner through the window handle so the dialog stays above the application's
            // main window.
            windowLocation.Owner = Win32WindowWrapperWpf.CurrentProcessWindow.Handle;
            foreach (FileImportExport import in possibleLegalExtensions)
            {
                window.listBox1.Items.Add(import.ImportFileExtensionDescription);
            }
            // Preselects the first entry so that pressing OK always returns a valid selection.
            window.listBox1.SelectedIndex = 0;
            bool? response = window.ShowDialog();
            // ShowDialog returns null or false when the window is closed or cancelled.
            if (response == null || response == false)
            {
                return -1;
            }
            return importData.IndexOf(possibleLegalExtensions[window.listBox1.SelectedIndex]);
        }

        private static bool MatchesExtension(string extensions, string extension)
        {
            foreach (string token in extensions.Split(new[] { ';', ',', '|', ' ' }, StringSplitOptions.RemoveEmptyEntries))
            {
                if (("." + token.Trim().TrimStart('*', '.')).EndsWith(extension, StringComparison.OrdinalIgnoreCase))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
