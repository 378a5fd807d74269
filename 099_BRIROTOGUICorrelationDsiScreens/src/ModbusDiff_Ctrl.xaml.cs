using System;
using System.Windows;
using System.Windows.Controls;
using ElnoVan;
using System.ComponentModel;

namespace BRIROTO.GUI.Correlation.DsiScreens
{
    /// <summary>
    /// This UserControl is used to tell the user tha the ServerID or ServerAddress setting 
    /// in between the bootfile and the device do not match. The user has the option to upload
    /// the bootfile to the device which will make the device consistent with the bootfile.
    /// </summary>
    public partial class ModbusDiff_Ctrl : UserControl, INotifyPropertyChanged
    {
        #region Private Properties
        private IModbusDiff_VM m_viewModel;
        #endregion

        #region Public Properties
        /// <summary>
        /// Setting this always raises PropertyChanged, even when the same view model is assigned
        /// again.
        /// </summary>
        public IModbusDiff_VM ViewModel
        {
            get { return m_viewModel; }
            set
            {
                m_viewModel = value;
                OnPropertyChanged("ViewModel");
            }
        }
        #endregion

        #region Constructor
        public ModbusDiff_Ctrl()
        {
            this.InitializeComponent();
        }
        #endregion

        #region Public Events
        /// <summary>
        /// Raised when the user presses Continue; the control takes no other action itself.
        /// </summary>
        public event EventHandler<EventArgs> OnActionComplete;
        #endregion

        #region Private Methods
        /// <summary>
        /// Gets called when the user clicks the Continue button
        /// </summary>
        private void button_clickContinue(object sender, RoutedEventArgs e)
        {
            // Copying the delegate first means a handler removed on another thread between the
            // null check and the call cannot cause a null reference.
            EventHandler<EventArgs> handler = OnActionComplete;
            // If the event is valid send it off.
            if (handler.IsNotNull())
            {
                handler(this, new EventArgs());
            }
        }
        #endregion

        #region INotifyPropertyChanged
        /// Event raised when a property changes
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged once for each of the given property names.
        /// </summary>
        private void OnPropertyChanged(params string[] properties)
        {
            PropertyChangedEventHandler handler;
            // Locking on the control itself means any outside code that locks on this instance
            // also contends with this read.
            lock (this)
            {
                handler = this.PropertyChanged;
            }

            if (handler.IsNotNull())
            {
                // One event is raised per name, in the order given; with no names nothing is
                // raised.
                foreach (string property in properties)
                {
                    handler(this, new PropertyChangedEventArgs(property));
                }
            }
        } 
        #endregion
    }
}
