using System.Collections.ObjectModel;

using DevDataModel = TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;
using DevMetadata = TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
using InfoModel = TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;

namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface
{
	/// <summary>
	/// The UPModuleWithChannelsViewModel class
	/// </summary>
	public class UPModuleWithChannelsViewModel : CCWViewModelBase
	{
		#region Class Members
		/// <summary>
		/// The Universal port device
		/// </summary>
		private readonly PluginDevice _pluginDevice;

		/// <summary>
		/// The universal port slot number
		/// </summary>
		private readonly int _slot;

		#endregion

		#region Properties
		/// <summary>
		/// Gets the universal port slot number.
		/// </summary>
		/// <value>
		/// The slot.
		/// </value>
		public int Slot
		{
			get { return _slot; }
		}


		/// <summary>
		/// Gets or sets the universal port io config.
		/// </summary>
		/// <value>
		/// The universal port io config.
		/// </value>
		public DevDataModel.IOConfig IOConfig { get; private set; }

		/// <summary>
		/// Gets or sets the universal port io object.
		/// </summary>
		/// <value>
		/// The universal port io object.
		/// </value>
		public DevDataModel.IOObjectUP IOObjectUP { get; private set; }

		/// <summary>
		/// Gets the universal port channels.
		/// </summary>
		/// <value>
		/// The channel items.
		/// </value>
		public ObservableCollection<PluginChannelViewModel> ChannelItems { get; private set; }
		
		/// <summary>
		/// Gets or sets the universal port module.
		/// </summary>
		/// <value>
		/// The model.
		/// </value>
		protected InfoModel.IUPModule UPModule { get; private set; }


		/// <summary>
		/// Gets a value indicating whether this instance is data available.
		/// </summary>
		/// <value>
		/// <c>true</c> if this instance is data available; otherwise, <c>false</c>.
		/// </value>
		public bool IsDataAvailable
		{
			get
			{
				// Data is available only when the UP I/O object exists and its data element holds
				// at least one byte.
				return (
					(IOObjectUP != null) &&
					(IOObjectUP.DataElement != null) &&
					(IOObjectUP.DataElement.Data) != null && (IOObjectUP.DataElement.Data.Length > 0)
					);
			}
		}

		/// <summary>
		/// Gets the Number Of Channels.
		/// </summary>
		/// <value>
		/// The number of channels.
		/// </value>
		public int NumOfChannels
		{
			get
			{
				InfoModel.IUPIOModule ioModule = UPModule as InfoModel.IUPIOModule;
				if(ioModule != null)
				{
					// An I/O module counts its input and output configuration channels together,
					// so outputs take the indices after the inputs.
					return (ioModule.NumInputConfigChan + ioModule.NumOutputConfigChan);
				}
				InfoModel.IUPTrimPot trimPotModule = UPModule as InfoModel.IUPTrimPot;
				if(trimPotModule != null)
				{
					return (trimPotModule.NumInputChan);
				}
				// An unknown or missing module gives 0, so the constructor creates no channels.
				return 0;
			}
		}
		#endregion

		#region Constructors
		/// <summary>
		/// Initializes a new instance of the <see cref="UPModuleWithChannelsViewModel"/> class.
		/// </summary>
		/// <param name="slot">The slot.</param>
		/// <param name="physicalID">The physical identifier.</param>
		public UPModuleWithChannelsViewModel(int slot, ushort physicalID)
		{
			ChannelItems = new ObservableCollection<PluginChannelViewModel>();
			_slot = slot;
			// The physical ID is cast straight to PluginDevice, and the value chooses which
			// channel view model is built.
			_pluginDevice = (PluginDevice)physicalID;

			// For a slot that is not a valid UP slot, IOConfig, IOObjectUP and UPModule all stay
			// null, which leaves NumOfChannels at 0.
			if (DevMetadata.PPICDConstants.IsValidUPSlot((ushort)this.Slot))
			{
				IOConfig = DevDataModel.DeviceInfo.Instance.FindObject<DevDataModel.IOConfig>(
					cfgObj => (cfgObj.GetGuid() == DevMetadata.SuperTDBConstants.GUID_IOConfig)
				);
				if (IOConfig != null)
				{
					IOObjectUP = IOConfig.FindModule(DevDataModel.IOObjectStructureElement.eIOType.UniversalPort, Slot) as DevDataModel.IOObjectUP;
				}

				var upConfig = DevDataModel.DeviceInfo.Instance.FindObject<DevDataModel.UniversalPortConfig>(
					obj => (obj.GetGuid() == DevMetadata.SuperTDBConstants.GUID_UPConfig)
				);

				// The bounds check stops Modules[Slot] from being indexed past the end when the
				// configuration lists fewer modules than the slot number.
				if (upConfig != null && upConfig.Modules != null && Slot < upConfig.Modules.Length)
				{
					UPModule = upConfig.Modules[Slot].UPModule;
				}
				else
				{
					UPModule = null;
				}
			}
			// NumOfChannels is read again on every pass, but it depends only on UPModule, which is
			// set before the loop.
			for (int channelIndex = 0; channelIndex < NumOfChannels; channelIndex++)
			{
				if ((_pluginDevice == PluginDevice.IF2) || (_pluginDevice == PluginDevice.IF4))
				{
					ChannelItems.Add(new IFChannelViewModel(this, channelIndex));
				}
				else if (_pluginDevice == PluginDevice.OF2)
				{
					ChannelItems.Add(new OFChannelViewModel(this, channelIndex));
				}
				else if (_pluginDevice == PluginDevice.RTD2)
				{
					ChannelItems.Add(new RTDChannelViewModel(this, channelIndex));
				}
				else if (_pluginDevice == PluginDevice.TC2)
				{
					ChannelItems.Add(new TCChannelViewModel(this, channelIndex));
				}
				else if (_pluginDevice == PluginDevice.Trimpot6)
				{
					ChannelItems.Add(new TrimPotChannelViewModel(this, channelIndex));
				}
			}
			// Each channel constructor has already called UpdateData, so every channel loads its
			// data twice.
			UpdateDataObjects();
		}
		#endregion

		/// <summary>
		/// Updates the data of the view model channels
		/// </summary>
		public void UpdateDataObjects()
		{
			for (int index = 0; index < ChannelItems.Count; index++)
			{
				ChannelItems[index].UpdateData();
			}
		}
	}
}
