using BRIROTO.DataModel;

namespace BRIROTO.GUI.Correlation.MelvizaCorrelation
{
    /// <summary>
    /// Contains the node to use as a background and its title
    /// </summary>
    public class ModalProcessNodeInfo
    {
        /// <summary>
        /// the Node that the modal window will use as it's background picture
        /// </summary>
        public INode Node
        {
            get;
            set;
        }

        /// <summary>
        /// the name to show on the top of the popup window
        /// </summary>
        public string NodeName
        {
            get;
            set;
        }
    }
}
