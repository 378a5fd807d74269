using System.Windows.Forms;

namespace TorvaZa.ConnectedComponentsWorkbench.CCWHelpContext
{
    /// <summary>
    /// Contains extension methods for controller feature pages
    /// </summary>
    public static class FeaturePageExtensions
    {
        /// <summary>
        /// Gets the Help topic for the specified feature page, falling back to
        /// the controller feature pane topic if the page has none.
        /// </summary>
        /// <param name="page">The controller feature page.</param>
        /// <returns>The Help target.</returns>
        public static string GetHelpTopic(this UserControl page)
        {
            // The fallback topic is looked up on every call, even when the page has its own topic.
            var defaultTopic = HelpTopicProvider.Instance.GetTopic("ControllerFeaturePane");
            // The page's Name is the lookup key, so renaming a page control changes which topic it
            // gets.
            return HelpTopicProvider.Instance.GetTopicOrDefault(page.Name, defaultTopic);
        }
    }
}
