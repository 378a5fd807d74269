/*
 * Holds one controller's configuration for a controller change: its CIP config objects, TDB info,
 * interrupt setup, resource name and project path. The provider constructor fills these from an
 * IConfigurationProvider. The parameterless one builds an empty object list and TDB info keyed by
 * TDBInfoProvider.Instance.UniqueKey, leaving the other properties null. GetConfigObject finds an
 * object in the list by Guid.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;

namespace TorvaZa.ConnectedComponentsWorkbench.ControllerChange
{
	public class ControllerConfiguration
	{
		private ControllerTDBInfo controllerTDBInfo;
		private List<ICIPConfigObject> cipObjects = new List<ICIPConfigObject>();
		public ControllerConfiguration(IConfigurationProvider provider)
		{
			this.cipObjects = provider.GetConfigObjects();
			this.controllerTDBInfo = provider.GetControllerTDBInfo();
			this.InterruptConfig = new UserInterruptObjects();
			this.ResourceName = provider.GetResourceName();
			this.ProjectPath = string.Empty;
		}

		public ControllerConfiguration()
		{
			this.cipObjects = new List<ICIPConfigObject>();
			this.controllerTDBInfo = new ControllerTDBInfo(TDBInfoProvider.Instance.UniqueKey);
		}
		public List<ICIPConfigObject> CIPObjects 
		{
			get
			{
				return this.cipObjects;
			}
			// A null assignment is ignored and the current list is kept.
			set
			{
				if(value != null)
				this.cipObjects = value;
			}
		}

		public UserInterruptObjects InterruptConfig { get; set; }

		public List<VariableInfo> VariableInfo { get; set; }

		public ControllerTDBInfo TDBInfo
		{
			get
			{
				return this.controllerTDBInfo;
			}
			private set
			{
				if (value != null)
				this.controllerTDBInfo = value;
			}
		}

		public string TargetControllerName {get;set;}

		public object LogicalValueInfo { get; set; }

		public string ResourceName { get; set; }

		public string ProjectPath { get; set; }

		/// <summary>
		/// This method returns config object from cip config object collection using guid 
		/// </summary>
		public ICIPConfigObject GetConfigObject(Guid cipGuid)
		{
			// Guards against a null list, which can only come from the provider constructor; the
			// setter alone never produces one.
			if (this.cipObjects == null)
			{
				return null;
			}

			// Returns the first object whose Guid matches, or null when none matches.
			return this.cipObjects.FirstOrDefault(obj => obj.GetGuid() == cipGuid);
			
		}
		
	}
}
