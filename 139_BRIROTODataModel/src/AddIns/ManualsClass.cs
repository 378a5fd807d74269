namespace BRIROTO.DataModel.AddIns
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using BRIROTO.BasicObjects;
    using Storage = BRIROTO.DataModel.Storage;
    using System.Runtime.InteropServices;
    using System.Xml;
    using ElnoVan;

    /// <summary>
    /// Structure for individual manual
    /// </summary>
    public class ManualText
    {
        /// <summary>
        /// Gets the culture name
        /// </summary>
        public string CultureName { get; internal set; }

        /// <summary>
        /// Gets the file name
        /// </summary>
        public string Filename { get; internal set; }

        /// <summary>
        /// Gets the menu text
        /// </summary>
        public string MenuText { get; internal set; }
   }

    /// <summary>
    /// Tracks the manuals for a controller type
    /// </summary>
    public class ManualsClass : ModuleData, IManualsClass
    {
        /// <summary>
        /// ManualsClass ModuleData Class Guid
        /// </summary>
        internal const string IManualsClassGuid = "2AD6E144-C481-4C7F-8CD4-2961010C8DAC";

        /// <summary>
        /// Unique version
        /// </summary>
        public static readonly System.Version Version1 = new Version(0, 0);

        /// <summary>
        /// Our list of manuals by culture 
        /// </summary>
        private List<Dictionary<string, ManualText>> manualList = new List<Dictionary<string, ManualText>>();

        /// <summary>
        /// Initializes a new instance of the <see cref="ManualsClass"/> class.
        /// </summary>
        public ManualsClass()
            : base(new Guid(IManualsClassGuid))
        {
        }

        /// <summary>
        /// Gets the number of manuals tracked by this class
        /// </summary>
        public int NumberOfManuals
        {
            get
            {
                return this.manualList.Count;
            }
        }

        /// <summary>
        /// Gets the filepath for the given manual number.
        /// </summary>
        /// <param name="manualNumber">The 0 based manual number</param>
        /// <returns>File can be null if the filepath can not be found</returns>
        public string GetFilepath(int manualNumber)
        {
            // The manual file names stored in the XML are relative to this shared help folder
            // under Common Program Files.
            string helpPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles) + @"\Rockwell\Help\";
            string filePath = string.Empty;
            string neutralCulture = GetNeutralCultureName();
            
            // check with current culture
            if (this.manualList[manualNumber].ContainsKey(CultureInfo.CurrentUICulture.Name))
            {
                filePath = helpPath + this.manualList[manualNumber][CultureInfo.CurrentUICulture.Name].Filename;
                if (File.Exists(filePath))
                {
                    return filePath;
                }
            }

            // check with neutral culture
            if (this.manualList[manualNumber].ContainsKey(neutralCulture))
            {
                filePath = helpPath + this.manualList[manualNumber][neutralCulture].Filename;
                if (File.Exists(filePath))
                {
                    return filePath;
                }
            }

            // check for en-US
            if (this.manualList[manualNumber].ContainsKey("en-US"))
            {
                filePath = helpPath + this.manualList[manualNumber]["en-US"].Filename;
                if (File.Exists(filePath))
                {
                    return filePath;
                }
            }

            // check for en
            if (this.manualList[manualNumber].ContainsKey("en"))
            {
                filePath = helpPath + this.manualList[manualNumber]["en"].Filename;
                if (File.Exists(filePath))
                {
                    return filePath;
                }
            }
            
            // No culture listed for this manual has a file on disk.
            return null;
         }

        /// <summary>
        /// Gets the neutral culture name i.e. for en-AU = en, else will return en as default
        /// </summary>
        /// <returns>neutral culture name default en</returns>
        private static string GetNeutralCultureName()
        {
            string neutralCulture = null;
            // If the helper returns a specific culture instead of a neutral one, the code falls
            // back to en. A null result would throw here.
            CultureInfo neutralCultureInfo = CultureHelper.GetNeutralCulture(CultureInfo.CurrentUICulture);

            // do a complete check if the culture is a neutral culture
            if (neutralCultureInfo.IsNeutralCulture)
            {
                neutralCulture = neutralCultureInfo.Name;
            }
            else
            {
                neutralCulture = "en";
            }

            return neutralCulture;
        }

        /// <summary>
        /// Gets the menu text for the given manual number
        /// </summary>
        /// <param name="manualNumber">The 0 based manual number</param>
        /// <returns>Menu text</returns>
        public string GetMenuText(int manualNumber)
        {
            string neutralCulture = GetNeutralCultureName();

            // check with current culture
            if (this.manualList[manualNumber].ContainsKey(CultureInfo.CurrentUICulture.Name))
            {
                return this.manualList[manualNumber][CultureInfo.CurrentUICulture.Name].MenuText;
            }

            // check with neutral culture
            if (this.manualList[manualNumber].ContainsKey(neutralCulture))
            {
                return this.manualList[manualNumber][neutralCulture].MenuText;
            }

            // check for en-US
            if (this.manualList[manualNumber].ContainsKey("en-US"))
            {
                return this.manualList[manualNumber]["en-US"].MenuText;
            }

            // check for en
            if (this.manualList[manualNumber].ContainsKey("en"))
            {
                return this.manualList[manualNumber]["en"].MenuText;
            }
            
            // Returned when the manual lists none of the four cultures that are tried.
            return null;
        }

        /// <summary>
        /// When Overridden in a derived class, gets the version of this object.
        /// </summary>
        protected override System.Version ObjectVersion
        {
            get
            {
                return Version1;
            }
        }

        /// <summary>
        /// Initializes the specified loadObject.
        /// </summary>
        /// <param name="loadObject">MELVIZA file to load from.</param>
        /// <param name="loadNode">XmlNode to load from.</param>
        /// <param name="progressTask">Progress indicator.</param>
        /// <param name="canInitializeFrom">Indicates steps this object can be part of during initialization.</param>
        /// <param name="didInitializeFrom">Indicates steps performed during initialization.</param>
        /// <returns>Context based instance of ResultInfo containing error details if any</returns>
        protected override BRIROTO.BasicObjects.ResultInfo Initialize(Storage.MelvizaModuleDataStore loadObject, XmlNode loadNode, ProgressTask progressTask, InitializeFrom canInitializeFrom, out InitializeFrom didInitializeFrom)
        {
            // Build the list of manuals
            foreach (XmlNode manualitem in loadNode)
            {
                // Each child node of loadNode is one manual. Its children are the per-culture
                // entries, keyed by CultureName.
                Dictionary<string, ManualText> culturemanual = new Dictionary<string, ManualText>();

                // Loop through the items of each manual
                foreach (XmlNode item in manualitem)
                {
                    ManualText manualText = new ManualText();
                    // A missing CultureName, Filename or MenuText attribute causes a
                    // NullReferenceException. Two entries with the same CultureName in one manual
                    // make Add throw ArgumentException.
                    manualText.CultureName = item.Attributes["CultureName"].Value;
                    manualText.Filename = item.Attributes["Filename"].Value;
                    manualText.MenuText = item.Attributes["MenuText"].Value;
                    culturemanual.Add(manualText.CultureName, manualText);
                }

                // The order of manuals in the list follows the XML, so each manual number is its
                // zero-based position.
                this.manualList.Add(culturemanual);
            }

            // This is always reported as loaded from the MELVIZA file, whatever canInitializeFrom
            // allows.
            didInitializeFrom = InitializeFrom.MelvizaFile;
            return ResultInfo.GetSuccessResult();
        }

        /// <summary>
        /// Clone a new object without copying object's data.
        /// </summary>
        /// <returns>Object</returns>
        protected override CacheableObject CloneWithoutData()
        {
            // The new instance starts with an empty manual list. Manuals come only from
            // Initialize.
            return new ManualsClass();
        }
     }
}
