/*
 * Firmware packages are located on disk by appending a catalog's relative folder from
 * Catalog_Paths to a base path stored by SetControlFlashPath, so that call must come first and the
 * base path must end with a directory separator for the folders to resolve. GetRevisions lists the
 * revision named in each .nvs file of one catalog's folder. GetFiles gathers, for one catalog and
 * revision, the matching .nvs names, the data file names they list and a total size, then fills
 * the public properties. I/O errors are passed on to the caller.
 */
namespace SdCardUtilityToolBase
{          
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Collections.Generic;
    using System.IO;
    using Microsoft.Win32;      
    using System.Windows;
    
    /// <summary>
    /// Catalog infomation
    /// </summary>
    public class FirmwareInfo
    {
        /// <summary>
        /// Maps each catalog name to a folder path relative to the base path.
        /// ControlFlash.IsCorrupted also walks these values and treats any missing folder as a
        /// corrupted install.
        /// </summary>
        public static Dictionary<string, string> Catalog_Paths = new Dictionary<string, string> 
        { 
             {"2080-LC20-20AWB", @"0001\000E\00B6"},   //1
             {"2080-LC20-20QBB", @"0001\000E\00B5"},   //2
             {"2080-LC20-20QWB", @"0001\000E\00B4"}    //3
        };

        /// <summary>
        /// Base path prepended to every Catalog_Paths value; while it is null, string concatenation
        /// yields only the relative folder.
        /// </summary>
        private string controlFlashPath;
        public string CatalogName { get; set; }
        public string Revision { get; set; }
        /// <summary>
        /// FileNameList, FirmwarePkgPath and TotalSize are assigned only by a GetFiles call that
        /// returns true.
        /// </summary>
        public List<string> FileNameList { get; set; }
        public string FirmwarePkgPath { get; set; }                
        public string TotalSize { get; set; }


        /// <summary>
        /// Get control flash path
        /// </summary>
        /// <param name="strContolFlashPath"></param>
        public void SetControlFlashPath(string strContolFlashPath)
        {
            controlFlashPath = strContolFlashPath;
        }

        /// <summary>
        /// Get revisions of package by FWCatalog number.
        /// </summary>
        /// <param name="catalog"></param>
        /// <returns></returns>
        public List<string> GetRevisions(string catalog)
        {
            try
            {
                // Indexing Catalog_Paths throws KeyNotFoundException for an unknown catalog; a
                // missing folder makes GetFiles below throw DirectoryNotFoundException, an
                // IOException that reaches the caller.
                DirectoryInfo di = new DirectoryInfo(controlFlashPath + Catalog_Paths[catalog]);
                
                
                List<string> revList = new List<string>();
                
                
                // Each .nvs file adds at most one entry, the last space-separated token of its
                // first line starting with "NewRevision", so "NewRevision 1.2" adds "1.2"; files
                // without such a line add nothing, and two files with the same revision add it
                // twice.
                foreach (FileInfo f in di.GetFiles("*.nvs"))
                {
                    StreamReader sr = f.OpenText();
                    string strLine = string.Empty;
                    while ((strLine = sr.ReadLine()) != null)
                    {
                        if (strLine.StartsWith("NewRevision"))
                        {
                            string[] strRev = strLine.Split(' ');
                            revList.Add(strRev[strRev.Length - 1]);
                            break;
                        }
                    }
                    sr.Close();
                }

                return revList;
            }
            catch (IOException)
            {
                throw;
            }
        }

        /// <summary>
        /// Get files by FWCatalog and Revision number.
        /// </summary>
        /// <param name="fwCatalog"></param>
        /// <param name="fwRevision"></param>
        /// <returns></returns>
        public bool GetFiles(string fwCatalog, string fwRevision)
        {   
            // Bad arguments return false here rather than throwing as GetRevisions does.
            if (fwCatalog == null || fwRevision == null || !Catalog_Paths.ContainsKey(fwCatalog))
            {
                return false;
            }

            try
            {
                double totalSize = 0;
                List<string> fileNameLsit = new List<string>();
                DirectoryInfo di = new DirectoryInfo(controlFlashPath + Catalog_Paths[fwCatalog]);
                if (!di.Exists)
                {
                    return false;
                }

                // A NewRevision line whose last token differs from fwRevision stops reading that
                // file; when it matches, the .nvs name and its byte length are added and reading
                // continues, so later FileSize lines add their stated byte counts and DataFileName
                // lines add their names.
                foreach (FileInfo f in di.GetFiles("*.nvs"))
                {
                    StreamReader sr = f.OpenText();
                    string strLine = string.Empty;
                    while ((strLine = sr.ReadLine()) != null)
                    {
                        if (strLine.StartsWith("NewRevision"))
                        {
                            string[] strRev = strLine.Split(' ');
                            if (!strRev[strRev.Length - 1].Equals(fwRevision))
                            {
                                break;
                            }
                            fileNameLsit.Add(f.Name);
                            totalSize += Convert.ToDouble(f.Length);
                        }
                        if (strLine.StartsWith("FileSize"))
                        {
                            string[] lengthRev = strLine.Split(' ');
                            totalSize += Convert.ToDouble(lengthRev[lengthRev.Length - 1]);
                        }
                        if (strLine.StartsWith("DataFileName"))
                        {
                            string[] dataNameSize = strLine.Split(' ');
                            fileNameLsit.Add(dataNameSize[dataNameSize.Length - 1]);
                        }
                    }
                    sr.Close();
                }
                // Bytes become kilobytes rounded to one decimal place: 2560 bytes give 2.5, shown
                // as "2.5KB", and 3072 give 3, shown as "3KB". If no file matched, the method
                // still returns true, with an empty list and "0KB".
                TotalSize = Math.Round(totalSize / 1024.0, 1) + "KB";
                FileNameList = fileNameLsit;
                CatalogName = fwCatalog;
                Revision = fwRevision;
                FirmwarePkgPath = controlFlashPath + Catalog_Paths[fwCatalog];
                return true;
            }
            catch (IOException)
            {
                throw;
            }
        }
    }
}
