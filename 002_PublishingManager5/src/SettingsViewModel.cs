/*
 * Holds the program's mailing, scheduling and window options as plain properties. It moves them
 * between those properties and an XML settings file, or reads them from the application's user
 * settings. LoadFromFile fills each stored property through Load, which reads one child element of
 * the file's root per call. SaveToFile writes them back through SetValue, which rewrites the file
 * once per value. Both paths open the document afresh for each setting, so nothing is cached
 * between calls, and whichever load method runs, a password that cannot be decrypted is encrypted
 * before it is stored in the property.
 */
using System;

namespace PublishingManager5
{
    public class SettingsViewModel
    {
        string _FilePath;
        public string FilePath
        {
            // When no path has been set, or it was set to null or empty, the getter switches to
            // the manifest setting path and creates that file if it is missing. Reading FilePath
            // can therefore create a file on disk, and setting it to empty makes the next read
            // fall back again.
            get {
                    
                if(string.IsNullOrEmpty(_FilePath))
                {
                    _FilePath = SetupManager.ManifestSettingFilePath;
                    SetupManager.CreateSettingFileIfNotExist(_FilePath);
                }
                return _FilePath;
            }
            set { _FilePath = value; }
        }

        string _SMTP;
        public string SMTP
        {
            get { return _SMTP; }
            set { _SMTP = value; }
        }

        int _Port;
        public int Port
        {
            get { return _Port; }
            set { _Port = value; }
        }

        string _EmailAddress;
        public string EmailAddress
        {
            get { return _EmailAddress; }
            set { _EmailAddress = value; }
        }

        string _Password;
        public string Password
        {
            get { return _Password; }
            set { _Password = value; }
        }

        bool _SMTPAuthorization;
        public bool SMTPAuthorization
        {
            get { return _SMTPAuthorization; }
            set { _SMTPAuthorization = value; }
        }

        bool _EnableSSL;
        public bool EnableSSL
        {
            get { return _EnableSSL; }
            set { _EnableSSL = value; }
        }

        int _EmailBatch;
        public int EmailBatch
        {
            get { return _EmailBatch; }
            set { _EmailBatch = value; }
        }

        int _PausedSeconds;
        public int PausedSeconds
        {
            get { return _PausedSeconds; }
            set { _PausedSeconds = value; }
        }

        string _TimeFrequencey;
        public string TimeFrequencey
        {
            get { return _TimeFrequencey; }
            set { _TimeFrequencey = value; }
        }

        int _RemaingQutoa;
        public int RemaingQutoa
        {
            get { return _RemaingQutoa; }
            set { _RemaingQutoa = value; }
        }

        DateTime _EmailStartDateTime;
        public DateTime EmailStartDateTime
        {
            get { return _EmailStartDateTime; }
            set { _EmailStartDateTime = value; }
        }

        DateTime _EmailQuotaExprireationDateTime;
        public DateTime EmailQuotaExprireationDateTime
        {
            get { return _EmailQuotaExprireationDateTime; }
            set { _EmailQuotaExprireationDateTime = value; }
        }

        string _CCMode;
        public string CCMode
        {
            get { return _CCMode; }
            set { _CCMode = value; }
        }

        string _AdditionalRecipients;
        public string AdditionalRecipients
        {
            get { return _AdditionalRecipients; }
            set { _AdditionalRecipients = value; }
        }

        bool _IsOverWriteSender;
        public bool IsOverWriteSender
        {
            get { return _IsOverWriteSender; }
            set { _IsOverWriteSender = value; }
        }

        string _ReplyTo;
        public string ReplyTo
        {
            get { return _ReplyTo; }
            set { _ReplyTo = value; }
        }

        string _Subject;
        public string Subject
        {
            get { return _Subject; }
            set { _Subject = value; }
        }

        string _ExternalHTMLPath;
        public string ExternalHTMLPath
        {
            get { return _ExternalHTMLPath; }
            set { _ExternalHTMLPath = value; }
        }

        string _Body;
        public string Body
        {
            get { return _Body; }
            set { _Body = value; }
        }

        bool _IsCC;
        public bool IsCC
        {
            get { return _IsCC; }
            set { _IsCC = value; }
        }

        bool _DisableEmail;
        public bool DisableEmail
        {
            get { return _DisableEmail; }
            set { _DisableEmail = value; }
        }

        string _WindowState;
    public string WindowState
    {
        get { return _WindowState; }
        set { _WindowState = value; }
    }

        bool _StartPaused;
    public bool StartPaused
    {
        get { return _StartPaused; }
        set { _StartPaused = value; }
    }

        bool _KeepFTPConnection;
        public bool KeepFTPConnection
        {
            get { return _KeepFTPConnection; }
            set { _KeepFTPConnection = value; }
        }

        bool _BackupUploadedFiles;
        public bool BackupUploadedFiles
        {
            get { return _BackupUploadedFiles; }
            set { _BackupUploadedFiles = value; }
        }

        ISetupHelper _SetupHelper;
        public ISetupHelper SetupHelper
        {
            // Created on first read as an XMLSetupHelper when nothing has been assigned; an
            // assigned helper is returned as it is.
            get
            {
                if (_SetupHelper == null)
                {
                    _SetupHelper = new XMLSetupHelper();
                }
                return _SetupHelper;
            }
            set { _SetupHelper = value; }
        }

        /// <summary>
        /// Requires a non-empty path and stores it in FilePath, so a later SaveToFile with no path
        /// writes back to the same file. Missing elements give the defaults passed here, for
        /// example Port 25, EmailBatch 10, PausedSeconds 30 and RemaingQutoa 600. The two date
        /// settings fall back to the time of loading.
        /// </summary>
        public void LoadFromFile(string filePath)
        {
            if (string.IsNullOrEmpty(filePath))
            {
                throw new Exception("Unabel to load setting file. The URI is empty");
            }
            FilePath = filePath;

            SMTP = Load<string>(Settings.SMTP, "",  filePath);
            Port = Load<int>(Settings.SMTPPort, 25, filePath);
            EmailAddress = Load<string>(Settings.EmailAddress, "",  filePath);
            Password = Load<string>(Settings.Password, "",  filePath);
            // A plain-text password found in the file is encrypted and written straight back, so
            // after the first load the file holds only the encrypted form. A value that already
            // decrypts is left untouched.
            if (!IsEncrypted(Password))
            {
                Password = Tool.StringTool.EncryptData(Password);
                SetValue(Settings.Password, Password, filePath);
            }
            SMTPAuthorization = Load<bool>(Settings.SMTPAuthorization, true, filePath);
            EnableSSL = Load<bool>(Settings.SSL, true, filePath);
            EmailBatch = Load<int>(Settings.EmailBatch, 10, filePath);
            PausedSeconds = Load<int>(Settings.PausedSeconds, 30, filePath);
            // The default is the name of TimeFrequency.Hourly as text; the setting is kept as a
            // string and not parsed to the enum here.
            TimeFrequencey = Load<string>(Settings.TimeFrequencey, TimeFrequency.Hourly.ToString(), filePath);
            RemaingQutoa = Load<int>(Settings.RemaingQutoa, 600, filePath);
            EmailStartDateTime = Load<DateTime>(Settings.EmailStartDateTime, DateTime.Now, filePath);
            EmailQuotaExprireationDateTime = Load<DateTime>(Settings.EmailQuotaExprireationDateTime, DateTime.Now, filePath);
            IsCC = Load<bool>(Settings.IsCC, false, filePath);
            AdditionalRecipients = Load<string>(Settings.AdditionalRecipients, "", filePath);
            IsOverWriteSender = Load<bool>(Settings.IsOverWriteEmail, false, filePath);
            CCMode = Load<string>(Settings.CCMode, "CC to additional recipients", filePath);
            ReplyTo = Load<string>(Settings.ReplyTo, "", filePath);
            Subject = Load<string>(Settings.Subject, "", filePath);
            ExternalHTMLPath = Load<string>(Settings.ExternalHTMLPath, "", filePath);
            Body = Load<string>(Settings.Body, "", filePath);
    WindowState = Load<string>(Settings.WindowState, "Normal", filePath);
    StartPaused = Load<bool>(Settings.StartPaused, false, filePath);
            BackupUploadedFiles = Load<bool>(Settings.BackupUpload, false, filePath);
            DisableEmail = Load<bool>(Settings.DisableEmail, false, filePath);
        }

        /// <summary>
        /// Reads from the application's user settings instead of a file and writes nothing, and
        /// FilePath is not changed. The password is encrypted only in memory, so it reaches disk
        /// only through a later SaveToFile.
        /// </summary>
        public void LoadFromUserSetting()
        {
            SMTP = Properties.Settings.Default.SMTP;
            Port = Properties.Settings.Default.SMTPPort;
            EmailAddress = Properties.Settings.Default.EmailAddress;
            Password = Properties.Settings.Default.Password;
            if (!IsEncrypted(Password))
            {
                Password = Tool.StringTool.EncryptData(Password);
            }
            SMTPAuthorization = Properties.Settings.Default.SMTPAuthorization;
            EnableSSL = Properties.Settings.Default.SSL;
            EmailBatch = Properties.Settings.Default.EmailBatch;
            PausedSeconds = Properties.Settings.Default.PausedSeconds;
            TimeFrequencey = Properties.Settings.Default.TimeFrequencey;
            RemaingQutoa = Properties.Settings.Default.RemaingQutoa;
            EmailStartDateTime = Properties.Settings.Default.EmailStartDateTime;
            EmailQuotaExprireationDateTime = Properties.Settings.Default.EmailQuotaExprireationDateTime;
            IsCC = Properties.Settings.Default.IsCC;
            AdditionalRecipients = Properties.Settings.Default.AdditionalRecipients;
            IsOverWriteSender = Properties.Settings.Default.IsOverWriteEmail;
            // The user settings hold no CC mode, so it takes the default LoadFromFile uses.
            CCMode = "CC to additional recipients";
            ReplyTo = Properties.Settings.Default.ReplyTo;
            Subject = Properties.Settings.Default.Subject;
            ExternalHTMLPath = Properties.Settings.Default.ExternalHTMLPath;
            Body = Properties.Settings.Default.Body;
            
    WindowState = Properties.Settings.Default.WindowState;
    StartPaused = Properties.Settings.Default.StartPaused;
            BackupUploadedFiles = Properties.Settings.Default.BackupUpload;
        }

        /// <summary>
        /// Any value that DecryptString accepts without throwing counts as encrypted, and any
        /// exception, whatever its cause, counts as plain text. The decrypted result itself is
        /// discarded.
        /// </summary>
        bool IsEncrypted(string source)
        {
            try
            {
                string result = Tool.StringTool.DecryptString(source);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// A null or empty path falls back to FilePath, which may resolve to the manifest setting
        /// path and create it. Each SetValue call loads and saves the whole document, so one save
        /// touches the file once per setting. Booleans are written as True or False, and numbers
        /// and dates with ToString, which Load turns back with Convert.ChangeType.
        /// </summary>
        public void SaveToFile(string filePath)
        {
            if (string.IsNullOrEmpty(filePath))
            {
                filePath = FilePath;
            }
            if (!System.IO.File.Exists(filePath))
            {
                SetupManager.CreateSettingFileIfNotExist(filePath);
            }
            SetValue(Settings.SMTP, SMTP, filePath);
            SetValue(Settings.SMTPPort, Port.ToString(), filePath);
            SetValue(Settings.EmailAddress, EmailAddress, filePath);
            // The password is written as held in memory, which is the encrypted form after either
            // load method has run.
            SetValue(Settings.Password, Password, filePath);
            SetValue(Settings.SMTPAuthorization, SMTPAuthorization.ToString(), filePath);
            SetValue(Settings.SSL, EnableSSL.ToString(), filePath);
            SetValue(Settings.EmailBatch, EmailBatch.ToString(), filePath);

            SetValue(Settings.PausedSeconds, PausedSeconds.ToString(), filePath);
            SetValue(Settings.TimeFrequencey, TimeFrequencey.ToString(), filePath);
            SetValue(Settings.RemaingQutoa, RemaingQutoa.ToString(), filePath);
            // DateTime.ToString here and Convert.ChangeType in Load both use the current culture,
            // so these dates round-trip as long as the culture does not change between save and
            // load.
            SetValue(Settings.EmailStartDateTime, EmailStartDateTime.ToString(), filePath);
            SetValue(Settings.EmailQuotaExprireationDateTime, EmailQuotaExprireationDateTime.ToString(), filePath);
            SetValue(Settings.CCMode, CCMode, filePath);
            SetValue(Settings.AdditionalRecipients, AdditionalRecipients.ToString(), filePath);
            SetValue(Settings.ReplyTo, ReplyTo, filePath);
            SetValue(Settings.IsCC, IsCC.ToString(), filePath);
            SetValue(Settings.IsOverWriteEmail, IsOverWriteSender.ToString(), filePath);
            SetValue(Settings.Subject, Subject, filePath);
            SetValue(Settings.ExternalHTMLPath, ExternalHTMLPath, filePath);
            SetValue(Settings.Body, Body, filePath);
            // Written through the string overload, so the element is named by this literal rather
            // than by a Settings value.
            SetValue("DisableEmail", DisableEmail.ToString(), filePath);
            SetValue(Settings.WindowState, WindowState, filePath);
            SetValue(Settings.StartPaused, StartPaused.ToString(), filePath);
            SetValue(Settings.BackupUpload, BackupUploadedFiles.ToString(), filePath);
        }

        /// <summary>
        /// Opens the file on every call and looks only at direct children of the root element that
        /// carry the setting's name. A found element's text is converted to T, so the text 587
        /// becomes Port 587. Text that cannot be converted, such as an empty element for an int,
        /// throws rather than falling back to the default. When no element exists, the given
        /// default is returned and the file on disk stays as it was.
        /// </summary>
        private T Load<T>(Settings name, T defaultValue,  string filePath)
        {
            System.Xml.Linq.XDocument doc = System.Xml.Linq.XDocument.Load(filePath);
            System.Xml.Linq.XElement element = doc.Root.Element(name.ToString());
            if (element == null)
            {
                if (defaultValue != null)
                {
                    doc.Root.Add(new System.Xml.Linq.XElement(name.ToString(),  defaultValue.ToString()));
                    return defaultValue;
                }
                else
                {
                    doc.Root.Add(new System.Xml.Linq.XElement(name.ToString(),  default(T).ToString()));
                    return default(T);
                }
            }
            else
                return (T)Convert.ChangeType(element.Value, typeof(T));
        }

        /// <summary>
        /// Updates the first direct child of the root that has this name, or appends a new one at
        /// the end of the root, then saves the whole document over the file. The file must already
        /// exist and hold a root element, because it is loaded first.
        /// </summary>
        public void SetValue(Settings name, string value, string filePath)
        {
            System.Xml.Linq.XDocument doc = System.Xml.Linq.XDocument.Load(filePath);
            System.Xml.Linq.XElement element = doc.Root.Element(name.ToString());
            if (element == null)
            {
                doc.Root.Add(new System.Xml.Linq.XElement(name.ToString(),  value));
            }
            else
            {
                element.Value = value;
            }
            doc.Save(filePath);
        }

        /// <summary>
        /// Works like the other overload, but takes the element name as a plain string for names
        /// the caller writes out directly.
        /// </summary>
        public void SetValue(string name, string value, string filePath)
        {
            System.Xml.Linq.XDocument doc = System.Xml.Linq.XDocument.Load(filePath);
            System.Xml.Linq.XElement element = doc.Root.Element(name);
            if (element == null)
            {
                doc.Root.Add(new System.Xml.Linq.XElement(name, value));
            }
            else
            {
                element.Value = value;
            }
            doc.Save(filePath);
        }
    }
}
