/*
 * View-model for design-time defaults such as font and alignment that pushes each change through
 * m_Service. Most setters pass the property's name and new value to SetDesigntimeProperty, and
 * they store the value and raise PropertyChanged only when the service is set and returns true.
 * Otherwise the assignment is dropped without notice and the getter keeps the old value.
 * DefaultScreenBackgroundColor and DefaultFontColor are plain auto-properties that reach neither
 * the service nor listeners. m_Service therefore has to be assigned before any other setter can
 * take effect.
 */
using System.ComponentModel;
using JALROTIX.PVcBridgePackage.Interfaces;
using JALROTIX.PVcCommonLibrary.Designtime.Enumerations;

namespace JALROTIX.PVcSettingsPackage.VM
{
    internal class VMDesignTimeSettingsService : INotifyPropertyChanged
    {
        #region PropertyChanged
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raises PropertyChanged with the given name; callers pass the property name as a string
        /// literal, so renaming a property means updating that literal too.
        /// </summary>
        private void OnPropertyChanged(string info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }
        #endregion

        #region Services
        /// <summary>
        /// Public field assigned from outside; while it is null, every guarded setter below ignores
        /// its value.
        /// </summary>
        public IPVcSettingsManager m_Service;
        #endregion

        #region Properties

        private uint _DefaultFontSize;
        public uint DefaultFontSize
        {
            get { return _DefaultFontSize; }
            set
            {
                // Example: if the service refuses 12, DefaultFontSize keeps returning its previous
                // value and no change event fires.
                if (m_Service != null && m_Service.SetDesigntimeProperty("DefaultFontSize", value))
                {
                    _DefaultFontSize = value;
                    OnPropertyChanged("DefaultFontSize");
                }
            }
        }

        /// <summary>
        /// Not forwarded to the service and raises no PropertyChanged, unlike the font properties.
        /// </summary>
        public uint DefaultScreenBackgroundColor { get; set; }

        private string _DefaultFontName;
        public string DefaultFontName
        {
            get { return _DefaultFontName; }
            set
            {
                if (m_Service != null && m_Service.SetDesigntimeProperty("DefaultFontName", value))
                {
                    _DefaultFontName = value;
                    OnPropertyChanged("DefaultFontName");
                }
            }
        }

        private EnumAlignment _DefaultAlignment;
        public EnumAlignment DefaultAlignment
        {
            get { return _DefaultAlignment; }
            set
            {
                if (m_Service != null && m_Service.SetDesigntimeProperty("DefaultAlignment", value))
                {
                    _DefaultAlignment = value;
                    OnPropertyChanged("DefaultAlignment");
                }
            }
        }

        private bool _DefaultFontBold;
        public bool DefaultFontBold
        {
            get { return _DefaultFontBold; }
            set
            {
                if (m_Service != null && m_Service.SetDesigntimeProperty("DefaultFontBold", value))
                {
                    _DefaultFontBold = value;
                    OnPropertyChanged("DefaultFontBold");
                }
            }
        }

        private bool _DefaultFontItalic;
        public bool DefaultFontItalic
        {
            get { return _DefaultFontItalic; }
            set
            {
                if (m_Service != null && m_Service.SetDesigntimeProperty("DefaultFontItalic", value))
                {
                    _DefaultFontItalic = value;
                    OnPropertyChanged("DefaultFontItalic");
                }
            }
        }

        private bool _DefaultFontUnderline;
        public bool DefaultFontUnderline
        {
            get { return _DefaultFontUnderline; }
            set
            {
                if (m_Service != null && m_Service.SetDesigntimeProperty("DefaultFontUnderline", value))
                {
                    _DefaultFontUnderline = value;
                    OnPropertyChanged("DefaultFontUnderline");
                }
            }
        }

        /// <summary>
        /// Like DefaultScreenBackgroundColor, it is only stored locally, with no notification.
        /// </summary>
        public uint DefaultFontColor { get; set; }
        #endregion
    }
}
