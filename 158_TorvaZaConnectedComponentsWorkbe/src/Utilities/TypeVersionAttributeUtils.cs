/*
 * Reads the TypeVersionAttribute declared on a type, or on an object's runtime type, and returns
 * its Version, or null when there is no attribute or no type.
 */
using System;
using System.Linq;
using System.Reflection;

namespace TorvaZa.ConnectedComponentsWorkbench.Utilities
{
    public static class TypeVersionAttributeUtils
    {
        public static Version GetVersion(this Type type)
        {
            Version version = null;

            if (type != null)
            {
                // Inherit is false, so an attribute on a base class does not count.
                TypeVersionAttribute tva = type.GetCustomAttributes(typeof(TypeVersionAttribute), false).FirstOrDefault() as TypeVersionAttribute;
                if (tva != null)
                {
                    version = tva.Version;
                }
            }

            return version;
        }

        public static Version GetTypeVersion(this Object obj)
        {
            if (obj == null) return null;

            return GetVersion(obj.GetType());
        }
    }
}
