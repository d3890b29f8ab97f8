using System;
using System.IO;
using PM7.Core;

namespace PublishingManager.Tests
{
    /// <summary>
    /// A fresh temporary folder, with the program's start-up state read from the given arguments
    /// and the settings loaded from the folder's own settings file.
    /// </summary>
    public class TestFolder : IDisposable
    {
        public string Path { get; } = Directory.CreateTempSubdirectory("pm-").FullName;

        public string File(string name) => System.IO.Path.Combine(Path, name);

        public string Write(string name, string text)
        {
            Directory.CreateDirectory(System.IO.Path.GetDirectoryName(File(name)));
            System.IO.File.WriteAllText(File(name), text);
            return File(name);
        }

        /// <summary>Starts as the launcher does: arguments read, settings file in this folder.</summary>
        public void Start(params string[] args)
        {
            ApplicationParameters._Parameters = null;
            ApplicationParameters.ReadApplicationParameters(args);
            if (string.IsNullOrEmpty(ApplicationParameters.SettingPath))
            {
                ApplicationParameters.SettingPath = Path;
            }
            SetupManager.TryReadingConfigFile();
        }

        public void Dispose()
        {
            ApplicationParameters._Parameters = null;
            Directory.Delete(Path, true);
        }
    }
}
