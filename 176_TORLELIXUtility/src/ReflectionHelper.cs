using System;
using System.Linq;

namespace TORLELIX.Utility
{
    public static class ReflectionHelper
    {
        /// <summary>
        /// Creates the type of the given full name, searched in the loaded assemblies, with the
        /// given constructor arguments. Returns default(T) when no such type is loaded.
        /// </summary>
        public static T CreateInstance<T>(string typeName, object[] args)
        {
            Type type = Type.GetType(typeName);
            if (type == null)
            {
                type = AppDomain.CurrentDomain.GetAssemblies()
                    .Select(a => a.GetType(typeName))
                    .FirstOrDefault(t => t != null);
            }
            if (type == null)
            {
                return default(T);
            }
            return (T)Activator.CreateInstance(type, args);
        }
    }
}
