namespace JALROTIX.PanelDeviceLibrary.MetaObjects
{
	using System;
	using System.ComponentModel;
	using JALROTIX.CommonLibrary.Designtime.ComponentModel;

	/// <summary>
	/// Text MetaObject Class
	/// </summary>
	public class MOText : JALROTIX.PanelDeviceLibrary.MetaObjects.TextBox
	{
		/// <summary>
		/// MOText constructor
		/// </summary>
		/// <param name="device">User control display panel which contains this meta object</param>
		public MOText(System.Windows.Forms.UserControl device) : base(device) { }

		#region "Properties"

		#region Private Fields

		private string m_VisibilityTag = string.Empty;

		#endregion

		/// <summary>
		/// This is declared the same way as VisibilityTag on MONumericDisplay, including the
		/// runtime name, so both elements expose visibility binding under one runtime property.
		/// </summary>
		[TypeConverter(typeof(JALROTIX.PanelDeviceLibrary.Designtime.TypeConverters.TagConverter))]
		[CategoryExAttribute(typeof(PVcPanelDeviceLibStrRes), "Connections")]
		[RuntimePropertyAttribute(Name = "Visible..snk")]
		[DisplayNameExAttribute(typeof(PVcPanelDeviceLibStrRes), "VisibilityTag")]
		public string VisibilityTag
		{
			get { return m_VisibilityTag; }
			set
			{
				// A SetValue failure becomes an exception, so the property grid reports the
				// rejected value instead of ignoring it.
				if (!SetValue(ref m_VisibilityTag, value, "VisibilityTag"))
				{
					throw new Exception(PVcPanelDeviceLibStrRes.SetValueError);
				}
			}
		}

		#endregion

		/// <summary>
		/// Returns resource string for MetaObject name
		/// </summary>
		/// <returns>Resource string defined for MetaObject name</returns>
		public override string GetComponentName()
		{
			return PVcPanelDeviceLibStrRes.MOText;
		}
	}
}
