/*
 * Wraps a runtime Platform so a property grid can show it as a terminal. Through
 * ICustomTypeDescriptor the grid sees only Description and PlatformDisplayName, both read-only and
 * labelled by DisplayNameEx and CategoryEx keys into PVcPrjOrgResources under General. The other
 * properties carry Browsable(false), so they stay out of the grid but can still be read from code:
 * images, capability flags, landscape and portrait names, zoom data and features. Every getter
 * reads through to the Platform on each call, and nothing is cached. GetZoomFactor turns a
 * percentage in the platform's ZoomLevels into a factor, so an entry of 150 at the given index
 * yields 1.5.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using JALROTIX.CommonLibrary.Runtime.SystemInfo;
using JALROTIX.CommonLibrary.Runtime.ApplicationManager;
using JALROTIX.CommonLibrary.Designtime.ComponentModel;

namespace JALROTIX.PVcPrjOrgPackage.Interfaces
{
    public class PlatformInfo : System.ComponentModel.ICustomTypeDescriptor
    {
        #region Variables
        /// <summary>
        /// The wrapped Platform is set once in the constructor and read by every getter, so a null
        /// platform makes each getter throw.
        /// </summary>
        private Platform m_Platform;
        #endregion Variables

        #region DesignTime properties
        /// <summary>
        /// PlatformImageLarge of the Terminal
        /// </summary>
        [Browsable(false)]
        public System.Drawing.Image PlatformImageLarge
        {
            // The image getters return the Platform's own Image objects and are hidden from the
            // grid, so they are used only from code.
            get
            {
                return this.m_Platform.PlatformImageLarge;
            }
        }
        /// <summary>
        /// PlatformImageSmall of the Terminal
        /// </summary>
        [Browsable(false)]
        public System.Drawing.Image PlatformImageSmall
        {
            get
            {
                return this.m_Platform.PlatformImageSmall;
            }
        }
        #endregion DesignTime properties

        #region Instantiation
        /// <summary>
        /// A constructor that takes as a parameter a runtime Platform object
        /// </summary>
        /// <param name="platform"></param>
        public PlatformInfo(Platform platform)
        {
            // Only a reference is stored here: each getter asks this Platform at the moment it is
            // called.
            this.m_Platform = platform;
        }
        #endregion Instantiation

        #region Properties
        /// <summary>
        /// Name of the Terminal
        /// </summary>
        [DisplayNameEx(typeof(PVcPrjOrgResources), "Name"), ReadOnly(true), CategoryEx(typeof(PVcPrjOrgResources), "General")]
        public string Description
        {
            // The grid shows this under the Name label even though the property is called
            // Description, and GetClassName returns the same text.
            get
            {
                return this.m_Platform.Description;
            }
        }
        /// <summary>
        /// Platform of the Terminal
        /// </summary>
        [DisplayNameEx(typeof(PVcPrjOrgResources), "Platform"), ReadOnly(true), CategoryEx(typeof(PVcPrjOrgResources), "General")]
        public string PlatformDisplayName
        {
            get
            {
                // The value is reached through PlatformName, which also supplies the landscape and
                // portrait names below.
                return (this.m_Platform.PlatformName.PlatformDisplayName);
            }
        }
        /// <summary>
        /// PlatformType of the Terminal
        /// </summary>
        [Browsable(false)]
        public PlatformTypeEnum PlatformType
        {
            get
            {
                return (this.m_Platform.PlatformType);
            }
        }
        /// <summary>
        /// Series of the Terminal
        /// </summary>
        [Browsable(false)]
        public int Series
        {
            get
            {
                return (this.m_Platform.Series);
            }
        }

        /// <summary>
        /// Indicates whether the terminal supports ethernet
        /// </summary>
        [Browsable(false)]
        public bool SupportsEthernet
        {
            get
            {
                // All Supports flags come from the platform's PlatformCapabilities object. They
                // are hidden from the grid and can only be read from code.
                return (this.m_Platform.PlatformCapabilities.SupportsEthernet);
            }
        }

        /// <summary>
        /// Indicates whether the terminal supports animation
        /// </summary>
        [Browsable(false)]
        public bool SupportsAnimation
        {
            get
            {
                return (this.m_Platform.PlatformCapabilities.SupportsAnimation);
            }
        }

        /// <summary>
        /// Indicates whether the terminal supports colors
        /// </summary>
        [Browsable(false)]
        public bool SupportsColors
        {
            get
            {
                return (this.m_Platform.PlatformCapabilities.SupportsColors);
            }
        }

        /// <summary>
        /// Indicates whether the terminal supports orientation
        /// </summary>
        [Browsable(false)]
        public bool SupportsOrientation
        {
            get
            {
                return (this.m_Platform.PlatformCapabilities.SupportsOrientation);
            }
        }

        /// <summary>
        /// Indicates whether the terminal supports rich symbols
        /// </summary>
        [Browsable(false)]
        public bool SupportsRichSymbols
        {
            get
            {
                return (this.m_Platform.PlatformCapabilities.SupportsRichSymbols);
            }
        }

        /// <summary>
        /// Indicates whether the terminal supports FenleRo
        /// </summary>
        [Browsable(false)]
        public bool SupportsFenleRo
        {
            get
            {
                return (this.m_Platform.PlatformCapabilities.SupportsFenleRo);
            }
        }
        /// <summary>
        /// PlatformNameLandscape of the Terminal
        /// </summary>
        [Browsable(false)]
        public string PlatformNameLandscape
        {
            get
            {
                // The landscape and portrait names sit beside the display name on PlatformName,
                // and choosing between them is left to the caller.
                return (this.m_Platform.PlatformName.PlatformNameLandscape);
            }
        }

        /// <summary>
        /// PlatformNamePortrait of the Terminal
        /// </summary>
        [Browsable(false)]
        public string PlatformNamePortrait
        {
            get
            {
                return (this.m_Platform.PlatformName.PlatformNamePortrait);
            }
        }

        /// <summary>
        /// Initial Zooom of the Terminal
        /// </summary>
        [Browsable(false)]
        public int InitialZoom
        {
            get
            {
                // The value is returned as the Platform stores it, without the division by 100
                // that GetZoomFactor applies.
                return (this.m_Platform.InitialZoom);
            }
        }

        /// <summary>
        /// Features of the Terminal
        /// </summary>
        [Browsable(false)]
        public string[] PlatformFeaturesArray
        {
            get
            {
                return (this.m_Platform.PlatformFeaturesArray);
            }
        }
        #endregion Properties

        #region Methods
        /// <summary>
        /// Gets the Zooom factor of the Terminal
        /// </summary>
        /// <param name="zoomLevel"></param>
        /// <returns></returns>
        public float GetZoomFactor(int zoomLevel)
        {
            // ZoomLevels is in percentage
            return (float)this.m_Platform.ZoomLevels[zoomLevel] / 100;
        }

        #endregion Methods

        #region ICustomTypeDescriptor Members
        /// <summary>
        /// Passing true as noCustomTypeDesc makes TypeDescriptor read this class's own metadata
        /// instead of calling back into this descriptor, which would recurse without end. The other
        /// pass-through members below rely on the same flag.
        /// </summary>
        public System.ComponentModel.AttributeCollection GetAttributes()
        {
            return System.ComponentModel.TypeDescriptor.GetAttributes(this, true);
        }

        /// <summary>
        /// The class name is the platform's description rather than the .NET type name, so a grid
        /// header names the terminal itself.
        /// </summary>
        public string GetClassName()
        {
            return (m_Platform.Description);
        }

        /// <summary>
        /// The component name is one fixed resource string, the same for every instance.
        /// </summary>
        public string GetComponentName()
        {
            return (PVcPrjOrgResources.Terminal);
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

        /// <summary>
        /// The attribute filter a grid passes in, such as Browsable, is what drops the
        /// Browsable(false) properties from view.
        /// </summary>
        public System.ComponentModel.PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            return System.ComponentModel.TypeDescriptor.GetProperties(this, attributes, true);
        }

        public System.ComponentModel.PropertyDescriptorCollection GetProperties()
        {
            return System.ComponentModel.TypeDescriptor.GetProperties(this, true);
        }

        /// <summary>
        /// Every property descriptor comes from this class, so property values are read from this
        /// wrapper and not from the underlying Platform.
        /// </summary>
        public object GetPropertyOwner(System.ComponentModel.PropertyDescriptor pd)
        {
            return this;
        }
        #endregion
    }
}
