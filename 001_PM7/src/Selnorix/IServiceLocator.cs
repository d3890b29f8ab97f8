using System.Collections.Generic;

namespace PM7.Selnorix
{
    /// <summary>
    /// Finds registered services by type, and by type and key.
    /// </summary>
    public interface IServiceLocator : System.IServiceProvider
    {
        object GetInstance(System.Type serviceType);
        object GetInstance(System.Type serviceType, string key);
        IEnumerable<object> GetAllInstances(System.Type serviceType);
        TService GetInstance<TService>();
        TService GetInstance<TService>(string key);
        IEnumerable<TService> GetAllInstances<TService>();
    }
}
