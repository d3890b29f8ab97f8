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

        /// <summary>
        /// Writes a document of this folder and returns its revision 4 manifest record, whose path
        /// starts with $ROOT.
        /// </summary>
        public string Document(string action, string mailTo, string fileName)
        {
            string text = "Content of " + fileName;
            Write(fileName, text);
            return action + "|" + mailTo + "|||||pdf|RCN7|12|Statement|{SC-7}|" + fileName +
                "|2024-01-02|10:00:00|" + text.Length + "|2024-01-02|09:00:00|4|$ROOT/" + fileName;
        }

        /// <summary>Writes System.Manifest.txt from its header and record lines.</summary>
        public string Manifest(params string[] lines)
        {
            return Write("System.Manifest.txt", string.Join(Environment.NewLine, lines) + Environment.NewLine);
        }

        /// <summary>Starts as the launcher does: arguments read, settings file in this folder.</summary>
        public void Start(params string[] args)
        {
            // Without a synchronization context a process runs to its end on the test's thread.
            System.Threading.SynchronizationContext.SetSynchronizationContext(null);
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
