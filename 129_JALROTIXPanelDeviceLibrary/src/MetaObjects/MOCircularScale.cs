/*
 * Design-time model of a circular scale. It extends Scale with an absolute size, an angle range, a
 * radius and center point, a tick size and direction, and a visibility tag. Width and height live
 * in base-class fields and are validated together with the current position. After a successful
 * store, they refresh the selected devices' properties when UpdateRuntime is set. The other
 * setters either check a range first or pass the value straight to SetValue, and every setter
 * throws SetValueError when SetValue returns false.
 */
namespace JALROTIX.PanelDeviceLibrary.MetaObjects
{
    using JALROTIX.CommonLibrary.Designtime.ComponentModel;
    using JALROTIX.PanelDeviceLibrary.Designtime.TypeConverters;
    using JALROTIX.PVcCommonLibrary.Designtime;
    using JALROTIX.PVcCommonLibrary.Designtime.TypeConverters;
    using System;
    using System.ComponentModel;
    using System.Windows.Forms;

    public class MOCircularScale : Scale
    {
        private float m_MinAngle;
        private float m_MaxAngle;
        private bool m_OutwardTicks;
        private float m_Radius;
        private float m_CenterX;
        private float m_CenterY;
        private float m_TickSize;
        private string m_VisibilityTag;

        /// <summary>
        /// The Scale constructor runs first and sets the line and tick defaults. These values then
        /// place the center at (40, 30) with radius 29 and tick size 7. The angles span 135 -
        /// (-135) = 270 degrees.
        /// </summary>
        public MOCircularScale(UserControl device) : base(device)
        {
            this.m_MinAngle = -135F;
            this.m_MaxAngle = 135F;
            this.m_Radius = 29F;
            this.m_CenterX = 40F;
            this.m_CenterY = 30F;
            this.m_TickSize = 7F;
            this.m_VisibilityTag = string.Empty;
        }

        /// <summary>
        /// Shown as Height in the Common category, but named AbsHeight at runtime and in SetValue.
        /// </summary>
        [CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Common"), DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "Height"), RuntimeProperty(Name="AbsHeight")]
        public int AbsHeight
        {
            get
            {
                return base.m_Height;
            }
            set
            {
                // The whole rectangle is validated using the new height with the existing X, Y and
                // width. This check runs before m_Height changes.
                this.ValidatePositionAndSize(base.m_X, base.m_Y, base.m_Width, value);
                if (!this.SetValue<int>(ref base.m_Height, value, "AbsHeight"))
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }
                // Runs only after a successful store, and only when UpdateRuntime is true. It asks
                // the device data service to refresh the properties of the selected panel devices.
                if (base.UpdateRuntime)
                {
                    base.m_DevDataSvc.RefreshSelectedPanelDevicesProperties();
                }
            }
        }

        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "Width"), CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Common"), RuntimeProperty(Name="AbsWidth")]
        public int AbsWidth
        {
            get
            {
                return base.m_Width;
            }
            set
            {
                // Mirrors AbsHeight: the new width is validated with the existing X, Y and height.
                this.ValidatePositionAndSize(base.m_X, base.m_Y, value, base.m_Height);
                if (!this.SetValue<int>(ref base.m_Width, value, "AbsWidth"))
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }
                if (base.UpdateRuntime)
                {
                    base.m_DevDataSvc.RefreshSelectedPanelDevicesProperties();
                }
            }
        }

        [RuntimeProperty(Name="ScaleVE.MinAngle"), DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "MinimumAngle"), CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance")]
        public float MinAngle
        {
            get
            {
                return this.m_MinAngle;
            }
            set
            {
                // Each angle is checked on its own against -720 and 720, which is two full turns
                // either way. The setter does not compare MinAngle with MaxAngle, so the pair is
                // stored in whatever order it is set.
                this.ValidateNumber<float>(-720F, 720F, value);
                if (!this.SetValue<float>(ref this.m_MinAngle, value, "MinAngle"))
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }
            }
        }

        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "MaximumAngle"), CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance"), RuntimeProperty(Name="ScaleVE.MaxAngle")]
        public float MaxAngle
        {
            get
            {
                return this.m_MaxAngle;
            }
            set
            {
                this.ValidateNumber<float>(-720F, 720F, value);
                if (!this.SetValue<float>(ref this.m_MaxAngle, value, "MaxAngle"))
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }
            }
        }

        /// <summary>
        /// Radius, CenterX, CenterY and TickSize are stored without any range check. Their runtime
        /// names sit under ScaleVE and end in .Val.
        /// </summary>
        [RuntimeProperty(Name="ScaleVE.Radius.Val"), CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance"), DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "Radius")]
        public float Radius
        {
            get
            {
                return this.m_Radius;
            }
            set
            {
                if (!this.SetValue<float>(ref this.m_Radius, value, "Radius"))
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }
            }
        }

        [RuntimeProperty(Name="ScaleVE.CenterX.Val"), DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "CenterX"), CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance")]
        public float CenterX
        {
            get
            {
                return this.m_CenterX;
            }
            set
            {
                if (!this.SetValue<float>(ref this.m_CenterX, value, "CenterX"))
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }
            }
        }

        [RuntimeProperty(Name="ScaleVE.CenterY.Val"), CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance"), DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "CenterY")]
        public float CenterY
        {
            get
            {
                return this.m_CenterY;
            }
            set
            {
                if (!this.SetValue<float>(ref this.m_CenterY, value, "CenterY"))
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }
            }
        }

        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "TickSize"), RuntimeProperty(Name="ScaleVE.TickSize.Val"), CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance")]
        public float TickSize
        {
            get
            {
                return this.m_TickSize;
            }
            set
            {
                if (!this.SetValue<float>(ref this.m_TickSize, value, "TickSize"))
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }
            }
        }

        /// <summary>
        /// Starts as false because the constructor leaves it unset. BooleanStringConverter formats
        /// it in the grid.
        /// </summary>
        [DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "OutwardTicks"), TypeConverter(typeof(BooleanStringConverter)), CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance"), RuntimeProperty(Name="ScaleVE.OutwardTicks")]
        public bool OutwardTicks
        {
            get
            {
                return this.m_OutwardTicks;
            }
            set
            {
                if (!this.SetValue<bool>(ref this.m_OutwardTicks, value, "OutwardTicks"))
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }
            }
        }

        /// <summary>
        /// Uses the same mapping as the other meta objects: Connections category, TagConverter,
        /// runtime name "Visible..snk", no check.
        /// </summary>
        [TypeConverter(typeof(TagConverter)), RuntimeProperty(Name="Visible..snk"), DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "VisibilityTag"), CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Connections")]
        public string VisibilityTag
        {
            get
            {
                return this.m_VisibilityTag;
            }
            set
            {
                if (!this.SetValue<string>(ref this.m_VisibilityTag, value, "VisibilityTag"))
                {
                    throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
                }
            }
        }

        /// <summary>
        /// Returns the localized name of this component type.
        /// </summary>
        public override string GetComponentName()
        {
            return PVcPanelDeviceLibStrRes.MOCircularScale;
        }
    }
}
