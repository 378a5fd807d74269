using JALROTIX.CommonLibrary.Designtime.ComponentModel;
using JALROTIX.CommonLibrary.Runtime.ApplicationManager;
using System;
using System.ComponentModel;

namespace JALROTIX.PVcPrjOrgPackage.Interfaces
{
    /// <summary>
    /// Read-only view of a PVcApplication for a property grid. Implementing ICustomTypeDescriptor
    /// lets the grid header show the application name and a localized component label, while every
    /// other query falls back to the default reflection-based description of this wrapper.
    /// </summary>
    public class ApplicationInfo : System.ComponentModel.ICustomTypeDescriptor
    {
        #region Variables
        /// <summary>
        /// Held by reference and never replaced, so each getter reads the application's current
        /// state rather than a snapshot.
        /// </summary>
        private PVcApplication m_Application;
        #endregion Variables

        #region Instantiation
        /// <summary>
        /// A constructor that takes as a parameter a runtime Application object
        /// </summary>
        /// <param name="application"></param>
        /// <summary>
        /// An empty instance, for a caller that has its value filled in by GetCurrentApplicationInfo.
        /// </summary>
        public ApplicationInfo()
        {
        }

        public ApplicationInfo(PVcApplication application)
        {
            // No null check is made here; a null application only fails later, when a property
            // getter dereferences it.
            this.m_Application = application;
        }
        #endregion Instantiation

        #region Properties
        /// <summary>
        /// Name of the runtime Application object
        /// </summary>
        [DisplayNameEx(typeof(PVcPrjOrgResources), "Name"), ReadOnly(true), CategoryEx(typeof(PVcPrjOrgResources), "General")]
        public string Name
        {
            // Shows NewApplicationName, not a stored name, so the grid reflects the name the
            // application currently reports.
            get { return m_Application.NewApplicationName; }
        }
        /// <summary>
        /// Path of the runtime Application object
        /// </summary>
        [DisplayNameEx(typeof(PVcPrjOrgResources), "Path"), ReadOnly(true), CategoryEx(typeof(PVcPrjOrgResources), "General")]
        public string Path
        {
            get { return m_Application.Path; }
        }
        /// <summary>
        /// Platform of the runtime Application object
        /// </summary>
        [DisplayNameEx(typeof(PVcPrjOrgResources), "Platform"), ReadOnly(true), CategoryEx(typeof(PVcPrjOrgResources), "General")]
        public string PlatformDisplayName
        {
            // Walks Platform and then PlatformName, so a missing platform or platform name throws
            // when the grid reads this row.
            get { return m_Application.Platform.PlatformName.PlatformDisplayName; }
        }
        /// <summary>
        /// Version of the runtime Application object
        /// </summary>
        [DisplayNameEx(typeof(PVcPrjOrgResources), "Version"), ReadOnly(true), CategoryEx(typeof(PVcPrjOrgResources), "General")]
        public string Version
        {
            get { return m_Application.Version; }
        }
        /// <summary>
        /// Validity of the runtime Application object
        /// </summary>
        [DisplayNameEx(typeof(PVcPrjOrgResources), "Validity"), ReadOnly(true), CategoryEx(typeof(PVcPrjOrgResources), "General")]
        public bool Validity
        {
            get { return m_Application.Validity; }
        }
        /// <summary>
        /// Startup screen number of the runtime Application object
        /// </summary>
        [DisplayNameEx(typeof(PVcPrjOrgResources), "StartupScreen"), ReadOnly(true), CategoryEx(typeof(PVcPrjOrgResources), "General")]
        public int StartupScreen
        {
            get { return m_Application.StartupScreen; }
        }
        /// <summary>
        /// Temporary path of the runtime Application object
        /// </summary>
        [Browsable(false)]
        public string TempPath
        {
            // The temp path is computed by the application on each read instead of being stored in
            // this wrapper.
            get { return m_Application.GetCurrentApplicationTempPath(); }
        }
        /// <summary>
        /// Monitor width of the runtime Application object
        /// </summary>
        [Browsable(false)]
        public int MonitorWidth
        {
            get { return m_Application.MonitorWidth; }
        }
        /// <summary>
        /// Monitor height of the runtime Application object
        /// </summary>
        [Browsable(false)]
        public int MonitorHeight
        {
            get { return m_Application.MonitorHeight; }
        }
        /// <summary>
        /// Last time of modification of the runtime Application object
        /// </summary>
        [Browsable(false)]
        public long LastModified
        {
            get { return m_Application.LastModified; }
        }

        /// <summary>
        /// PlatformInfo of the runtime Application object
        /// </summary>
        [Browsable(false)]
        public PlatformInfo PlatformInfo
        {
            // A new PlatformInfo is built on every read, so two reads never return the same
            // instance; compare the values, not the references.
            get
            {
                return new PlatformInfo(this.m_Application.Platform);
            }
        }
        /// <summary>
        /// Orientation of the runtime Application object
        /// </summary>
        [Browsable(false)]
        public JALROTIX.CommonLibrary.Runtime.SystemInfo.PlatformOrientation Orientation
        {
            get
            {
                return this.m_Application.Orientation;
            }
        }
        #endregion Properties

        #region ICustomTypeDescriptor Members
        public System.ComponentModel.AttributeCollection GetAttributes()
        {
            // Passing true (noCustomTypeDesc) skips this class's own descriptor, which would
            // otherwise call back into this method and recurse without end.
            return System.ComponentModel.TypeDescriptor.GetAttributes(this, true);
        }

        public string GetClassName()
        {
            // The grid shows this as the class name, so the header displays the application's name
            // instead of the type name.
            return this.Name;
        }

        public string GetComponentName()
        {
            // A localized label shown as the component name in the grid.
            return PVcPrjOrgResources.Application;
        }

        public System.ComponentModel.TypeConverter GetConverter()
        {
            return System.ComponentModel.TypeDescriptor.GetConverter(this, true);
        }

        public System.ComponentModel.EventDescriptor GetDefaultEvent()
        {
            return System.ComponentModel.TypeDescriptor.GetDefaultEvent(this, true);
        }

        public System.ComponentModel.PropertyDescriptor GetDefaultProperty()
        {
            return System.ComponentModel.TypeDescriptor.GetDefaultProperty(this, true);
        }

        public object GetEditor(Type editorBaseType)
        {
            return System.ComponentModel.TypeDescriptor.GetEditor(this, editorBaseType, true);
        }

        public System.ComponentModel.EventDescriptorCollection GetEvents(Attribute[] attributes)
        {
            return System.ComponentModel.TypeDescriptor.GetEvents(this, attributes, true);
        }

        public System.ComponentModel.EventDescriptorCollection GetEvents()
        {
            return System.ComponentModel.TypeDescriptor.GetEvents(this, true);
        }

        public System.ComponentModel.PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            // Attributes such as Browsable(false) and ReadOnly(true) on the properties above are
            // honoured here, which hides or locks those rows.
            return System.ComponentModel.TypeDescriptor.GetProperties(this, attributes, true);
        }

        public System.ComponentModel.PropertyDescriptorCollection GetProperties()
        {
            return System.ComponentModel.TypeDescriptor.GetProperties(this, true);
        }

        public object GetPropertyOwner(System.ComponentModel.PropertyDescriptor pd)
        {
            // Every descriptor belongs to this wrapper, so the grid calls getters on this object
            // and not on the underlying application.
            return this;
        }
        #endregion
    }
}
