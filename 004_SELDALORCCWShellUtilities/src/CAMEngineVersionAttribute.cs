/*
 * Assembly-level attribute that parses a version string into a System.Version readable from the
 * assembly's metadata.
 */
using System;

namespace SELDALOR.CCWShellUtilities
{
   [AttributeUsage(AttributeTargets.Assembly, Inherited = false)]
   public class CAMEngineVersionAttribute : Attribute
   {
      public Version EngineVersion { get; private set; }

      public CAMEngineVersionAttribute(string version)
      {
         // Accepts two to four dot-separated numbers such as "1.2.3"; a null or malformed string
         // throws.
         EngineVersion = new Version(version);
      }
   }
}
