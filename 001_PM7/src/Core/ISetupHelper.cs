namespace PM7.Core
{
    /// <summary>
    /// Reads and writes single settings of the settings file by name.
    /// </summary>
    public interface ISetupHelper
    {
        string ConfigFilePath { get; }
        T Load<T>(string name);
        T Load<T>(string name, T defaultValue);
        T Load<T, T2>(T2 name) where T2 : struct;
        T Load<T, T2>(T2 name, T defaultValue) where T2 : struct;
        void SetValue(string name, string value);
        void SetValue<T>(T name, string value) where T : struct;
        void Save();
    }
}
