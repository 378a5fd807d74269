/*
 * Holds the name edited for a screens node. Every set of Name raises PropertyChanged with "Name",
 * even when the value is unchanged, and PvcScreensNode subscribes in PostInit to mirror it.
 */
using System.ComponentModel;

namespace SELDALOR.PVC.vsx.Nodes
{
    public class PvcScreensNodeProperties
	{
        string m_Name;

		public PvcScreensNodeProperties()
		{
			this.m_Name = string.Empty;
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
