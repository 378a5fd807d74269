/*
 * Keeps a shared static list of device clipboard entries for the designer. Copy and Cut both clear
 * the list and refill it from the caller's list, GetData hands back the stored list, and IsEmpty
 * reports whether anything is held. DeviceClipboardData carries one device with its position,
 * width, height, z-index and a text payload, plus a second device property set on paste.
 */
using System.Collections.Generic;
using JALROTIX.CommonLibrary;
using JALROTIX.CommonLibrary.Runtime;

namespace JALROTIX.CommonLibrary.Designtime
{	
	public static class DeviceClipboard 
	{
    private static List<DeviceClipboardData> m_Data { get; set; }

		static DeviceClipboard()
		{
			m_Data = new List<DeviceClipboardData>();
		}

		public static void Reset()
		{
			m_Data.Clear();
		}
		
		/// <summary>
		/// Copies all device data into clipboard.
		/// </summary>
		public static void Copy(List<DeviceClipboardData> devices)
		{
			Reset();
			m_Data.AddRange(devices);
		}

    /// <summary>
    /// Cuts all device data into clipboard.
    /// </summary>
    public static void Cut(List<DeviceClipboardData> devices)
    {
      Copy(devices);
    }

		public static List<DeviceClipboardData> GetData()
		{
			// Returns the stored list itself rather than a copy, so any change the caller makes to
			// it changes the clipboard contents.
			return m_Data;	
		}

		public static bool IsEmpty()
		{
			return (m_Data.Count == 0);
		}

	}
	
	[System.Serializable]
	public class DeviceClipboardData
	{
    public Device copiedDevice { get; set; }
    public System.Drawing.Point copiedDevicePos { get; set; }
    public int copiedDeviceWidth { get; set; }
    public int copiedDeviceHeight { get; set; }
    public int copiedDeviceZIndex { get; set; }
    public string copiedObjectData { get; set; }
		public Device pastedDevice { get; set; }

		public DeviceClipboardData()
		{

		}

	}

	public static class PVcClipBoardFormats
	{
		public static string PVC_CBF_SCREEN_FORMAT = "PVc_Screen_ClipboardFormat";
		public static string PVC_CBF_EXTERNAL_TAG_FORMAT = "PVc_ExtTag_ClipboardFormat";
		public static string PVC_CBF_MEMORY_TAG_FORMAT = "PVc_MemTag_ClipboardFormat";
	}
}
