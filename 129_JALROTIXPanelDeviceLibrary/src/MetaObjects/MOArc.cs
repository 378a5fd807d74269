using System;
using System.ComponentModel;
using System.Windows.Forms;
using JALROTIX.PanelDeviceLibrary.Designtime.TypeConverters;
using JALROTIX.CommonLibrary.Designtime.ComponentModel;
using JALROTIX.PVcCommonLibrary;
using JALROTIX.PVcCommonLibrary.Designtime;
using JALROTIX.PVcCommonLibrary.Designtime.Enumerations;

namespace JALROTIX.PanelDeviceLibrary.MetaObjects
{
	/// <summary>
	/// Design time Arc meta object class.
	/// </summary>
	public class MOArc:Line
	{
		#region private data members

		/// <summary>
		/// The minimum angle of the arc in degrees.
		/// </summary>
		private float m_MinAngle;

		/// <summary>
		/// The maximum angle of the arc in degrees.
		/// </summary>
		private float m_MaxAngle = 90;

		/// <summary>
		/// The name of the tag whose state will control arc visibility.
		/// </summary>
		private string m_VisibilityTag = string.Empty;

		#endregion

		#region constructor

		/// <summary>
		/// Class constructor
		/// </summary>
		/// <param name="device">The hosting AXControl.</param>
		public MOArc(UserControl device):base(device)
		{
		}

		#endregion

		#region public properties

		/// <summary>
		/// Get or set arc minimum angle.
		/// </summary>
		[RuntimeProperty(Name = "ShapeVE.MinAngle")]
		[DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "MinimumAngle")]
		[CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance")]
		public float MinAngle
		{
			// Starts at 0, so a new arc spans from 0 to 90 degrees.
			get {return m_MinAngle;}
			set 
			{
				// The range is -360 to 360 inclusive. The arc inherits from Line rather than
				// Shape, so it has no fill properties.
				ValidateNumber(-360, 360, value);
			
				//Only if the input parameter is differnt from 
				//the corresponding variable, a raise event will be fired. 
				if (!SetValue(ref m_MinAngle, value, "MinAngle"))
					throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
			}
		}

		/// <summary>
		/// Get or set arc maximum angle.
		/// </summary>
		[RuntimeProperty(Name = "ShapeVE.MaxAngle")]
		[DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "MaximumAngle")]
		[CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Appearance")]
		public float MaxAngle
		{
			// Starts at 90 degrees.
			get {return m_MaxAngle;}
			set 
			{
				// Uses the same -360 to 360 check as MinAngle and does not compare the two angles.
				ValidateNumber(-360, 360, value);
			
				//Only if the input parameter is differnt from 
				//the corresponding variable, a raise event will be fired. 
				if (!SetValue(ref m_MaxAngle, value, "MaxAngle"))
					throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
			}
		}

		/// <summary>
		/// Get or set the tag whose state will control arc visibility.
		/// </summary>
		[RuntimeProperty(Name = "Visible..snk")]
		[DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "VisibilityTag")]
		[CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Connections")]
		[TypeConverter(typeof(TagConverter))]
		public String VisibilityTag
		{
			// Starts as string.Empty rather than null.
			get {return m_VisibilityTag;}
			// The tag name gets no check before SetValue.
			set 
			{
				//Only if the input parameter is differnt from 
				//the corresponding variable, a raise event will be fired. 
				if (!SetValue(ref m_VisibilityTag, value, "VisibilityTag"))
					throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
			}
		}

		#endregion

		#region public methods

		/// <summary>
		/// Get the meta object component name.
		/// </summary>
		/// <returns>The meta object component name.</returns>
		public override String GetComponentName()
		{
			// The component name comes from the string resources, not from the class name.
			return PVcPanelDeviceLibStrRes.MOArc;
		}

		#endregion
	}
}
