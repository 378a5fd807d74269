using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing.Design;
using JALROTIX.PVcCommonLibrary;
using JALROTIX.CommonLibrary.Designtime.ComponentModel;
using JALROTIX.PVcCommonLibrary.Designtime;
using ColorEditor = JALROTIX.PVcCommonLibrary.Designtime.ColorEditor;
using JALROTIX.PVcCommonLibrary.Designtime.Enumerations;
using JALROTIX.PVcCommonLibrary.Designtime.TypeConverters;

namespace JALROTIX.PanelDeviceLibrary.MetaObjects
{
	/// <summary>
	/// Design time Shape meta object class. Should only be inherited by other meta objects.
	/// </summary>
	public class Shape:Line
	{
		#region private data members

		/// <summary>
		/// The back color of the shape.
		/// </summary>
		private uint m_BackColor;

		/// <summary>
		/// The fill pattern style.
		/// </summary>
		private EnumPatternStyle m_BackFillStyle;

		/// <summary>
		/// The back color of the shape in the fill pattern.
		/// </summary>
		private uint m_BackFillColor;

		#endregion

		#region constructor

		/// <summary>
		/// Class constructor
		/// </summary>
		/// <param name="device">The hosting UserControl.</param>
		public Shape(UserControl device):base(device)
		{
		}

		#endregion

		#region public properties

		/// <summary>
		/// Get or set Shape back color.
		/// </summary>
		[RuntimeProperty(Name = "ShapeVE.BackColor")]
		[DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "BackgroundColor")]
		[CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance")]
		[TypeConverter(typeof(ColorConverter))]
		[Editor(typeof(ColorEditor), typeof(UITypeEditor))]
		public uint BackColor
		{
			// Returns the stored back colour; it holds the uint default of 0 until it is set.
			get {return m_BackColor;}
			set 
			{
				// The back colour gets the same check as LineColor, before SetValue is called.
				ValidateColor(value);
			
				//Only if the input parameter is differnt from 
				//the corresponding variable, a raise event will be fired. 
				if (!SetValue(ref m_BackColor, value, "BackColor"))
					throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
			}
		}

		/// <summary>
		/// Get or set shape background fill pattern style.
		/// </summary>
		[RuntimeProperty(Name = "ShapeVE.PatternStyle")]
		[DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "BackgroundFillStyle")]
		[CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance")]
		public EnumPatternStyle BackFillStyle
		{
			// No check is made here, so any EnumPatternStyle value reaches SetValue.
			get {return m_BackFillStyle;}
			// The fill style does not depend on the colours or the line settings, so it can be set
			// in any order relative to them.
			set 
			{			
				//Only if the input parameter is differnt from 
				//the corresponding variable, a raise event will be fired. 
				if (!SetValue(ref m_BackFillStyle, value, "BackFillStyle"))
					throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
			}
		}


		/// <summary>
		/// Get or set Shape back display color.
		/// </summary>
		[RuntimeProperty(Name = "ShapeVE.PatternColor")]
		[DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "BackgroundFillColor")]
		[CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance")]
		[TypeConverter(typeof(ColorConverter))]
		[Editor(typeof(ColorEditor), typeof(UITypeEditor))]
		public uint BackFillColor
		{
			// The pattern colour is stored apart from BackColor, so the two can differ.
			get {return m_BackFillColor;}
			set 
			{
				// The pattern colour is checked just like BackColor before it is stored.
				ValidateColor(value);
			
				//Only if the input parameter is differnt from 
				//the corresponding variable, a raise event will be fired. 
				if (!SetValue(ref m_BackFillColor, value, "BackFillColor"))
					throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
			}
		}

		#endregion
	}
}
