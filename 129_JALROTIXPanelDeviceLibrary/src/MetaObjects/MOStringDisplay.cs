/*
 * Describes a text display bound to a string tag for property-grid editing: a fixed-length switch
 * and character count, plus read and visibility tags. Both GetProperties overloads pass the
 * reflected descriptors through CheckPropertiesDependency. That method makes FixedNumChars
 * read-only while FixedLength is off. The FixedLength setter asks for a property browser refresh
 * so the grid can pick up that change.
 */
using JALROTIX.CommonLibrary.Designtime.ComponentModel;
using JALROTIX.PVcCommonLibrary.Designtime;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace JALROTIX.PanelDeviceLibrary.MetaObjects
{
    /// <summary>
    /// Text display device that is used to display amessage out of a string tag.
    /// </summary>
    public class MOStringDisplay : TextDisplay
    {
        #region Data Members

        private Boolean m_FixedLength;
        /// <summary>
        /// The default width of 16 lies inside the 1 to 255 bounds the setter checks. The value is
        /// kept while FixedLength is off and is then only shown read-only.
        /// </summary>
        private UInt32 m_FixedNumChars = 16;

        #endregion Data Members

        #region Construction and Initialization
        public MOStringDisplay(UserControl device)
            : base(device)
        {
        }
        #endregion Construction and Initialization

        #region Public Properties

        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "FixedLength")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Format")]
        [RuntimeProperty(Name = "FixedLength")]
        [TypeConverter(typeof(PVcCommonLibrary.Designtime.TypeConverters.BooleanStringConverter))]
        public Boolean FixedLength
        {
            get
            {
                return m_FixedLength;
            }
            set
            {
                // The store must succeed before the refresh below; a false result throws with the
                // SetValueError text, and no refresh happens.
                if (!SetValue<Boolean>(ref m_FixedLength, value, "FixedLength"))
                    throw new System.Exception(PVcPanelDeviceLibStrRes.SetValueError);

                // The property browser is refreshed only when UpdateRuntime is true. This refresh
                // is how the read-only state of FixedNumChars, computed in
                // CheckPropertiesDependency from m_FixedLength, can follow the new value.
                if (UpdateRuntime)
                {
                    m_DevDataSvc.RefreshPropertyBrowser();
                }
            }
        }

        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "FixedNumberOfCharacters")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Format")]
        [RuntimeProperty(Name = "FixedNumChars")]
        public UInt32 FixedNumChars
        {
            get
            {
                return m_FixedNumChars;
            }
            set
            {
                // The check with bounds 1 and 255 is called before SetValue, so it sees the new
                // value before the field changes.
                ValidateWholeNumber<UInt32>(1, 255, value);
                if (!SetValue<UInt32>(ref m_FixedNumChars, value, "FixedNumChars"))
                    throw new System.Exception(PVcPanelDeviceLibStrRes.SetValueError);
            }
        }

        /// <summary>
        /// Starts as an empty string rather than null; the tag text itself is not checked in this
        /// setter.
        /// </summary>
        private String m_ReadTag = String.Empty;
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "ReadTag")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Connections")]
        [RuntimeProperty(Name = "ReadTag")]
        [TypeConverter(typeof(PanelDeviceLibrary.Designtime.TypeConverters.TagConverter))]
        public String ReadTag
        {
            get
            {
                return m_ReadTag;
            }
            set
            {
                if (!SetValue<String>(ref m_ReadTag, value, "ReadTag"))
                    throw new System.Exception(PVcPanelDeviceLibStrRes.SetValueError);
            }
        }

        private String m_VisibilityTag = String.Empty;
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "VisibilityTag")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Connections")]
        [RuntimeProperty(Name = "Visible")]
        [TypeConverter(typeof(PanelDeviceLibrary.Designtime.TypeConverters.TagConverter))]
        public String VisibilityTag
        {
            get
            {
                return m_VisibilityTag;
            }
            set
            {
                if (!SetValue<String>(ref m_VisibilityTag, value, "VisibilityTag"))
                    throw new System.Exception(PVcPanelDeviceLibStrRes.SetValueError);
            }
        }

        #endregion Public Properties

        #region Public Operations

        public override string GetComponentName()
        {
            return PVcPanelDeviceLibStrRes.MOStringDisplay;
        }

        public override PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            // Passing true skips the custom type description, so the reflected properties come
            // back instead of a call into this override, which would recurse.
            return CheckPropertiesDependency(TypeDescriptor.GetProperties(this, attributes, true));
        }

        public override PropertyDescriptorCollection GetProperties()
        {
            return CheckPropertiesDependency(TypeDescriptor.GetProperties(this, true));
        }

        /// <summary>
        /// Returns a new collection with the same descriptors in the same order, except that
        /// FixedNumChars is wrapped in a ReadOnlyPropertyDescriptor whenever m_FixedLength is
        /// false. Example: with FixedLength false the grid shows FixedNumChars as 16 but cannot
        /// edit it. Once FixedLength is true, the same descriptor is returned unwrapped. An empty
        /// input gives an empty collection.
        /// </summary>
        private PropertyDescriptorCollection CheckPropertiesDependency(PropertyDescriptorCollection properties)
        {
            List<PropertyDescriptor> descriptors = new List<PropertyDescriptor>();

            // Let's properly vend the properties, and deal with any property dependency issues.
            foreach (PropertyDescriptor property in properties)
            {
                // Matched by exact property name, so renaming FixedNumChars means changing this
                // string too.
                if (property.Name == "FixedNumChars")
                {
                    if (this.m_FixedLength)
                    {
                        descriptors.Add(property);
                    }
                    else
                        descriptors.Add(new ReadOnlyPropertyDescriptor(property));
                }
                else
                    descriptors.Add(property);
            }

            PropertyDescriptor[] temp = descriptors.ToArray();
            // The true argument marks the returned collection itself read-only, so callers cannot
            // add or remove descriptors.
            return new PropertyDescriptorCollection(temp, true);
        }

        #endregion //Public Operations
    }
}
