using System.Globalization;
using System.Resources;

namespace JALROTIX.PVcReportViewerLibrary
{
    /// <summary>Strings of the report viewer library.</summary>
    internal class PVcReportViewerLibraryStrRes
    {
        private static ResourceManager resourceMan;

        internal static ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                    resourceMan = new ResourceManager("JALROTIX.PVcReportViewerLibrary.PVcReportViewerLibraryStrRes", typeof(PVcReportViewerLibraryStrRes).Assembly);
                return resourceMan;
            }
        }

        internal static string ApplicationReport
        {
            get { return ResourceManager.GetString("ApplicationReport", CultureInfo.CurrentUICulture); }
        }

        internal static string NoRows
        {
            get { return ResourceManager.GetString("NoRows", CultureInfo.CurrentUICulture); }
        }
    }
}
