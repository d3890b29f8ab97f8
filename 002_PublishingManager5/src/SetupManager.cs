/****
 * 1. 當使用者登入本機的時候，Manifest裡面的設定檔路徑是錯的，
 * 
 * C:\Users\xxx\AppData\Local\Apps\2.0\0P1YW511.1ZT\6WS2F3TQ.2C8\publ..tion_3d4597e9f924ed25_0005.0308_5ff5cf08dc436c6d" 表示沒有指定路徑
 * C:\Users\xxx\AppData\Local\Apps\2.0\0P1YW511.1ZT\6WS2F3TQ.2C8\path..f1_0005.0308_28dd77ea4f208028\Publishing Settings.cfg" 表示有指定路徑
 * 
 * 所以設定檔應該先放在漫遊那邊，比較安全
 * 
 ****/

using System;
using System.Xml;
using System.IO;
using System.Windows;

using PublishingManager5.Properties;

namespace PublishingManager5
{
    /// <summary>
    /// Static entry point for the settings file: it computes the install-path and roaming-path
    /// locations, loads a SettingsViewModel from each, picks one as Settings, and records the
    /// chosen path in SettingFilePath and in SetupHelper.ConfigFilePath.
    /// </summary>
    public class SetupManager
    {
        public readonly static string FolderName = "Publishing Manager";

        public readonly static string SettingFileName = "Publishing Setting.cfg";
        // 【設定參數】設定設定檔名稱
        private static string ConfigFileName
        {
            get { return SettingFileName; }
        }

        //【設定參數】設定設定檔所在的資料夾，此為漫遊資料夾
        private static string RoamingFolderPath
        {
            get
            {
                // Reading this property creates the roaming "Publishing Manager" folder if it is
                // missing, so every path built from it has an existing parent folder.
                var folderPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);

                var filePath = System.IO.Path.Combine(folderPath, FolderName);

                if (!Directory.Exists(filePath))
                {
                    Directory.CreateDirectory(filePath);
                }

                return filePath;
            }
        }

        // 【漫遊】設定檔的完整路徑
        public static string RoamingConfigFilePath
        {
            get
            {
                return System.IO.Path.Combine(RoamingFolderPath, ConfigFileName);
            }
        }

        // 【安裝版】設定檔的完整路徑
        public static string ManifestSettingFilePath
        {
            get
            {
                // ApplicationParameters.SettingPath being null or empty yields "", which
                // LoadSetting turns into a null model and CheckSettingFileVersion treats as "no
                // install-path file".
                if (!string.IsNullOrEmpty(ApplicationParameters.SettingPath))
                {
                    return System.IO.Path.Combine(ApplicationParameters.SettingPath, ConfigFileName);
                }

                return "";
            }
        }

        private static ISetupHelper _SetupHelper = null;

        /// <summary>
        /// Lazily falls back to XMLSetupHelper; assign a different helper before ReadingSettings,
        /// because LoadSetting and CheckSettingFileVersion go through this property.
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

        private static SettingsViewModel _Settings = null;

        /// <summary>
        /// Stays null until ReadingSettings has chosen a model.
        /// </summary>
        public static SettingsViewModel Settings { get { return _Settings; } }

        /// <summary>
        /// 一個方法讀取系統設定值
        /// </summary>
        public static void ReadingSettings()
        {
            // 如果已經讀取設定檔過了，暫時不更新設定，也不從登錄檔載入也不存回．
            if (_Settings != null)
            {
                // Only the first call does any work; later calls keep the settings already chosen
                // and write nothing.
                return;
            }

            // Both loads run before selection, and LoadSetting creates any missing file at a
            // non-empty path, so afterwards both files normally exist.
            var manifestSetting = LoadSetting(ManifestSettingFilePath);
            var roamingSetting = LoadSetting(RoamingConfigFilePath);

            CheckSettingFileVersion(roamingSetting, manifestSetting);

            // Writes the chosen model back to the path CheckSettingFileVersion selected.
            _Settings.SaveToFile(SettingFilePath);

            // When the install path was chosen, the roaming file receives the same content, so the
            // roaming copy mirrors the install-path settings.
            if (SettingFilePath != RoamingConfigFilePath)
            {
                _Settings.SaveToFile(RoamingConfigFilePath);
            }
           
            return;
        }

        /// <summary>
        /// Returns a model loaded from an existing file, creates a default file through SetupHelper
        /// and loads it when the path is non-empty but missing, and returns null for an empty path.
        /// </summary>
        private static SettingsViewModel LoadSetting(string filePath)
        {
            var setting = new SettingsViewModel();

            if (File.Exists(filePath))
            {
                setting.FilePath = filePath;
                setting.LoadFromFile(filePath);
            }
            else
            {
                if(!string.IsNullOrEmpty(filePath))
                {
                    SetupHelper.CreateSettingFileIfNotExist(filePath);
                    setting.FilePath = filePath;
                    setting.LoadFromFile(filePath);
                }
                else
                {
                    setting = null;
                }
            }

            return setting;
        }

        /// <summary>
        /// Sets the active path first: the install path whenever it is non-empty, otherwise the
        /// roaming path. It then assigns _Settings from the install-path model if that file exists,
        /// else from the roaming model.
        /// </summary>
        private static void CheckSettingFileVersion(SettingsViewModel roamingSetting, SettingsViewModel manifestSetting)
        {

            
            // 判斷最終使用哪個設定檔
            {
                // 有安裝版的設定檔
                if (!string.IsNullOrEmpty(ManifestSettingFilePath))
                {
                    SettingFilePath = ManifestSettingFilePath;
                    SetupHelper.ConfigFilePath = ManifestSettingFilePath;
                }
                else
                {
                    SettingFilePath = RoamingConfigFilePath;
                    SetupHelper.ConfigFilePath = RoamingConfigFilePath;
                }

                // 以下兩者都為空值．
                if (roamingSetting == null && manifestSetting == null)
                {
                    // Only reachable when both paths gave null; _Settings is left null.
                    MessageBox.Show("Both manifest and roaming setting file are null");
                    return;
                }

                // 兩者其中一者不為空值
                if (roamingSetting != null || manifestSetting != null)
                {
                    // 同時存在安裝版和漫遊設定
                    if (File.Exists(ManifestSettingFilePath) && File.Exists(RoamingConfigFilePath))
                    {
                        // With both files present the install-path model wins, giving the same
                        // result as the next check.
                        _Settings = manifestSetting;
                        return;
                    }
                }

                // 存在安裝版設定檔
                if (File.Exists(ManifestSettingFilePath))
                {
                    _Settings = manifestSetting;
                    return;
                }

                // 存在漫遊設定檔
                if (File.Exists(RoamingConfigFilePath))
                {
                    _Settings = roamingSetting;
                    return;
                }
            }
        }

        /// <summary>
        /// 產生一個設定檔
        /// </summary>
        public static void CreateSettingFileIfNotExist(string configFilePath)
        {
            // Writes a fresh XML file with a comment, a Settings root and one child per Settings
            // enum value, followed by fixed CCMode and ReplyMode elements; an existing file is
            // left untouched.
            if (!File.Exists(configFilePath))
            {
                try
                {
                    // The handle File.Create opens is closed right away so XmlWriter.Create can
                    // open the same path.
                    var file = File.Create(configFilePath);
                    file.Close(); // 用這個類別很重要，不寫出問題．

                    var settings = new XmlWriterSettings();
                    settings.Indent = true;

                    var xml = XmlWriter.Create(configFilePath, settings);

                    xml.WriteStartDocument();

                    // Comment
                    xml.WriteComment("Publishing Manager 5 Settings.");

                    xml.WriteStartElement("Settings");

                    // Write Config Elements.
                    foreach (var item in (Settings[])Enum.GetValues(typeof(Settings)))
                    {
                        var key = item.ToString();

                        // 2019/09/18 修改　這裡應該要使用來源檔裡面的文字，不應該用登錄檔裡面的文字
                        try
                        {
                            // The value is read from Properties.Settings.Default by the enum
                            // member's name; if one key fails, a message is shown and only that
                            // element is skipped.
                            var value = Properties.Settings.Default[key].ToString();
                            xml.WriteElementString(key, value);
                        }
                        catch (Exception e)
                        {
                            var message = e.Message;
                            MessageBox.Show(e.Message + e.StackTrace, "Error");
                        }
                    }

                    // 2023/09/20 模式
                    xml.WriteElementString("CCMode", "CC to additional recipients");

                    // 2023/09/20 Reply固定是只回寄信人
                    xml.WriteElementString("ReplyMode", EmailSetupViewModel.OnlyReplyTo);

                    // Closes the root element; Flush and Close then put the buffered XML on disk.
                    xml.WriteEndElement();
                    xml.WriteEndDocument();

                    xml.Flush();
                    xml.Close();
                }
                catch (Exception e)
                {
                    // Any failure to create or write the file is reported in a message box and not
                    // rethrown.
                    var message = e.Message;
                    MessageBox.Show(e.Message + e.StackTrace, "Error");
                }
            }
            else
            {
                // 已經有這個設定檔了．
            }
        }

        /// <summary>
        /// 【此為存取設定檔案路徑】建立一個允許在找不到安裝用檔案的情況下使用的路徑
        /// </summary>
        public static string GetConfigFilePath()
        {
            // Returns "" until CheckSettingFileVersion has run through ReadingSettings.
            return SettingFilePath;
        }

        private static string SettingFilePath = "";
    }
}
