/*
 * Tests where the settings file lives, how it is created with defaults, and how saved values, key
 * names and the password come back. Each test points the static SetupManager at a TestFolder, so
 * the assertions read the file the program itself wrote.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using PM7.Core;
using Xunit;

namespace PublishingManager.Tests
{
    public class SettingsTests
    {
        [Fact]
        public void SettingsFileIsCreatedWithDefaultsAndSavedValuesLoadBack()
        {
            using (var folder = new TestFolder())
            {
                // The settings argument names the folder, and the file name Publishing Setting.cfg
                // is added to it.
                folder.Start("settings=" + folder.Path);
                string file = folder.File("Publishing Setting.cfg");
                Assert.Equal(file, SetupManager.GetConfigFilePath());
                Assert.True(File.Exists(file));
                Assert.Equal(25, SetupManager.Settings.Port);
                // A new file starts with the AdditionalRecipients element as the first child of
                // its root.
                Assert.Equal(DefaultSettings.AdditionalRecipients.ToString(), XDocument.Load(file).Root.Elements().First().Name.LocalName);

                SetupManager.Settings.SMTPServer = "127.0.0.1";
                SetupManager.Settings.Port = 2525;
                SetupManager.Settings.Password = "secret";
                SetupManager.Settings.StartPaused = true;
                SetupManager.Settings.SaveToFile(SetupManager.GetConfigFilePath());

                Assert.True(SetupManager.TryReadingConfigFile());
                Assert.Equal("127.0.0.1", SetupManager.Settings.SMTPServer);
                Assert.Equal(2525, SetupManager.Settings.Port);
                Assert.Equal("secret", SetupManager.Settings.Password);
                Assert.True(SetupManager.Settings.StartPaused);
                Assert.True(SetupManager.SetupHelper.Load<bool, DefaultSettings>(DefaultSettings.StartPaused));
                // The password reads back plain but never appears as plain text in the file.
                Assert.DoesNotContain("secret", File.ReadAllText(file));
            }
        }

        /// <summary>
        /// Each property must be written under the DefaultSettings key its reader loads. For
        /// example, KeepFTPConnection is stored under FTPNewConnection and TimeFrequency as the
        /// text "Daily" under TimeFrequencey.
        /// </summary>
        [Fact]
        public void PropertiesAreStoredUnderTheKeysTheirReadersUse()
        {
            using (var folder = new TestFolder())
            {
                folder.Start();
                var settings = SetupManager.Settings;
                settings.EnableSSL = false;
                settings.BackupUploadedFiles = true;
                settings.KeepFTPConnection = true;
                settings.AutomaticallyCloseProgram = true;
                settings.TimeFrequency = PM7.ViewModel.TimeFrequency.Daily;
                settings.SaveToFile("");

                var helper = SetupManager.SetupHelper;
                Assert.False(helper.Load<bool, DefaultSettings>(DefaultSettings.SSL));
                Assert.True(helper.Load<bool, DefaultSettings>(DefaultSettings.BackupUpload));
                Assert.True(helper.Load<bool, DefaultSettings>(DefaultSettings.FTPNewConnection));
                Assert.True(helper.Load<bool, DefaultSettings>(DefaultSettings.AutomaticallyCloseProgram));
                Assert.Equal("Daily", helper.Load<string, DefaultSettings>(DefaultSettings.TimeFrequencey));

                SetupManager.TryReadingConfigFile();
                Assert.True(SetupManager.Settings.KeepFTPConnection);
                Assert.True(SetupManager.Settings.AutomaticallyCloseProgram);
            }
        }

        /// <summary>
        /// On Unix, .NET places LocalApplicationData under XDG_DATA_HOME, so pointing that variable
        /// at the folder keeps the fallback file inside it. The finally block puts the old value
        /// back for later tests.
        /// </summary>
        [Fact]
        public void WithoutSettingsFolderTheLocalApplicationDataFileServesEveryReaderAndWriter()
        {
            using (var folder = new TestFolder())
            {
                string home = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
                Environment.SetEnvironmentVariable("XDG_DATA_HOME", folder.Path);
                try
                {
                    // Clearing the parameters leaves SettingPath unset, which sends the settings
                    // to the Publishing Manager folder under local application data.
                    ApplicationParameters._Parameters = null;
                    Assert.True(SetupManager.TryReadingConfigFile());
                    string local = Path.Combine(folder.Path, "Publishing Manager", "Publishing Setting.cfg");
                    Assert.Equal(local, SetupManager.GetConfigFilePath());

                    // SetValue stores the text "7", and Load parses it back as the int 7 from the
                    // same file.
                    SetupManager.Settings.SetValue(DefaultSettings.RemaingQutoa, "7", SetupManager.GetConfigFilePath());
                    Assert.Equal(7, SetupManager.SetupHelper.Load<int, DefaultSettings>(DefaultSettings.RemaingQutoa));
                }
                finally
                {
                    Environment.SetEnvironmentVariable("XDG_DATA_HOME", home);
                }
            }
        }

        [Fact]
        public void PlainPasswordWrittenByHandIsStoredEncryptedAndReadBackPlain()
        {
            using (var folder = new TestFolder())
            {
                // The hand-written password is plain text. After start it reads back plain, while
                // the file now holds a value that only matches after decryption.
                string file = folder.Write("Publishing Setting.cfg", "<Settings><Password>secret</Password></Settings>");
                folder.Start();

                Assert.Equal("secret", SetupManager.Settings.Password);
                Assert.Equal("secret", PM7.Tools.StringTool.DecryptString(XDocument.Load(file).Root.Element("Password").Value));
                SetupManager.TryReadingConfigFile();
                Assert.Equal("secret", SetupManager.Settings.Password);
            }
        }
    }
}
