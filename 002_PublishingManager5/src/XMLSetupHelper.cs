/*
 * Reads and writes single setting values stored as direct child elements of the root of an XML
 * file found at ConfigFilePath. Each Load and SetValue call parses the whole file again, so
 * ConfigFilePath must be set before any of them; SetupManager does this during selection. Only
 * SetValue writes to disk, saving right away. The overloads with a struct key turn an enum value
 * into its member name and forward to the string versions. CreateSettingFileIfNotExist writes the
 * initial file with one element per Settings enum value.
 */
using PublishingManager5.Tool;
using System;
using System.Xml;
using System.IO;
using System.Xml.Linq;
using System.Windows;


namespace PublishingManager5
{
    public class XMLSetupHelper : ISetupHelper
    {
        /// <summary>
        /// The file that every Load and SetValue call parses; assigned by
        /// SetupManager.CheckSettingFileVersion.
        /// </summary>
        public string ConfigFilePath { get; set; }

        // Stored in the Users Roaming AppData.
        private static string RoamingFolderPath
        {
            get
            {
                // Roaming AppData; the "Publishing Manager" subfolder is created if absent.
                var folderPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);

                var filePath = System.IO.Path.Combine(folderPath, SetupManager.FolderName);

                if (!Directory.Exists(filePath))
                {
                    Directory.CreateDirectory(filePath);
                }

                return filePath;
            }
        }

        public T Load<T>(string name)
        {
            var xdoc = XDocument.Load(ConfigFilePath);
            // Element finds only the first direct child of the root with this exact name.
            var element = xdoc.Root.Element(name);

            if(element == null)
            {
                // A missing element gives default(T): null for reference types, 0 for int, false
                // for bool.
                return default(T);
            }

            // The element text is converted to T, for example "25" becomes 25 as an int; text that
            // cannot be converted throws.
            return (T)Convert.ChangeType(element.Value, typeof(T));
        }

        public T Load<T>(string name, T defaultValue)
        {
            var xDoc = XDocument.Load(ConfigFilePath);
            var element = xDoc.Root.Element(name);

            // 1. 沒有這筆元素, (1) 有預設值, (2) 沒有預設值
            if (element == null)
            {
                // (1) 有預設值
                if(defaultValue != null)
                {
                    // For example, Load("Port", 25) with no Port element returns 25.
                    xDoc.Root.Add(new XElement(name, defaultValue.ToString()));
                    return defaultValue; // 回傳預設值
                }
                // (2) 沒有預設值
                else
                {
                    // For a value type T, defaultValue is never null, so only reference or
                    // nullable types reach this branch.
                    xDoc.Root.Add(new XElement(name, string.Empty));

                    return defaultValue;
                }
            }

            // An existing element wins over defaultValue, even if its text is empty, and empty
            // text fails conversion for numeric T.
            return (T)Convert.ChangeType(element.Value, typeof(T));
        }

        public T Load<T,T2>(T2 name)where T2:struct
        {
            // An enum key becomes its member name, matching the element names
            // CreateSettingFileIfNotExist writes.
            return Load<T>(name.ToString());
        }

        public T Load<T, T2>(T2 name, T defaultValue) where T2:struct
        {
            return Load<T>(name.ToString(), defaultValue);
        }

        /// <summary>
        /// Updates the first matching element or appends a new one, then saves the whole document
        /// back to ConfigFilePath.
        /// </summary>
        public void SetValue(string name, string value)
        {
            var xDoc = XDocument.Load(ConfigFilePath);
            var element = xDoc.Root.Element(name);

            if (element == null)
            {
                xDoc.Root.Add(new XElement(name, value));
            }
            else
            {
                element.Value = value;
            }

            xDoc.Save(ConfigFilePath);
        }

        public void SetValue<T>(T name, string value) where T:struct
        {
            SetValue(name.ToString(), value);
            
        }

        /// <summary>
        /// Writes nothing; SetValue has already saved each change.
        /// </summary>
        public void Save()
        {
        }

        /// <summary>
        /// 產生一個設定檔
        /// </summary>
        public void CreateSettingFileIfNotExist(string filePath)
        {
            if (!System.IO.File.Exists(filePath))
            {
                try
                {
                    var file = System.IO.File.Create(filePath);
                    // The handle is released so XmlWriter.Create can reopen the path.
                    file.Close(); // 用這個類別很重要，不寫出問題．

                    var settings = new XmlWriterSettings();
                    settings.Indent = true;

                    var xml = XmlWriter.Create(filePath, settings);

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
                            // A key missing from Properties.Settings.Default throws here; only
                            // that element is skipped, after a message.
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

                    xml.WriteEndElement();
                    xml.WriteEndDocument();

                    xml.Flush();
                    xml.Close();
                }
                catch (Exception e)
                {
                    var message = e.Message;
                    // Creation or write failures are shown to the user, not rethrown.
                    MessageBox.Show(e.Message + e.StackTrace, "Error");
                }
            }
            else
            {
                // 已經有這個設定檔了．
            }
        }

    }
}
