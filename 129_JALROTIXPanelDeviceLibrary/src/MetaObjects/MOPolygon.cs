using System;
using System.ComponentModel;
using System.Windows.Forms;
using JALROTIX.PanelDeviceLibrary.Designtime.TypeConverters;
using JALROTIX.CommonLibrary.Designtime.ComponentModel;
using JALROTIX.PVcCommonLibrary;
using JALROTIX.PVcCommonLibrary.Designtime;
using JALROTIX.PVcCommonLibrary.Designtime.Enumerations;
using JALROTIX.PVcCommonLibrary.Designtime.TypeConverters;

namespace JALROTIX.PanelDeviceLibrary.MetaObjects
{
    /// <summary>
	/// Design time Polygon meta object class.
	/// </summary>
	public class MOPolygon:Shape
	{
		#region private data members

		/// <summary>
		/// The name of the tag whose state will control polygon visibility.
		/// </summary>
		private string m_VisibilityTag = string.Empty;

		#endregion

		#region constructor

		/// <summary>
		/// Class constructor
		/// </summary>
		/// <param name="device">The hosting AXControl.</param>
		public MOPolygon(UserControl device):base(device)
		{
		}

		#endregion

		#region public properties

		/// <summary>
		/// Get or set the tag whose state will control polygon visibility.
		/// </summary>
		[RuntimeProperty(Name = "Visible..snk")]
		[DisplayNameEx(typeof(PVcPanelDeviceLibStrRes), "VisibilityTag")]
		[CategoryEx(typeof(PVcPanelDeviceLibStrRes), "Connections")]
		[TypeConverter(typeof(TagConverter))]
		public string VisibilityTag
		{
			// Starts as string.Empty rather than null.
			get {return m_VisibilityTag;}
			// The tag name reaches SetValue without any check. Apart from what it inherits from
			// Shape, this is the polygon's only property.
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
			return PVcPanelDeviceLibStrRes.MOPolygon;
		}

		#endregion
	}
}
