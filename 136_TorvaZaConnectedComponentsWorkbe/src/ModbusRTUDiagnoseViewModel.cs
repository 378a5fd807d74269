/*
 * Presents Modbus RTU serial link diagnostic counters and the unit address for the diagnose slot
 * that is currently selected. UpdateCommObject builds a ModbusSerialLinkObject for that slot. When
 * the controller is online and the upload call succeeds, it stores the object and calls Refresh to
 * notify every bound property. Each counter getter returns 0 while offline or before an object has
 * been stored; otherwise it reads the object's LinkCounters. Online and download mode changes
 * recompute IsAutoUpdating and IsDiagnoseValueEnable before refreshing.
 */
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
using System;

namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface
{
	public class ModbusRTUDiagnoseViewModel : NetworkDiagnosePortViewModelBase
	{
		/// <summary>
		/// Stays null until UpdateCommObject first succeeds, and every counter getter reports 0
		/// while it is null.
		/// </summary>
		private ModbusSerialLinkObject modbusObj;

		public ModbusSerialLinkObject ModbusObject
		{
			get
			{
				return this.modbusObj;
			}
			set
			{
				// Assigning the same reference is a no-op, and the setter raises no change
				// notification, so bound views only update after Refresh.
				if (value != this.modbusObj)
				{
					this.modbusObj = value;
				}
			}
		}

		public bool ResetButtonStatus
		{
			get
			{
			    // Mirrors the guards used elsewhere: a reset needs an online controller and a link
			    // object to clear.
			    return this.IsOnline && this.ModbusObject != null;
			}
		}

		public uint CharactersReceived
		{
			get
			{
				uint result;
				// CheckProjectStatus is true when offline or when ModbusObject is null, so the
				// getter returns 0 instead of dereferencing a missing object; every counter below
				// follows the same pattern.
				if (this.CheckProjectStatus())
				{
					result = 0u;
				}
				else
				{
					result = this.ModbusObject.LinkCounters.CharactersReceived;
				}
				return result;
			}
		}

		public uint FramesReceived
		{
			get
			{
				uint result;
				if (this.CheckProjectStatus())
				{
					result = 0u;
				}
				else
				{
					result = this.ModbusObject.LinkCounters.FramesReceived;
				}
				return result;
			}
		}

		public uint CharactersSent
		{
			get
			{
				uint result;
				if (this.CheckProjectStatus())
				{
					result = 0u;
				}
				else
				{
					result = this.ModbusObject.LinkCounters.CharactersSent;
				}
				return result;
			}
		}

		public uint FramesSent
		{
			get
			{
				uint result;
				if (this.CheckProjectStatus())
				{
					result = 0u;
				}
				else
				{
					result = this.ModbusObject.LinkCounters.FramesSent;
				}
				return result;
			}
		}

		public uint GoodTransactions
		{
			get
			{
				uint result;
				if (this.CheckProjectStatus())
				{
					result = 0u;
				}
				else
				{
					result = this.ModbusObject.LinkCounters.GoodTransactions;
				}
				return result;
			}
		}

		public uint Broadcasts
		{
			get
			{
				uint result;
				if (this.CheckProjectStatus())
				{
					result = 0u;
				}
				else
				{
					result = this.ModbusObject.LinkCounters.Broadcasts;
				}
				return result;
			}
		}

		public uint GoodExceptions
		{
			get
			{
				uint result;
				if (this.CheckProjectStatus())
				{
					result = 0u;
				}
				else
				{
					result = this.ModbusObject.LinkCounters.GoodExceptions;
				}
				return result;
			}
		}

		public uint MismatchErrorrs
		{
			get
			{
				uint result;
				if (this.CheckProjectStatus())
				{
					result = 0u;
				}
				else
				{
					result = this.ModbusObject.LinkCounters.MismatchErrorrs;
				}
				return result;
			}
		}

		public uint BadCRC
		{
			get
			{
				uint result;
				if (this.CheckProjectStatus())
				{
					result = 0u;
				}
				else
				{
					result = this.ModbusObject.LinkCounters.BadCRC;
				}
				return result;
			}
		}

		public uint NoResponse
		{
			get
			{
				uint result;
				if (this.CheckProjectStatus())
				{
					result = 0u;
				}
				else
				{
					result = this.ModbusObject.LinkCounters.NoResponse;
				}
				return result;
			}
		}

		public uint OtherErrors
		{
			get
			{
				uint result;
				if (this.CheckProjectStatus())
				{
					result = 0u;
				}
				else
				{
					result = this.ModbusObject.LinkCounters.OtherErrors;
				}
				return result;
			}
		}

		public short UnitAddress
		{
			get
			{
				short result;
				// Uses the same guard as the counters, so the unit address reads 0 while offline
				// or before the first successful upload.
				if (this.CheckProjectStatus())
				{
					result = 0;
				}
				else
				{
					result = this.ModbusObject.UnitAddress;
				}
				return result;
			}
		}

		public override bool SupportResetCounters
		{
			get
			{
				return true;
			}
		}

		public override void UpdateCommObject()
		{
            // The object is created before the online check; if the controller is offline or the
            // upload returns false, it is dropped and the previously stored object and values stay
            // in place.
            ModbusSerialLinkObject obj = new ModbusSerialLinkObject(CommonDiagnoseFunction.GetSelectedSlot());
            if (this.IsOnline && DeviceInfo.AdHocUploadCIPObject(obj))
            {
                // Writes the field directly; Refresh on the next line is what tells bindings that
                // every counter may have changed.
                this.modbusObj = obj;
                this.Refresh();
            }
		}

        public override void ResetCounters()
        {
            if (this.ModbusObject == null)
            {
                return;
            }

            // No Refresh follows, so the displayed counters change only after the next
            // UpdateCommObject.
            DeviceInfo.AdHocGetandClearCIPObject(this.ModbusObject);
        }

        public override void Refresh()
        {
            // These strings must match the property names exactly, including the MismatchErrorrs
            // spelling, or that binding never updates.
            NotifyPropertyChanged("CharactersReceived");
            NotifyPropertyChanged("FramesReceived");
            NotifyPropertyChanged("CharactersSent");
            NotifyPropertyChanged("FramesSent");
            NotifyPropertyChanged("GoodTransactions");
            NotifyPropertyChanged("Broadcasts");
            NotifyPropertyChanged("GoodExceptions");
            NotifyPropertyChanged("MismatchErrorrs");
            NotifyPropertyChanged("BadCRC");
            NotifyPropertyChanged("NoResponse");
            NotifyPropertyChanged("OtherErrors");
            NotifyPropertyChanged("UnitAddress");
            NotifyPropertyChanged("IsDiagnoseValueEnable");
            NotifyPropertyChanged("ResetButtonStatus");
        }

		protected override void ControllerIsOnlineChanged(object sender, EventArgs e)
		{
			base.ControllerIsOnlineChanged(sender, e);
		    // The chained assignment gives both flags the same value, which is true only when
		    // online, the view is visible and the diagnose and comms configurations match.
		    IsAutoUpdating =
		        IsDiagnoseValueEnable = IsOnline && IsViewVisible && CheckIsSameConfiguration();
			
			this.Refresh();
		}

		private bool CheckProjectStatus()
		{
			// True means "no data to show"; every getter above maps it to 0.
			return (!base.IsOnline || this.ModbusObject == null);
		}

		protected override void OnDownloadingModeChanged(object sender, EventArgs e)
		{
			base.OnDownloadingModeChanged(sender, e);
		    IsAutoUpdating =
		        IsDiagnoseValueEnable = IsOnline && IsViewVisible && CheckIsSameConfiguration();
			this.Refresh();
		}

		protected override bool CheckIsSameConfiguration()
		{
			return CommonDiagnoseFunction.IsSameConfiguration();
		}
	}
}
