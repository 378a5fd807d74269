using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Text;
using System.Windows.Forms;
using JALROTIX.PanelDeviceLibrary.Designtime.TypeConverters;
using JALROTIX.CommonLibrary.Designtime.ComponentModel;
using JALROTIX.PVcCommonLibrary.Designtime;
using ColorEditor = JALROTIX.PVcCommonLibrary.Designtime.ColorEditor;
using JALROTIX.PVcCommonLibrary.Designtime.TypeConverters;

namespace JALROTIX.PanelDeviceLibrary.MetaObjects
{
    // **************************************************************************
    /// <summary>
    /// Meta object containing all the variables for a screen.
    /// </summary>
    public class ScreenMetaObject : MetaObject
    {
        public ScreenMetaObject(UserControl screen) : base(screen)
        {
            // These assignments go through the validating setters; UpdateRuntime is false at this
            // point, so the range and colour checks are skipped and SetValue only stores the
            // values.
            Id                  = 0;
            // Name is assigned while it is still empty; the underscore check accepts an empty
            // string and returns, so m_Device.Name is not set here.
            Name                = string.Empty;
            ScreenNum           = 1;
            // AbsHeight and AbsWidth here are the screen's own auto-properties, not the validated
            // base versions, so 0 is stored without any check.
            AbsHeight           = 0;
            AbsWidth            = 0;
            AccessRights        = string.Empty;
            //These dimensions are only useful in the designer and for dynamo
            GridCellWidth       = 10;       // Default, [5;ScreenWidth]
            GridCellHeight      = 10;       // Default, [5;ScreenHeight]
            FocusCursorColor    = 11055280;
            FocusCursorThick    = 4;        // Default, [2;100]
            BackColor           = 16316664;
            
            // All twelve function keys start as unassigned (false); the loop only restates the
            // array's default.
            m_FuncKeyList = new bool[NUM_OF_FUNC_KEY];
            for (int keyIndex = 0; keyIndex < NUM_OF_FUNC_KEY; keyIndex++)
                m_FuncKeyList[keyIndex] = false;
        }

        /// <summary>
        /// Function keys are numbered F1 to F12 and map to indices 0 to 11 in m_FuncKeyList.
        /// </summary>
        public const int NUM_OF_FUNC_KEY = 12;

        [Browsable(false)]
        public string DisplayName
        {
            get
            {
                // For example, screen 3 named "Main" is shown as "3 - Main".
                string ss = ScreenNum.ToString() + " - " + Name;
                return ss;
            }
        }

        /// <summary>
        /// The live array is returned, so callers can change key assignments without going through
        /// UnAssignedKeyList or the runtime.
        /// </summary>
        [Browsable(false)]
        public bool[] FuncKeyList
        {
            get { return m_FuncKeyList; }
        }

        [RuntimeProperty(Name = "UnAssignedKeyList")]
        [Browsable(false)]
        public string UnAssignedKeyList
        {
            // Builds a comma-separated list of the keys flagged true; for example, flags at
            // indices 0, 2 and 9 give "F1,F3,F10", and no flags give an empty string.
            get
            {
                System.Text.StringBuilder sb = new StringBuilder();

                for (int i = 1; i <= NUM_OF_FUNC_KEY; i++)
                {
                    if (FuncKeyList[i-1])
                    {
                        sb.Append("F"); 
                        sb.Append( i.ToString() );
                        sb.Append( ',' );
                    }
                }

                string str = sb.ToString();

                // Remove last comma
                if (str.Length > 0)
                    str = str.Substring(0, str.Length - 1);

                return str;
            }
            set
            {
                // All flags are cleared first, so the string fully replaces the previous
                // assignment rather than adding to it.
                for (int i = 0; i < NUM_OF_FUNC_KEY; i++)
                    m_FuncKeyList[i] = false;

                // Create an array of used F keys; such as F1,F3,F10 etc.
                string str = value;
                
                // An empty string leaves every key unassigned; a null value throws here.
                if (str.Length > 0)
                {
                    string[] Strings = str.Split(new char[] { ',' });

                    foreach (string s in Strings)
                    {
                        // Each entry must be "F" followed by a number from 1 to 12; the first
                        // character is skipped without being checked, spaces are not trimmed, and
                        // an out-of-range number throws IndexOutOfRangeException.
                        int keyIndex = Convert.ToInt32(s.Substring(1));

                        m_FuncKeyList[keyIndex-1] = true;
                    }
                }
            }
        }

        #region Coordinates etc.

        /// <summary>
        /// Height of physical screen. Not to be displayed to the user!
        /// <para> Type: int </para>
        /// <para> Range: 1-screen height </para>
        /// </summary>
        [RuntimeProperty(Name = "AbsHeight")]
        [Browsable(false)]
        public virtual int AbsHeight
        {
            // These hide the base position and size properties with plain auto-properties, so the
            // screen's geometry is never validated against the screen size and is never pushed to
            // the runtime by a setter.
            get;
            set;
        }

        /// <summary>
        /// Width of physical screen. Not to be displayed to the user!
        /// <para> Type: int </para>
        /// <para> Range: 1-screen width </para>
        /// </summary>
        [RuntimeProperty(Name = "AbsWidth")]
        [Browsable(false)]
        public virtual int AbsWidth
        {
            get;
            set;
        }

        /// <summary>
        /// Left side of physical screen. Not to be displayed to the user!
        /// <para> Type: int </para>
        /// <para> Range: 0-screen width </para>
        /// </summary>
        [Browsable(false)]
        public virtual int AbsX
        {
            get;
            set;
        }

        /// <summary>
        /// Top of physical screen. Not to be displayed to the user!
        /// <para> Type: int </para>
        /// <para> Range: 0-screen height </para>
        /// </summary>
        [Browsable(false)]
        public virtual int AbsY
        {
            get;
            set;
        }

        #endregion

        #region Screen Properties

        /// <summary>
        /// Screen number.
        /// <para> Data Type: integer </para>
        /// <para> Range: 1-99 </para>
        /// </summary>
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "ScreenNumber")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Screen")]
        [RuntimeProperty(Name = "ScreenNum")]
        public virtual int ScreenNum
        {
            get { return m_ScreenNum; }
            set
            {
                // Screen numbers run from 1 to 99 inclusive, and this is enforced only in
                // runtime-update mode.
                this.ValidateWholeNumber(1, 99, value);
                if(! this.SetValue(ref m_ScreenNum, value, "ScreenNum"))
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
            }
        }
                
        /// <summary>
        /// Access Rights of screen.
        /// <para> Data Type: string </para>
        /// </summary>
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "AccessRights")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Screen")]
        [TypeConverter(typeof(AccessRightsConverter))]
        [RuntimeProperty(Name = "AccessRights")]
        public virtual string AccessRights
        {
            get { return m_AccessRights; }
            set
            {
                if (!this.SetValue(ref m_AccessRights, value, "AccessRights"))
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
            }
        }

        /// <summary>
        /// Grid cell width of screen.
        /// <para> Data Type: uint </para>
        /// <para> Range: 5(ScreenWidth), if using MetaObjects and not realtime </para>
        /// <para> Range: 5(virtual screen width), if using MetaObjects and UpdateRuntime </para>
        /// <para> Range: 5(ScreenWidth), if using MetaObjects and RealTime </para>
        /// </summary>
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "HorizontalGridSpacing")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Screen")]
        [RuntimeProperty(Name = "GridCellWidth")]
        public uint GridCellWidth
        {
            get { return m_GridCellWidth; }
            set
            {
                // The upper limit is the screen width in pixels from the data service; without a
                // service no range is checked. For example, on an 800-pixel-wide screen, 5 to 800
                // is valid.
                if (m_DevDataSvc != null)
                    this.ValidateWholeNumber<uint>(5, (uint)m_DevDataSvc.GetScreenSize().Width, value);
                
                if (!this.SetValue(ref m_GridCellWidth, value, "GridCellWidth"))
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
            }
        }

        /// <summary>
        /// Grid cell height of screen.
        /// <para> Data Type: uint </para>
        /// <para> Range: 5(ScreenHeight), if using MetaObjects and not realtime </para>
        /// <para> Range: 5(virtual screen height), if using MetaObjects and UpdateRuntime </para>
        /// <para> Range: 5(ScreenHeight), if using MetaObjects and RealTime </para>
        /// </summary>
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "VerticalGridSpacing")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Screen")]
        [RuntimeProperty(Name = "GridCellHeight")]
        public uint GridCellHeight
        {
            get { return m_GridCellHeight; }
            set
            {
                // Same rule as GridCellWidth, using the screen height as the upper limit.
                if (m_DevDataSvc != null)
                    this.ValidateWholeNumber<uint>(5, (uint)m_DevDataSvc.GetScreenSize().Height, value);

                if (!this.SetValue(ref m_GridCellHeight, value, "GridCellHeight"))
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
            }
        }

        /// <summary>
        /// Focus cursor color of screen.
        /// <para> Data Type: uint </para>
        /// <para> please refer to ColorPalette declaration for available colors </para>
        /// </summary>
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "FocusCursorColor")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance")]
        [Editor(typeof(ColorEditor), typeof(UITypeEditor))]
        [TypeConverter(typeof(ColorConverter))]
        [RuntimeProperty(Name = "FocusCursorColor")]
        public uint FocusCursorColor
        {
            get { return m_FocusCursorColor; }
            set
            {
                ValidateColor(value);
                if (!this.SetValue(ref m_FocusCursorColor, value, "FocusCursorColor"))
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
            }
        }

        /// <summary>
        /// Focuc cursor thick, ie. outline width of screen.
        /// <para> Data Type: uint </para>
        /// <para> Range: 2-100 </para>
        /// </summary>
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "FocusCursorThickness")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance")]
        [RuntimeProperty(Name = "FocusCursorThick")]
        public uint FocusCursorThick
        {
            get { return m_FocusCursorThick; }
            set
            {
                // Thickness must be from 2 to 100 inclusive when runtime updates are on.
                this.ValidateWholeNumber<uint>(2, 100, value);
                if (!this.SetValue(ref m_FocusCursorThick, value, "FocusCursorThick"))
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
            }
        }

        /// <summary>
        /// Back color of screen.
        /// <para> Data Type: uint </para>
        /// <para> please refer to ColorPalette declaration for available colors </para>
        /// </summary>
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "BackgroundColor")]
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance")]
        [Editor(typeof(ColorEditor), typeof(UITypeEditor))]
        [TypeConverter(typeof(ColorConverter))]
        [RuntimeProperty(Name = "BackColor")]
        public uint BackColor
        {
            get { return m_BackColor; }
            set
            {
                ValidateColor(value);
                if (!this.SetValue(ref m_BackColor, value, "BackColor"))
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
            }
        }

        #endregion

        #region Fields

        private int m_ScreenNum;
        private string m_AccessRights;
        private uint m_GridCellWidth;
        private uint m_GridCellHeight;
        private uint m_FocusCursorColor;
        private uint m_FocusCursorThick;
        private uint m_BackColor;
        private bool [] m_FuncKeyList;      
		#endregion Fields


        /// <summary>
        /// The designer shows the localised screen label as the component name instead of the base
        /// "MetaObject".
        /// </summary>
        public override string GetComponentName()
        {
            return PVcPanelDeviceLibStrRes.Screen;
        }
    }
}
