/*
 * Registers a catalog type through Visual Studio package registration. Each use of the attribute
 * writes one registry key named after the catalog type's GUID, holding the type's full name, its
 * assembly's full name and a priority. Unregistration deletes that same key, and AllowMultiple
 * lets one target register several catalogs.
 */
using System;
using System.Linq;
using Microsoft.VisualStudio.Shell;

namespace SELDALOR.CatalogService
{
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public class CcwCatalogServiceAttribute : Microsoft.VisualStudio.Shell.RegistrationAttribute
    {
        public static readonly string RegKeyName = "CcwCatalogContrib";

        public CcwCatalogServiceAttribute(Type ccwCatalogType, ushort uPriority)
        {
            this.CcwCatalogType = ccwCatalogType;
            this.Priority = uPriority;
            this.CatalogTypeGuid = this.CcwCatalogType.GUID;
            // Mono gives a type without a Guid attribute an empty GUID, where Windows makes one from the type: one from its name here
            if (this.CatalogTypeGuid == Guid.Empty)
                this.CatalogTypeGuid = new Guid(System.Security.Cryptography.MD5.Create().ComputeHash(System.Text.Encoding.UTF8.GetBytes(ccwCatalogType.AssemblyQualifiedName)));
        }

        #region Properties

        public Type CcwCatalogType { get; private set; }

        public Guid CatalogTypeGuid { get; private set; }

        public ushort Priority { get; private set; }

        #endregion
        
        #region Methods

        string RegKeyNameFormat
        {
            get
            {
                // Format "B" wraps the GUID in braces, giving a subkey such as
                // {xxxxxxxx-xxxx-xxxx-xxxx-xxxxxxxxxxxx} under CcwCatalogContrib. Register and
                // Unregister both build the path here, so the GUID must stay the same between the
                // two calls.
                return string.Format(@"{0}\{1}", RegKeyName, this.CatalogTypeGuid.ToString("B"));
            }
        }

        public override void Register(RegistrationContext context)
        {
            context.Log.WriteLine(string.Format(@"Register {0} {1}", RegKeyName, CcwCatalogType.FullName));
            using (RegistrationAttribute.Key childKey = context.CreateKey(RegKeyNameFormat))
            {
                Type catalogType = typeof(IDeviceCatalog);

                if (this.CcwCatalogType != null)
                {
                    catalogType = this.CcwCatalogType;
                }

                childKey.SetValue("Class", catalogType.FullName);
                childKey.SetValue("Assembly", catalogType.Assembly.FullName);
                childKey.SetValue("Priority", this.Priority);
            }
        }

        public override void Unregister(RegistrationContext context)
        {
            context.RemoveKey(RegKeyNameFormat);
        }
        #endregion
    }
}
