/*
 * Property object for a PVc application node. It holds the name, catalog name, path, startup
 * screen, validity and version, and raises PropertyChanged with the property's name on every set.
 * PvcNode keeps an instance in Selection.Tag, fills it from the open application's info in
 * GetPropertyObject, and relays its change events. The ICustomTypeDescriptor members forward to
 * TypeDescriptor with the noCustomTypeDesc flag set, so descriptors come from attributes and
 * reflection rather than from calls back into this object.
 */
using System.ComponentModel;

using SELDALOR.PVC.Globalization;
using Microsoft.VisualStudio.OLE.Interop;
using System;

namespace SELDALOR.PVC.vsx.Nodes
{
    public class PvcNodeProperties : ICustomTypeDescriptor, ISpecifyPropertyPages
    {
        private string m_Name;
        private string m_CatalogName;
        private string m_Path;
        private int m_StartupScreen;
        private bool m_Validity;
        private string m_Version;

        /// <summary>
        /// StartupScreen starts at 1, the text fields start empty and Validity starts false.
        /// </summary>
        public PvcNodeProperties()
        {
            m_Name = string.Empty;
            m_CatalogName = string.Empty;
            m_Path = string.Empty;
            m_StartupScreen = 1;
            m_Validity = false;
            m_Version = string.Empty;
        }

        #region INotifyPropertyChanged Members
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        #region properties
        /// <summary>
        /// Every property is marked Browsable(false) and ReadOnly(true). The category and display
        /// names are resource keys that the nested attribute classes below resolve.
        /// </summary>
        [Browsable(false), CategoryEx("General"), ReadOnly(true)]
        public string Name
        {
            get { return m_Name; }
            // Setters do not compare against the old value, so assigning an equal name still
            // raises the event, and PvcNode refreshes the tree on each "Name" notification.
            set
            {
                m_Name = value;
                NotifyPropertyChanged("Name");
            }
        }

        [Browsable(false), ReadOnly(true), CategoryEx("General"), DisplayNameEx("Platform")]
        public string CatalogName
        {
            get { return m_CatalogName; }
            set
            {
                m_CatalogName = value;
                NotifyPropertyChanged("CatalogName");
            }
        }

        [Browsable(false), ReadOnly(true), CategoryEx("General"), DisplayNameEx("Path")]
        public string Path
        {
            get { return m_Path; }
            set
            {
                m_Path = value;
                NotifyPropertyChanged("Path");
            }
        }

        [Browsable(false), ReadOnly(true), CategoryEx("General"), DisplayNameEx("StartupScreen")]
        public int StartupScreen
        {
            get { return m_StartupScreen; }
            set
            {
                m_StartupScreen = value;
                NotifyPropertyChanged("StartupScreen");
            }
        }

        [Browsable(false), ReadOnly(true), CategoryEx("General"), DisplayNameEx("Validity")]
        public bool Validity
        {
            get { return m_Validity; }
            set
            {
                m_Validity = value;
                NotifyPropertyChanged("Validity");
            }
        }

        [Browsable(false), ReadOnly(true), CategoryEx("General"), DisplayNameEx("Version")]
        public string Version
        {
            get { return m_Version; }
            set
            {
                m_Version = value;
                NotifyPropertyChanged("Version");
            }
        }
        #endregion

        /// <summary>
        /// Raises PropertyChanged with the given name only when it has a subscriber.
        /// </summary>
        private void NotifyPropertyChanged(string info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        #region ICustomTypeDescriptor Members
        public AttributeCollection GetAttributes()
        {
            // Passing true makes TypeDescriptor skip this object's own custom descriptor, which
            // would otherwise route back into these same methods.
            return TypeDescriptor.GetAttributes(this, true);
        }

        /// <summary>
        /// The class name is the fixed string "PVc", while the component name comes from localized
        /// resources.
        /// </summary>
        public string GetClassName()
        {
            return "PVc";
        }

        public string GetComponentName()
        {
            return ShellAndIFRes.Application;
        }

        public TypeConverter GetConverter()
        {
            return TypeDescriptor.GetConverter(this, true);
        }

        public EventDescriptor GetDefaultEvent()
        {
            return TypeDescriptor.GetDefaultEvent(this, true);
        }

        public PropertyDescriptor GetDefaultProperty()
        {
            return TypeDescriptor.GetDefaultProperty(this, true);
        }

        public object GetEditor(System.Type editorBaseType)
        {
            return TypeDescriptor.GetEditor(this, editorBaseType, true);
        }

        public EventDescriptorCollection GetEvents(System.Attribute[] attributes)
        {
            return TypeDescriptor.GetEvents(this, attributes, true);
        }

        public EventDescriptorCollection GetEvents()
        {
            return TypeDescriptor.GetEvents(this, true);
        }

        public PropertyDescriptorCollection GetProperties(System.Attribute[] attributes)
        {
            return TypeDescriptor.GetProperties(this, attributes, true);
        }

        public PropertyDescriptorCollection GetProperties()
        {
            return TypeDescriptor.GetProperties(this, true);
        }

        /// <summary>
        /// This object is the owner for every descriptor.
        /// </summary>
        public object GetPropertyOwner(System.ComponentModel.PropertyDescriptor pd)
        {
            return this;
        }
        #endregion

        #region ISpecifyPropertyPage
        /// <summary>
        /// Supplies no property pages and leaves the array untouched.
        /// </summary>
        public void GetPages(CAUUID[] pPages)
        {
            return;
        }
        #endregion

        #region DisplayName Attribute Ex for Resource
        [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Event)]
        public class DisplayNameExAttribute : DisplayNameAttribute
        {
            public DisplayNameExAttribute()
            {
            }

            /// <summary>
            /// Uses displayName as a key into the ShellAndIFRes resources, so DisplayNameEx("Path")
            /// shows the localized string stored under Path.
            /// </summary>
            public DisplayNameExAttribute(string displayName)
                : base(ShellAndIFRes.ResourceManager.GetString(displayName))
            {
            }
        }
        #endregion

        #region Category attribut for resource
        [AttributeUsage(AttributeTargets.All)]
        public class CategoryExAttribute : CategoryAttribute
        {
            public CategoryExAttribute()
            {
            }

            /// <summary>
            /// Resolves the category the same way, using the given name as a resource key.
            /// </summary>
            public CategoryExAttribute(string category)
                : base(ShellAndIFRes.ResourceManager.GetString(category))
            {
            }
        }
        #endregion
    }
}
