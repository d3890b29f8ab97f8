namespace PM7.Selnorix
{
    /// <summary>
    /// Registers and replaces services by type, and by type and key.
    /// </summary>
    public interface IServiceRegistry
    {
        object GetService(System.Type serviceType, string key);
        void RegisterService(object instance, System.Type type);
        void RegisterService(object instance, System.Type type, string key);
        void ReplaceService(object instance, System.Type type);
        void ReplaceService(object instance, System.Type type, string key);
    }
}
