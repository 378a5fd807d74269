using System;
using System.Resources;

namespace JALROTIX.CommonLibrary.Designtime
{
    /// <summary>
    /// Helper for reading resource strings
    /// </summary>
    public static class ResourceHelper
    {
        /// <summary>
        /// Gets a resource string, or an empty string if it cannot be found.
        /// </summary>
        /// <param name="resourceSource">The type whose resources are read.</param>
        /// <param name="resourceName">Name of the resource.</param>
        /// <returns>The resource string.</returns>
        public static string GetString(Type resourceSource, string resourceName)
        {
            // Any failure, including an unknown name or missing resources, ends in an empty
            // string, so callers can't tell a missing resource from an empty one.
            string strResource = string.Empty;
            try
            {
                ResourceManager resourceManager = new ResourceManager(resourceSource);
                strResource = resourceManager.GetString(resourceName);
                if (strResource == null)
                {
                    strResource = string.Empty;
                    // This throw is caught just below. It only forces the empty result, and
                    // strResource has already been set to empty before it.
                    throw new Exception("Invalid resource name :" + resourceName);
                }
            }
            catch (Exception)
            {
            }
            return strResource;
        }
    }
}
