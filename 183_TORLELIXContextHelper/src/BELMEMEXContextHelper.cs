using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;

namespace TORLELIX.ContextHelper
{
    /// <summary>
    /// F1 help keywords of the editor's screens.
    /// </summary>
    public static class HelpKeywords
    {
        public const string ReportGeneration = "BELMEMEX.ReportGeneration";
    }

    /// <summary>
    /// Sets the keyword the Visual Studio help (F1) looks up for the current context.
    /// </summary>
    public static class BELMEMEXContextHelper
    {
        private const string KeywordAttribute = "keyword";

        public static void SetHelpKeyword(string keyword)
        {
            IVsMonitorUserContext monitor = Package.GetGlobalService(typeof(SVsMonitorUserContext)) as IVsMonitorUserContext;
            if (monitor == null)
            {
                return;
            }
            IVsUserContext context;
            if (monitor.get_ApplicationContext(out context) != 0 || context == null)
            {
                return;
            }
            context.RemoveAttribute(KeywordAttribute, null);
            context.AddAttribute(VSUSERCONTEXTATTRIBUTEUSAGE.VSUC_Usage_LookupF1, KeywordAttribute, keyword);
        }
    }
}
