/*
 * Loads a localised event descriptor file and turns numeric event codes into text for their level,
 * module, submodule and error. The constructor picks a culture subdirectory next to the
 * executable, falling back to the executable's own directory. It then parses bracketed sections,
 * each giving a hex mask and a list of hex value and name pairs. The Get methods mask the event
 * code and search the matching list in order, returning an empty string when nothing matches.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Diagnostics;
using System.Collections;
using ZalveLia.OPC.DA;

namespace ZalveLia.OPC.DA
{
    class EventDescriptorFile
    {
        /// <summary>
        /// Each section keeps a mask to apply to event codes, the length of its longest name, and
        /// its list of Str_section_value entries.
        /// </summary>
        private UInt32 levelMask;
        private int levelMaxSize;
        private ArrayList levelValues;

        private UInt32 moduleMask;
        private int moduleMaxSize;
        private ArrayList moduleValues;

        private UInt32 submoduleMask;
        private int submoduleMaxSize;
        private ArrayList submoduleValues;

        private UInt32 errorMask;
        private int errorMaxSize;
        private ArrayList errorValues;

        private bool fileOK;

        public int LevelMaxSize
        {
            get { return levelMaxSize; }
        }

        public int ModuleMaxSize
        {
            get { return moduleMaxSize; }
        }
        public int SubmoduleMaxSize
        {
            get { return submoduleMaxSize; }
        }

        public int ErrorMaxSize
        {
            get { return errorMaxSize; }
        }

        public bool FileOK
        {
            get { return fileOK; }
        }

        public EventDescriptorFile(int theCultureCode)
        {
            string thePath = GetDescriptorFilePath(theCultureCode);
            // FileOK is false when the path could not be built, when the file is missing, or when
            // parsing threw.
            fileOK = ReadDescriptorFile(thePath, theCultureCode);
        }

        /// <summary>
        /// Lookups need their section to have been read. If the file had no [LEVEL] section,
        /// levelValues is still null and the foreach throws.
        /// </summary>
        public string GetLevel(UInt32 theEventNumeric)
        {
            UInt32 theExtractedValue = (theEventNumeric & levelMask);
            foreach (Str_section_value aValue in levelValues)
            {
                if (aValue.sectionValue == theExtractedValue)
                {
                    return aValue.sectionName;
                }
            }
            return "";
        }

        public string GetModule(UInt32 theEventNumeric)
        {
            UInt32 theExtractedValue = (theEventNumeric & moduleMask);
            foreach (Str_section_value aValue in moduleValues)
            {
                if (aValue.sectionValue == theExtractedValue)
                {
                    return aValue.sectionName;
                }
            }
            return "";
        }

        /// <summary>
        /// Submodule entries are stored with their module bits included, so the two masks are
        /// combined. Masks 0x00FF0000 and 0x0000FF00 applied to event 0x12345678 give 0x00345600 to
        /// match.
        /// </summary>
        public string GetSubmodule(UInt32 theEventNumeric)
        {
            UInt32 theCombinedMask = (moduleMask | submoduleMask);
            UInt32 theExtractedValue = (theEventNumeric & theCombinedMask);
            foreach (Str_section_value aValue in submoduleValues)
            {
                if (aValue.sectionValue == theExtractedValue)
                {
                    return aValue.sectionName;
                }
            }
            return "";
        }

        public string GetError(UInt32 theEventNumeric)
        {
            // Error entries likewise hold the module, submodule and error bits together.
            UInt32 theCombinedMask = (moduleMask | submoduleMask | errorMask);
            UInt32 theExtractedValue = (theEventNumeric & theCombinedMask);
            foreach (Str_section_value aValue in errorValues)
            {
                if (aValue.sectionValue == theExtractedValue)
                {
                    return aValue.sectionName;
                }
            }
            return "";
        }

        private string GetDescriptorFilePath(int theCultureCode)
        {
            try
            {
                Process currentProcess = Process.GetCurrentProcess();
                string currentProcessPath = currentProcess.MainModule.FileName;
                // Cuts the path at the last backslash or platform separator. For an executable at
                // C:\App\opc.exe and culture 0x0409, the candidate is C:\App\1033, since the code
                // is written in decimal. If that folder is missing, C:\App is used.
                int index = currentProcessPath.LastIndexOfAny(new char[] { '\\', System.IO.Path.DirectorySeparatorChar });
                currentProcessPath = currentProcessPath.Remove(index);
                string aCulturePath = currentProcessPath + "\\" + theCultureCode.ToString();
                // Use default directory (ie English culture) when translation not found
                if (!System.IO.Directory.Exists(aCulturePath)) { OpcForm.OPCLog.Warn("GetDescriptorFilePath : Culture directory not found : " + aCulturePath); return currentProcessPath; }
                return aCulturePath;
            }
            catch (Exception ex) { OpcForm.OPCLog.Error("GetDescriptorFilePath : Exception : " + ex.ToString()); }
            // An exception while finding the executable path yields an empty string, which
            // ReadDescriptorFile treats as failure.
            return "";
        }

        private bool ReadDescriptorFile(string systemEventPath, int theCultureCode)
        {
            if (systemEventPath.Length == 0)
            {
                return false;
            }
            try
            {
                string aFileDescriptor = systemEventPath + "\\hdtsmsgen.err";
                FileInfo theFileInfo = new FileInfo(aFileDescriptor);
                if (!theFileInfo.Exists) { OpcForm.OPCLog.Error("EventDescriptorFile:, File not found:" + aFileDescriptor); return false; }
                LogTheCultureCode(theCultureCode, aFileDescriptor);
                StreamReader srThread = theFileInfo.OpenText();
                string theEventDefinition = srThread.ReadLine();
                // Reading stops at end of file or at the first empty line seen here. A section
                // consumes its own lines up to and including the blank line that ends it, so
                // sections must be separated by exactly one blank line. Lines without a section
                // tag are skipped.
                while (theEventDefinition != null && theEventDefinition.Length > 0)
                {
                    if (theEventDefinition.Contains("[LEVEL]"))
                    {
                        levelValues = new ArrayList();
                        ReadFileSection(srThread, ref levelMask, ref levelMaxSize, levelValues);
                    }
                    else if (theEventDefinition.Contains("[MODULE]"))
                    {
                        moduleValues = new ArrayList();
                        ReadFileSection(srThread, ref moduleMask, ref moduleMaxSize, moduleValues);
                    }
                    else if (theEventDefinition.Contains("[SUBMODULE]"))
                    {
                        submoduleValues = new ArrayList();
                        ReadFileSection(srThread, ref submoduleMask, ref submoduleMaxSize, submoduleValues);
                    }
                    else if (theEventDefinition.Contains("[ERRORS]"))
                    {
                        errorValues = new ArrayList();
                        ReadFileSection(srThread, ref errorMask, ref errorMaxSize, errorValues);
                    }
                    theEventDefinition = srThread.ReadLine();
                }
            }
            catch (Exception ex)
            {
                OpcForm.OPCLog.Error("EventDescriptorFile: Generic Exception :" + ex.ToString());
                OpcCrashDump.CreateMiniDump(this.ToString());
                return false;
            }
            // True is returned even if no section tag was found.
            return true;
        }

        /// <summary>
        /// Expects the line after the tag to contain "Mask" and to begin with a 10-character hex
        /// field. Convert.ToUInt32 with base 16 accepts an optional 0x prefix, so "0xFF000000"
        /// fits. If that line lacks "Mask", no entries are read, and the caller's loop skips the
        /// section's remaining lines as untagged.
        /// </summary>
        private void ReadFileSection(StreamReader theReader, ref UInt32 theMask, ref int theMaxSize, ArrayList theValues)
        {
            string theLine = theReader.ReadLine();
            // End of file right after a section tag makes theLine null and throws, which
            // ReadDescriptorFile catches and reports as failure.
            if (theLine.Contains("Mask"))
            {
                string theHex = theLine.Substring(0, 10);
                theMask = Convert.ToUInt32(theHex, 16);
                theMaxSize = 0;
                theLine = theReader.ReadLine();
                while (theLine != null && theLine.Length > 0)
                {
                    // Each entry is a 10-character hex value, one separator character, and the
                    // name from index 11 to the end: "0x00000003 Overflow" gives value 3 and name
                    // "Overflow". A non-empty line shorter than 11 characters makes a Substring
                    // call throw.
                    string value = theLine.Substring(0, 10);
                    UInt32 sectionValue = Convert.ToUInt32(value, 16);
                    int theNameLength = theLine.Length - 11;
                    string theName = theLine.Substring(11, theNameLength);
                    Str_section_value theSectionValue = new Str_section_value();
                    theSectionValue.sectionValue = sectionValue;
                    theSectionValue.sectionName = theName;
                    theValues.Add(theSectionValue);
                    theLine = theReader.ReadLine();
                    // Tracks the longest name in the section, which the MaxSize properties expose.
                    if (theName.Length > theMaxSize)
                    {
                        theMaxSize = theName.Length;
                    }
                }
            }
        }

        private void LogTheCultureCode(int theCultureCode, string theDescriptorFile)
        {
            string theMessage = "EventDescriptorFile: Reading localised events in ";
            // The codes are Windows locale identifiers. An unlisted code leaves the language out
            // of the message but still logs the file path.
            switch (theCultureCode)
            {
                case 4: theMessage += "Chinese Simplified"; break;
                case 0x7C04: theMessage += "Chinese Traditional"; break;
                case 0x0407: theMessage += "German (Germany)"; break;
                case 0x0409: theMessage += "English (USA)"; break;
                case 0x040C: theMessage += "French (France)"; break;
                case 0x0410: theMessage += "Italian (Italy)"; break;
                case 0x0411: theMessage += "Japanese (Japan)"; break;
                case 0x0412: theMessage += "Korean (Korea)"; break;
                case 0x0415: theMessage += "Polish (Poland)"; break;
                case 0x0419: theMessage += "Russian (Russia)"; break;
                case 0x0816: theMessage += "Portuguese (Portugal)"; break;
                case 0x0C0A: theMessage += "Spanish (Spain)"; break;
                case 0x40E: theMessage += "Hungarian (Hungary)"; break;
            }
            theMessage += ", File : ";
            theMessage += theDescriptorFile;
            OpcForm.OPCLog.Info(theMessage);
        }
    }
}
