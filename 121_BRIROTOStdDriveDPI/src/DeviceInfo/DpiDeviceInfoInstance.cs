using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using BRIROTO.BasicObjects.Extensions;
using BRIROTO.DataModel.UseComm;
using BRIROTO.UseComm.Dpi;
using ElnoVan;

namespace BRIROTO.StdDrive.DPI.DeviceInfo
{
	/// <summary>
	/// This holds the value objects of one component instance and the list of its flash objects.
	/// </summary>
	internal class DpiDeviceInfoInstance : IDpiDeviceInfoInstance
	{
		internal DpiDeviceInfoClass m_owner;

		private DpiNameValue m_componentName;
		private DpiRevisionValue m_componentRevision;
		private DpiChangeNumberValue m_componentChangeNum;
		private DpiSerialNumValue m_componentSerialNum;
		private DpiFlashInstanceCountValue m_componentFlashObjCount;


		// class variables
		private List<IDpiFlashInstance> m_flashObjects = new List<IDpiFlashInstance>();


		// --------------------------------------------------------------------------------
		// <summary>
		//	Constructor
		// </summary>
		// --------------------------------------------------------------------------------
		public DpiDeviceInfoInstance(DpiDeviceInfoClass owner, byte instance)
		{
			this.m_owner = owner;
			ComponentInstance = instance;

			this.m_componentName = new DpiNameValue(this);
			this.m_componentRevision = new DpiRevisionValue(this);
			this.m_componentChangeNum = new DpiChangeNumberValue(this);
			this.m_componentSerialNum = new DpiSerialNumValue(this);
			this.m_componentFlashObjCount = new DpiFlashInstanceCountValue(this);

			// The read-only wrapper views m_flashObjects directly, so changes made by
			// UpdateFlashObjectList show through FlashObjects without replacing the property.
			FlashObjects = new ReadOnlyCollection<IDpiFlashInstance>(m_flashObjects);
		}



		// --------------------------------------------------------------------------------
		//	PUBLIC properties
		// --------------------------------------------------------------------------------

		/// <summary>
		/// Returns owner (Device Info Class) of Instance
		/// </summary>
		public IDpiDeviceInfoClass Owner
		{
			[System.Diagnostics.DebuggerStepThrough]
			get { return m_owner; }
		}

		/// <summary>
		/// Gets the zero-based instance number
		/// </summary>
		public byte ComponentInstance
		{
			get;
			private set;
		}

		/// <summary>
		/// Returns the IDpiNameValue object containing the name of the object
		/// </summary>
		public IDpiNameValue Name
		{
			[System.Diagnostics.DebuggerStepThrough]
			get { return this.m_componentName; }
		}

		/// <summary>
		/// Returns the IDpiRevisionValue object containing the revision of the Object
		/// </summary>
		public IDpiRevisionValue Revision
		{
			[System.Diagnostics.DebuggerStepThrough]
			get { return this.m_componentRevision; }
		}

		/// <summary>
		/// Returns the IDpiChangeNumberValue object containing the change number of the Object
		/// </summary>
		public IDpiChangeNumberValue ChangeNumber
		{
			[System.Diagnostics.DebuggerStepThrough]
			get { return this.m_componentChangeNum; }
		}

		/// <summary>
		/// Returns the IDpiFlashInstanceCountValue object containing the number 
		/// of flash objects in this component
		/// </summary>
		public IDpiFlashInstanceCountValue FlashObjectCount
		{
			[System.Diagnostics.DebuggerStepThrough]
			get { return this.m_componentFlashObjCount; }
		}

		/// <summary>
		/// Returns the IDpiSerialNumValue object containing the serial number 
		/// </summary>
		public IDpiSerialNumValue SerialNumber
		{
			[System.Diagnostics.DebuggerStepThrough]
			get { return this.m_componentSerialNum; }
		}

		/// <summary>
		/// Returns the collection of the IDpiFlashInstance objects
		/// </summary>
		public ReadOnlyCollection<IDpiFlashInstance> FlashObjects
		{
			get;
			private set;
		}



		// --------------------------------------------------------------------------------
		//	INTERNAL functions
		// --------------------------------------------------------------------------------

		/// <summary>
		/// internal use only
		/// </summary>
		internal void UpdateFlashObjectList(byte count, ushort firstObject)
		{
			// Existing flash objects are queued and reused in their old order, so references held
			// elsewhere stay in the list. Only the shortfall is created new.
			Queue<IDpiFlashInstance> flashObjQ = new Queue<IDpiFlashInstance>(this.m_flashObjects);
			this.m_flashObjects.Clear();

			// A count of 0 empties the list. Old objects beyond count are dropped.
			for (int i = 0; i < count; i++)
			{
				IDpiFlashInstance newInstance;

				// Reused objects are renumbered. For example, count 3 with firstObject 10 gives
				// instances 10, 11 and 12.
				if (flashObjQ.Count > 0)
				{
					newInstance = flashObjQ.Dequeue();
					(newInstance as DpiFlashInstance).FlashObjectInstance = firstObject;
				}
				else
				{
					newInstance = new DpiFlashInstance(this, firstObject);
				}

				this.m_flashObjects.Add(newInstance);
				// In an unchecked context a ushort past 65535 wraps to 0.
				firstObject++;
			}
		}
	}
}
