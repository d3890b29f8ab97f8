/*
 * Works out where the application's settings file lives, creates it with default values when it is
 * missing, and loads it into a shared SettingsViewModel. The folder comes from
 * ApplicationParameters.SettingPath when that is set. Otherwise it is a Publishing Manager folder
 * under local application data, created on demand. TryReadingConfigFile ties the steps together:
 * it replaces Settings, calls CreateSettingFileIfNotExist on the chosen path, then loads that
 * file. All state is static, so Settings, the helper and the cached defaults are shared across the
 * process, and further paths beside the manifest file are derived from
 * ApplicationParameters.ManifestPath.
 */
using System;
using System.Collections.Generic;

using System.IO;
using System.Xml;
using System.Xml.XPath;

using PM7.ViewModel;

namespace PM7.Core
{
    public class SetupManager
    {
        /// <summary>
        /// Name of the folder created under local application data to hold the settings file.
        /// </summary>
        public static readonly string FolderName = "Publishing Manager";
        /// <summary>
        /// The settings file name, joined to whichever folder GetConfigFilePath picks, and also to
        /// the manifest's folder by UploadFolderConfigFilePath.
        /// </summary>
        public static readonly string SettingFileName = "Publishing Setting.cfg";

        #region Field
        private static string SettingFilePath;
        private static ISetupHelper _SetupHelper = null;
        private static SettingsViewModel _Settings;
        #endregion Field

        #region Implementation
        #region Public property
        /// <summary>
        /// Created lazily: the first get makes an XMLSetupHelper unless a helper was assigned
        /// before, and assigning null makes the next get create a fresh XMLSetupHelper.
        /// </summary>
        public static ISetupHelper SetupHelper
        {
            get
            {
                if (_SetupHelper == null)
                {
                    _SetupHelper = new XMLSetupHelper();
                }
                return _SetupHelper;
            }
            set
            {
                _SetupHelper = value;
            }
        }

        /// <summary>
        /// Stays null until TryReadingConfigFile runs or a caller assigns it, and every reader
        /// shares this one static instance.
        /// </summary>
        public static SettingsViewModel Settings
        {
            get { return _Settings; }
            set { _Settings = value; }
        }
        #endregion Public property

        #region ConfigFilePath Methods
        /// <summary>
        /// The file in the folder given by settings=, else the one in the local application data
        /// folder.
        /// </summary>
        public static string GetConfigFilePath()
        {
            // ManifestSettingFilePath gives an empty string, not null, when no setting path is
            // configured, so this test picks the local file in exactly that case.
            if (string.IsNullOrEmpty(ManifestSettingFilePath))
            {
                return LocalConfigFilePath;
            }
            return ManifestSettingFilePath;
        }
        #endregion ConfigFilePath Methods

        #region Setting file path

        private static string ConfigFileName
        {
            get
            {
                return SettingFileName;
            }
        }

        public static string ManifestSettingFilePath
        {
            get
            {
                // Only the folder comes from the parameters; the file name is always
                // SettingFileName, so a SettingPath of Shared gives Shared\Publishing Setting.cfg
                // on Windows. This folder is not created here, so a missing folder makes the later
                // File.Create fail.
                if (!string.IsNullOrEmpty(ApplicationParameters.SettingPath))
                {
                    return Path.Combine(ApplicationParameters.SettingPath, ConfigFileName);
                }
                return "";

               
            }

        }

        private static string LocalAppFolderPath
        {
            get
            {
                // Each read checks for the folder and creates it if absent, so LocalConfigFilePath
                // names a file in an existing folder. If Directory.CreateDirectory throws, the
                // exception leaves this getter and is not caught by TryReadingConfigFile, which
                // evaluates the path outside its try.
                string localAppData = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                string myFolder = Path.Combine(localAppData, FolderName);
                if (!Directory.Exists(myFolder))
                {
                    Directory.CreateDirectory(myFolder);
                }
                return myFolder;
            }
        }

        public static string LocalConfigFilePath
        {
            get
            {
                return Path.Combine(LocalAppFolderPath, ConfigFileName);
            }
        }

        private static string UploadingFolderPath
        {
            get
            {
                // Path.GetDirectoryName keeps only the folder part of the manifest path, so the
                // paths built from this sit next to the manifest file.
                string path = Path.GetDirectoryName(ApplicationParameters.ManifestPath) ;

                return path;
            }
        }

        private static string PublishnigManager5ConfigFilePath
        {
            get
            {

                // A fixed file name in the manifest's folder, separate from SettingFileName.
                string fileName = "Publishing Manager 5.cfg";

                string path = Path.Combine(UploadingFolderPath, fileName);

                return path;
            }
        }

        private static string UploadFolderConfigFilePath
        {
            get
            {
                // The manifest's folder is created when missing, before the path into it is
                // returned.
                if (!Directory.Exists(UploadingFolderPath))
                {
                    Directory.CreateDirectory(UploadingFolderPath);
                }
                string path = Path.Combine(UploadingFolderPath,SettingFileName);

                return path;
            }
        }
        #endregion

        #region Setting file operation
        /// <summary>
        /// Settings is replaced with a new instance before anything else. After a failed read it
        /// holds that empty instance, not the earlier settings. A file that cannot be created makes
        /// the create step fail silently and the File.Exists check return false. Any exception
        /// from LoadFromFile is caught and reported only as false.
        /// </summary>
        public static bool TryReadingConfigFile()
        {
            Settings = new SettingsViewModel();
            CreateSettingFileIfNotExist(GetConfigFilePath());
            if (!File.Exists(GetConfigFilePath()))
            {
                return false;
            }
            try
            {
                // Assigned before loading, so the new instance keeps this path even when
                // LoadFromFile throws and false is returned.
                Settings.SettingFilePath = GetConfigFilePath();
                Settings.LoadFromFile(GetConfigFilePath());
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        private static Dictionary<DefaultSettings, string> _Default_Settings;

        /// <summary>
        /// Built once on first access and cached in _Default_Settings. The values are strings
        /// exactly as written into a new settings file, and an enum member with no entry here gets
        /// no element.
        /// </summary>
        private static Dictionary<DefaultSettings, string> Default_Settings
        {
            get
            {
                if (_Default_Settings == null)
                {

                    _Default_Settings = new Dictionary<DefaultSettings, string>();

                    _Default_Settings.Add(DefaultSettings.AdditionalRecipients, "");
                    _Default_Settings.Add(DefaultSettings.AutomaticallyCloseProgram, "False");
                    _Default_Settings.Add(DefaultSettings.BackupUpload, "False");
                    _Default_Settings.Add(DefaultSettings.Body, "");
                    _Default_Settings.Add(DefaultSettings.CCMode, "CC to additional recipients");
                    _Default_Settings.Add(DefaultSettings.EmailAddress, "");
                    _Default_Settings.Add(DefaultSettings.EmailBatch, "3");
                    _Default_Settings.Add(DefaultSettings.EmailQuota, "600");
                    _Default_Settings.Add(DefaultSettings.EmailQuotaExprireationDateTime, "01/01/2016 12:0:00 PM");
                    _Default_Settings.Add(DefaultSettings.EmailStartDateTime, "01/01/2016 12:00:00 PM");
                    _Default_Settings.Add(DefaultSettings.ExternalHTMLPath, "");
                    _Default_Settings.Add(DefaultSettings.FTPNewConnection, "False");
                    _Default_Settings.Add(DefaultSettings.IncludeRetyLog, "True");
                    _Default_Settings.Add(DefaultSettings.IsCC, "True");
                    _Default_Settings.Add(DefaultSettings.IsOverWriteEmail, "False");
                    _Default_Settings.Add(DefaultSettings.Password, "");
                    _Default_Settings.Add(DefaultSettings.PausedSeconds, "30");
                    _Default_Settings.Add(DefaultSettings.RemaingQutoa, "600");
                    _Default_Settings.Add(DefaultSettings.ReplyMode, "Reply to email");
                    _Default_Settings.Add(DefaultSettings.ReplyTo, "");
                    _Default_Settings.Add(DefaultSettings.SMTP, "");
                    _Default_Settings.Add(DefaultSettings.SMTPUsername, "");
                    _Default_Settings.Add(DefaultSettings.SMTPAuthorization, "True");
                    _Default_Settings.Add(DefaultSettings.SMTPPort, "25");
                    _Default_Settings.Add(DefaultSettings.SSL, "True");
                    _Default_Settings.Add(DefaultSettings.StartPaused, "False");
                    _Default_Settings.Add(DefaultSettings.Subject, "");
                    _Default_Settings.Add(DefaultSettings.TimeFrequencey, "Hourly");
                    _Default_Settings.Add(DefaultSettings.WindowState, "Normal");
                    _Default_Settings.Add(DefaultSettings.DisableEmail, "False");
                    _Default_Settings.Add(DefaultSettings.UserAuthorizeURL, "http://upload.example/UP/tokenrequest.mvc");
                    _Default_Settings.Add(DefaultSettings.FileAuthorizeURL, "http://upload.example/UP/uploadrequest.mvc");
                    _Default_Settings.Add(DefaultSettings.UploadUrlBase, "ftp://upload.example/www");
                    _Default_Settings.Add(DefaultSettings.PMWDocumentURL, "https://api.connect.mypmw.com/documents/raw");
                }
                return _Default_Settings;
            }
        }

        /// <summary>
        /// Does nothing when the file already exists, so an existing file never gains settings
        /// added later to DefaultSettings. Otherwise it writes an indented XML document: a comment,
        /// then a Settings root holding one element per default, such as an SMTPPort element
        /// containing 25. Any exception is caught here, so callers learn of a failure only by
        /// checking whether the file exists.
        /// </summary>
        public static void CreateSettingFileIfNotExist(string configFilePath)
        {


            if (!File.Exists(configFilePath))
            {

                try
                {
                    // File.Create fails first when the folder is missing, for example a configured
                    // SettingPath that does not exist. Control then goes to the outer catch with
                    // no XML written.
                    FileStream fs = File.Create(configFilePath);
                    fs.Close();

                    XmlWriterSettings ws = new XmlWriterSettings();
                    ws.Indent = true;

                    XmlWriter xw = XmlWriter.Create(configFilePath, ws);
                    xw.WriteStartDocument();
                    xw.WriteComment("Publishing Manager 7 Settings.");

                    xw.WriteStartElement("Settings");

                    // Element names are the enum member names, in the order Enum.GetValues returns
                    // them, so renaming a member changes the element name in newly created files.
                    foreach (DefaultSettings item in Enum.GetValues(typeof(DefaultSettings)))
                    {
                        string prop = item.ToString();
                        // An exception for one setting is caught here, so the loop continues with
                        // the next member.
                        try
                        {
                            if (Default_Settings.ContainsKey(item))
                            {
                                string value = Default_Settings[item];

                                xw.WriteElementString(prop, value);
                            }
                        }
                        catch (Exception ex)
                        {

                            string m = ex.Message;
                        }



                    }



                    // Closes the Settings root; Close then writes out buffered output and releases
                    // the file.
                    xw.WriteEndElement();
                    xw.WriteEndDocument();
                    xw.Flush();
                    xw.Close();
                }

                catch (Exception ex)
                {

                    string m = ex.Message;
                }
            }
        }
        #endregion Setting file operation

        #endregion Implementation
    }
}
