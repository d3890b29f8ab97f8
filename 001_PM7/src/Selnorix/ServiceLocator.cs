/*
 * Holds the process-wide service locator and adds extension methods that build typed registration,
 * lookup and factory calls on top of IServiceLocator. Current creates a ServiceContainer on first
 * read unless another locator was assigned. Registering and replacing need a locator that is also
 * an IServiceRegistry, and they go through ServiceRegistry, which throws otherwise. Factories are
 * themselves services: RegisterSimpleFactory stores an IClassFactory under that interface type,
 * and NewInstance looks it up again and asks it for an object.
 */
namespace PM7.Selnorix
{
    public static class ServiceLocator
    {
        #region Fields
        private static IServiceLocator _Current;
        #endregion

        #region Properties
        public static IServiceLocator Current
        {
            get
            {
                // Assigning null makes the next read create a fresh, empty ServiceContainer.
                _Current = _Current ?? new ServiceContainer();
                return _Current;
            }
            set { _Current = value; }
        }
        #endregion

        #region Methods
        public static IClassFactory<TClass> GetClassFactory<TClass>(this IServiceLocator locator)
        {
            return locator.GetInstance<IClassFactory<TClass>>();
        }

        public static IClassFactory<TClass> GetClassFactory<TClass>(this IServiceLocator locator, string key)
        {
            return locator.GetInstance<IClassFactory<TClass>>(key);
        }

        /// <summary>
        /// With a ServiceContainer as locator, a missing factory for TClass under the empty key
        /// throws ServiceLocationException.
        /// </summary>
        public static TClass NewInstance<TClass>(this IServiceLocator locator)
        {
            return locator.GetClassFactory<TClass>().NewInstance();
        }

        public static TClass NewInstance<TClass>(this IServiceLocator locator, string key)
        {
            return locator.GetClassFactory<TClass>(key).NewInstance();
        }

        /// <summary>Registers a simple interface type with a simple class type.</summary>
        public static IClassFactory<TInterface> RegisterSimpleFactory<TInterface, TClass>(this IServiceLocator locator)
            where TClass : TInterface, new()
        {
            IClassFactory<TInterface> factory = new SimpleClassFactory<TInterface, TClass>();
            // Registration uses Add, so with a ServiceContainer a second factory for the same
            // interface and key throws; ReplaceService swaps one instead.
            locator.RegisterService<IClassFactory<TInterface>>(factory);
            return factory;
        }

        public static IClassFactory<TInterface> RegisterSimpleFactory<TInterface, TClass>(this IServiceLocator locator, string key)
            where TClass : TInterface, new()
        {
            IClassFactory<TInterface> factory = new SimpleClassFactory<TInterface, TClass>();
            locator.RegisterService<IClassFactory<TInterface>>(factory, key);
            return factory;
        }

        public static IServiceRegistry ServiceRegistry(this IServiceLocator locator)
        {
            return locator.ServiceRegistry(true);
        }

        public static TService GetService<TService>(this IServiceLocator locator)
        {
            return (TService)locator.GetService(typeof(TService));
        }

        /// <summary>
        /// Unlike the overload without a key, this one needs the locator to be a registry and
        /// throws ServiceLocationException if it is not.
        /// </summary>
        public static TService GetService<TService>(this IServiceLocator locator, string key)
        {
            return (TService)locator.ServiceRegistry().GetService(typeof(TService), key);
        }

        /// <summary>
        /// With required false, a locator that is not a registry yields null instead of an
        /// exception.
        /// </summary>
        public static IServiceRegistry ServiceRegistry(this IServiceLocator locator, bool required)
        {
            IServiceRegistry registry = locator as IServiceRegistry;
            if (required && registry == null)
            {
                throw new ServiceLocationException("Service locator is not a registry");
            }
            return registry;
        }

        /// <summary>Replaces a service instance.</summary>
        public static void ReplaceService<TClass>(this IServiceLocator locator, object instance)
        {
            locator.ServiceRegistry().ReplaceService(instance, typeof(TClass));
        }

        public static void ReplaceService<TClass>(this IServiceLocator locator, object instance, string key)
        {
            locator.ServiceRegistry().ReplaceService(instance, typeof(TClass), key);
        }

        public static void RegisterService<TClass>(this IServiceLocator locator, object instance)
        {
            locator.ServiceRegistry().RegisterService(instance, typeof(TClass));
        }

        public static void RegisterService<TClass>(this IServiceLocator locator, object instance, string key)
        {
            locator.ServiceRegistry().RegisterService(instance, typeof(TClass), key);
        }
        #endregion
    }
}
