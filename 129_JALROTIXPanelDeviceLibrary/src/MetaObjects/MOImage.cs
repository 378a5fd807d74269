using System;
using JALROTIX.CommonLibrary.Designtime;
using JALROTIX.CommonLibrary.Designtime.ComponentModel;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms.Design;
using System.Windows.Forms;
using System.Drawing;
using JALROTIX.PVcCommonLibrary.Designtime.TypeConverters;
using JALROTIX.PanelDeviceLibrary.Designtime;
using JALROTIX.PVcCommonLibrary.Designtime.Enumerations;
using JALROTIX.PanelDeviceLibrary.Designtime.TypeConverters;

namespace JALROTIX.PanelDeviceLibrary.MetaObjects
{
    /// <summary>
    /// Derives from MetaObject rather than PushButton and sets up no States of its own, so only the
    /// visibility tag connects it to the controller.
    /// </summary>
    public class MOImage : MetaObject
    {
        #region Members
        private EnumAlignment m_ImageAlignment;
        private uint m_ImageBackColor;
        private uint m_ImageForeColor;
        private string m_ImageName = string.Empty;
        /// <summary>
        /// The stretch mode defaults to PROPORTIONAL; the alignment and both colours start at their
        /// type defaults (the first enum value and 0).
        /// </summary>
        private EnumStretchMode m_ImageStretchMode = EnumStretchMode.PROPORTIONAL;
        private string m_VisibilityTag = string.Empty;
        #endregion

        #region Constructor
        /// <summary>
        /// hardware independent metaobject for a GUI Image. This metaobject represents a static image without handshaking.
        /// </summary>
        /// <param name="device"></param>
        public MOImage(UserControl device)
            : base(device)
        {
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// GUI image file name of the control (.BMP, .ICO, .EMF, .GIF, .JPEG, .PNG, .TIF, .WMF)
        /// </summary>
        [Editor(typeof(JALROTIX.PanelDeviceLibrary.Designtime.ImageEditor), typeof(UITypeEditor))]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance")]
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "ImageName")]
        [RuntimePropertyAttribute(Name = "ShapeVE.ImagePath")]
        public string ImageName
        {
            get { return m_ImageName; }
            set
            {
                // The file name is stored as given. Only the editor dialog and SetValue decide
                // whether it is accepted.
                if (!SetValue<string>(ref m_ImageName, value, "ImageName"))
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }
            }
        }

        /// <summary>
        /// parameter for orientation of the image; it specifies the alignment of the Image on the GUI.
        /// </summary>
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance")]
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "ImageAlignment")]
        [RuntimePropertyAttribute(Name = "ShapeVE.Alignment")]
        public EnumAlignment ImageAlignment
        {
            get { return m_ImageAlignment; }
            set
            {
                if (!SetValue<EnumAlignment>(ref m_ImageAlignment, value, "ImageAlignment"))
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }
            }
        }

        /// <summary>
        /// Determines the stretch mode of the image.
        /// </summary>
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance")]
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "ImageStretchMode")]
        [RuntimePropertyAttribute(Name = "ShapeVE.StretchMode")]
        public EnumStretchMode ImageStretchMode
        {
            get { return m_ImageStretchMode; }
            set
            {
                if (!SetValue<EnumStretchMode>(ref m_ImageStretchMode, value, "ImageStretchMode"))
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }
            }
        }

        /// <summary>
        /// Determines the Image background color. The color definition is compliant with the color definition
        /// in Microsoft .NET Framework.
        /// </summary>
        [Editor(typeof(JALROTIX.PVcCommonLibrary.Designtime.ColorEditor), typeof(UITypeEditor))]
        [TypeConverter(typeof(JALROTIX.PVcCommonLibrary.Designtime.TypeConverters.ColorConverter))]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance")]
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "ImageBackgroundColor")]
        [RuntimePropertyAttribute(Name = "ShapeVE.BackColor")]
        public uint ImageBackColor
        {
            get { return m_ImageBackColor; }
            set
            {
                // The colour is checked before it is stored, so a rejected value leaves the
                // previous colour in place. The same order is used for ImageForeColor.
                ValidateColor(value);
                if (!SetValue<uint>(ref m_ImageBackColor, value, "ImageBackColor"))
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }
            }
        }

        /// <summary>
        /// Determines the Image foreground color. The color definition is compliant with the color definition
        /// in Microsoft .NET Framework
        /// </summary>
        [Editor(typeof(JALROTIX.PVcCommonLibrary.Designtime.ColorEditor), typeof(UITypeEditor))]
        [TypeConverter(typeof(JALROTIX.PVcCommonLibrary.Designtime.TypeConverters.ColorConverter))]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance")]
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "ImageForegroundColor")]
        [RuntimePropertyAttribute(Name = "ShapeVE.ForeColor")]
        public uint ImageForeColor
        {
            get { return m_ImageForeColor; }
            set
            {
                ValidateColor(value);
                if (!SetValue<uint>(ref m_ImageForeColor, value, "ImageForeColor"))
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }
            }
        }

        /// <summary>
        /// Tells whether the device is visible at runtime.  A Logical OFF (0) makes the device invisible; a
        /// Logical ON (1) makes it visible.
        /// </summary>
        [TypeConverter(typeof(TagConverter))]
        [RuntimePropertyAttribute(Name = "Visible..snk")]
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "VisibilityTag")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Connections")]
        public string VisibilityTag
        {
            get { return m_VisibilityTag; }
            set
            {
                if (!SetValue<string>(ref m_VisibilityTag, value, "VisibilityTag"))
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }
            }
        }
        #endregion

        #region Public Methods
        public override string GetComponentName()
        {
            return PVcPanelDeviceLibStrRes.MOImage;
        }

        /// <summary>
        /// shows image editor form
        /// </summary>
        public override void ShowEditor()
        {
            // Without the global data service the dialog cannot be built, so the call does
            // nothing.
            if (m_GlobalDataSvc != null)
            {
                // The dialog opens with the current image name so the existing choice is shown
                // first.
                ImageEditorDialog imageEditor = new ImageEditorDialog(ImageName, m_GlobalDataSvc);

                // Only OK applies the result; cancelling or closing leaves ImageName as it was.
                if (imageEditor.ShowDialog() == DialogResult.OK)
                {
                    // If the setter throws because SetValue refused the name, the exception is
                    // swallowed, so the old name stays and the user is not told.
                    try
                    {
                        this.ImageName = imageEditor.Result;
                    }
                    catch (Exception)
                    {
                    }
                    
                }

                // The dialog is disposed whatever the user chose. If ShowDialog or the result
                // assignment threw anything the catch does not handle, this line would be skipped.
                imageEditor.Dispose();
            }
        }

        public override ToolTipInfo GetTooltipInfo()
        {
            // Starts from the base tooltip and fills only slot 1, leaving whatever the base put in
            // slot 0 in place.
            ToolTipInfo toolTipInfo = base.GetTooltipInfo();
            string toolTipText = string.Empty;

            // An empty name is shown with the NoImage text in angle brackets; otherwise the stored
            // name is shown as it is.
            toolTipText += string.Format("{0}{1}{2}", PVcPanelDeviceLibStrRes.ImageName, ": ",
                        (this.ImageName == string.Empty ? "<" + PVcPanelDeviceLibStrRes.NoImage + ">" : this.ImageName));

            toolTipInfo.Caption[1] = GetTooltipTitle();
            toolTipInfo.Text[1] = toolTipText;
            toolTipInfo.Image[1] = GetTooltipImage();
            // Sets Sections to 2 so the slot 1 caption, text and image filled above are included
            // in the tooltip.
            toolTipInfo.Sections = 2;
            return toolTipInfo;
        }

        /// <summary>
        /// Gets the title that is used for the tooltips of this class
        /// </summary>
        /// <returns></returns>
        public string GetTooltipTitle()
        {
            return PVcPanelDeviceLibStrRes.Image;
        }

        /// <summary>
        /// returns the image that is used in the tooltip section
        /// </summary>
        /// <returns></returns>
        public Image GetTooltipImage()
        {
            // The same shared resource image is returned every time, whatever image is selected.
            return JALROTIX.PanelDeviceLibrary.Properties.Resources.tooltip_images;
        }

        #endregion
    }
}
