/*
 * Identity record for one module instance, filled by the loader from the type element's identity
 * data plus the instance's revision and default-revision flag. Properties can be set only inside
 * this assembly.
 */
using SELDALOR.MSP.ModuleProfileLoader.Base;
using SELDALOR.MSP.ModuleProfileLoader.Base.ModuleInfoInterface;

namespace SELDALOR.MSP.ModuleProfileLoader.ModuleInfo
{
    class ModuleIdentity : IModuleIdentity
    {
        #region IModuleIdentity Members

        public ushort ModuleType
        {
            get;
            internal set;
        }

        /// <summary>
        /// Nullable, and kept as the parser returned it, so callers must handle a missing value.
        /// </summary>
        public ushort? UpModuleID
        {
            get;
            internal set;
        }

        public ushort VendorID
        {
            get;
            internal set;
        }

        public ushort ProductType
        {
            get;
            internal set;
        }

        public ushort ProductCode
        {
            get;
            internal set;
        }

        /// <summary>
        /// Comes from the instance rather than the type element, so instances of the same type can
        /// differ here.
        /// </summary>
        public ushort ModuleRevision
        {
            get;
            internal set;
        }

        public string VendorName
        {
            get;
            internal set;
        }

        public string CatalogName
        {
            get;
            internal set;
        }

        public bool IsDefaultRevision
        {
            get;
            internal set;
        }

        /// <summary>
        /// The loader leaves this null when VendorID is 1.
        /// </summary>
        public ICompanyInfo CompanyInfo
        {
            get;
            internal set;
        }

        #endregion
    }
}
