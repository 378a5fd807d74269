using System.Resources;

namespace SELDALOR.CommServer
{
    /// <summary>
    /// Strings embedded in the program, read from StaticResource.resx.
    /// </summary>
    internal class StaticResource
    {
        private static ResourceManager resourceMan;

        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new ResourceManager("SELDALOR.CommServer.StaticResource", typeof(StaticResource).Assembly);
                }
                return resourceMan;
            }
        }

        /// <summary>
        /// The default log4net configuration, written out on the first run.
        /// </summary>
        internal static string Log4netConfigFile
        {
            get { return ResourceManager.GetString("Log4netConfigFile"); }
        }
    }
}
