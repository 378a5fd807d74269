using TorvaZa.ConnectedComponentsWorkbench.CCWUtilities;

namespace SELDALOR.MSP.Exception
{
    /// <summary>
    /// A XAML feature page file that can't be loaded.
    /// </summary>
    public class XamlFeaturePageException : CCWException
    {
        public XamlFeaturePageException(string message, System.Exception inner)
            : base(message, inner)
        {
        }
    }

    /// <summary>
    /// A data source definition whose data sources can't be taken (duplicate or missing names).
    /// </summary>
    public class XamlConfigDataStructException : CCWException
    {
        public XamlConfigDataStructException(string message, System.Exception inner)
            : base(message, inner)
        {
        }
    }

    /// <summary>
    /// A package resource file whose strings can't be taken.
    /// </summary>
    public class ResourceFileStructureException : CCWException
    {
        public ResourceFileStructureException(string message, System.Exception inner)
            : base(message, inner)
        {
        }
    }
}
