using System;
using System.Collections.Generic;

namespace TORLELIX.ServicesProvider
{
    /// <summary>
    /// Process-wide registry of the services the editor layers look up by contract type
    /// (data managers, profile manager, module extension manager, dispatcher).
    /// </summary>
    public sealed class BelmemexServicesProvider
    {
        private static readonly BelmemexServicesProvider instance_ = new BelmemexServicesProvider();

        private readonly Dictionary<Type, object> services_ = new Dictionary<Type, object>();

        private readonly Dictionary<string, Tuple<ushort, ushort>> catalogRevisions_ =
            new Dictionary<string, Tuple<ushort, ushort>>();

        private readonly object lock_ = new object();

        private BelmemexServicesProvider()
        {
        }

        public static BelmemexServicesProvider Instance
        {
            get { return instance_; }
        }

        /// <summary>
        /// Registers (or replaces, or with null removes) the service for a contract type. Called by
        /// the package that hosts the editor when it initializes.
        /// </summary>
        public void AddService(Type serviceType, object service)
        {
            lock (lock_)
            {
                if (service == null)
                {
                    services_.Remove(serviceType);
                }
                else
                {
                    services_[serviceType] = service;
                }
            }
        }

        /// <summary>
        /// Returns the service registered for the type, or null when none is registered.
        /// </summary>
        public object GetServiceProvider(Type serviceType)
        {
            lock (lock_)
            {
                object service;
                return services_.TryGetValue(serviceType, out service) ? service : null;
            }
        }

        /// <summary>
        /// Records the firmware revision chosen for a catalog item.
        /// </summary>
        public void AddCatalogIdAndRevision(string catalogId, ushort major, ushort minor)
        {
            lock (lock_)
            {
                catalogRevisions_[catalogId] = Tuple.Create(major, minor);
            }
        }
    }
}
