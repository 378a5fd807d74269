using TorvaZa.ConnectedComponentsWorkbench.Micro800Controller;
using System;
using System.Linq;
using System.Collections.Generic;

using SELDALOR.Micro800Controller;

using DataAndMetadataRes = SELDALOR.Micro800.Globalization.DataAndMetadataRes;
using DevDataModel = TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;
using DevMetadata = TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
using InfoModel = TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
using ScanManager = SELDALOR.ScanManager.ScanManager;

namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface
{
	/// <summary>
	/// The TrimPotChannelViewModel class
	/// </summary>
	public class TrimPotChannelViewModel : PluginChannelViewModel
	{
		#region Class Members

		/// <summary>
		/// The lower limit property
		/// </summary>
		private ushort? _lowerLimit;

		/// <summary>
		/// The upper limit property
		/// </summary>
		private ushort? _upperLimit;

		/// <summary>
		/// The trimpot value
		/// </summary>
		private int _trimpotValue;

		/// <summary>
		/// The trimpot value transaction
		/// </summary>
		private TrimpotValueUpdateTransaction _updateTripotValueTransaction;

		/// <summary>
		/// The trimpot ID
		/// </summary>
		private int _trimpotID;

		/// <summary>
		/// Specifies whether trimpot value should be updated automatically or not
		/// </summary>
		private bool _isTrimpotValueAutoUpdating;

		#endregion

		#region Properties

		/// <summary>
		/// Gets or sets the trimpot identifier.
		/// </summary>
		/// <value>
		/// The trimpot identifier.
		/// </value>
		public int TrimPotID
		{
			set
			{
				_trimpotID = value;
				NotifyPropertyChanged("TrimPotID");
			}
			get
			{
				return _trimpotID;
			}
		}

		/// <summary>
		/// Gets or sets the lower limit.
		/// </summary>
		/// <value>
		/// The lower limit.
		/// </value>
		public ushort? LowerLimit
		{
			set
			{
                //Tell the parent UPIO that this item has been changed.
                DevDataModel.TrimPot trimPotObject;
                DevDataModel.TrimPotData trimPotDataObject;
                // Looks up the shared trim-pot object and this channel's entry in it; the setter
                // does nothing when no entry is found, so the cached value and the view stay
                // unchanged.
                GetTrimPotData(out trimPotObject, out trimPotDataObject);
                if (trimPotDataObject != null)
                {
                    if (value.HasValue)
                        trimPotDataObject.LowerLimit = value.Value;
                    else
                        trimPotDataObject.LowerLimit = 0xFFFF;
                    DevDataModel.DeviceInfo.Instance.EditedConfiguationChanged(trimPotObject);
					_lowerLimit = value;
					NotifyPropertyChanged("LowerLimit");
					// Both limits are raised because the validation of each one depends on the
					// other.
					NotifyPropertyChanged("UpperLimit");
                }
			}
			get
			{
				// 0xFFFF is read as "no limit set" and shown as an empty field rather than 65535.
				if (_lowerLimit == 0xFFFF)
					return null;
				return _lowerLimit;
			}
		}

		/// <summary>
		/// Gets or sets the upper limit.
		/// </summary>
		/// <value>
		/// The upper limit.
		/// </value>
		public ushort? UpperLimit
		{
			set
			{
                //Tell the parent UPIO that this item has been changed.
                DevDataModel.TrimPot trimPotObject;
                DevDataModel.TrimPotData trimPotDataObject;
                GetTrimPotData(out trimPotObject, out trimPotDataObject);
                if (trimPotDataObject != null)
                {
                    if (value.HasValue)
                        trimPotDataObject.UpperLimit = value.Value;
                    else
                        trimPotDataObject.UpperLimit = 0xFFFF;
                    DevDataModel.DeviceInfo.Instance.EditedConfiguationChanged(trimPotObject);
					_upperLimit = value;
					// Both limits are raised so the ordering check runs again for each of them.
					NotifyPropertyChanged("LowerLimit");
					NotifyPropertyChanged("UpperLimit");
                }
			}
			get
			{
				if (_upperLimit == 0xFFFF)
					return null;
				return _upperLimit;
			}
		}

		/// <summary>
		/// Gets or sets the value.
		/// </summary>
		/// <value>
		/// The value.
		/// </value>
		public int TrimPotValue
		{
			set
			{
				_trimpotValue = value;
				NotifyPropertyChanged("TrimPotValue");
			}
			get
			{
				return _trimpotValue;
			}
		}

		/// <summary>
		/// Sets the is trimpot value automatic updating.
		/// </summary>
		/// <value>
		///   <c>true</c> if [is trimpot value automatic updating]; otherwise, <c>false</c>.
		/// </value>
		private bool IsTrimpotValueAutoUpdating
		{
			set
			{
				_isTrimpotValueAutoUpdating = value;

				if (_isTrimpotValueAutoUpdating)
				{
					//Remove and add to scan manager to avoid duplication
					ConnectedController.Instance.ScanManager.Remove(UpdateTrimpotValueTransaction);
					ConnectedController.Instance.ScanManager.Add(ScanManager.SCAN_TRIMPOT_VALUE_UPDATE, UpdateTrimpotValueTransaction, this);
				}
				else
				{
					ConnectedController.Instance.ScanManager.Remove(UpdateTrimpotValueTransaction);
				}
			}
		}
		/// <summary>
		/// Gets a new instance of scan transaction to update the trimpot value.
		/// </summary>
		/// <value>
		/// The update trimpot value transaction.
		/// </value>
		private TrimpotValueUpdateTransaction UpdateTrimpotValueTransaction
		{
			get
			{
				// Created lazily and then reused, so Remove always receives the same instance that
				// Add registered.
				return (_updateTripotValueTransaction ?? (_updateTripotValueTransaction = new TrimpotValueUpdateTransaction()));
			}
		}
		#endregion

		#region "Trim Pot View Model"
		/// <summary>
		/// Gets the validation error message for the specified property.
		/// </summary>
		/// <param name="propertyName"></param>
		/// <returns></returns>
		protected override string GetValidationError(string propertyName)
		{
			// No range or order error is reported until both cached limits hold a value.
			if ((_lowerLimit != null) && (_upperLimit != null))
			{
				if (propertyName == "LowerLimit")
				{
					// A ushort is never below 0, so in practice this only catches values above
					// 255.
					if (LowerLimit < 0 ||
                        LowerLimit > 255)
					{
						return string.Format(DataAndMetadataRes.TrimpotLowerLimitOutRangeMessage, 0, 255);
					}
					//Verify that the upper limit is higher than the lower limit
					else if (
						(UpperLimit < LowerLimit) &&
						((UpperLimit != null) && (LowerLimit != null))
						)
					{
						return DataAndMetadataRes.TrimpotLowerLimitExceedUpperLimit;
					}
				}
				else if (propertyName == "UpperLimit")
				{
					if (UpperLimit < 0 ||
                        UpperLimit > 255)
					{
						return string.Format(DataAndMetadataRes.TrimpotUpperLimitOutRangeMessage, 0, 255);
					}
					//Verify that the upper limit is higher than the lower limit
					else if (
						(UpperLimit < LowerLimit) &&
						((UpperLimit != null) && (LowerLimit != null))
						)
					{
						return DataAndMetadataRes.TrimpotUpperLimitUnderLowerLimit;
					}
				}
			}

			return null;
		}

		#endregion

		#region Constructors
		/// <summary>
		/// Initializes a new instance of the <see cref="TrimPotChannelViewModel" /> class.
		/// </summary>
		/// <param name="parentViewModel">The parent view model.</param>
		/// <param name="channel">The channel.</param>
		public TrimPotChannelViewModel(UPModuleWithChannelsViewModel parentViewModel, int channel)
			: base(channel)
		{
			ParentViewModel = parentViewModel;
			// Loads the limits and current value as soon as the channel is created, before any
			// online refresh runs.
			UpdateData();
		}
		#endregion
		/// <summary>
		/// Changes the state of the trimpot value automatic updating when the connection
		/// to the controller changes.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
		protected override void ControllerIsOnlineChanged(object sender, EventArgs e)
		{
			base.ControllerIsOnlineChanged(sender, e);
			if (IsOnline)
			{
				IsTrimpotValueAutoUpdating = true;
			}
			else
			{
				IsTrimpotValueAutoUpdating = false;
			}
		}

		/// <summary>
		/// Verifies whether the trimpot objects contains the same trim pot data (by ID) 
		/// but may have different values.
		/// </summary>
		/// <param name="trimpot1">The first trimpot object.</param>
		/// <param name="trimpot2">The second trimpot object.</param>
		/// <returns>true if the objects contains the same trimpot data ids,
		/// false otherwise</returns>
		private bool TrimpotObjectsContainsSameTrimpotDataIDs(DevDataModel.TrimPot trimpot1, DevDataModel.TrimPot trimpot2)
		{
			// Two lists match only when every ID in the first occurs in the second and both have
			// the same count. For example {1,2} and {2,1} match, but {1,1} and {1,2} do not.
			if (trimpot1 != null && trimpot2 != null)
			{
				var tpdataList1 = trimpot1.TrimPots.Select(tpdata => (tpdata));
				var tpdataList2 = trimpot2.TrimPots.Select(tpdata => (tpdata));
				foreach (var tpdata1 in tpdataList1)
				{
					if ((tpdataList2.Any(x => x.ID == tpdata1.ID)) == false)
					{
						//At least one ID doesn't exist  
						return false;
					}
				}
				//Check if the trimpot lists have the same amount of items
				return (tpdataList1.Count() == tpdataList2.Count());
			}
			//At least one trimpot is null
			return false;
		}

		/// <summary>
		/// Gets the trim pot data for the current view model.
		/// </summary>
		/// <param name="trimPotObject">The trim pot object.</param>
		/// <param name="trimPotDataObject">The trim pot data object.</param>
		private void GetTrimPotData(out DevDataModel.TrimPot trimPotObject, out DevDataModel.TrimPotData trimPotDataObject)
		{
			// 0xFFFF is passed as the instance argument when looking up the single trim-pot
			// object.
			trimPotObject = (DevDataModel.DeviceInfo.Instance.FindObject(DevMetadata.SuperTDBConstants.GUID_TrimPot, 0xFFFF) as DevDataModel.TrimPot);

            // While online and not uploading, the live values are read from the controller. They
            // are copied into the stored object only when its entries still line up ID for ID, and
            // each entry takes the value of the uploaded entry with the same ID.
            if (ConnectedControllerInstance.IsOnline && (ConnectedControllerInstance.Uploading == false))
			{
				DevDataModel.TrimPot uploadTrimPotObject = new DevDataModel.TrimPot();
				DevDataModel.DeviceInfo.AdHocUploadCIPObject(uploadTrimPotObject);
				if (TrimpotObjectsContainsSameTrimpotDataIDs(trimPotObject, uploadTrimPotObject))
				{
					//Update scroll view when ID's match, in case a trimpot has been inserted/removed 
					//there is a the need to update
					for (int trimpotObjectIndex = 0; trimpotObjectIndex < trimPotObject.TrimPots.Count; trimpotObjectIndex++)
					{
						var storedTrimPotData = trimPotObject.TrimPots[trimpotObjectIndex];
						storedTrimPotData.Value = uploadTrimPotObject.TrimPots.First(x => x.ID == storedTrimPotData.ID).Value;
					}
				}
			}

			if (trimPotObject != null)
			{
				IEnumerable<DevDataModel.TrimPotData> tpDataEnum = trimPotObject.TrimPots.Where(
					tpdata =>
						{
							//Word 1(0xC6 - C7): 0000 LLLL aaaa cccc
							//Get IO Loc from id - Subtract 1 since Slot can range 0 - number of slots and locSlot can only
							//range (1 - numSlots) 
							int locSlot = ((tpdata.ID & 0x1F00) >> 8) - 1; //Get last 5 bits of first byte from the right
							return locSlot == ParentViewModel.Slot;
						}
				);
				ushort trimpotid = DevDataModel.TrimPot.GetTrimPotID(
					DevDataModel.IOObjectStructureElement.eIOType.UniversalPort,
					(ushort)ParentViewModel.Slot,
					DevDataModel.TrimPot.eTrimPotType.Configuration,
					(uint)ChannelNumber
				);

				// Yields null if this slot has entries but none carries this channel's ID.
				if (tpDataEnum.Count() > 0)
				{
					trimPotDataObject = tpDataEnum.FirstOrDefault(tp => (tp.ID == trimpotid));

					return;
				}
			}
			
			// Null tells callers that this channel has no trim-pot entry; the setters and
			// UpdateData then do nothing.
			trimPotDataObject = null;
		}

		#region Public Methods

		/// <summary>
		/// Updates the data.
		/// </summary>
		public override void UpdateData()
		{
			DevDataModel.TrimPot trimPotObject;
			DevDataModel.TrimPotData trimPotDataObject;
			GetTrimPotData(out trimPotObject, out trimPotDataObject);

			if (trimPotDataObject != null)
			{
				_trimpotID = trimPotDataObject.ID;
				// Backing fields are written directly so the stored values are read back without
				// writing to the device model.
				_lowerLimit = trimPotDataObject.LowerLimit;
				if (_lowerLimit == 0xFFFF) // Reset default values back to 0
					LowerLimit = 0;

				_upperLimit = trimPotDataObject.UpperLimit;
				if (_upperLimit == 0xFFFF) // Reset default values back to 255
					UpperLimit = 255;

				_trimpotValue = trimPotDataObject.Value;
				// Raised explicitly because the fields above were written without going through
				// their setters.
				NotifyPropertyChanged("TrimPotID");
				NotifyPropertyChanged("LowerLimit");
				NotifyPropertyChanged("UpperLimit");
				NotifyPropertyChanged("TrimPotValue");
			}			
		}
		#endregion Public Methods
		/// <summary>
		/// A scan item transaction which when executed will update the trimpot value to
		/// the one that is relative to this view model (channel).
		/// </summary>
		private class TrimpotValueUpdateTransaction : TorvaZa.ConnectedComponentsWorkbench.Micro800Controller.ScanItemTransaction
		{
			/// <summary>
			/// Executes the specified instance of trim pot view model.
			/// </summary>
			/// <param name="obj">The instance of a TrimPotChannelViewModel.</param>
			public override void Execute(object obj)
			{
				// The scan manager passes the view model that was given to Add; any other object
				// is ignored.
				TrimPotChannelViewModel trimPotViewModel=obj as TrimPotChannelViewModel;
				if (trimPotViewModel != null)
				{
					trimPotViewModel.UpdateData();
				}
			}

			/// <summary>
			/// Gets the name of the scan transaction.
			/// </summary>
			/// <value>
			/// The name.
			/// </value>
			public override string Name
			{
				get { return this.GetType().Name; }
			}
		}
	}
}
