/*
 * Holds the mail and window settings edited in the settings view and moves them between the model
 * and a flat XML file, or takes them from the application's user settings. LoadFromFile and
 * SaveToFile go through Load and SetValue. Each of these opens the XML file and works on one root
 * child element named after a Settings member, and SetValue then saves the file again, so every
 * setting costs a full read and every write a full rewrite. FilePath falls back to the roaming
 * config path and makes sure that file exists. A plaintext password found while loading is
 * encrypted before it is kept.
 */
using System;
using System.Linq;
using System.Windows;
using System.Xml.Linq;
using System.IO;
using PublishingManager5.Component;
using System.Xml;
using System.Xml.Serialization;
using PublishingManager5.Command;
using System.Windows.Controls;

namespace PublishingManager5.ViewModel
{
    public class SettingsViewModel
    {
        private string _FilePath;
        public string FilePath {             get
            {
                // An empty path means no file has been chosen yet, so the roaming config path is
                // used and the file is created if missing. Later reads return the cached path.
                if (string.IsNullOrEmpty(_FilePath))
                {
                    _FilePath = SetupManager.RoamingConfigFilePath;
                    SetupManager.CreateSettingFileIfNotExist(_FilePath);
                }
                return _FilePath;
            }
            set
            {
                _FilePath = value;
            }
        }

        private ISetupHelper _SetupHelper;
        public ISetupHelper SetupHelper
        {
            get
            {
                // Defaults to the XML helper on first read unless a different helper was assigned.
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

        public void LoadFromFile(string filePath)
        {
            // Throws here, whereas SaveToFile falls back to FilePath on an empty path.
            if (string.IsNullOrEmpty(filePath))
            {
                throw new Exception("Unabel to load setting file. The URI is empty");
            }
            // Remembering the path lets a later SaveToFile with an empty path write back to the
            // same file.
            this.FilePath = filePath;
            this.SMTP = this.Load<string>(Settings.SMTP, "", filePath);
            // Defaults such as Port 25 apply only when the element is absent. An element whose
            // text Convert.ChangeType cannot turn into the type throws out of LoadFromFile and
            // leaves the properties assigned before it already changed.
            this.Port = this.Load<int>(Settings.SMTPPort, 25, filePath);
            this.EmailAddress = this.Load<string>(Settings.EmailAddress, "", filePath);
            this.Password = this.Load<string>(Settings.Password, "", filePath);
            // A stored value that fails to decrypt is taken as plaintext, encrypted, and written
            // straight back, so the file keeps the encrypted form from then on and Password holds
            // it in memory.
            if (!IsEncrypted(Password))
            {
                Password = Tool.StringTool.EncryptData(Password);
                SetValue(Settings.Password, Password, filePath);
            }
            this.SMTPAuthorization = this.Load<bool>(Settings.SMTPAuthorization, true, filePath);
            this.EnableSSL = this.Load<bool>(Settings.SSL, true, filePath);
            // When absent, the batch size defaults to 10 and the pause to 30 seconds.
            this.EmailBatch = this.Load<int>(Settings.EmailBatch, 10, filePath);
            this.PausedSeconds = this.Load<int>(Settings.PausedSeconds, 30, filePath);
            // Frequency is kept as the name text of a TimeFrequency member, defaulting to Hourly.
            this.TimeFrequencey = this.Load<string>(Settings.TimeFrequencey, TimeFrequency.Hourly.ToString(), filePath);
            this.RemaingQutoa = this.Load<int>(Settings.RemaingQutoa, 600, filePath);
            // Both dates default to the moment of loading when absent.
            this.EmailStartDateTime = this.Load<DateTime>(Settings.EmailStartDateTime, DateTime.Now, filePath);
            this.EmailQuotaExprireationDateTime = this.Load<DateTime>(Settings.EmailQuotaExprireationDateTime, DateTime.Now, filePath);
                this.IsCC = this.Load<bool>(Settings.IsCC, false, filePath);
                this.IsOverWriteSender = this.Load<bool>(Settings.IsOverWriteEmail, false, filePath);
                this.CCMode = this.Load<string>(Settings.CCMode, "CC to additional recipients", filePath);
                this.AdditionalReceipents = this.Load<string>(Settings.AdditionalRecipients, "", filePath);
                this.ReplyTo = this.Load<string>(Settings.ReplyTo, "", filePath);
                this.Subject = this.Load<string>(Settings.Subject, "", filePath);
                this.ExternalHTMLPath = this.Load<string>(Settings.ExternalHTMLPath, "", filePath);
                this.Body = this.Load<string>(Settings.Body, "", filePath);
                // Window state is kept as the name of a WindowState member, defaulting to Normal.
                this.WindowState = this.Load<string>(Settings.WindowState, System.Windows.WindowState.Normal.ToString(), filePath);
                this.StartPaused = this.Load<bool>(Settings.StartPaused, false, filePath);
                this.BackupUploadedFiles = this.Load<bool>(Settings.BackupUpload, false, filePath);
                this.DisableEmail = this.Load<bool>(Settings.DisableEmail, false, filePath);
        }

        public void LoadFromUserSetting()
        {
            // Reads the application's user settings instead of a file, and nothing is written back
            // anywhere.
            SMTP = PublishingManager5.Properties.Settings.Default.SMTP;
            Port = PublishingManager5.Properties.Settings.Default.SMTPPort;
            EmailAddress = PublishingManager5.Properties.Settings.Default.EmailAddress;
            Password = PublishingManager5.Properties.Settings.Default.Password;
            // Encrypts a plaintext password in memory only. Unlike LoadFromFile, this method does
            // not store it back.
            if (!IsEncrypted(Password))
            {
                Password = Tool.StringTool.EncryptData(Password);
            }
            SMTPAuthorization = PublishingManager5.Properties.Settings.Default.SMTPAuthorization;
            EnableSSL = PublishingManager5.Properties.Settings.Default.SSL;
            EmailBatch = PublishingManager5.Properties.Settings.Default.EmailBatch;
            PausedSeconds = PublishingManager5.Properties.Settings.Default.PausedSeconds;
            TimeFrequencey = PublishingManager5.Properties.Settings.Default.TimeFrequencey;
            RemaingQutoa = PublishingManager5.Properties.Settings.Default.RemaingQutoa;
            EmailStartDateTime = PublishingManager5.Properties.Settings.Default.EmailStartDateTime;
            EmailQuotaExprireationDateTime = PublishingManager5.Properties.Settings.Default.EmailQuotaExprireationDateTime;
            IsCC = PublishingManager5.Properties.Settings.Default.IsCC;
            AdditionalReceipents = PublishingManager5.Properties.Settings.Default.AdditionalRecipients;
            IsOverWriteSender = PublishingManager5.Properties.Settings.Default.IsOverWriteEmail;
            // The user settings hold no CC mode, so it takes the default LoadFromFile uses.
            CCMode = "CC to additional recipients";
            ReplyTo = PublishingManager5.Properties.Settings.Default.ReplyTo;
            Subject = PublishingManager5.Properties.Settings.Default.Subject;
            ExternalHTMLPath = PublishingManager5.Properties.Settings.Default.ExternalHTMLPath;
            Body = PublishingManager5.Properties.Settings.Default.Body;
            WindowState = PublishingManager5.Properties.Settings.Default.WindowState;
            StartPaused = PublishingManager5.Properties.Settings.Default.StartPaused;
            BackupUploadedFiles = PublishingManager5.Properties.Settings.Default.BackupUpload;
        }

        /// <summary>
        /// Treats a value as encrypted when DecryptString succeeds. Any exception during decryption
        /// means it is not, and the decrypted text is discarded.
        /// </summary>
        private bool IsEncrypted(string source)
        {
            try
            {
                string tmp = Tool.StringTool.DecryptString(source);
                return true;
            }
            catch (Exception)
            { 
                return false;
            }
        }
        public void SaveToFile(string filePath)
        {
            // An empty path falls back to FilePath, which may create the roaming config file.
            if (string.IsNullOrEmpty(filePath))
            {
                filePath = FilePath;
            }
            // SetValue loads the file before editing it, so the file must exist before the first
            // write.
            if (!System.IO.File.Exists(filePath)) //xml file not exist or deleted.
            {
                SetupManager.CreateSettingFileIfNotExist(filePath);
            }
            this.SetValue(Settings.SMTP, SMTP, filePath);
            // Numbers and flags are written with ToString so that Convert.ChangeType in Load can
            // read them back, for example "25" or "True".
            this.SetValue(Settings.SMTPPort, Port.ToString(), filePath);
            this.SetValue(Settings.EmailAddress, EmailAddress, filePath);
            // Written as held in memory, which after either load method is the encrypted form.
            this.SetValue(Settings.Password, Password, filePath);

            this.SetValue(Settings.SMTPAuthorization, SMTPAuthorization.ToString(), filePath);
            this.SetValue(Settings.SSL, EnableSSL.ToString(), filePath);
            this.SetValue(Settings.EmailBatch, EmailBatch.ToString(), filePath);
            this.SetValue(Settings.PausedSeconds, PausedSeconds.ToString(), filePath);
            this.SetValue(Settings.TimeFrequencey, TimeFrequencey.ToString(), filePath);
            this.SetValue(Settings.RemaingQutoa, RemaingQutoa.ToString(), filePath);

            // Dates are written with DateTime.ToString() and read back by Convert.ChangeType, and
            // both use the current culture's format.
            this.SetValue(Settings.EmailStartDateTime, EmailStartDateTime.ToString(), filePath);
            this.SetValue(Settings.EmailQuotaExprireationDateTime, EmailQuotaExprireationDateTime.ToString(), filePath);
            this.SetValue(Settings.IsCC, IsCC.ToString(), filePath);
            this.SetValue(Settings.AdditionalRecipients, AdditionalReceipents.ToString(), filePath);

            this.SetValue(Settings.IsOverWriteEmail, IsOverWriteSender.ToString(), filePath); 
            this.SetValue(Settings.CCMode, CCMode, filePath);

            this.SetValue(Settings.ReplyTo, ReplyTo, filePath);
            this.SetValue(Settings.Subject, Subject, filePath);
            this.SetValue(Settings.ExternalHTMLPath, ExternalHTMLPath, filePath);
            this.SetValue(Settings.Body, Body, filePath);
            // Written by plain name through the string overload of SetValue.
            this.SetValue("DisableEmail", this.DisableEmail.ToString(), filePath);
            this.SetValue(Settings.WindowState, WindowState, filePath);
            this.SetValue(Settings.StartPaused, StartPaused.ToString(), filePath);
            this.SetValue(Settings.BackupUpload, BackupUploadedFiles.ToString(), filePath);
        }

        #region IO[Xml element/attribute manipulation]

        /// <summary>
        /// Set the value of any element item in the XML
        /// </summary>
        /// <param name="name">The name of the item to be set</param>
        /// <param name="value">The value to set to the item</param>
        public void SetValue(Settings name, string value, string filePath)
        {
            // Updates the first root child with the member's name or appends a new one, then saves
            // the whole document. The file must exist and have a root element.
            XDocument xdoc = XDocument.Load(filePath);
            XElement xele = xdoc.Root.Element(name.ToString());
            if (xele == null)
            {
                xdoc.Root.Add(new XElement(name.ToString(), value));
            }
            else
            {
                xele.Value = value;
            }
            xdoc.Save(filePath);
        }

        /// <summary>
        /// Performs the same update-or-append as the Settings overload, for element names given as
        /// plain text.
        /// </summary>
        public void SetValue(string name, string value, string filePath)
        {
            XDocument xdoc = XDocument.Load(filePath);
            XElement xele = xdoc.Root.Element(name);
            if (xele == null)
            {
                xdoc.Root.Add(new XElement(name, value));
            }
            else
            {
                xele.Value = value;
            }
            xdoc.Save(filePath);
        }
        /// <summary>
        /// Load from a XNode
        /// </summary>
        /// <typeparam name="T">The type of the parameter</typeparam>
        /// <param name="name">The name of the item</param>
        /// <param name="defaultValue">The default value if the item not exist or empty</param>
        /// <param name="filePath">The path of the xml file</param>
        /// <returns></returns>
        private T Load<T>(Settings name, T defaultValue, string filePath)
        {
            // Reads the file fresh on each call, so a value saved by SetValue earlier in the same
            // load pass is seen here.
            XDocument xdoc = XDocument.Load(filePath);
            XElement xele = xdoc.Root.Element(name.ToString());
            // A missing element yields the default value, and an element holding that default is
            // added to the loaded document.
            if (xele == null) //not exist
            {
                if (defaultValue != null)
                {
                    xdoc.Root.Add(new XElement(name.ToString(), defaultValue.ToString()));
                    return defaultValue;
                }
                else
                {
                    xdoc.Root.Add(new XElement(name.ToString(), default(T).ToString()));
                    return default(T);// return a default value .
                }
            }
            // The element text is converted to T, so "True" becomes true and "25" becomes 25. Text
            // that cannot be converted throws.
            return (T)Convert.ChangeType(xele.Value, typeof(T));
        }

        #endregion

        #region 


        public string SMTP { get; set; }

        public int Port { get; set; }
        public string EmailAddress { get; set; }

        /// <summary>
        /// Holds the encrypted password after either load method.
        /// </summary>
        public string Password { get; set; }

        public bool SMTPAuthorization { get; set; }

        public bool EnableSSL { get; set; }

        public int EmailBatch { get; set; }

        public int PausedSeconds { get; set; }

        public string TimeFrequencey { get; set; }

        public int RemaingQutoa { get; set; }

        public DateTime EmailStartDateTime { get; set; }

        public DateTime EmailQuotaExprireationDateTime { get; set; }

        public string CCMode { get; set; }
        public string AdditionalReceipents { get; set; }

        public string ReplyTo { get; set; }
        public string Subject { get; set; }
        public string ExternalHTMLPath { get; set; }
        public string Body { get; set; }
        public bool IsCC { get; set; }
        public bool DisableEmail { get; set; }
        public bool IsOverWriteSender { get; set; }

        public string WindowState { get; set; }
        public bool StartPaused { get; set; }
        public bool KeepFTPConnection { get; set; }
        public bool BackupUploadedFiles { get; set; }
        #endregion

    }
}
