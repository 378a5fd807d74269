using System;
using System.ComponentModel;            // TypeConverter
using System.Collections.Generic;       // IEnumerator<>

using BRIROTO.DataModel;
using ElnoVan;

namespace BRIROTO.StdDrive
{
    /// <summary>
    /// Represents the ID of a Standard Drive as defined in the MELVIZA Data Model
    /// </summary>
    [Serializable]
    [System.Diagnostics.DebuggerDisplay("B {BrandCode}, F {FamilyCode}, " +
        "C {ConfigCode}, V {Version.ToString()}")]
    [System.Diagnostics.DebuggerStepThrough()]
    public abstract class RaStdDriveId : ModuleId
    {
        #region Constants

        /// <summary>
        /// Prefix in ModuleId string for generic standard drive
        /// </summary>
        public const char StdDriveTypeChar = 'S';

        /// <summary>
        /// Prefix in ModuleId string for the brand code
        /// </summary>
        public const char BrandCodeChar = 'B';

        /// <summary>
        /// Prefix in ModuleId string for the family code
        /// </summary>
        public const char FamilyCodeChar = 'F';

        /// <summary>
        /// Prefix in ModuleId string for the custom code
        /// </summary>
        public const char CustomCodeChar = 'C';

        /// <summary>
        /// Prefix in ModuleId string for the configuration code
        /// </summary>
        public const char ConfigCodeChar = 'G';

        #endregion

        #region Public Properties

        /// <summary>
        /// The type of Standard Drive
        /// </summary>
        public RaStandardDriveEnumType RaStandardDriveType { get; private set; }

        /// <summary>
        /// The Brand Code of this ID.
        /// </summary>
        public RaStdDrvBrandCode BrandCode { get; private set; }

        /// <summary>
        /// The Family Code of this ID.
        /// </summary>
        public uint FamilyCode { get; private set; }
        
        /// <summary>
        /// The Configuration Code of this ID.
        /// </summary>
        public uint ConfigCode { get; private set; }

        /// <summary>
        /// The Custom Code of this ID (default 0)
        /// </summary>
        public uint CustomCode { get; private set; }
              
        #endregion

        /// <summary>
        /// Helper method: Returns the Standard Drive Level of the MELVIZA Database
        /// </summary>
        /// <param name="topLevel">Top level MELVIZA database searcher</param>
        /// <returns>Searcher for the specified level, or null if unavailable</returns>
        public static IDatabaseSearcher GetStdDriveLevel(IDatabaseSearcher topLevel)
        {
            // The standard-drive branch is the sub-level keyed by catalog part 'T' with value 3.
            // The out argument reuses topLevel, so on a miss it is overwritten and cannot be
            // returned; return null explicitly instead.
            if (!topLevel.SubLevels.TryGetValue(
                new ModuleCatalogIdPart('T', 3ul), out topLevel))
            {
                // A missing branch is reported as null rather than an exception, so callers must
                // check before searching further.
                return null;
            }

            // Here topLevel holds the found sub-level, not the searcher passed in.
            return topLevel;
        }
        #region Constructors

        /// <summary>
        /// Protected constructor: Initializes a new instance of the RaStdDriveId class
        /// </summary>
        /// <param name="type">The standard drive type</param>
        /// <param name="version">The device version.</param>
        /// <param name="brandCode">The brand code.</param>
        /// <param name="familyCode">The family code.</param>
        /// <param name="configCode">The configuration code.</param>
        protected RaStdDriveId(RaStandardDriveEnumType type, Version version,
            RaStdDrvBrandCode brandCode, uint familyCode, uint configCode)
            : base(ModuleIdType.RaStandardDrive, version)
        {
            // This overload leaves CustomCode at 0, the default meaning no customer-specific code;
            // use the other overload to set one.
            RaStandardDriveType = type;
            BrandCode = brandCode;
            FamilyCode = familyCode;
            ConfigCode = configCode;
            // Set explicitly so the zero default is visible next to the six-argument overload,
            // which assigns the caller's value.
            CustomCode = 0;
        }

        /// <summary>
        /// Protected constructor: Initializes a new instance of the RaStdDriveId class
        /// </summary>
        /// <param name="type">The standard drive type</param>
        /// <param name="version">The device version.</param>
        /// <param name="brandCode">The brand code.</param>
        /// <param name="familyCode">The family code.</param>
        /// <param name="configCode">The configuration code.</param>
        /// <param name="customCode">The customer-specific code.</param>
        protected RaStdDriveId(RaStandardDriveEnumType type, Version version,
            RaStdDrvBrandCode brandCode, uint familyCode, uint configCode, 
            uint customCode)
            : base(ModuleIdType.RaStandardDrive, version)
        {
            // Every field is assigned in both constructors, and all property setters are private,
            // so an ID does not change after construction.
            RaStandardDriveType = type;
            BrandCode = brandCode;
            FamilyCode = familyCode;
            ConfigCode = configCode;
            // A customCode of 0 cannot be told apart from an ID built without a custom code.
            CustomCode = customCode;
        }

        #endregion

    }
}
