using System;
using System.Collections.Generic;
using System.IO;

namespace SELDALOR.IOFramework
{
    /// <summary>
    /// Interprets the default configuration data given as comma separated hex bytes
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class ModuleDefaultConfigDataAttribute : Attribute
    {
        public byte[] configData;

        public ModuleDefaultConfigDataAttribute(string data)
        {
            // Null or empty text gives an empty array, never null.
            if ((data != null) && (data.Length > 0))
            {
                string[] items = data.Split(',');
                // Split never returns null or an empty array, so this check always passes.
                if ((items != null) && (items.Length > 0))
                {
                    configData = new byte[items.Length];
                    for (int i = 0; i < items.Length; i++)
                    {
                        string temp = items[i].Trim();
                        // The "0x" prefix is optional and matched in any letter case; "0x1F, 20"
                        // gives { 0x1F, 0x20 }.
                        if (temp.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
                            temp = temp.Substring(2);

                        byte value = 0;
                        // Entries that do not parse, such as an empty one from ",,", are stored as
                        // 0 without any error.
                        byte.TryParse(temp, System.Globalization.NumberStyles.HexNumber, null, out value);
                        configData[i] = value;
                    }
                }
            }
            else
            {
                configData = new byte[0];
            }
        }
    }

    /// <summary>
    /// Interprets the ModuleImage.ContentFile parameter
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class ModuleImageAttribute : Attribute
    {
        public string ImageFileName { get; private set; }

        public ModuleImageAttribute(string fileName)
        {
            FileInfo file = null;

            try
            {
                // FileInfo throws on a null, empty or badly formed name; that case is caught and
                // treated as a missing file.
                file = new FileInfo(fileName);
            }
            catch
            {
                // could not get file info.  Must not have valid FileName
            }

            // A relative name is resolved against the current directory, and the full path is
            // stored when the file exists.
            if ((file != null) && (file.Exists))
            {
                ImageFileName = file.FullName;
            }
            else
            {
                // Unlike Definitions.DefImageName, this fallback name ends in ".jpg".
                ImageFileName = "DefExpModule.jpg";
            }   
        }

    }

    /// <summary>
    /// Declarative custom attribute that represents the I/O information of a module.
    /// Interprets the module.Item "0x01" parameter
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class ModuleIOInfoAttribute : Attribute
    {
        public byte numOfInputs;
        public byte numOfInputGrps;
        public byte numOfOutputs;
        public byte numOfOutputGrps;

        public ModuleIOInfoAttribute(byte numOfInputs, byte numOfInputGrps, byte numOfOutputs, byte numOfOutputGrps)
        {
            this.numOfInputs = numOfInputs;
            this.numOfInputGrps = numOfInputGrps;
            this.numOfOutputs = numOfOutputs;
            this.numOfOutputGrps = numOfOutputGrps;
        }
    }

    /// <summary>
    /// Interprets the module.Item "0x05" parameter
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class ModuleInstanceIDAttribute : Attribute
    {
        public Guid guid;

        public ModuleInstanceIDAttribute(string guid)
        {
            // Throws if the text is not a valid Guid, so the error shows up when the attribute is
            // read by reflection.
            this.guid = new Guid(guid);
        }
    }

    /// <summary>
    /// Interprets the module version and versionDependency element.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class ModuleVersionAttribute : Attribute
    {
        public Version version;
        public Version minCCWVer;
        public Version minIOFrameworkVer;

        /// <summary>
        /// Each version string must parse as a Version; otherwise the Version constructor throws
        /// when the attribute is read.
        /// </summary>
        public ModuleVersionAttribute(string ver, string minCCWVer, string minFWOSVer)
        {
            version = new Version(ver);
            this.minCCWVer = new Version(minCCWVer);
            this.minIOFrameworkVer = new Version(minFWOSVer);
        }
    }

    /// <summary>
    /// Interpret descriptions in Locale
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class ModuleDescriptionAttribute : Attribute
    {
        /// <summary>
        /// Several descriptions can be attached, one for each lcid locale.
        /// </summary>
        public uint lcid;
        public string description;

        public ModuleDescriptionAttribute(uint lcid, string description)
        {
            this.lcid = lcid;
            this.description = description;
        }
    }

    /// <summary>
    /// Interprets the vendor,productType,productCode,revision,catalog,ioSpyName,
    /// and nonCommConstraint elements.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class ModuleIdentityAttribute : Attribute
    {
        /// <summary>
        /// type of IIOModuleControl
        /// </summary>
        public Type moduleContolType;
        public UInt16 vendorID;
        public UInt16 productType;
        public UInt16 productCode;
        public UInt16? upModuleID;
        public string catalog;
        public List<ushort> revisions;
        public int defaultRev;
        public Categories category;

        /// <summary>
        /// Constructor for module identity parameters
        /// </summary>
        /// <param name="controlType">type of IIOModuleControl</param>
        /// <param name="vendorID">Vendor ID</param>
        /// <param name="productType">Product type</param>
        /// <param name="productCode">Product Code</param>
        /// <param name="upModuleID">up module ID</param>
        /// <param name="catalog">Catalog</param>
        /// <param name="revisionInfo">All supported revision info</param>
        /// <param name="defaultRev">Default revision</param>
        /// <param name="category">a module category</param>
        public ModuleIdentityAttribute(Type controlType, UInt16 vendorID, UInt16 productType, 
            UInt16 productCode, UInt16? upModuleID, string catalog, string revisionInfo, int defaultRev, Categories category)
        {
            this.moduleContolType = controlType;
            this.vendorID = vendorID;
            this.productType = productType;
            this.productCode = productCode;
            this.upModuleID = upModuleID;
            this.catalog = catalog;
            revisions = new List<ushort>();
            // Entries are separated by ';' and read as hex with an optional lower-case "0x"
            // prefix; "0x0101;0x0202" gives 0x0101 and 0x0202.
            string[] revs = revisionInfo.Split(';');
            foreach (string r in revs)
            {
                // Split never gives null entries, so empty entries still arrive here and are
                // stored as revision 0.
                if (r != null)
                {
                    string temp = r;
                    if (temp.StartsWith("0x"))
                        temp = r.Substring(2);

                    UInt16 temp1;
                    // Entries that do not parse are added as 0 rather than skipped, so the list
                    // keeps one value for each entry.
                    UInt16.TryParse(temp, System.Globalization.NumberStyles.HexNumber, null, out temp1);
                    revisions.Add(temp1);
                }
            }
            this.category = category;
        }
    }
}
