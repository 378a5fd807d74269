/*
 * Base for presenters bound to one driver object, which is found in DeviceInfo by a class ID that
 * subclasses supply and an instance number passed to the constructor. The object is looked up
 * again whenever the instance changes or the configuration objects are reloaded. OnDataRefreshed
 * is raised whenever that lookup yields a different reference.
 */
using System;
using Micro800CommunicationWrapper;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;
using SELDALOR.Micro800.Globalization;
using SELDALOR.UIHelper;

namespace TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationPresenterInterface
{
    public abstract class DriverPresenterBase : ConfigPresenter
    {
        private CIPObject driverObject;

        protected abstract Guid DriverClassID
        {
            get;
        }

        public DriverPresenterBase(ushort instance )
        {
            Instance = instance;
        }

        /// <summary>
        /// Starts at 65535, so the constructor triggers a lookup for any other instance value. That
        /// lookup reads DriverClassID before the derived constructor body runs. Passing 65535
        /// defers the lookup until GetConfigObjects.
        /// </summary>
        ushort instance = 65535;
        private  ushort Instance
        {
            get
            {
                return instance;
            }
            set
            {
                if (value == instance)
                    return;
                instance = value;
                GetDriverObject();
            }
        }

        protected CIPObject DriverObject
        {
            get
            {
                return driverObject;
            }
            private set
            {
                // Compares by reference, so finding the same object again raises no refresh, while
                // a different object or a null result does.
                if (!Object.ReferenceEquals(value, driverObject))
                {
                    driverObject = value;
                    this.OnDataRefreshed(EventArgs.Empty);
                }
            }
        }

        protected override void  GetConfigObjects()
        {
            base.GetConfigObjects();
            GetDriverObject();
        }

        private void GetDriverObject()
        {
            // If the found object is not a CIPObject, the as cast yields null and clears
            // DriverObject.
            DriverObject = DeviceInfo.Instance.FindObject(DriverClassID, Instance) as CIPObject;
        }
    }
}
