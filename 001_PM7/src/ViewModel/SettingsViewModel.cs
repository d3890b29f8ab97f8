/*
 * Holds the settings screen state: mail server, sender, sending quota and schedule, email text and
 * program options, all read from and written to one XML settings file. LoadFromFile reads each
 * setting through Load<T>, which turns element text into the property's type or falls back to a
 * default. SaveToFile writes each property back through SetValue, which opens, edits and saves the
 * file once per setting. The password is kept decrypted in memory and encrypted in the file. Save
 * and Cancel both end in After_SaveOrCancel, and the test-email command uses EnableTestEmailButton
 * as its busy flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Net.Mail;
using PM7.Tools;
using PM7.Core;
using PM7.Service;
using PM7.Selnorix;
using System.Diagnostics;
using System.IO;
using Selnorix;
using WorkspaceViewModel = PublishingManager6.WorkspaceViewModel;

namespace PM7.ViewModel
{
    /// <summary>
    /// How often sending repeats. The names are stored as text, and ParseTimeFrequency falls back
    /// to Hourly, the zero value.
    /// </summary>
    public enum TimeFrequency
    {
        Hourly,
        Daily,
        Weekly,
        Months
    };

    /// <summary>
    /// Loaded values go into plain auto-properties that raise no change notification. Only the
    /// properties whose setters call RaisePropertyChanged tell a bound view that they changed.
    /// </summary>
    public  class SettingsViewModel : BaseViewModel
    {
        #region const
        /// <summary>
        /// Display texts for the combo-box choices. CCMode and ReplyMode store these exact strings,
        /// and LoadFromFile uses ONLY_CC and REPLY_TO_EMAIL as their defaults.
        /// </summary>
        public const string ONLY_CC = "CC to additional recipients";
        public const string SEND_ONLY_TO = "Send only to additional recipients";
        public const string DISABLE_EMAIL = "Do not send email";
        public const string REPLY_TO_EMAIL = "Reply to email";
        public const string ReplyandOverwrite = "Reply to & overwrite email";
        #endregion

        private string _FilePath;
        /// <summary>
        /// Starts true. TestEmailAsync sets it false while a test send is running and back to true
        /// in its finally block.
        /// </summary>
        private bool _EnableTestEmailButton=true;
        private string _TestEmailMessage = "";
        private TimeFrequency _TimeFrequency;
        #region field

        private List<string> _ReplytoOptions;
        private List<string> _AdditionalRecipientOptions;
        private IEnumerable<TimeFrequency> _TimeFrequencyValues;
        private ISetupHelper _SetupHelper;
        private RelayCommand _TestEmailCommand;
        private RelayCommand _SaveCommand;
        private RelayCommand _CancelCommand;
        #endregion

        #region prop
        /// <summary>
        /// Worked out only on first read when nothing was assigned: it takes
        /// SetupManager.LocalConfigFilePath and makes sure that file exists. LoadFromFile assigns
        /// it, so a later SaveToFile with an empty path writes back to the file it loaded.
        /// </summary>
        public string SettingFilePath
        {
            get
            {
                if (string.IsNullOrEmpty(_FilePath))
                {
                    _FilePath = SetupManager.LocalConfigFilePath;
                    SetupManager.CreateSettingFileIfNotExist(_FilePath);
                }

                return _FilePath;
            }
            set
            {
                _FilePath = value;
            }
        }



        public string SMTPServer { get; set; }
        public string SMTPUsername { get; set; }
        public int Port { get; set; }
        public string EmailAddress { get; set; }
        public string Password { get; set; }
        public bool SMTPAuthorization { get; set; }
        public bool EnableSSL { get; set; }
        /// <summary>
        /// Bound to the test button. It is also read as "no test in progress", so the setter raises
        /// change notification for the view.
        /// </summary>
        public bool EnableTestEmailButton
        {
            get
            {
                return _EnableTestEmailButton;
            }
            set
            {
                _EnableTestEmailButton = value;
                RaisePropertyChanged();
            }
        }

        public string TestEmailMessage
        {
            get
            {
                return _TestEmailMessage;
            }
            set
            {
                _TestEmailMessage = value;
                RaisePropertyChanged();
            }
        }

        public int EmailBatch { get; set; }

        public int PausedSeconds { get; set; }

       /// <summary>
       /// Setting it raises change notification. LoadFromFile fills it from stored text through
       /// ParseTimeFrequency.
       /// </summary>
       public TimeFrequency TimeFrequency
       {
           get
           {
               return _TimeFrequency;
           }
           set
           {
             _TimeFrequency=   value;
             RaisePropertyChanged();
           }
       }

       /// <summary>
       /// Quota counters, stored as text. When missing from the file, both EmailQuota and
       /// RemaingQutoa default to 600, and both dates default to the load time.
       /// </summary>
       public int RemaingQutoa { get; set; }
       public int EmailQuota { get; set; }
       public DateTime EmailStartDateTime { get; set; }
       public DateTime EmailQuotaExprireationDateTime { get; set; }

       #region E-mail 

       /// <summary>
       /// CCMode holds one of the AdditionalRecipientOptions texts, and ReplyMode holds one of the
       /// ReplytoOptions texts.
       /// </summary>
       public string CCMode { get; set; }
       public string AdditionalRecipients { get; set; }
       public string ReplyMode { get; set; }
       public string ReplyTo { get; set; }

       public string Subject { get; set; }
       public string ExternalHTMLPath { get; set; }

       public string Body { get; set; }

       public bool IsCC { get; set; }

       public bool DisableEmail { get; set; }

       public bool IsOverWriteSender { get; set; }
     
       #endregion

       public string WindowState { get; set; }

       public bool StartPaused { get; set; }

       public bool KeepFTPConnection { get; set; }

       public bool BackupUploadedFiles { get; set; }

       public bool AutomaticallyCloseProgram { get; set; }


       /// <summary>
       /// Built on first read with the two reply texts, in that order, for binding to a selector.
       /// </summary>
       public List<string> ReplytoOptions
       {
           get
           {
               if (_ReplytoOptions == null)
               {
                   _ReplytoOptions = new List<string>();
                   _ReplytoOptions.Add(REPLY_TO_EMAIL);
                   _ReplytoOptions.Add(ReplyandOverwrite);
               }
               return _ReplytoOptions;
           }
           set
           {
               _ReplytoOptions = value; RaisePropertyChanged();
           }
       }

       /// <summary>
       /// Built on first read with three texts: CC, send-only and disable. Unlike ReplytoOptions,
       /// this setter raises no change notification.
       /// </summary>
       public List<string> AdditionalRecipientOptions
       {
           get
           {
               if (_AdditionalRecipientOptions == null)
               {
                   _AdditionalRecipientOptions = new List<string>();

                   _AdditionalRecipientOptions.Add(ONLY_CC);

                   _AdditionalRecipientOptions.Add(SEND_ONLY_TO);

                   _AdditionalRecipientOptions.Add(DISABLE_EMAIL);


               }
               return _AdditionalRecipientOptions;
           }
           set
           {
               _AdditionalRecipientOptions = value;              
           }
       }

       /// <summary>
       /// The getter rebuilds the sequence from the enum on every read, giving Hourly, Daily,
       /// Weekly and Months in declaration order. A value assigned through the setter is replaced
       /// on the next read.
       /// </summary>
       public IEnumerable<TimeFrequency> TimeFrequencyValues
       {
           get
           {
               _TimeFrequencyValues = Enum.GetValues(typeof(TimeFrequency)).Cast<TimeFrequency>();
               return _TimeFrequencyValues;
           }
           set
           {
               _TimeFrequencyValues = value;
               RaisePropertyChanged();
           }
       }


        /// <summary>
        /// Turns stored text back into the enum. For example, "Weekly" gives Weekly, while "weekly"
        /// or "Yearly" gives Hourly because the match is case-sensitive. A numeric string such as
        /// "2" is also accepted and gives Weekly.
        /// </summary>
        private static TimeFrequency ParseTimeFrequency(string value)
       {
         TimeFrequency parsedValue= TimeFrequency.Hourly;
           // When the parse fails, TryParse sets the out value to the enum's zero value, Hourly,
           // so the fallback holds either way.
           Enum.TryParse<TimeFrequency>(value, out parsedValue);

           return parsedValue;
       }



        #endregion

        /// <summary>
        /// Created lazily as an XMLSetupHelper unless one was assigned first.
        /// </summary>
        public ISetupHelper SetupHelper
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

        #region command
        /// <summary>
        /// Built lazily around TestEmailAsync.
        /// </summary>
        public RelayCommand TestEmailCommand
        {
            get
            {
                if (_TestEmailCommand == null)
                {
                    _TestEmailCommand = new RelayCommand( TestEmailAsync);
                }
                return _TestEmailCommand;
            }
            set
            {
                _TestEmailCommand = value;
            }
        }

       

        /// <summary>
        /// Sends a test message from the configured account to itself, with AdditionalRecipients as
        /// CC, and reports progress and results through TestEmailMessage. Server, address and a
        /// non-zero port are required. Password and subject are not checked here, unlike IsSMTPSet.
        /// </summary>
        private async void TestEmailAsync(object parameter)
        {
            var ViewService = ServiceLocator.Current.GetInstance<ViewService>();
            // A disabled button means a send is still waiting for its result. A second click gets
            // a dialog and does not start another send.
            if (!EnableTestEmailButton)
            {
                ViewService.ShowConfirmDialog("Message","The test email has send. Please wait the response.");
              
                return;
            }
            if (string.IsNullOrEmpty(SMTPServer))
            {
                TestEmailMessage = "SMTP can not be empty";
                return;
            }

            if (string.IsNullOrEmpty(EmailAddress))
            {
                TestEmailMessage = "User account is required";
                return;
            }

            // Port 0 is the int default, meaning it was never set. LoadFromFile itself defaults to
            // 25.
            if (Port==0)
            {
                TestEmailMessage = "Plese set a port ";
                return;
            }
          
            try
            {

                EmailManager manager = new EmailManager();

                // This runs before the button is disabled. If it throws, the catch block shows the
                // message and the finally block leaves the button enabled.
                manager.TrySetupSMTPClient(EmailAddress, SMTPServer, SMTPUsername, Port, Password, EnableSSL, SMTPAuthorization);

                TestEmailMessage = "Connecting to mail server. Please wait.";

                // Cleared before the await, so clicks during the send hit the guard at the top.
                EnableTestEmailButton = false;
                await manager.TryEmail(

                  mailTo: EmailAddress,
                  mailFrom: EmailAddress,
                  subject: Subject,
                  body: Body,
                  cc: AdditionalRecipients,
                  external_html: ExternalHTMLPath);
                // The manager's own text describes how the send went, and it replaces the "please
                // wait" message.
                TestEmailMessage = manager.EmailMessage;
            }
            catch (Exception ex)
            {
                var lines = ex.StackTrace.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
                TestEmailMessage = ex.Message;
            }
            finally
            {
                // Runs on success, failure or exception, so the button never stays disabled after
                // an attempt.
                EnableTestEmailButton = true;
            }

        }


        /// <summary>
        /// Has the signature of a SmtpClient SendCompleted handler. It turns the outcome into a
        /// message (cancelled, the error text, or sent) and re-enables the button.
        /// </summary>
        private void SMTPClient_SendCompleted(object sender, System.ComponentModel.AsyncCompletedEventArgs e)
        {
            string token = (string)e.UserState;


            if (e.Cancelled)
            {
                TestEmailMessage = "Cancelled!";
            }
            else if (e.Error != null)
            {
                TestEmailMessage = e.Error.Message;
            }
            else
            {
                TestEmailMessage = "Email sent";
            }
            // Reset on every outcome, matching the finally block in TestEmailAsync.
            EnableTestEmailButton = true;
        }

        public RelayCommand SaveCommand
        {
            get
            {
                if (_SaveCommand == null)
                {
                    _SaveCommand = new RelayCommand( SaveSettings);
                }
                return _SaveCommand;
            }
            set
            {
                _SaveCommand = value;
            }
        }

     

       
      /// <summary>
      /// Writes to the manifest settings path, not to SettingFilePath. It then leaves the screen,
      /// and in stand-alone mode that exits the process, so the save has to come first.
      /// </summary>
      private void SaveSettings(object parameter)
        {

             SaveToFile(SetupManager.ManifestSettingFilePath);
            After_SaveOrCancel();
            
        }

        /// <summary>
        /// Returns true only when server, address, a non-zero port, password and subject are all
        /// set. The checks run in that order, and the first one missing returns false. The username
        /// is not required.
        /// </summary>
        public bool IsSMTPSet()
        {
            if (string.IsNullOrEmpty(SMTPServer))
            {
                return false;
            }
            else if (string.IsNullOrEmpty(EmailAddress))
            {
                return false;
            }
            else if (Port == 0)
            {
                return false;
            }
            else if (string.IsNullOrEmpty(Password))
            {
                return false;
            }
            else if (string.IsNullOrEmpty(Subject))
            {
                return false;
            }
            else
            {
                return true;
            }
        }



        /// <summary>
        /// An empty path falls back to SettingFilePath, and a missing file is created before
        /// writing. Every SetValue call reloads and rewrites the whole file, so the file is written
        /// once per setting.
        /// </summary>
        public void SaveToFile(string filePath)

        {
            if (string.IsNullOrEmpty(filePath))
            {
                filePath = SettingFilePath;
            }

            if (!File.Exists(filePath))
            {
                SetupManager.CreateSettingFileIfNotExist(filePath);
            }

            SetValue(DefaultSettings.SMTP, SMTPServer, filePath);
            SetValue(DefaultSettings.SMTPPort, Port.ToString(), filePath);
            SetValue(DefaultSettings.SMTPUsername, SMTPUsername, filePath);
            SetValue(DefaultSettings.EmailAddress, EmailAddress, filePath);
            // Only the encrypted form goes to disk. The Password property itself stays in plain
            // text.
            SetValue(DefaultSettings.Password, StringTool.EncryptData(Password), filePath);
            SetValue(DefaultSettings.SMTPAuthorization, SMTPAuthorization.ToString(), filePath);
            SetValue(DefaultSettings.SSL, EnableSSL.ToString(), filePath);

            SetValue(DefaultSettings.EmailBatch, EmailBatch.ToString(), filePath);

            SetValue(DefaultSettings.PausedSeconds, PausedSeconds.ToString(), filePath);

            SetValue(DefaultSettings.TimeFrequencey, TimeFrequency.ToString(), filePath);


            SetValue(DefaultSettings.EmailQuota, EmailQuota.ToString(), filePath);
            SetValue(DefaultSettings.RemaingQutoa, RemaingQutoa.ToString(), filePath);

            // Dates are written with DateTime.ToString(), in the current culture's format.
            // Load<DateTime> reads them back through Convert.ChangeType.
            SetValue(DefaultSettings.EmailStartDateTime, EmailStartDateTime.ToString(), filePath);

            SetValue(DefaultSettings.EmailQuotaExprireationDateTime, EmailQuotaExprireationDateTime.ToString(), filePath);

            SetValue(DefaultSettings.CCMode, CCMode, filePath);
            SetValue(DefaultSettings.AdditionalRecipients, AdditionalRecipients, filePath);

            SetValue(DefaultSettings.ReplyMode, ReplyMode, filePath);
            SetValue(DefaultSettings.ReplyTo, ReplyTo, filePath);

            SetValue(DefaultSettings.IsCC, IsCC.ToString(), filePath);

            SetValue(DefaultSettings.IsOverWriteEmail, IsOverWriteSender.ToString(), filePath);

            SetValue(DefaultSettings.Subject, Subject, filePath);
            SetValue(DefaultSettings.ExternalHTMLPath, ExternalHTMLPath, filePath);

            SetValue(DefaultSettings.Body, Body, filePath);

            // Uses the string overload, so the element name is exactly "DisableEmail".
            SetValue("DisableEmail", DisableEmail.ToString(), filePath);

            SetValue(DefaultSettings.WindowState, WindowState, filePath);

            SetValue(DefaultSettings.StartPaused, StartPaused.ToString(), filePath);


           SetValue(DefaultSettings.BackupUpload, BackupUploadedFiles.ToString(), filePath);

           SetValue(DefaultSettings.FTPNewConnection, KeepFTPConnection.ToString(), filePath);

           SetValue(DefaultSettings.AutomaticallyCloseProgram, AutomaticallyCloseProgram.ToString(), filePath);


        }

        /// <summary>
        /// Shared ending for Save and Cancel. A stand-alone run ends the process with exit code 0;
        /// otherwise the settings view is popped off the main workspace's view stack.
        /// </summary>
        private void After_SaveOrCancel()
        {

            if (ApplicationParameters.IsStandAlone)
            {
                Environment.Exit(0);
                return;
            }
            var toolService = ServiceLocator.Current.GetInstance<ViewService>();

            WorkspaceViewModel workspaceVM = toolService.GetMainViewModel();
            workspaceVM.PopView();

        }

        

        public RelayCommand CancelCommand
        {
            get
            {
                if (_CancelCommand == null)
                {
                    _CancelCommand = new RelayCommand( Cancel);
                }
                return _CancelCommand;
            }
            set
            {
                _CancelCommand = value; RaisePropertyChanged();
            }
        }



        /// <summary>
        /// Leaves without writing anything. Edited property values simply stay in this object.
        /// </summary>
        private void Cancel(object parameter)
        {
            After_SaveOrCancel();
        }
        #endregion

        #region helper

        /// <summary>
        /// Opens the file on every call. When the element is missing, the default is added to the
        /// in-memory document and returned. Otherwise the element text is converted, for example
        /// "587" to 587 for int or "True" to true for bool. Text that cannot be converted makes
        /// Convert.ChangeType throw.
        /// </summary>
        private T Load<T>(DefaultSettings name, T defaultValue, string filePath)
        {
            XDocument xdoc = XDocument.Load(filePath);


            // Element names are the DefaultSettings member names, looked up directly under the
            // root.
            var el = xdoc.Root.Element(name.ToString());
            if (el == null)
            {
                if (defaultValue != null)
                {
                    xdoc.Root.Add(new XElement(name.ToString(), defaultValue.ToString()));
                    return defaultValue;
                }
                else
                {

                    xdoc.Root.Add(new XElement(name.ToString(), default(T).ToString()));
                    return default(T);
                }
            }
            else
            {
               return (T) Convert.ChangeType(el.Value, typeof(T));
            }
        }

        /// <summary>
        /// Loads the file, replaces the element's text or appends a new element under the root,
        /// then saves. Each call is a full read and write of the file.
        /// </summary>
        public void SetValue(DefaultSettings name, string value, string filePath)
        {
            XDocument xdoc = XDocument.Load(filePath);
         

            var el = xdoc.Root.Element(name.ToString());
            if (el == null)
            {
                xdoc.Root.Add(new XElement(name.ToString(),value));
            }
            
            
           
            else
            {
                el.Value = value;
            }
            xdoc.Save(filePath);
        }
        /// <summary>
        /// Same as the enum overload but takes the element name as given. SaveToFile uses it for
        /// DisableEmail.
        /// </summary>
        public void SetValue(string name, string value, string filePath)
        {
            XDocument xdoc = XDocument.Load(filePath);


            var el = xdoc.Root.Element(name);
            if (el == null)
            {
                xdoc.Root.Add(new XElement(name, value));
            }

            else
            {
                el.Value = value;
            }
            xdoc.Save(filePath);
        }
       
        


        /// <summary>
        /// An empty path throws. Otherwise each setting is read in turn, with defaults such as port
        /// 25, batch 10, 30 paused seconds and Hourly frequency.
        /// </summary>
        public void LoadFromFile(string filePath)
        {


            if (string.IsNullOrEmpty(filePath))
            {
                throw new Exception("Unabel to load setting file. The URI is empty");
            }
            // Remembered so SaveToFile with an empty path writes back here.
            SettingFilePath = filePath;

            SMTPServer = Load<string>(DefaultSettings.SMTP, "", filePath);
            SMTPUsername = Load<string>(DefaultSettings.SMTPUsername, "", filePath);
            Port = Load<int>(DefaultSettings.SMTPPort, 25, filePath);
            EmailAddress = Load<string>(DefaultSettings.EmailAddress, "", filePath);
            Password = Load<string>(DefaultSettings.Password, "", filePath);

            // With no separate login name, the email address is used as the SMTP username.
            if (string.IsNullOrEmpty(SMTPUsername))
            {
                SMTPUsername = EmailAddress;
            }

            // The file holds the password encrypted and the program holds it decrypted. One written
            // by hand in plain text is kept as it is and stored encrypted.
            if (!IsEncrypted(Password))
            {
                // The file is rewritten with the encrypted password, while Password keeps the
                // plain value that was read.
                SetValue(DefaultSettings.Password, StringTool.EncryptData(Password), filePath);
            }
            else
            {
                Password = StringTool.DecryptString(Password);
            }
            SMTPAuthorization = Load<bool>(DefaultSettings.SMTPAuthorization, true, filePath);
            EnableSSL = Load<bool>(DefaultSettings.SSL, true, filePath);
            EmailBatch = Load<int>(DefaultSettings.EmailBatch,10, filePath) ;
            PausedSeconds = Load<int>(DefaultSettings.PausedSeconds, 30, filePath);
            // Read as text and parsed separately, so a bad or unknown name gives Hourly instead of
            // a conversion error.
            var timeFrequencyValue = Load<string>(DefaultSettings.TimeFrequencey, TimeFrequency.Hourly.ToString(), filePath);

            TimeFrequency=ParseTimeFrequency(timeFrequencyValue);
            EmailQuota = Load<int>(DefaultSettings.EmailQuota, 600, filePath);
            RemaingQutoa = Load<int>(DefaultSettings.RemaingQutoa, 600, filePath);

            EmailStartDateTime = Load<DateTime>(DefaultSettings.EmailStartDateTime, DateTime.Now, filePath);

            EmailQuotaExprireationDateTime = Load<DateTime>
                       (DefaultSettings.EmailQuotaExprireationDateTime, DateTime.Now, filePath);

            IsCC = Load<bool>(DefaultSettings.IsCC, false, filePath);

            IsOverWriteSender = Load<bool>(DefaultSettings.IsOverWriteEmail, false, filePath);

            CCMode = Load<string>(DefaultSettings.CCMode, ONLY_CC, filePath);

            AdditionalRecipients = Load<string>
                                (DefaultSettings.AdditionalRecipients, "", filePath);
            ReplyMode = Load<string>(DefaultSettings.ReplyMode, REPLY_TO_EMAIL, filePath);
            ReplyTo = Load<string>(DefaultSettings.ReplyTo, "", filePath);
            Subject = Load<string>(DefaultSettings.Subject, "", filePath);
            ExternalHTMLPath = Load<string>(DefaultSettings.ExternalHTMLPath, "", filePath);

            Body = Load<string>(DefaultSettings.Body, "", filePath);

            WindowState = Load<string>(DefaultSettings.WindowState, "Normal", filePath);

            StartPaused = Load<bool>(DefaultSettings.StartPaused, false, filePath);

            BackupUploadedFiles = Load<bool>(DefaultSettings.BackupUpload, false, filePath);

            KeepFTPConnection = Load<bool>(DefaultSettings.FTPNewConnection, false, filePath);

            AutomaticallyCloseProgram = Load<bool>(DefaultSettings.AutomaticallyCloseProgram, false, filePath);

            DisableEmail = Load<bool>(DefaultSettings.DisableEmail, false, filePath);


        }

        #endregion

        /// <summary>
        /// Treats any text that StringTool.DecryptString accepts without throwing as encrypted. Any
        /// exception counts as plain text.
        /// </summary>
        private bool IsEncrypted(string source)
        {
            try
            {
                string destination = StringTool.DecryptString(source);
                return true;
            }
            catch (Exception)
            {
                return false;
            }

        }
    }
}
