/*
 * Base event payload for module events. The constructor copies a module's identity, revision,
 * catalog name and config data accessor into read-only properties at the moment of construction,
 * and also keeps the module reference itself. Derived argument classes reuse this snapshot and may
 * override the virtual properties, as ModuleSelectedEventArgs does for Revision.
 */
using System;
using SELDALOR.DataAccessor;

namespace SELDALOR.IOFramework
{
    /// <summary>
    /// IOFrameworkEventArgs
    /// </summary>
    public class IOFrameworkEventArgs : EventArgs
    {
        /// <summary>
        /// Protected so that derived classes can read live values from the module after
        /// construction, unlike the copied properties below.
        /// </summary>
        protected IIOModule module_;
        /// <summary>
        /// A public mutable field, set only when a module is supplied; otherwise it keeps the
        /// enum's zero value.
        /// </summary>
        public ModuleType type;
        #region Properties

        /// <summary>
        /// Assosiated module
        /// </summary>
        public IIOModule Module
        {
            get { return module_; }
        }

        /// <summary>
        /// the hosting UP module id
        /// </summary>
        public virtual UInt16? UpModuleID
        {
            get;
            private set;         
        }

        /// <summary>
        /// Vendor ID
        /// </summary>
        public virtual UInt16 VendorID 
        { 
            get;
            private set;         
        }

        /// <summary>
        /// ProductType
        /// </summary>
        public virtual UInt16 ProdType
        {
            get;
            private set;         
        }

        /// <summary>
        /// ProductCode
        /// </summary>
        public virtual UInt16 ProdCode
        {
            get;
            private set;         
        }
        /// <summary>
        /// product revision
        /// </summary>
        public virtual UInt16 Revision 
        { 
            get;
            private set;         
        }


        /// <summary>
        /// Catalog Name
        /// </summary>
        public virtual string CatalogName
        {
            get; 
            private set;         
        }

        /// <summary>
        /// DataAccessor
        /// </summary>
        public virtual IConfigDataAccessor DataAccessor 
        { 
            get; 
            private set;         
        }
        #endregion

        /// <summary>
        /// IOFrameworkEventArgs
        /// </summary>
        /// <param name="module">args</param>
        public IOFrameworkEventArgs(IIOModule module)
        {
            module_ = module;
            // With a null module every property keeps its default: UpModuleID stays null, the
            // numeric IDs stay 0, and CatalogName and DataAccessor stay null.
            if (module != null)
            {
                // Converted by a cast from the module's own ModuleType value to this framework's
                // ModuleType enum.
                type = (ModuleType) module.ModuleType;
                UpModuleID = module.UpModuleID;
                VendorID = module.VendorID;
                ProdType = module.ProductType;
                ProdCode = module.ProductCode;
                Revision = module.ModuleRevision;
                CatalogName = module.CatalogName;
                DataAccessor = module.DataAccessor;
            }
        }
    }
}
