/*
 * Keeps service instances keyed by a Type and a string name in a MultiKeyDictionary, and serves
 * the locator, registry and IServiceProvider interfaces from that one store. Every public method
 * forwards to an internal add, get, remove or replace helper. The overloads without a key pass
 * null, which the helpers turn into an empty string, so a service registered without a key is
 * found by a lookup with no key or with an empty key.
 */
using System.Collections.Generic;
using System.Linq;

namespace PM7.Selnorix
{
    public class ServiceContainer : IServiceLocator, IServiceRegistry, System.IServiceProvider
    {
        #region Fields
        private MultiKeyDictionary<System.Type, string, object> _Services;
        #endregion

        #region Properties
        internal MultiKeyDictionary<System.Type, string, object> Services
        {
            get
            {
                _Services = _Services ?? new MultiKeyDictionary<System.Type, string, object>();
                return _Services;
            }
        }
        #endregion

        #region Methods
        internal void AddServiceInstance(object instance, System.Type type, string key)
        {
            // Null becomes string.Empty because the inner Dictionary rejects null keys;
            // registering the same type and key twice throws from Dictionary.Add.
            key = key ?? string.Empty;

            Services.Add(type, key, instance);
        }

        internal object GetServiceInstance(System.Type type, string key)
        {
            object instance = null;

            if (!TryGetServiceInstance(type, key, out instance))
            {
                // The message uses the key as passed, so a failed lookup of a type with no key
                // reads No registered service for the type's name using null subkey.
                throw new ServiceLocationException(Services.KeyMessage("No registered service", type, key));
            }

            return instance;
        }

        internal bool TryGetServiceInstance(System.Type type, string key, out object instance)
        {
            key = key ?? string.Empty;

            return Services.TryGetValue(type, key, out instance);
        }

        internal void RemoveServiceInstance(System.Type type, string key)
        {
            key = key ?? string.Empty;

            Services.Remove(type, key);
        }

        internal void ReplaceServiceInstance(object instance, System.Type type, string key)
        {
            key = key ?? string.Empty;

            // Remove then Add, so replacing works whether or not the service was registered
            // before.
            Services.Remove(type, key);
            Services.Add(type, key, instance);
        }

        public System.Object GetService(System.Type serviceType)
        {
            return GetServiceInstance(serviceType, null);
        }

        public System.Object GetService(System.Type serviceType, string key)
        {
            return GetServiceInstance(serviceType, key);
        }

        public void RegisterService(object instance, System.Type type)
        {
            AddServiceInstance(instance, type, null);
        }

        public void RegisterService(object instance, System.Type type, string key)
        {
            AddServiceInstance(instance, type, key);
        }

        public void ReplaceService(object instance, System.Type type)
        {
            ReplaceServiceInstance(instance, type, null);
        }

        public void ReplaceService(object instance, System.Type type, string key)
        {
            ReplaceServiceInstance(instance, type, key);
        }

        public void UnRegisterService(System.Type type)
        {
            RemoveServiceInstance(type, null);
        }

        public void UnRegisterService(System.Type type, string key)
        {
            RemoveServiceInstance(type, key);
        }

        public System.Object GetInstance(System.Type serviceType)
        {
            return GetServiceInstance(serviceType, null);
        }

        public System.Object GetInstance(System.Type serviceType, string key)
        {
            return GetServiceInstance(serviceType, key);
        }

        /// <summary>
        /// Gathers the instances under this type across every key, dropping repeats of the same
        /// instance, and returns an empty list when none are registered.
        /// </summary>
        public IEnumerable<object> GetAllInstances(System.Type serviceType)
        {
            IEnumerable<object> instances;

            if (Services.TryGetDistinctValues(serviceType, out instances))
            {
                return instances;
            }

            return new List<object>();
        }

        public TService GetInstance<TService>()
        {
            return (TService)GetServiceInstance(typeof(TService), null);
        }

        public TService GetInstance<TService>(string key)
        {
            return (TService)GetServiceInstance(typeof(TService), key);
        }

        public IEnumerable<TService> GetAllInstances<TService>()
        {
            IEnumerable<object> instances;

            if (Services.TryGetDistinctValues(typeof(TService), out instances))
            {
                // Cast is deferred, so an instance that is not a TService throws
                // InvalidCastException only when the sequence is enumerated.
                return instances.Cast<TService>();
            }

            return new List<TService>();
        }


        #endregion
    }
}
