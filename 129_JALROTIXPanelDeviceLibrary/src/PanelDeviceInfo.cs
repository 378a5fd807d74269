/*
 * Describes one kind of panel device: its display name, category, bitmap, device enum, type and
 * name strings, and design-time type. It implements custom serialization through ISerializable.
 * The public constructor fills seven values from its arguments and sets DesignTimeVisible to true
 * and MultiPointDevice to false, so those flags change only through their setters or
 * deserialization. GetObjectData writes all nine properties under fixed keys, and the
 * serialization constructor reads the same keys back. A key renamed or added on one side must
 * therefore be matched on the other.
 */
using JALROTIX.PanelDeviceLibrary.Designtime;
using System;
using System.Windows.Forms;
using System.Runtime.Serialization;

namespace JALROTIX.PanelDeviceLibrary
{
	[Serializable]
	public class PanelDeviceInfo : ISerializable
	{
		#region Properties

		public string DisplayName { get; set; }
		public string Category { get; set; }
		public string Bitmap { get; set; }
		public DeviceManager.EnumPanelDeviceType DeviceEnum { get; set; }
		public string DeviceType { get; set; }
		public string DeviceName { get; set; }
		public Type DesignTimeType { get; set; }
		public bool DesignTimeVisible { get; set; }
		public bool MultiPointDevice { get; set; }

		#endregion

		#region C'Tors

		/// <summary>
		/// Initializes panel device info.
		/// </summary>
		public PanelDeviceInfo(string displayName, string category, DeviceManager.EnumPanelDeviceType deviceEnum,
							string bitmap, string deviceType, string deviceName, Type designTimeType)
		{
			DisplayName = displayName;
			Category = category;
			Bitmap = bitmap;
			DeviceEnum = deviceEnum;
			DeviceType = deviceType;
			DeviceName = deviceName;
			DesignTimeType = designTimeType;
			// Both flags get defaults here because neither has a constructor parameter.
			DesignTimeVisible = true;
			MultiPointDevice = false;
		}

		/// <summary>
		/// Initializes panel device info.
		/// </summary>
		internal PanelDeviceInfo(SerializationInfo info, StreamingContext context)
		{
			// String-valued entries are read with the as operator, so a stored null comes back as
			// null instead of failing.
			DisplayName = info.GetValue("DisplayName", typeof(string)) as string;
			Category = info.GetValue("Category", typeof(string)) as string;
			Bitmap = info.GetValue("Bitmap", typeof(string)) as string;
			// Enum and bool entries are unboxed with direct casts, because the as operator cannot
			// produce a value type.
			DeviceEnum = (DeviceManager.EnumPanelDeviceType)info.GetValue("DeviceEnum", typeof(DeviceManager.EnumPanelDeviceType));
			DeviceType = info.GetValue("DeviceType", typeof(string)) as string;
			DeviceName = info.GetValue("DeviceName", typeof(string)) as string;
			DesignTimeType = info.GetValue("DesignTimeType", typeof(Type)) as Type;
			DesignTimeVisible = (bool)info.GetValue("DesignTimeVisible", typeof(bool));
			MultiPointDevice = (bool)info.GetValue("MultiPointDevice", typeof(bool));
		}

		#endregion

		#region ISerializable

		void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
		{
			// A null info is skipped, so the call then writes nothing and raises no error of its
			// own.
			if (info != null)
			{
				info.AddValue("DisplayName", DisplayName);
				info.AddValue("Category", Category);
				info.AddValue("Bitmap", Bitmap);
				info.AddValue("DeviceEnum", DeviceEnum);
				info.AddValue("DeviceType", DeviceType);
				info.AddValue("DeviceName", DeviceName);
				info.AddValue("DesignTimeType", DesignTimeType);
				info.AddValue("DesignTimeVisible", DesignTimeVisible);
				info.AddValue("MultiPointDevice", MultiPointDevice);
			}
		}

		#endregion
	}
}
