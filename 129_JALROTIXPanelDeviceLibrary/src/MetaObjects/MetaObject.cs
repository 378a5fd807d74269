using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing.Design;
using System.Text.RegularExpressions;
using System.Diagnostics;
using System.Collections.Generic;
using JALROTIX.PanelDeviceLibrary.Designtime;
using JALROTIX.PanelDeviceLibrary.Designtime.TypeConverters;
using JALROTIX.CommonLibrary.Designtime;
using JALROTIX.CommonLibrary.Designtime.ComponentModel;
using JALROTIX.PVcCommonLibrary.Designtime;
using System.Reflection;
using System.Drawing;
using System.Linq;
using JALROTIX.PVcGlobalDataService.Interfaces;

namespace JALROTIX.PanelDeviceLibrary.MetaObjects
{
    /// <summary>
    /// Supplies its own type description so the property grid can be driven by the object itself;
    /// every lookup passes noCustomTypeDesc = true, which returns the reflected metadata and avoids
    /// recursing back into this descriptor.
    /// </summary>
    public class MetaObject : ICustomTypeDescriptor
    {
        #region ICustomTypeDescriptor members and associated functions

        public virtual string GetComponentName()
        {
            return "MetaObject";
        }

        public virtual AttributeCollection GetAttributes()
        {
            return TypeDescriptor.GetAttributes(this, true);
        }

        public virtual string GetClassName()
        {
            // The class name shown by the designer is the current Name value, so it changes
            // whenever Name is set and is empty until then.
            return this.Name;
        }

        public virtual TypeConverter GetConverter()
        {
            return TypeDescriptor.GetConverter(this, true);
        }

        public virtual EventDescriptor GetDefaultEvent()
        {
            return TypeDescriptor.GetDefaultEvent(this, true);
        }

        public virtual PropertyDescriptor GetDefaultProperty()
        {
            return TypeDescriptor.GetDefaultProperty(this, true);
        }

        public virtual object GetEditor(Type editorBaseType)
        {
            return TypeDescriptor.GetEditor(this, editorBaseType, true);
        }

        public virtual EventDescriptorCollection GetEvents(Attribute[] attributes)
        {
            return TypeDescriptor.GetEvents(this, attributes, true);
        }

        public virtual EventDescriptorCollection GetEvents()
        {
            return TypeDescriptor.GetEvents(this, true);
        }

        public virtual PropertyDescriptorCollection GetProperties(Attribute[] attributes)
        {
            return TypeDescriptor.GetProperties(this, attributes, true);
        }

        public virtual PropertyDescriptorCollection GetProperties()
        {
            return TypeDescriptor.GetProperties(this, true);
        }

        public virtual object GetPropertyOwner(PropertyDescriptor pd)
        {
            // The object owns all of its own properties, so the property grid edits this instance
            // directly.
            return this;
        }

        #endregion

        #region Initialization from Runtime

        /// <summary>
        /// This should be overridden by person who inherits from MetaObject in order to
        /// load lists etc. with information from Runtime.
        /// </summary>
        public virtual void InitMyStates()
        {
        }

        #endregion

        #region General additional functions

        /// <summary>
        /// Can be overridden in order to open an editor when the
        /// user clicks the arrow for the inplace editing in the PropertyGrid.
        /// </summary>
        public virtual void ShowEditor()
        {
        }

        #endregion

        #region Device

        /// <summary>
        /// Get the device.
        /// </summary>
        /// <returns>Device</returns>
        [Browsable(false)]
        public UserControl PanelDevice 
        { 
            get { return m_Device; }
        }

        protected UserControl m_Device;

        #endregion

        #region Device ID

        /// <summary>
        /// Id, this is the Id in the Runtime database if the device is loaded from file.
        /// </summary>
        [Browsable(false)]
        public int Id
        {
            get { return m_DeviceId; }
            set { m_DeviceId = value; }
        }
        protected int m_DeviceId;

        #endregion

        #region Device DeviceDataService and GlobalDataService functions

        /// <summary>
        /// This is just a reference to the DeviceDataService which all devices use.
        /// </summary>
        public virtual void SetDeviceDataService(IDeviceDataService svc)
        {
            m_DevDataSvc = svc;
        }

        /// <summary>
        /// Get a reference to the DeviceDataService.
        /// </summary>
        public virtual IDeviceDataService GetDeviceDataService()
        {
            return m_DevDataSvc;
        }

        /// <summary>
        /// This is just a reference to the GlobalDataService which all devices use.
        /// </summary>
        public virtual void SetGlobalDataService(IPVcGlobalDataService svc)
        {
            m_GlobalDataSvc = svc;
        }

        /// <summary>
        /// Get a reference to the GlobalDataService.
        /// </summary>
        public virtual IPVcGlobalDataService GetGlobalDataService()
        {
            return m_GlobalDataSvc;
        }
        
        #endregion

        #region UpdateRuntime

        /// <summary>
        /// If this device wants to update the Runtime database and maybe 
        /// other devices, this should be set to true.
        /// </summary>
        [Browsable(false)]
        public bool UpdateRuntime { get; set; }

        #endregion

        #region Snapshot Path

        /// <summary>
        /// If the device supports online trends, a snapshot
        /// path should be set when a snapshot is taken.
        /// </summary>
        [Browsable(false)]
        public string SnapshotPath
        {
            get { return m_SnapshotPath; }
            set { m_SnapshotPath = value; }
        }
        protected string m_SnapshotPath;
        
        #endregion
        
        //Data from device which could be sendto Runtime, etc.
        protected string m_ObjectData = string.Empty;
        
        /// <summary>
        /// Name and Description start empty rather than null, so their getters never return null
        /// unless a setter stores null.
        /// </summary>
        private string m_Name = string.Empty;
        private string m_Description = string.Empty;
        protected IDeviceDataService m_DevDataSvc;
        protected IPVcGlobalDataService m_GlobalDataSvc;

        /// <summary>
        /// Limits shared by the Name and Description setters; longer input is cut to these lengths
        /// with a warning rather than rejected.
        /// </summary>
        private const int DESCRIPTION_MAXLENGTH = 500;
        private const int NAME_MAXLENGTH = 50;

        /// <summary>
        /// Constructor where all devices should send reference to the
        /// actual device class that has been instansiated.
        /// </summary>
        public MetaObject(UserControl device)
        {
            m_Device = device;
        }

        #region Common properties

        /// <summary>
        /// Name of device.
        /// <para> Data Type: string </para>
        /// <para> Size: 50 </para>
        /// </summary>
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "Name")] 
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Common")]
        [PropertyOrder(800)]
        [RuntimeProperty(Name = "Name")]
        [MergableProperty(false)]
        public virtual string Name
        {
            get { return m_Name; }
            set
            {
                // A null value throws NullReferenceException at the length check, before anything
                // is stored.
                string newName = value;

                if (newName.Length > NAME_MAXLENGTH)
                {
                    string errMsg = string.Format(PVcPanelDeviceLibStrRes.TextLengthExceedAndTruncate, PVcPanelDeviceLibStrRes.Name, NAME_MAXLENGTH);

                    // Truncation happens before the message box is shown, so the stored value is
                    // always at most 50 characters, for example a 60-character name keeps its
                    // first 50.
                    newName = newName.Substring(0, NAME_MAXLENGTH);

                    MessageBox.Show(errMsg,
                        PVcPanelDeviceLibStrRes.Warning,
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Exclamation);
                }

                // A name made only of underscores after trimming is silently ignored and the old
                // name is kept; an empty or all-blank name also matches, since 0 matches equals
                // length 0.
                if (Regex.Matches(newName.Trim(), "_").Count == newName.Trim().Length)
                    return;

                // The value is written to the runtime database first, and the field changes only
                // if that write succeeds.
                if (!SetValue(ref m_Name, newName, "Name"))
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);

                // The property browser is refreshed only when runtime updates are on; m_DevDataSvc
                // is used here without a null check, unlike in SetValue.
                if (UpdateRuntime)
                    m_DevDataSvc.RefreshPropertyBrowser();
                // The hosting control's Name is kept in step with the stored name; this runs even
                // when SetValue returned early because the name was unchanged.
                m_Device.Name = m_Name;
            }
        }

        /// <summary>
        /// Description of device.
        /// <para> Data Type: string </para>
        /// <para> Size: 500 </para>
        /// </summary>
        [DisplayNameEx(typeof (PVcPanelDeviceLibStrRes), "Description")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Common")]
        [PropertyOrder(801)]
        [Editor(typeof (TextEditor), typeof (UITypeEditor))]
        [RuntimeProperty(Name = "Description")]
        public string Description
        {
            get { return m_Description; }
            set
            {
                string newDesc = value;
                // Same truncation rule as Name, at 500 characters; a null description throws here.
                if (newDesc.Length > DESCRIPTION_MAXLENGTH)
                {
                    string errMsg = string.Format(PVcPanelDeviceLibStrRes.TextLengthExceedAndTruncate, PVcPanelDeviceLibStrRes.Description, DESCRIPTION_MAXLENGTH);

                    newDesc = newDesc.Substring(0, DESCRIPTION_MAXLENGTH);

                    MessageBox.Show(errMsg,
                        PVcPanelDeviceLibStrRes.Warning,
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Exclamation);
                }

                if (!SetValue(ref m_Description, newDesc, "Description"))
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
            }
        }
        
        /// <summary>
        /// Height of device.
        /// <para> Type: int </para>
        /// <para> Range: 1-imaginary screen height </para>
        /// </summary>
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "Height")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Common")]
        [PropertyOrder(804)]
        [RuntimeProperty(Name = "AbsHeight")]
        public int AbsHeight
        {
            get { return m_Height; }
            set
            {
                // Each position and size setter checks the rectangle with only its own component
                // replaced, so the new value is tested against the current values of the other
                // three.
                ValidatePositionAndSize(m_X, m_Y, m_Width, value);
                if (!SetValue(ref m_Height, value, "AbsHeight"))
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
            }
        }
        protected int m_Height;

        /// <summary>
        /// Width of device.
        /// <para> Type: int </para>
        /// <para> Range: 1-imaginary screen width </para>
        /// </summary>
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "Width")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Common")]
        [PropertyOrder(805)]
        [RuntimeProperty(Name = "AbsWidth")]
        public int AbsWidth
        {
            get { return m_Width; }
            set
            {
                ValidatePositionAndSize(m_X, m_Y, value, m_Height);
                if (!SetValue(ref m_Width, value, "AbsWidth"))
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
            }
        }
        protected int m_Width;

        /// <summary>
        /// Left side of device.
        /// <para> Type: int </para>
        /// <para> Range: 0-imaginary screen width </para>
        /// </summary>
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "Left")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Common")]
        [PropertyOrder(802)]
        [RuntimeProperty(Name = "AbsX")]
        public int AbsX
        {
            get { return m_X; }
            set
            {
                ValidatePositionAndSize(value, m_Y, m_Width, m_Height);
                if (!SetValue(ref m_X, value, "AbsX"))
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
            }
        }
        protected int m_X;
        
        /// <summary>
        /// Top of device.
        /// <para> Type: int </para>
        /// <para> Range: 0-imaginary screen height </para>
        /// </summary>
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "Top")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Common")]
        [PropertyOrder(803)]
        [RuntimeProperty(Name = "AbsY")]
        public int AbsY
        {
            get { return m_Y; }
            set
            {
                ValidatePositionAndSize(m_X, value, m_Width, m_Height);
                if (!SetValue(ref m_Y, value, "AbsY"))
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
            }
        }
        protected int m_Y;

        #endregion

        #region Helper SetValue and Validation functions

        /// <summary>
        /// This function should be called to set a value of a property.
        /// Returns true if the value could be set.
        /// </summary>
        /// <param name="property">property to set</param>
        /// <param name="value">value to set</param>
        /// <param name="propName">name of property</param>
        /// <returns>true on success</returns>
        protected bool SetValue<T>(ref T property, T value, string propName)
        {
            // Equal values return success without touching the runtime or refreshing, so setting a
            // property to its current value is cheap and never fails.
            if (Equals(property, value))
                return true;

            bool bStatus = true;

            // With UpdateRuntime off, or no data service, the value is only stored locally and
            // this call always succeeds.
            if (this.UpdateRuntime && m_DevDataSvc != null)
                bStatus = m_DevDataSvc.SetRuntimePropertyValue<T>(m_DeviceId, this.GetType(), propName, ref value);
            
            if (bStatus)
            {
                property = value;

                // The device repaints only in runtime-update mode; in other modes the caller must
                // refresh it.
                if (this.UpdateRuntime)
                    m_Device.Refresh();
            }
            return bStatus;
        }

        /// <summary>
        /// Debugging function to look up a property name used in the designer.
        /// </summary>
        /// <param name="propertyName">Property name</param>
        [Conditional("DEBUG")]
        private void VerifyProperty(string propertyName)
        {
            Type t = GetType();
            PropertyInfo info = t.GetProperty(propertyName);
        }

        /// <summary>
        /// Will throw an exception if the color could not be verified. This is used in the screen as a background for instance.
        /// </summary>
        /// <param name="color">Color to check</param>
        protected void ValidateColor(uint color)
        {
            // Colour checks apply only in runtime-update mode, so while loading, any uint is
            // accepted.
            if (this.UpdateRuntime && !ColorPalette.IsValidColor(ColorPalette.TranslateColor(color)))
                throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
        }

        /// <summary>
        /// Will throw an exception if the input (into the NumericUpDown componant for instance) is not 
        /// within the expected max and min.
        /// </summary>
        /// <param name="min">Min value</param>
        /// <param name="max">Max value</param>
        /// <param name="value">Value</param>
        protected void ValidateWholeNumber<T>(T min, T max, T value) where T : System.IComparable
        {
            // Bounds are inclusive and are enforced only when UpdateRuntime is true; otherwise any
            // value passes.
            if (this.UpdateRuntime)
            {
                if ((value.CompareTo(min) < 0) || (value.CompareTo(max) > 0))
                {
                    string ss = string.Format(PVcPanelDeviceLibStrRes.InvalidWholeNumber, value, min, max);

                    throw new System.Exception(ss);
                }
            }
        }

        /// <summary>
        /// Will throw an exception if the input (into the NumericUpDown componant for instance) is not 
        /// within the expected max and min.
        /// </summary>
        /// <param name="min">Min value</param>
        /// <param name="max">Max value</param>
        /// <param name="value">Value</param>
        protected void ValidateNumber<T>(T min, T max, T value) where T : System.IComparable
        {
            // Same inclusive check as ValidateWholeNumber, differing only in the message resource
            // used.
            if (this.UpdateRuntime)
            {
                if ((value.CompareTo(min) < 0) || (value.CompareTo(max) > 0))
                {
                    string ss = string.Format(PVcPanelDeviceLibStrRes.InvalidNumber, value, min, max);

                    throw new System.Exception(ss);
                }
            }
        }

        /// <summary>
        /// This function will validate that the size of an object is within the screensize, and that the
        /// size of he object is valid - minimum 1x1.
        /// </summary>
        /// <param name="x">X coordinate of movable object</param>
        /// <param name="y">Y coordinate of movable object</param>
        /// <param name="width">Width of movable object</param>
        /// <param name="height">Height of movable object</param>
        protected void ValidatePositionAndSize(int x, int y, int width, int height)
        {
            // Without runtime updates or a data service, no check is done, so initial values such
            // as width 0 can be set during construction.
            if (!this.UpdateRuntime || m_DevDataSvc == null)
                return;

            //Size is in pixels
            Size size = m_DevDataSvc.GetScreenSize();

            if (width < 1)
            {
                string ss = string.Format(PVcPanelDeviceLibStrRes.InvalidMinWholeNumber, width, 1);

                throw new System.Exception(ss);
            }

            if (height < 1)
            {
                string ss = string.Format(PVcPanelDeviceLibStrRes.InvalidMinWholeNumber, height, 1);

                throw new System.Exception(ss);
            }

            // The whole rectangle must fit inside the screen; for example, on an 800-pixel-wide
            // screen, x = 750 with width = 60 fails because 810 > 800, while x = 740 fits exactly.
            if (x + width > size.Width || y + height > size.Height || x < 0 || y < 0)
            {
                throw new System.Exception(PVcPanelDeviceLibStrRes.DeviceMovedOffScreenError);
            }
        }
        #endregion

        #region Tooltip

        /// <summary>
        /// This function returns all the connections in the device and their names.
        /// Names that are not assigned are also sent, they are then declared as "Unassigned"
        /// </summary>
        /// <returns>Dictionary with connections</returns>
        public virtual ToolTipInfo GetTooltipInfo()
        {
            Dictionary<string, string> tagAndData = new Dictionary<string, string>();

            Type t = this.GetType();
            PropertyInfo[] properties = t.GetProperties();
            
            ToolTipInfo toolTipInfo = new ToolTipInfo();
            string toolTip = string.Empty;            
            foreach (PropertyInfo property in properties)
            {                
                // Only properties whose first CategoryEx attribute has the localised Connections
                // category text are listed in the tooltip.
                CategoryExAttribute[] attrCategory = property.GetCustomAttributes(typeof(CategoryExAttribute), true) as CategoryExAttribute[];
                if (null != attrCategory && attrCategory.Length > 0)
                {
                    if (attrCategory[0].Category == PVcPanelDeviceLibStrRes.Connections)
                    {
                        string propName = String.Empty;
                        string propValue = String.Empty;

                        DisplayNameExAttribute[] attrDispName = property.GetCustomAttributes(typeof(DisplayNameExAttribute), true) as DisplayNameExAttribute[];
                        // A property without DisplayNameEx gets an empty key, and a second such
                        // property would make Add throw on the duplicate key.
                        if (null != attrDispName && attrDispName.Length > 0)
                            propName = attrDispName[0].DisplayName;

                        // A connection property returning null throws here.
                        propValue = property.GetValue(this, null).ToString();                        

                        if (propValue == String.Empty)
                        {
                            tagAndData.Add(propName, PVcPanelDeviceLibStrRes.Unassigned);                            
                        }
                        else
                        {                            
                            tagAndData.Add(propName, propValue);
                        }
                    }
                }
            }
            
            // Entries are joined as "name: value" with line breaks only between them, so there is
            // no trailing newline.
            for (int i = 0; i < tagAndData.Count; i++)
            {
                toolTip += string.Format("{0}{1}{2}", tagAndData.ElementAt<KeyValuePair<string, string>>(i).Key, ": ", tagAndData.ElementAt<KeyValuePair<string, string>>(i).Value);

                if (i < tagAndData.Count - 1)
                {
                    toolTip += System.Environment.NewLine;
                }
            }

            // Only the first section is filled in; Caption, Text and Image are assumed to be
            // pre-sized by ToolTipInfo.
            toolTipInfo.Caption[0] = GetTooltipTitle();
            toolTipInfo.Text[0] = toolTip;
            toolTipInfo.Image[0] = GetTooltipImage();
            toolTipInfo.Sections = 1;

            return toolTipInfo;
        }
        
        public string GetTooltipTitle()
        {
            return PVcPanelDeviceLibStrRes.Connections;
        }

        public Image GetTooltipImage()
        {
            return PanelDeviceLibrary.Properties.Resources.tooltip_tags;
        }
        #endregion
    }
}
