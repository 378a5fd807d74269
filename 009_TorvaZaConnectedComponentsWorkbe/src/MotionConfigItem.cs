namespace TorvaZa.ConnectedComponentsWorkbench.BuildTask
{
    /// <summary>
    /// Motion configuration item
    /// </summary>
    public class MotionConfigItem
    {
        /// <summary>
        /// Gets or sets the feature page name
        /// </summary>
        public string FeaturePageName { get; set; }

        /// <summary>
        /// Gets or sets the property name
        /// </summary>
        public string PropertyName { get; set; }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="featurePage"></param>
        /// <param name="propertyName"></param>
        public MotionConfigItem(string featurePage, string propertyName)
        {
            // Both values are stored exactly as passed in. Null is not checked here.
            FeaturePageName = featurePage;
            PropertyName = propertyName;
        }
    }
}
