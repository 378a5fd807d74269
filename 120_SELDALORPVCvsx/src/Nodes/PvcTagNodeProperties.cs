using System.ComponentModel;

namespace SELDALOR.PVC.vsx.Nodes
{
    /// <summary>
    /// The tag object for a tags node, as for the screens, recipe and alarm nodes: the node listens to its Name
    /// change.
    /// </summary>
    public class PvcTagNodeProperties
    {
        string m_Name;

        public PvcTagNodeProperties()
        {
            m_Name = string.Empty;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public string Name
        {
            get { return m_Name; }
            set { m_Name = value; NotifyPropertyChanged("Name"); }
        }

        private void NotifyPropertyChanged(string info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
    }
}
