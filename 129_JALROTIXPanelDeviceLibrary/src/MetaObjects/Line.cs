using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using JALROTIX.PVcCommonLibrary;
using JALROTIX.PVcCommonLibrary.Designtime;
using ColorEditor = JALROTIX.PVcCommonLibrary.Designtime.ColorEditor;
using JALROTIX.PVcCommonLibrary.Designtime.Enumerations;
using JALROTIX.PVcCommonLibrary.Designtime.TypeConverters;
using JALROTIX.CommonLibrary.Designtime.ComponentModel;

namespace JALROTIX.PanelDeviceLibrary.MetaObjects
{
	/// <summary>
	/// Line meta object class.
	/// </summary>
	public class Line:MetaObject
	{
		#region private data members

		/// <summary>
		/// The color of the line.
		/// </summary>
		private uint m_LineColor;

		/// <summary>
		/// The width of the line.
		/// </summary>
		private uint m_LineWeight;

		/// <summary>
		/// The style of the line.
		/// </summary>
		private EnumLineStyle m_LineStyle = EnumLineStyle.Solid;

		#endregion

		#region constructor

		/// <summary>
		/// Class constructor
		/// </summary>
		/// <param name="device">The hosting AXControl.</param>
		public Line(UserControl device):base(device)
		{
		}

		#endregion

		#region public properties

		/// <summary>
		/// Get or set Line color.
		/// </summary>
		[RuntimeProperty(Name = "ShapeVE.ForeColor")]
		[DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "LineColor")]
		[CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance")]
		[TypeConverter(typeof(ColorConverter))]
		[Editor(typeof(ColorEditor), typeof(UITypeEditor))]
		public uint LineColor
		{
			// Returns the stored colour as is; the value is only checked when it is set.
			get {return m_LineColor;}
			set 
			{
				// The colour is checked before SetValue, so the check runs before any change is
				// recorded or reported.
				ValidateColor(value);
			
				//Only if the input parameter is differnt from 
				//the corresponding variable, a raise event will be fired. 
				if (!SetValue(ref m_LineColor, value, "LineColor"))
					throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
			}
		}

		/// <summary>
		/// Get or set Line weight.
		/// </summary>
		[RuntimeProperty(Name = "ShapeVE.LineWeight")]
		[DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "LineWidth")]
		[CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance")]
		public uint LineWeight
		{
			// Starts at 0 because uint fields default to zero, which is below the 1 to 100 range
			// the setter accepts.
			get {return m_LineWeight;}
			// A dashed style allows only a weight of 1. To widen a dashed line, first change
			// LineStyle and then raise the weight.
			set 
			{
				//If dashed line, width has to be 1.
                if (m_LineStyle == EnumLineStyle.Dashed && value != 1)
                    throw new Exception(PVcPanelDeviceLibStrRes.DashedLineWidthMustBeOne);

				// The dashed-style check runs before this range check, so a dashed line given 50
				// fails with the dashed-width message, not a range error.
				ValidateWholeNumber(1u, 100u, value);
			
				//Only if the input parameter is differnt from 
				//the corresponding variable, a raise event will be fired. 
				if (!SetValue(ref m_LineWeight, value, "LineWeight"))
					throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
			}
		}

		/// <summary>
		/// Get or set Line wtyle.
		/// </summary>
		[RuntimeProperty(Name = "ShapeVE.LineStyle")]
		[DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "LineStyle")]
		[CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance")]
		public EnumLineStyle LineStyle
		{
			// Defaults to Solid, so a new line accepts any weight from 1 to 100.
			get {return m_LineStyle;}
			// Dashed is refused while the weight is not 1. This includes a new line, whose weight
			// is still 0, so LineWeight must be set to 1 before the style can become Dashed.
			set 
			{
				//If dashed line, width has to be 1.
                if (value == EnumLineStyle.Dashed && m_LineWeight != 1)
                    throw new Exception(PVcPanelDeviceLibStrRes.DashedLineWidthMustBeOne);

				//Only if the input parameter is differnt from 
				//the corresponding variable, a raise event will be fired. 
				if (!SetValue(ref m_LineStyle, value, "LineStyle"))
					throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
			}
		}

		#endregion
	}
}
