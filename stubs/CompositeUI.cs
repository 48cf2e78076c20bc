// Stand-in for the part of the Composite UI Application Block that the connector uses.
namespace Microsoft.Practices.CompositeUI
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// A unit of work that holds the services of the builder
    /// </summary>
    public class WorkItem
    {
        private readonly ServiceCollection services = new ServiceCollection();

        /// <summary>
        /// Gets the services of this work item
        /// </summary>
        public ServiceCollection Services
        {
            get { return this.services; }
        }
    }

    /// <summary>
    /// Services, one for each type under which it was added
    /// </summary>
    public class ServiceCollection
    {
        private readonly Dictionary<Type, object> services = new Dictionary<Type, object>();

        /// <summary>
        /// Adds a service under the type TService, replacing the one that was there
        /// </summary>
        public void Add<TService>(TService service)
        {
            this.services[typeof(TService)] = service;
        }

        /// <summary>
        /// Gets the service added under the type TService, or null
        /// </summary>
        public TService Get<TService>() where TService : class
        {
            object service;
            this.services.TryGetValue(typeof(TService), out service);
            return service as TService;
        }
    }
}
