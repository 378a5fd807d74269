/*
 * Bundles one action request: a verb GUID, the CIP object it targets, and a CCWProxy from which
 * the connected controller is reached. Name is looked up from Verb each time it is read, so
 * changing Verb also changes Name.
 */
using TorvaZa.ConnectedComponentsWorkbench.DeviceConfigurationServiceInterface;
using System;
using TorvaZa.ConnectedComponentsWorkbench.Micro800Controller;
using TorvaZa.ConnectedComponentsWorkbench.InfoModelBase;
using TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsMetadata;

namespace TorvaZa.ConnectedComponentsWorkbench.Micro800DeviceDetailsDataModel
{
    public sealed class ConfigAction : IConfigAction
    {
        public ConfigAction(Guid verb, CCWProxy parms, ICIPObject cipObj)
        {
            this.CIPObject = cipObj;
            Verb = verb;
            this.params_ = parms;
        }

        public ICIPObject CIPObject
        {
            get;
            set;
        }

        public CCWProxy CCWProxy
        {
            get
            {
                return params_;
            }
        }

        public Guid Verb
        {
            get;
            set;
        }
        /// <summary>
        /// Returns null when no proxy was supplied; otherwise returns whatever the proxy's Optimus
        /// property holds.
        /// </summary>
        public IMicro800ConnectedController GetController()
        {
            if (CCWProxy != null)
            {
                return CCWProxy.Optimus;
            }
            return null;
        }

        public string Name
        {
            get
            {
                return SuperTDB.Instance.GetActionNameFromGuid(Verb);
            }
        }

        CCWProxy params_;
    }
}
