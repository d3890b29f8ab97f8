/*
 * Holds an editable copy of the outgoing mail settings for a setup screen, loaded from
 * SetupManager.Settings when the instance is built and written back by the save command. Save
 * validates through CheckFields and copies the properties into SetupManager.Settings. It saves
 * that object to two files and then either ends the process or pops the view from the injected
 * Workspace. It may also write each value by key through SetupManager.SetupHelper. The test
 * command builds an SmtpClient from the current unsaved values and sends one message
 * asynchronously. It reports the outcome through TestEmailMessage and uses EnableTestEmailButton
 * as the send-in-progress flag. Debug and Gmail options overwrite the account fields with fixed
 * test values.
 */
using Selnorix;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Mail;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using PM7.ViewModel;
using PM7.Core;
using PM7.Tools;
using PM7.Selnorix;
using Settings = PM7.Core.DefaultSettings;
using FileTool = Selnorix.FileTool;

namespace PublishingManager6
{
    /// <summary>
    /// Workspace must be set before Save or Cancel run outside stand-alone mode, because both call
    /// Workspace.PopView in that case.
    /// </summary>
    public class EmailSetupViewModel : BaseViewModel
    {
        public static bool SettingMode { get; set; } = false;

        public EmailSetupViewModel()
        {
        }

        //Email related settings
        #region Email

        private string _ErrorMessage = string.Empty;
        /// <summary>
        /// Each initializer below reads SetupManager.Settings once, when the instance is created,
        /// so the settings must already be loaded. Changes made to them elsewhere afterwards are
        /// not seen by this instance.
        /// </summary>
        private string _SMTPServer = SetupManager.Settings.SMTPServer;
        private string _SMTPUsername = SetupManager.Settings.SMTPUsername;
        private int _SMTPPort = SetupManager.Settings.Port;
        private bool _SMTPAuthorization = SetupManager.Settings.SMTPAuthorization;
        private bool _EnableSSL = SetupManager.Settings.EnableSSL;
        private string _EmailAddress = SetupManager.Settings.EmailAddress;
        /// <summary>
        /// The stored password is encrypted once on load. Every later read through Password
        /// decrypts this field again.
        /// </summary>
        private string _Password = StringTool.EncryptData(SetupManager.Settings.Password);
        private int _EmailBatch = SetupManager.Settings.EmailBatch;
        public static readonly int DEFAULT_EMAIL_BATCH = 2;
        private int _PausedSeconds = SetupManager.Settings.PausedSeconds;
        public static readonly int DEFAULT_PAUSED_SECONDS = 30;
        private int _EmailQuota = SetupManager.Settings.EmailQuota;
        /// <summary>
        /// The frequency is rebuilt from the text of the stored value. ParseTimeFrequency describes
        /// what happens when that text names no member.
        /// </summary>
        private TimeFrequency _EmailFrequency = ParseTimeFrequency();

        public string _CCModeValue = SetupManager.Settings.CCMode;
        //return to email accounts when reply to the email of publishing manager
        private string _AdditionalRecipients = SetupManager.Settings.AdditionalRecipients;

        private string _ReplytoValue = SetupManager.Settings.ReplyMode;
        private string _ReplyTo = SetupManager.Settings.ReplyTo;

        private string _Subject = SetupManager.Settings.Subject;
        private string _Body = SetupManager.Settings.Body;
        private string _ExternalHTMLPath = SetupManager.Settings.ExternalHTMLPath;

        /// <summary>
        /// The debug and Gmail flags start false on every instance and are neither loaded from
        /// settings nor saved.
        /// </summary>
        private bool _IsDebug = false;
        /// <summary>
        /// These fixed host and port values are applied by the Gmail command and by the debug test
        /// account. Reading IsGmail while it is true also applies them.
        /// </summary>
        private string _GmailSMTP = "smtp.gmail.com";
        private int _GmailPort = 587;
        private bool _IsGmail = false;
        private string _EmailLabel = "E-Mail Account";

        /// <summary>
        /// True means no test send is pending. TestEmailAsync clears it when a send starts, and
        /// SMTPClient_SendCompleted sets it again.
        /// </summary>
        private bool _EnableTestEmailButton = true;
        private string _TestEmailMessage = string.Empty;        

        public string ErrorMessage
        {
            get
            {
                return _ErrorMessage;
            }
            set
            {
                _ErrorMessage = value;
                RaisePropertyChanged();
            }
        }

        public string SMTPServer
        {
            get
            {
                return _SMTPServer;
            }
            set
            {
                _SMTPServer = value;
                RaisePropertyChanged();
            }
        }

        public string SMTPUsername
        {
            get
            {
                return _SMTPUsername;
            }
            set
            {
                _SMTPUsername = value;
                RaisePropertyChanged();
            }
        }

        public int SMTPPort
        {
            get
            {
                return _SMTPPort;
            }
            set
            {
                _SMTPPort = value;
                RaisePropertyChanged();
            }
        }

        public bool SMTPAuthorization
        {
            get
            {
                return _SMTPAuthorization;
            }
            set
            {
                _SMTPAuthorization = value;
                RaisePropertyChanged();
            }
        }

        public bool EnableSSL
        {
            get
            {
                return _EnableSSL;
            }
            set
            {
                _EnableSSL = value;
                RaisePropertyChanged();
            }
        }

        public string EmailAddress
        {
            get
            {
                return _EmailAddress;
            }
            set
            {
                _EmailAddress = value;
                RaisePropertyChanged();
            }
        }


        /// <summary>
        /// The backing field holds the encrypted form of Settings.Password. The getter
        /// decrypts on every read and the setter encrypts, so bindings only see plain text.
        /// </summary>
        public string Password
        {
            get
            {
                return StringTool.DecryptString(_Password);
            }
            set
            {
                _Password = StringTool.EncryptData(value);
                RaisePropertyChanged();
            }
        }

        public int EmailBatch
        {
            get
            {
                return _EmailBatch;
            }
            set
            {
                _EmailBatch = value;
                RaisePropertyChanged();
            }
        }
        public int PausedSeconds
        {
            get
            {
                return _PausedSeconds;
            }
            set
            {
                _PausedSeconds = value;
                RaisePropertyChanged();
            }
        }
        public int EmailQuota
        {
            get
            {
                return _EmailQuota;
            }
            set
            {
                _EmailQuota = value;
                // The remaining quota in the live settings is reset to the new quota at once, even
                // if Save never runs. Save sets it again from EmailQuota.
                SetupManager.Settings.RemaingQutoa = value;
                RaisePropertyChanged();
            }
        }
        private IEnumerable<TimeFrequency> _TimeFrequencyValues;
        public IEnumerable<TimeFrequency> TimeFrequencyValues
        {
            get
            {
                // The getter rebuilds the list from the enum on every read. A value passed to the
                // setter is therefore replaced on the next read, and only its change notification
                // has any effect.
                _TimeFrequencyValues = Enum.GetValues(typeof(TimeFrequency)).Cast<TimeFrequency>();
                return _TimeFrequencyValues;
            }
            set
            {
                _TimeFrequencyValues = value;
                RaisePropertyChanged();
            }
        }

        public TimeFrequency EmailFrequency
        {
            get
            {
                return _EmailFrequency;
            }
            set
            {
                _EmailFrequency = value;
                RaisePropertyChanged();
            }
        }
        /// <summary>
        /// Called from a field initializer, so it runs during construction. TryParse always writes
        /// its out argument. When the text does not parse, the result is the zero value of
        /// TimeFrequency, not the Hourly assigned just before.
        /// </summary>
        private static TimeFrequency ParseTimeFrequency()
        {            
            TimeFrequency frequency = TimeFrequency.Hourly;
            Enum.TryParse(SetupManager.Settings.TimeFrequency.ToString(), out frequency);            
            return frequency;
        }
        //for the option of sending to additional account addressees
        public const string CC_ADDITIONAL = "CC to additional recipients";
        public const string SendOnlyTo = "Send only to additional recipients";
        public const string DisableEmail = "Do not send email";
        private List<string> _AdditionalRecipientOptions;
        /// <summary>
        /// Built lazily on first read, with three fixed choices in this order. The constants' texts
        /// are what CCModeValue stores and Save writes, so changing a text changes what stored
        /// settings must contain to match.
        /// </summary>
        public List<string> AdditionalRecipientOptions
        {
            get
            {
                if (_AdditionalRecipientOptions == null)
                {
                    _AdditionalRecipientOptions = new List<string>();
                    _AdditionalRecipientOptions.Add(CC_ADDITIONAL);
                    _AdditionalRecipientOptions.Add(SendOnlyTo);
                    _AdditionalRecipientOptions.Add(DisableEmail);
                }
                return _AdditionalRecipientOptions;
            }
            set
            {
                _AdditionalRecipientOptions = value;
            }
        }

        public string CCModeValue
        {
            get{
                // A missing stored mode falls back to CC_ADDITIONAL. The getter writes that
                // fallback into the field, so Save then persists it.
                if (string.IsNullOrEmpty(_CCModeValue))
                {
                    _CCModeValue = CC_ADDITIONAL;
                }
                return _CCModeValue;
            }
            set
            {
                _CCModeValue = value;
                RaisePropertyChanged();
            }
        }

        public string AdditionalRecipients
        {
            get
            {
                return _AdditionalRecipients;
            }
            set
            {
                _AdditionalRecipients = value;
                RaisePropertyChanged();
            }
        }
        //for the option of replying to email publishing manager
        public const string ReplyToEmail = "Reply to email";
        public const string ReplyandOverwrite = "Reply to & overwrite email";
        private List<string> _ReplytoOptions;

        public List<string> ReplytoOptions
        {
            get
            {
                // Built lazily with the two reply choices. Their texts are the values ReplytoValue
                // holds and Save writes as the reply mode.
                if (_ReplytoOptions == null)
                {
                    _ReplytoOptions = new List<string>();
                    _ReplytoOptions.Add(ReplyToEmail);
                    _ReplytoOptions.Add(ReplyandOverwrite);
                }
                return _ReplytoOptions;
            }
            set
            {
                _ReplytoOptions = value;
                RaisePropertyChanged();
            }
        }

        public string ReplytoValue
        {
            get
            {
                // An empty stored reply mode becomes ReplyToEmail and is kept in the field, so
                // Save writes it.
                if (string.IsNullOrEmpty(_ReplytoValue))
                {
                    _ReplytoValue = ReplyToEmail;
                }
                return _ReplytoValue;
            }
            set
            {
                _ReplytoValue = value;
                RaisePropertyChanged();
            }
        }

        public string ReplyTo
        {
            get
            {
                return _ReplyTo;
            }
            set
            {
                _ReplyTo = value;
                RaisePropertyChanged();
            }
        }

        public string Subject
        {
            get
            {
                return _Subject;
            }
            set
            {
                _Subject = value;
                RaisePropertyChanged();
            }
        }

        public string Body
        {
            get
            {
                return _Body;
            }
            set
            {
                _Body = value;
                RaisePropertyChanged();
            }
        }

        private string attachmentPath;
        public string AttachmentPath { get => attachmentPath; set => attachmentPath = value; }

        public string ExternalHTMLPath
        {
            get
            {
                return _ExternalHTMLPath;
            }
            set
            {
                _ExternalHTMLPath = value;
                RaisePropertyChanged();
            }
        }

        private bool _IsOverWriteEmail;
        public bool IsOverWriteEmail
        {
            get { return _IsOverWriteEmail; }
            set
            {
                _IsOverWriteEmail = value;
                RaisePropertyChanged();
            }
        }
        public override string GetCaption()
        {
            return "Email Settings";
        }
        #endregion

        /*--------------------------------------*/
        //properties injected from the UploadViewModel
        /*--------------------------------------*/
        private WorkspaceViewModel workspace;
        public WorkspaceViewModel Workspace
        {
            get
            {
                return workspace;
            }
            set
            {
                workspace = value;
            }
        }

        #region Debug/Gmail
        public bool IsDebug
        {
            get
            {
                return _IsDebug;
            }
            set
            {
                _IsDebug = value;
                // Turning debug on immediately overwrites the address, password, server, port,
                // subject and body with the test account. Turning it off restores nothing.
                if (_IsDebug)
                {
                    SetupGmailTestAccount();
                }
                RaisePropertyChanged();
            }
        }

        public bool IsGmail
        {
            get
            {
                // Reading this while it is true has a side effect: it resets SMTPServer and
                // SMTPPort to the Gmail values, and each raises its own notification. A binding
                // that reads IsGmail can therefore undo a manual server or port edit.
                if(_IsGmail)
                {
                    SMTPServer = _GmailSMTP;
                    SMTPPort = _GmailPort;
                }
                return _IsGmail;
            }
            set
            {
                _IsGmail = value;
                RaisePropertyChanged();
            }
        }

        public string EmailLabel
        {
            get{
                return _EmailLabel;
            }
            set
            {
                _EmailLabel = value;
                RaisePropertyChanged();
            }
        }
        #endregion
        /// <summary>
        /// Stricter than CheckFields, because it also requires a subject and a body. It does not
        /// reject an '@' in the server name, though. Port 0 counts as unset, so fully filled fields
        /// with port 0 give false.
        /// </summary>
        public bool IsSetup()
        {
            if (string.IsNullOrEmpty(EmailAddress) || string.IsNullOrEmpty(SMTPServer) || string.IsNullOrEmpty(Password)
               || string.IsNullOrEmpty(Subject)
                    || string.IsNullOrEmpty(Body) || SMTPPort==0)
            {
                return false;
            }
            else
                return true;
        }
        #region SaveCommand
        private RelayCommand _SaveCommand;
        public RelayCommand SaveCommand
        {
            get
            {
                if (_SaveCommand == null)
                {
                    _SaveCommand = new RelayCommand(Save);
                }
                return _SaveCommand;
            }
            set
            {
                _SaveCommand = value;
            }
        }

        /// <summary>
        /// The port is written through SetupHelper before validation, so it is stored even when
        /// CheckFields fails.
        /// </summary>
        private void Save(object parameter)
        {
            SetupManager.SetupHelper.SetValue(Settings.SMTPPort, SMTPPort.ToString());
            // On success the values are taken from the properties, not the backing fields.
            // CCModeValue and ReplytoValue supply their fallbacks, and Password supplies decrypted
            // text to Settings.Password.
            if (CheckFields())
            {
                SetupManager.Settings.SMTPServer = SMTPServer;
                SetupManager.Settings.SMTPUsername = SMTPUsername;
                SetupManager.Settings.Port = SMTPPort;
                SetupManager.Settings.SMTPAuthorization = SMTPAuthorization;
                SetupManager.Settings.EnableSSL = EnableSSL;
                SetupManager.Settings.EmailAddress = EmailAddress;
                SetupManager.Settings.Password = Password;
                SetupManager.Settings.EmailBatch = EmailBatch;
                SetupManager.Settings.TimeFrequency = EmailFrequency;
                SetupManager.Settings.PausedSeconds = PausedSeconds;
                SetupManager.Settings.EmailQuota = EmailQuota;
                SetupManager.Settings.RemaingQutoa = EmailQuota;

                SetupManager.Settings.ReplyMode = ReplytoValue;
                SetupManager.Settings.ReplyTo = ReplyTo;
                SetupManager.Settings.CCMode = CCModeValue;
                SetupManager.Settings.AdditionalRecipients = AdditionalRecipients;

                SetupManager.Settings.Body = Body;
                SetupManager.Settings.Subject= Subject;
                SetupManager.Settings.ExternalHTMLPath = ExternalHTMLPath;

                // Saved once through SaveToFile with an empty path and once to
                // SetupManager.LocalConfigFilePath.
                SetupManager.Settings.SaveToFile(string.Empty);
                SetupManager.Settings.SaveToFile(SetupManager.LocalConfigFilePath);

                // Environment.Exit does not return. With a debugger attached, or in stand-alone
                // mode, the process ends here and none of the key-by-key writes below run. Only
                // the embedded case continues past PopView.
                if (Debugger.IsAttached)
                {
                    System.Environment.Exit(0);
                    return;
                }
                if (ApplicationParameters.IsStandAlone)
                {
                    System.Environment.Exit(0);
                }
                else
                {
                    Workspace.PopView();
                }
            }
            // Only a parameter that parses as false stops here. Any other value, including null
            // or text that is not a boolean, goes on to the key-by-key writes.
            bool testMail = false;
            if (bool.TryParse(Convert.ToString(parameter), out testMail))
            {
                if (testMail == false)
                {
                    return;//this call is from the test email function
                }
            }
            // When debug is on, the test account is applied again, so a form that failed above can
            // still pass the second CheckFields. Example: empty password with debug on makes the
            // first check fail, the test values fill the fields, the second check passes and the
            // keys are written.
            if (_IsDebug)
            {
                SetupGmailTestAccount();
            }
            if (CheckFields())
            {
                // Keys here are partly Settings constants and partly literal names such as
                // "CCMode". The literals must match whatever reads these values back. The view was
                // already left above, so it is not popped again here.
                SetupManager.SetupHelper.SetValue(Settings.SMTP, _SMTPServer);
                SetupManager.SetupHelper.SetValue(Settings.SMTPPort, _SMTPPort.ToString());
                SetupManager.SetupHelper.SetValue(Settings.EmailAddress, _EmailAddress);
                // _Password is the encrypted form, whereas Settings.Password above received the
                // decrypted text.
                SetupManager.SetupHelper.SetValue(Settings.Password, _Password);
                SetupManager.SetupHelper.SetValue(Settings.SSL, _EnableSSL.ToString());
                SetupManager.SetupHelper.SetValue(Settings.AdditionalRecipients, _AdditionalRecipients);
                SetupManager.SetupHelper.SetValue(Settings.Subject, _Subject);
                SetupManager.SetupHelper.SetValue(Settings.Body, _Body);
                SetupManager.SetupHelper.SetValue(Settings.ReplyTo, _ReplyTo);
                SetupManager.SetupHelper.SetValue(Settings.SMTPAuthorization, _SMTPAuthorization.ToString());
                SetupManager.SetupHelper.SetValue(Settings.EmailBatch, _EmailBatch.ToString());
                SetupManager.SetupHelper.SetValue(Settings.PausedSeconds, _PausedSeconds.ToString());
                // The enum is stored by name through ToString, the same form ParseTimeFrequency
                // parses on the next load.
                SetupManager.SetupHelper.SetValue(Settings.TimeFrequencey, _EmailFrequency.ToString());
                SetupManager.SetupHelper.SetValue("EmailQuota", _EmailQuota.ToString());
                SetupManager.SetupHelper.SetValue("ReplyMode", ReplytoValue);
                SetupManager.SetupHelper.SetValue("CCMode", CCModeValue);
                SetupManager.SetupHelper.SetValue("ExternalHTMLPath", ExternalHTMLPath);
            }
        }

        /// <summary>
        /// Tests the fields in a fixed order and reports only the first failure in ErrorMessage;
        /// success clears the message. Example: an empty address and an empty password produce only
        /// "Email account is required". Subject and body are not checked here.
        /// </summary>
        public bool CheckFields()
        {
            if (string.IsNullOrEmpty(EmailAddress))
            {
                ErrorMessage = "Email account is required";
                return false;
            }
            else if (string.IsNullOrEmpty(Password))
            {
                ErrorMessage = "Email password is required";
                return false;
            }
            else if (string.IsNullOrEmpty(SMTPServer))
            {
                ErrorMessage = "SMTP server is required";
                return false;
            }
            else if (SMTPServer.Contains('@'))
            {
                ErrorMessage = "SMTP server name can not contain @ character";
                return false;
            }
            else if (SMTPPort == 0)
            {
                ErrorMessage = "SMTP port is required";
                return false;
            }
            else
            {
                ErrorMessage = string.Empty;
                return true;
            }
        }
        #endregion

        #region CancelCommand
        private RelayCommand _CancelCommand;
        public RelayCommand CancelCommand
        {
            get
            {
                if (_CancelCommand == null)
                {
                    _CancelCommand = new RelayCommand(Cancel);
                }
                return _CancelCommand;
            }
            set
            {
                _CancelCommand = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Leaves without writing anything, so edits stay only in this instance.
        /// SetupManager.Settings keeps its values, apart from the remaining quota that the
        /// EmailQuota setter may already have changed.
        /// </summary>
        private void Cancel(object parameter)
        {
            if (ApplicationParameters.IsStandAlone)
            {
                System.Environment.Exit(0);
            }
            else
            {                
                Workspace.PopView();
            }
        }
        #endregion

        #region GmailCommand
        private RelayCommand _GmailCommand;
        public RelayCommand GmailCommand
        {
            get
            {
                if (_GmailCommand == null)
                {
                    _GmailCommand = new RelayCommand(Gmail);
                }
                return _GmailCommand;
            }
            set
            {
                _GmailCommand = value;
            }
        }

        /// <summary>
        /// Unlike SetupGmailTestAccount, this leaves the subject and body alone. Every assignment
        /// goes through its property setter, so the password is encrypted and each change raises a
        /// notification.
        /// </summary>
        private void Gmail(object parameter)
        {
            EmailAddress = "testaccount@mail.example";
            Password = "PASSWORD_PLACEHOLDER";
            SMTPServer = _GmailSMTP;
            SMTPPort = _GmailPort;
        }

        /// <summary>
        /// Called from the IsDebug setter and again from Save whenever debug is on.
        /// </summary>
        private void SetupGmailTestAccount()
        {
            EmailAddress = "testaccount@mail.example";
            Password = "PASSWORD_PLACEHOLDER";
            SMTPServer = _GmailSMTP;
            SMTPPort = _GmailPort;
            Subject = "Test mailbox";
            Body = "Please open the attachment";
        }
        #endregion

        private bool _NoPassword = false;
        public bool NoPassword {
            get
            {
                // Derived from Password on every read and ignores _NoPassword, so setting
                // NoPassword only raises a notification.
                if(string.IsNullOrEmpty(Password))
                {
                    return true;
                }
                else
                    return false;
            }
            set
            {
                _NoPassword = value;
                RaisePropertyChanged();
            }
        }

        #region Test Email        
        /*
         Connection errors:
The server does not support encrypted connections
SSL Encryption is set incorrectly (uncheck Enable SSL below, or try Port 587)
Invalid Authentication:
Invalid user account or password
The server does not support any of the authentication methods supported by the client.
The maximum login attempts has been exceeded
The mail server is temporarily unavailable
     */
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
        /// <summary>
        /// A new client is created for each test send. It is kept so that a later press can cancel
        /// the pending send.
        /// </summary>
        private SmtpClient SMTPClient = null;
        RelayCommand _TestEmailCommand;
        public RelayCommand TestEmailCommand
        {
            get
            {
                if (_TestEmailCommand == null)
                {
                    _TestEmailCommand = new RelayCommand(TestEmailAsync);
                }
                return _TestEmailCommand;
            }
            set
            {
                _TestEmailCommand = value;
            }
        }
        MailMessage test_email = null;
        private void TestEmailAsync(object parameter)
        {
            string question= "Waiting for the response from the server. Would you like to stop waiting?";
            string testEmailComment = "This Is the Test Email From Publishing Manager.";
            IDialogService dialog = ServiceLocator.Current.GetInstance<IDialogService>();
            // The command acts as a toggle: while a send is pending, a second press asks whether
            // to stop waiting instead of starting another send.
            if (!EnableTestEmailButton)
            {
                switch (dialog.ShowYesNoCancelDialog("Message", question))
                {
                    // SendAsyncCancel makes the completion handler run with Cancelled set. No and
                    // Cancel leave the send running.
                    case UserDecision.Yes:
                        if (SMTPClient != null)
                        {
                            SMTPClient.SendAsyncCancel();
                        }
                        if (test_email != null)
                        {
                            test_email.Dispose();
                        }
                        EnableTestEmailButton = true;
                        TestEmailMessage = string.Empty;
                        return;
                    case UserDecision.No:
                        return;
                    case UserDecision.Cancel:
                        return;
                }
            }

                // Checks only the server, the address and the port, and shows one message. Unlike
                // CheckFields, an empty password is allowed.
                if (string.IsNullOrEmpty(SMTPServer))
                {
                    TestEmailMessage = "SMTP can not be empty";
                }
                else if (string.IsNullOrEmpty(EmailAddress))
                {
                    TestEmailMessage = "User account is required";
                }
                else if (SMTPPort == 0)
                {
                    TestEmailMessage = "Plese set a port ";
                }
                else
                {
                    try
                    {
                        // Uses the current unsaved values, so a test can run before Save.
                        SMTPClient = new SmtpClient
                        {
                            Host = SMTPServer,
                            Port = SMTPPort,
                            UseDefaultCredentials = false,
                            DeliveryMethod = SmtpDeliveryMethod.Network
                        };
                        // Credentials are attached only when authorization is on, and then use
                        // SMTPUsername rather than the address.
                        if (SMTPAuthorization)
                        {
                            SMTPClient.Credentials = new NetworkCredential(SMTPUsername, Password);
                        }
                        SMTPClient.EnableSsl = EnableSSL;

                        // Sent from the account to itself, so no other recipient is needed.
                        MailMessage email = new MailMessage(EmailAddress, EmailAddress);
                        email.Subject = Subject;
                        // With no subject, the test text goes into the body first; the branches
                        // below may still replace it.
                        if (string.IsNullOrEmpty(Subject))
                        {
                            email.Body = testEmailComment;
                        }

                        // A non-empty ExternalHTMLPath wins, and the file's contents are sent as
                        // HTML. If the path is set but the file is missing, the body keeps
                        // whatever was set above. With no path, Body is sent as plain text, or the
                        // test text when Body is empty.
                        if (!string.IsNullOrEmpty(ExternalHTMLPath))
                        {
                            if (FileTool.IsFileExist(ExternalHTMLPath))
                            {
                                email.IsBodyHtml = true;
                                System.IO.StreamReader reader = System.IO.File.OpenText(ExternalHTMLPath);
                                string strContent = reader.ReadToEnd();
                                reader.Close();
                                email.Body = strContent;
                            }
                        }
                        else
                        {
                            email.IsBodyHtml = false;
                            email.Body = Body;
                            if (string.IsNullOrEmpty(Body))
                            {
                                email.Body = testEmailComment;
                            }
                        }
                        // Additional recipients go to CC whatever CCModeValue holds.
                        if (!string.IsNullOrEmpty(AdditionalRecipients))
                        {
                            SetupAddressee(email.CC, AdditionalRecipients);
                        }

                        // This callback is a static ServicePointManager setting. It applies to
                        // later connections in the whole process, not only this test, and stays
                        // installed afterwards.
                        System.Net.ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(ValidateServerCertificate);
                        TestEmailMessage = "Connecting to mail server.";
                        // Cleared before the send starts, so a press while waiting reaches the
                        // stop-waiting dialog.
                        EnableTestEmailButton = false;
                        // Attached to the freshly created client, so each client has the handler
                        // once.
                        SMTPClient.SendCompleted += SMTPClient_SendCompleted;
                        // EmailAddress is passed as the user state and comes back to the
                        // completion handler for the success message.
                        SMTPClient.SendAsync(email, EmailAddress);

                    }
                    catch (Exception ex)
                    {
                        // An exception thrown while building or starting the send becomes the
                        // shown message.
                        TestEmailMessage = ex.Message;
                    }

                }
        }

        /// <summary>
        /// Runs once per send, whether it succeeded, failed or was cancelled, and re-enables the
        /// test button in every case. On error, the outer and inner exception messages are joined
        /// with a space.
        /// </summary>
        private void SMTPClient_SendCompleted(object sender, AsyncCompletedEventArgs e)
        {
            string userState = e.UserState as string;
            if (e.Cancelled)
            {
                TestEmailMessage = "Cancelled!";
            }
            else if (e.Error != null)
            {
                TestEmailMessage = e.Error.Message + " ";
                if (e.Error.InnerException != null)
                {
                    TestEmailMessage += e.Error.InnerException.Message;
                }
            }
            else
            {
                if (!string.IsNullOrEmpty(userState))
                {
                    TestEmailMessage = "Email sent to " + userState;
                }
                else
                {
                    TestEmailMessage = "Email sent";
                }
            }

            EnableTestEmailButton = true;
        }

        /// <summary>
        /// Each entry from GetMailList goes to MailAddressCollection.Add. An entry that is not a
        /// valid address makes Add throw, and the caller's catch shows that error.
        /// </summary>
        private void SetupAddressee(MailAddressCollection mailto, string addressee)
        {
            List<string> mailaddresses = GetMailList(addressee);

            foreach (string address in mailaddresses)
            {
                mailto.Add(address);
            }
        }
        /// <summary>
        /// Splits on ';' if one is present, otherwise on ',', otherwise keeps the whole text as one
        /// address. Semicolons take precedence: "a@x;b@y,c@z" gives "a@x" and "b@y,c@z". Empty
        /// pieces are dropped but spaces are not trimmed, so "a@x; b@y" gives "a@x" and " b@y".
        /// </summary>
        private List<string> GetMailList(string mailAddress)
        {
            List<string> mailaddresses = new List<string>();
            if (mailAddress.Contains(';'))
            {
                mailaddresses = mailAddress.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries).ToList();
            }
            else if (mailAddress.Contains(','))
            {
                mailaddresses = mailAddress.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToList();
            }
            else
            {
                mailaddresses.Add(mailAddress);
            }
            return mailaddresses;
        }

        //for errors check
        public bool ValidateServerCertificate(
                 object sender,
                 X509Certificate certificate,
                 X509Chain chain,
                 SslPolicyErrors sslPolicyErrors)
        {
            string message = "";
            // Accepts the server only when there is no policy error. A name mismatch, an untrusted
            // chain or a missing certificate returns false, and the send then fails with e.Error
            // set in SendCompleted.
            if (sslPolicyErrors == SslPolicyErrors.None)
                return true;

            // Do not allow this client to communicate with unauthenticated servers.

            message += string.Format("Certificate error: {0} <BR/>", sslPolicyErrors);
            // Chain details are gathered only when chain errors are the sole flag. A combination
            // such as a name mismatch plus chain errors skips this loop.
            if (sslPolicyErrors == SslPolicyErrors.RemoteCertificateChainErrors)
            {
                foreach (X509ChainStatus chainStatus in chain.ChainStatus)
                {
                    message += string.Format("Chain error: {0}: {1} <BR/>", chainStatus.Status, chainStatus.StatusInformation);
                }
            }
            return false;
        }
        #endregion
    }
}
