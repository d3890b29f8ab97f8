using Selnorix;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Mail;
using System.Net;
using System.IO;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using PM7.ViewModel;
using PM7.Core;
using PM7.Tools;
using Settings = PM7.Core.DefaultSettings;
using LogManager = Selnorix.LogManager;
using FileTool = Selnorix.FileTool;

namespace PublishingManager6
{
    /// <summary>
    /// This file is a collection of routines assiciated with emailing reports
    /// to third parties as part of PRINORIX's feedback to a school.
    ///   
    /// Intent:
    ///   To automate the emailing of reports so that the technical partner can review them 
    ///   before they are sent out to the schools.
    /// </summary>
    public class EmailManager
    {
        public EmailManager() { }
        private BaseParallelProcess _Process;
        /// <summary>
        /// Every log method goes through Process, so logging before EmailCandidates or an explicit
        /// assignment throws "Session not opened".
        /// </summary>
        public BaseParallelProcess Process { get { if (_Process == null) { throw new Exception("Session not opened"); } return _Process; } set { _Process = value; } }
        private LogManager Log { get { return Process.Log; } }
        private string _SMTPErrorMessage { get; set; }
        public SmtpStatusCode SmtpStatusCode = SmtpStatusCode.Ok;
        private string _EmailUserName;
        private SmtpClient _SMTPClient;
        public SmtpClient SMTPClient { get { return _SMTPClient; } set { _SMTPClient = value; } }
        /// <summary>
        /// Read from settings once, when the manager is constructed. Later settings changes are not
        /// picked up unless the property is set.
        /// </summary>
        private string _AdditionalRecipients = SetupManager.Settings.AdditionalRecipients;
        public string AdditionalRecipients { get { return _AdditionalRecipients; } set { _AdditionalRecipients = value; } }
        private string _ReplyTo = SetupManager.Settings.ReplyTo;        
        public string ReplyTo { get { return _ReplyTo; } set { _ReplyTo = value; } }        
        public bool HasExeededQuota { get; set; }


        private string _HtmlEmailBody;
        private string ExternalHtmlPath { get { return SetupManager.Settings.ExternalHTMLPath; } }
        public string HTmlEmailBody
        {
            get
            {
                // The file is read on first use and then cached. An empty file is read again on
                // each access, and a missing file leaves the body null.
                if (string.IsNullOrEmpty(_HtmlEmailBody))
                {
                    if (FileTool.IsFileExist(ExternalHtmlPath))
                    {
                        StreamReader sr = File.OpenText(ExternalHtmlPath);
                        _HtmlEmailBody = sr.ReadToEnd();
                        sr.Close();
                    }

                }
                return _HtmlEmailBody;
            }
        }
        public string TextEmailBody { get { return SetupManager.Settings.Body; } }
        public string EmailSubject { get { return SetupManager.Settings.Subject; } }
        
        /// <summary>
        /// The Email Process assists the user in emailing documents read from the manifest file.
        /// </summary>
        /// <param name="process"></param>
        /// <param name="kind"></param>
        public void EmailCandidates(BaseParallelProcess process, ProcessKind kind)
        {
            // This has to come first because every Log call below depends on it.
            Process = process;
            /// Make a list of files that need emailing
            List<ManifestRecord> manifestRecordList = process.CandidateList(kind);
            
            /// Setup the email summary
            ProcessSummary summary = process.SummaryRecord(kind);
            // Several calls reuse this as their out target, so it always holds the message from
            // the most recent one.
            string resultMessage = "";
            /// If nothing to do don't log
            if (manifestRecordList.Count == 0)
            {
                // nothing to do
                return;
            }

            /// log the start of the email process with a count of the files to be emailed
            LogStartOfProcess(summary);

            /// Check the stopping criteria against the number of emails to be sent
            process.CheckUploadAction(UploadAction.Email, manifestRecordList, summary);

            // Counts only successful sends in this run. PauseEmail uses it to find batch
            // boundaries.
            int emailed = 0;
            foreach (ManifestRecord emailRecord in manifestRecordList)
            {
                try
                {
                    // A record whose DocumentSendByEmail process file already exists is counted as
                    // Skipped and not sent again, so rerunning the same manifest sends only what
                    // is still outstanding.
                    if (IsEmailed(emailRecord, summary))
                    {
                        continue;
                    }

                    // Pause emailing if necessary
                    PauseEmail(emailed, summary);

                    // Pause emailing longer if we have exceeded our hourly or daily email quota
                    if (!HasEmailRemainingQuota(out resultMessage))
                    {
                        // We have more emails to send
                        // but wait until the quota period expires before resuming
                        LongPauseEmail(summary);
                    }

                    /// Emailing...
                    if (TryEmail(emailRecord, out resultMessage))
                    {
                        // We are good, emailed log success
                        summary.Increment(ProcessOutcome.Processed);
                        // TryEmail can return true and still report invalid addresses it dropped.
                        // Those notes are logged here as a warning.
                        WriteEmailSucceededLog(emailRecord, "Emails sent", resultMessage);
                        emailed++;

                        // Successful email, count down our hourly or daily email quota
                        UpdateRemaingQuota();

                        // Successful email, check for confirmation file
                        // and write one if needed
                        if (emailRecord.TryCreateConfirmationFile(ProcessKind.DocumentSendByEmail, out resultMessage))
                        {
                            // resultMessage now holds the text from
                            // TryCreateConfirmationFile, not the send result.
                            Log.WriteMessage("Confirmation File Created", resultMessage);
                            Log.WriteLineBreak();
                        }
                        else
                        {
                            Log.WriteMessage("Unable to Create Confirmation File", resultMessage);
                            Log.WriteLineBreak();
                        }
                    }
                    else
                    {
                        // Skip. Log goes to the file that stays open
                        summary.Increment(ProcessOutcome.Failed);
                        WriteEmailFailedLog(emailRecord, resultMessage, "", summary);

                        // keep the lable as "Sending emails"
                        process.UpdateUploadProcess(kind, Selnorix.TaskStatus.Processing, "Sending emails", summary); 
                    }

                }
                catch (Exception e)
                {
                    // TryEmail rethrows SmtpException, so SMTP-level failures land in this catch.
                    // The record is counted as failed and the loop carries on with the next record
                    // instead of ending the run.
                    summary.Increment(ProcessOutcome.Failed);
                    WriteEmailFailedLog(emailRecord, e.Message, "", summary);
                }
                // prepare for the next record befor!   
                process.UpdateUploadProcess(kind, Selnorix.TaskStatus.Processing, "Sending emails", summary);
            }

            // TryEmail creates one client on first use and reuses it for every record. It is
            // released once, after the whole list.
            if (SMTPClient != null)
            {
                SMTPClient.Dispose();
            }

            // Write a summary
            LogProcessSummary(summary);

            // add the summary
            process.Summary.Summaries.Add(summary);
        }
        private void PauseEmail(int emailed, ProcessSummary summary)
        {

            int email_batch = SetupManager.Settings.EmailBatch;

            int paused_seconds = SetupManager.Settings.PausedSeconds;
            // A batch size of zero turns pausing off. Returning here also stops the modulo below
            // from dividing by zero.
            if (email_batch == 0)
            {
                // no pausing
                return;
            }

            // pause if the number of candidates emails is equal to the emails batch limit.
            if (emailed != 0 && emailed % email_batch == 0 && paused_seconds > 0)
            {

                // This is reached only after a whole batch of successful sends. With a batch of
                // 50, the pause comes before the 51st, the 101st and so on. A paused_seconds of
                // zero never pauses.
                string pause_message = "Email service pauses every " + StringTool.PuralString(email_batch, "email") + " sent. The next email will start in ";
                string paused_message = StringTool.ToMinutesAndSeconds(new TimeSpan(0, 0, paused_seconds));
                string message = pause_message + paused_message;

                Log.WriteHeader("Email Paused");
                Log.LogDateTime();
                Log.WriteMessage("Message", message);
                Log.WriteLineBreak();

                // The status is updated once per second. paused_seconds was checked to be
                // positive, so the countdown always reaches zero and ends.
                while (paused_seconds != 0)
                {
                    paused_seconds--;
                    paused_message = StringTool.ToMinutesAndSeconds(new TimeSpan(0, 0, paused_seconds));
                    message = pause_message + paused_message;
                    
                    Process.UpdateUploadProcess(ProcessKind.DocumentSendByEmail, Selnorix.TaskStatus.Paused, message, summary);
                    System.Threading.Thread.Sleep(1000);

                    // The resumed status goes out on the last tick, so the display leaves the
                    // paused state before the next send.
                    if (paused_seconds == 0)
                    {
                        Log.WriteStatus("Email Resumed");
                        Process.UpdateUploadProcess(ProcessKind.DocumentSendByEmail, Selnorix.TaskStatus.Processing, "Email Resumed", summary);
                    }
                }
            }
        }


        private void LongPauseEmail(ProcessSummary summary)
        {
            HasExeededQuota = true;

            /// Log a message that we are going to pause until the quota expires

            string time_frequency = "hour.";
            if (SetupManager.Settings.TimeFrequency == TimeFrequency.Daily)
            {
                time_frequency = "day.";
            }
            // Remaining time is measured against the stored expiration. If that time has already
            // passed, the wait loop below does not run.
            TimeSpan remaing_time = SetupManager.Settings.EmailQuotaExprireationDateTime.Subtract(DateTime.Now);
            double timeleft = remaing_time.TotalSeconds;
            string pause_message = " The next email will resume in " + StringTool.ToMinutesAndSeconds(remaing_time);

            string message = "You have exceeded the maximum number of emails (" + SetupManager.Settings.EmailQuota + ") that can be sent per " + time_frequency + pause_message + ".";
            Log.WriteHeader("Pause Email");
            Log.LogDateTime();
            Log.WriteMessage("Message", message);
            Log.WriteLineBreak();

            while (remaing_time.TotalSeconds > 0)
            {

                pause_message = " The next email will resume in " + StringTool.ToMinutesAndSeconds(remaing_time);

                message = "You have exceeded the maximum number of emails (" + SetupManager.Settings.EmailQuota + ") that can be sent per " + time_frequency + pause_message + ".";
                Process.UpdateUploadProcess(ProcessKind.DocumentSendByEmail, Selnorix.TaskStatus.Paused, message, summary);

                timeleft = remaing_time.TotalSeconds;

                // With a debugger attached, each one-second tick removes 120 seconds. An hourly
                // wait of 3600 seconds then ends after about 30 ticks instead of 3600.
                if (System.Diagnostics.Debugger.IsAttached)
                {
                    remaing_time = remaing_time.Subtract(new TimeSpan(0, 0, 120));
                }
                else
                {
                    remaing_time = remaing_time.Subtract(new TimeSpan(0, 0, 1));
                }
                System.Threading.Thread.Sleep(1000);
            }
            Process.UpdateUploadProcess(ProcessKind.DocumentSendByEmail, Selnorix.TaskStatus.Processing, "Sending emails", summary);

            // After the wait the quota refills, and the next window runs one hour from now, or 24
            // hours for Daily. Both values are written to the config file so a restart does not
            // reset them.
            SetupManager.Settings.RemaingQutoa = SetupManager.Settings.EmailQuota;            

            // Any setting other than Daily is treated as hourly here.
            int hoursIntoFuture = 1;
            if(SetupManager.Settings.TimeFrequency == TimeFrequency.Daily)
            {
                hoursIntoFuture = 24;
            }

            SetupManager.Settings.EmailQuotaExprireationDateTime = System.DateTime.Now.Add(new TimeSpan(hoursIntoFuture, 0, 0));
            SetupManager.Settings.SetValue(Settings.RemaingQutoa, SetupManager.Settings.RemaingQutoa.ToString(), SetupManager.GetConfigFilePath());
            SetupManager.Settings.SetValue(Settings.EmailQuotaExprireationDateTime, SetupManager.Settings.EmailQuotaExprireationDateTime.ToString(),SetupManager.GetConfigFilePath());
        }
        protected virtual bool HasEmailRemainingQuota(out string errorMessage)
        {
            errorMessage = "";
            DateTime currentDateTime = DateTime.Now;
            DateTime quotaExpirationDateTime = SetupManager.Settings.EmailQuotaExprireationDateTime;
            TimeFrequency timeFrequency;
            int remaingQuota = SetupManager.Settings.RemaingQutoa;
            string strTimeFrequency=SetupManager.Settings.TimeFrequency.ToString();
            // If the stored text is not a TimeFrequency name, timeFrequency keeps the enum's zero
            // value.
            Enum.TryParse(strTimeFrequency, out timeFrequency);
            // Once the stored expiration has passed, a new window starts from now and the quota
            // refills. The method returns true without checking the old remaining count. Example:
            // hourly quota, expiration 10:00, now 10:15 gives a new expiration of 11:15.
            if (currentDateTime > quotaExpirationDateTime)
            {
                DateTime nextDate=currentDateTime;
                string strquotaExprireationDateTime="";
                switch (timeFrequency)
                {
                    case TimeFrequency.Daily:
                        nextDate = currentDateTime.AddDays(1);
                        strquotaExprireationDateTime = nextDate.ToString();
                        break;
                    case TimeFrequency.Hourly:
                        nextDate = currentDateTime.AddHours(1);
                        strquotaExprireationDateTime = nextDate.ToString();
                        break;
                    default:
                        break;
                }

                // The new window goes to the config file as well as the in-memory settings, so a
                // restart keeps the same expiration and count.
                SetupManager.Settings.SetValue((Settings.EmailQuotaExprireationDateTime).ToString(),strquotaExprireationDateTime , SetupManager.GetConfigFilePath());
                SetupManager.Settings.SetValue(Settings.RemaingQutoa, SetupManager.Settings.EmailQuota.ToString(), SetupManager.GetConfigFilePath());                    
                SetupManager.Settings.RemaingQutoa = SetupManager.Settings.EmailQuota;
                SetupManager.Settings.EmailQuotaExprireationDateTime = nextDate;
                return true;
            }
            else
            {                  

                // Inside the window, a send is allowed only while at least one email of the quota
                // is left.
                if (currentDateTime < quotaExpirationDateTime && remaingQuota > 0)
                {
                    return true;
                }
                else
                {
                    errorMessage = "Email out of quota until " + quotaExpirationDateTime;
                    return false;
                }
            }
        }
        private void UpdateRemaingQuota()
        {
            int remaingQuota = SetupManager.Settings.RemaingQutoa;
            // The count never goes below zero. It is saved after every success, so an interrupted
            // run resumes with the correct remainder.
            if (remaingQuota > 0)
            {
                remaingQuota--;
                SetupManager.Settings.RemaingQutoa = remaingQuota;
                SetupManager.Settings.SetValue(Settings.RemaingQutoa, SetupManager.Settings.RemaingQutoa.ToString(), SetupManager.GetConfigFilePath());
            }
        }
        /// <summary>
        /// Check if already emailed 
        /// if already emailed return true else false
        /// </summary>
        /// <param name="record"></param>
        /// <param name="summary"></param>
        /// <returns></returns>
        private bool IsEmailed(ManifestRecord record, ProcessSummary summary)
        {
            // Already-sent records count as Skipped, not as failures.
            if (record.ProcessFileExists(ProcessKind.DocumentSendByEmail))
            {
                summary.Increment(ProcessOutcome.Skipped);
                WriteSkipEmailLog(record, "email sent already");
                return true;
            }
            else
            {
                return false;
            }

        }
        /// <summary>
        /// This function will give checks throw the error and decide what to do next
        /// if the error is fatal return true else return false and continue sending next files
        /// </summary>
        /// <param name="summary"></param>
        /// <param name="record"></param>
        /// <returns></returns>
        private bool ConnectionError(ProcessSummary summary, ManifestRecord record)
        {
            string emailServiceProviderError = StringTool.SplitUpperCaseText(SmtpStatusCode);
            // Reads the status code stored by the last SmtpException in TryEmail. Ok and
            // ServiceReady are not fatal. LocalErrorInProcessing marks the remaining records
            // skipped without writing a log entry. Every other code logs a failure and sets the
            // task to Stop.
            switch (SmtpStatusCode)
            {
                case SmtpStatusCode.ServiceReady:
                case SmtpStatusCode.Ok:
                    return false;
                case SmtpStatusCode.InsufficientStorage:
                    summary.Increment(ProcessOutcome.Failed);
                    WriteEmailFailedLog(record, SmtpStatusCode.InsufficientStorage.ToString(), emailServiceProviderError, summary);
                    Process.UpdateUploadProcess(ProcessKind.DocumentSendByEmail, TaskStatus.Stop, _SMTPErrorMessage, summary);
                    return true;
                case SmtpStatusCode.LocalErrorInProcessing:
                    summary.SkipRemaining();
                    return true;
                default:
                    summary.Increment(ProcessOutcome.Failed);
                    WriteEmailFailedLog(record, "", emailServiceProviderError, summary);
                    Process.UpdateUploadProcess(ProcessKind.DocumentSendByEmail, TaskStatus.Stop, _SMTPErrorMessage, summary);
                    return true;
            }
        }
        /// <summary>
        /// Sets up the SMTP client if needed, builds the email for the record and sends it.
        /// </summary>
        /// <param name="emailRecord"></param>
        /// <param name="errorMessage"></param>
        /// <returns></returns>
        public virtual bool TryEmail(ManifestRecord emailRecord, out string errorMessage)
        {
            // get information from the emailRecord

            // This value is used for Subject and attachment name
            string mailSubject = emailRecord.DisplayName;
            // This is the value for the email recepient
            string mailTo = emailRecord.MailTo;
            // This is the path to the attachement
            string filePath = emailRecord.FilePath;
            // This is the attachment extension
            string attachment_extension = emailRecord.FileInformationParser.FileExtension;

            errorMessage = "";

            // This check runs before any attachment is created, so this path has nothing to
            // release.
            if (string.IsNullOrEmpty(mailTo))
            {
                errorMessage = "The email address is empty";
                return false;
            }

            MailMessage email = new MailMessage();

            try
            {
                // The client is built only on the first send, so settings changes made during a
                // run do not reach it.
                if (SMTPClient == null)
                {
                    string Email = SetupManager.Settings.EmailAddress;
                    string SMTPServer = SetupManager.Settings.SMTPServer;
                    string SMTPUsername = SetupManager.Settings.SMTPUsername;
                    int Port = SetupManager.Settings.Port;
                    // The password is stored encrypted in the settings file; Settings holds it
                    // decrypted.
                    string Password = SetupManager.Settings.Password;
                    bool EnableSSL = SetupManager.Settings.EnableSSL;
                    bool enableSMTPAuthorization = SetupManager.Settings.SMTPAuthorization;

                    bool isSMTPSuccessful = TrySetupSMTPClient(Email, SMTPUsername, SMTPServer, Port, Password, EnableSSL, enableSMTPAuthorization);

                    if (!isSMTPSuccessful)
                    {
                        // The message names the address, server and port, and leaves the password
                        // out.
                        errorMessage = "SMTP setup failed. Email:" + Email + " SMTP Server:" + SMTPServer + " Port:" + Port;
                        /// skip further emailing with SMPTClient in erroe
                        return false;
                    }
                }

                if (!TrySetupEmail(email, mailSubject, mailTo, filePath, attachment_extension, out errorMessage))
                {
                    /// skip further emailing because of an error
                    return false;
                }

                /// send the email
                SMTPClient.Send(email);
                // Disposing the attachments releases the file handles opened for them. Every exit
                // path below does the same.
                email.Attachments.Dispose();
                return true;
            }
            catch (System.Security.Authentication.AuthenticationException ex)
            {
                errorMessage = ex.Message;
                email.Attachments.Dispose();
                return false;
            }
            catch (SmtpException ex)
            {
                // Kept for ConnectionError. The inner exception message is used when there is one,
                // since it carries the underlying cause.
                SmtpStatusCode = ex.StatusCode;
                if (ex.InnerException != null)
                {
                    errorMessage = ex.InnerException.Message;
                }
                else
                {
                    errorMessage = ex.Message;
                }
                email.Attachments.Dispose();
                // Rethrown so that EmailCandidates counts the record as failed in its own catch.
                throw ex;
            }
            catch (Exception e)
            {
                errorMessage = e.Message;
                email.Attachments.Dispose();
                return false;

            }
        }
        /// <summary>
        /// open a SMTP client for email delivery.
        /// </summary>
        /// <param name="MailFrom"></param>
        /// <param name="SMTPUsername"></param>
        /// <param name="SMTPServer"></param>
        /// <param name="SMTPPort"></param>
        /// <param name="Password"></param>
        /// <param name="EnableSSL"></param>
        /// <param name="enableSMTPAuthorization"></param>
        /// <returns></returns>
        public bool TrySetupSMTPClient(string MailFrom, string SMTPUsername, string SMTPServer, int SMTPPort, string Password, bool EnableSSL, bool enableSMTPAuthorization)
        {
            // A server, a sender address and a non-zero port are all required before any client is
            // created.
            if (string.IsNullOrEmpty(SMTPServer) || string.IsNullOrEmpty(MailFrom) || SMTPPort == 0)
            {
                return false;
            }
            try
            {
                // UseDefaultCredentials is false, so when authorization is off no credentials are
                // sent at all.
                SMTPClient = new SmtpClient
                {
                    Host = SMTPServer,
                    Port = SMTPPort,
                    UseDefaultCredentials = false,
                    DeliveryMethod = SmtpDeliveryMethod.Network
                };
                if (enableSMTPAuthorization)
                {
                    SMTPClient.UseDefaultCredentials = false;
                    SMTPClient.Credentials = new System.Net.NetworkCredential(SMTPUsername, Password);
                }

                SMTPClient.EnableSsl = EnableSSL;

                // TrySetupEmail builds the From address from this value. A client must therefore
                // be set up through this method before any email is composed.
                _EmailUserName = MailFrom;

                // ServicePointManager is process-wide. This callback applies to every TLS
                // connection the application opens after the first client setup, not only to SMTP.
                ServicePointManager.ServerCertificateValidationCallback = ValidateServerCertificate;
                return true;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// This form of TrySetupEmail is used for both test and publishing
        /// </summary>
        /// <param name="email"></param>
        /// <param name="mailSubject"></param>
        /// <param name="mailTo"></param>
        /// <param name="filePath"></param>
        /// <param name="attachmentExtension"></param>
        /// <param name="errorMessage"></param>
        /// <returns></returns>
        public bool TrySetupEmail(MailMessage email, string mailSubject, string mailTo, string filePath, string attachmentExtension, out string errorMessage)
        {
            string htmlfilenotfound = "Can not find the html file at ";
            errorMessage = "";
            // The configured subject wins over the record's display name. If both are empty, the
            // subject is left unset.
            if (!string.IsNullOrEmpty(EmailSubject))
            {
                email.Subject = EmailSubject;
            }
            else
            {
                if (!string.IsNullOrEmpty(mailSubject))
                {
                    email.Subject = mailSubject;
                }
            }


            // If an HTML path is configured but the file does not exist, the record fails. There
            // is no fallback to the text body.
            if (!string.IsNullOrEmpty(ExternalHtmlPath))
            {
                if (FileTool.IsFileExist(ExternalHtmlPath))
                {
                    email.IsBodyHtml = true;
                    email.Body = HTmlEmailBody;
                }
                else
                {
                    errorMessage = htmlfilenotfound + ExternalHtmlPath;
                    return false;
                }
            }

            else if (!string.IsNullOrEmpty(TextEmailBody))
            {
                email.IsBodyHtml = false;
                email.Body = TextEmailBody;
            }

            else
            {
                email.IsBodyHtml = false;
                email.Body = "";
            }


            try
            {
                // If no client was set up here, _EmailUserName is null, MailAddress throws, and
                // the catch below fails the record.
                email.From = new MailAddress(_EmailUserName);

                // each address is important. In emilier release these were thrown in a class for validation, 
                // why because one bad apple could litter the whole batch with bad send results.  
                // setupAddressee manages this problem by 
                //1. logging success failure
                //2. Returning false if there aren't any valid adressess
                string invalid_emails = "";

                // setup the To address or addresses

                if (!SetupAddressee(email.To, mailTo, out invalid_emails))
                {
                    // Invalid To addresses are not fatal at this point. The To count check further
                    // down decides whether the record fails.
                    errorMessage = "Invalid email adddress " + invalid_emails;
                }

                // Set ReplyTo in Message if ReplyTo is not empty and
                // (ReplyModel is Reply to email
                // or
                // ReplyModel is Reply to & Overwrite email)

                // ReplyTo setup
                switch (SetupManager.Settings.ReplyMode)
                {
                    case ("Reply to email"):
                    case ("Reply to & overwrite email"):
                        if (!SetupAddressee(email.ReplyToList, ReplyTo, out invalid_emails))
                        {
                            errorMessage = "Invalid reply to email adddress " + invalid_emails;
                        }
                        break;
                }


                // The settings reply-to is added whenever it is set, regardless of ReplyMode.
                if (!string.IsNullOrEmpty(SetupManager.Settings.ReplyTo))
                {
                    if (!SetupAddressee(email.ReplyToList, SetupManager.Settings.ReplyTo, out invalid_emails))
                    {
                        errorMessage += "Invalid reply to email adddress " + invalid_emails;
                    }
                }


                // setup the CC address or addresses
                switch (SetupManager.Settings.CCMode)
                {
                    case ("CC to additional recipients"):

                        if (!string.IsNullOrEmpty(AdditionalRecipients))
                        {
                            if (!SetupAddressee(email.CC, AdditionalRecipients, out invalid_emails))
                            {
                                errorMessage += "Invalid cc email adddress " + invalid_emails;
                            }
                        }
                        break;


                    // This mode replaces the manifest recipients with the additional recipients.
                    // If none are configured, the record fails.
                    case ("Send only to additional recipients"):

                        if (!string.IsNullOrEmpty(AdditionalRecipients))
                        {
                            // clears the To addressee which will be added
                            email.To.Clear();
                            if (!SetupAddressee(email.To, AdditionalRecipients, out invalid_emails))
                            {
                                errorMessage += "Please check send only address. " + invalid_emails;
                            }
                        }
                        else
                        {
                            errorMessage = "Invalid send only email is empty";
                            return false;
                        }
                        break;
                }

                // This applies in every mode: the message must end up with at least one valid To
                // address.
                if (email.To.Count == 0)
                {
                    errorMessage = "email adddress is empty ";
                    return false;
                }
                /// create an attachement
                // An empty path sends the email with no attachment. Any other path, including
                // null, must name an existing file or the record fails.
                if (filePath != string.Empty)
                {
                    if (File.Exists(filePath))
                    {
                        Attachment attachment = new Attachment(filePath);
                        // The attachment is named after the display name plus the extension. For
                        // example, display name Report and extension pdf give Report.pdf.
                        attachment.Name = mailSubject;
                        if (!string.IsNullOrEmpty(attachmentExtension))
                        {
                            // append the extension to the attachment name
                            attachment.Name += "." + attachmentExtension;
                        }
                        // Add attachment to message
                        email.Attachments.Add(attachment);
                    }
                    else
                    {
                        errorMessage = "Attachment file does not exist at " + filePath;
                        return false;
                    }
                }
            }
            catch (Exception e)
            {
                errorMessage = e.Message;
                return false;
            }
            return true;
        }
        /// <summary>
        /// Utility to set up the mailing address and log invalid mailing addresses
        /// </summary>
        /// <param name="mailto"></param>
        /// <param name="addressee"></param>
        /// <param name="Invalid_Emails"></param>
        /// <returns></returns>
        private bool SetupAddressee(MailAddressCollection mailto, string addressee, out string Invalid_Emails)
        {
            List<string> address_list = EmailTool.ParseEmailList(addressee);
            Invalid_Emails = "";

            foreach (string address in address_list)
            {
                if( EmailTool.IsValidEmail(address))
                {
                    mailto.Add(address);
                }
                else
                {
                    // Invalid entries are joined with a trailing space to build the error text.
                    Invalid_Emails = Invalid_Emails + address + " ";
                }

            }
            // The result reflects the whole collection, not only the addresses added by this call.
            // A collection that already holds addresses returns true even if every new one was
            // invalid.
            if (mailto.Count == 0)
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// log the success message when the email goes out without a hitch.
        /// </summary>
        /// <param name="record"></param>
        /// <param name="message"></param>
        /// <param name="warning_message"></param>

        public void WriteEmailSucceededLog(ManifestRecord record, string message, string warning_message = "")
        {
            Log.WriteHeader("Email");
            Log.LogDateTime();
            Log.WriteMessage("File", record.FileName);
            Log.WriteMessage("Mail To", record.MailTo);
            if (!string.IsNullOrEmpty(warning_message))
            {
                Log.WriteMessage("Warning", warning_message);
            }
            Log.WriteMessage("Status", message);
        }
        /// <summary>
        /// Log errors that count toward fail classifications in the item summary
        /// </summary>
        /// <param name="record"></param>
        /// <param name="message"></param>
        public void WriteEmailFailedLog(ManifestRecord record, string message, string ErrorCode, ProcessSummary summary)
        {
            Log.WriteHeader("Email", true);
            Log.LogDateTime(true);
            Log.WriteMessage("File", record.FileName, true);
            Log.WriteMessage("Mail To", record.MailTo, true);
            Log.WriteMessage("Error", message, true);
            Log.WriteMessage("Error Counter", summary.Counter[ProcessOutcome.Failed].ToString(),true);
            // An ErrorCode of "0" is left out of the log.
            if (ErrorCode != "0")
            {
                Log.WriteMessage("Error Code", ErrorCode, true);
            }
            Log.WriteLineBreak(true);
        }
        /// <summary>
        /// Log an error message
        /// </summary>
        /// <param name="message"></param>
        public void WriteErrorLog(string message)
        {
            Log.WriteHeader("Email", true);
            Log.LogDateTime(true);
            Log.WriteMessage("Status", message, true);
            Log.WriteLineBreak(true);
        }
        /// <summary>
        /// Log informational messages about skiped emails -- not counted as failures or successes.
        /// </summary>
        /// <param name="record"></param>
        /// <param name="message"></param>
        public void WriteSkipEmailLog(ManifestRecord record, string message)
        {
            Log.WriteHeader("Email");
            Log.LogDateTime(true);
            Log.WriteMessage("Skipped", message, true);
            Log.WriteLineBreak(true);
        }
        /// <summary>
        /// Log the begining of the process summary along with the number of records in the file to process
        /// </summary>
        /// <param name="summary"></param>
        public void LogStartOfProcess(ProcessSummary summary)
        {
            Log.WriteLineBreak(true);
            Log.WriteHeader(summary.Label + " start", true);
            Log.LogDateTime(true);
            Log.WriteMessage("Candidates", summary.Total.ToString(), true);
            Log.WriteLineBreak(true);
        }
        /// <summary>
        /// Log the summary process information
        /// </summary>
        /// <param name="summary"></param>
        public void LogProcessSummary(ProcessSummary summary)
        {
            Log.WriteLineBreak(true);
            Log.WriteHeader(summary.Label + " summary", true);
            Log.LogDateTime(true);
            Log.WriteMessage("Candidates", summary.Total.ToString(), true);
            Log.WriteMessage("Processed", summary.Count(ProcessOutcome.Processed).ToString(), true);
            Log.WriteMessage("Failed", summary.Count(ProcessOutcome.Failed).ToString(), true);
            Log.WriteMessage("Skipped", summary.Count(ProcessOutcome.Skipped).ToString(), true);
            Log.WriteLineBreak(true);
        }
        /// <summary>
        /// Accepts certificates without policy errors; otherwise collects the error details
        /// and rejects the certificate.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="certificate"></param>
        /// <param name="chain"></param>
        /// <param name="sslPolicyErrors"></param>
        /// <returns></returns>
        public bool ValidateServerCertificate(
            object sender,
            X509Certificate certificate,
            X509Chain chain,
            SslPolicyErrors sslPolicyErrors)
        {
            string strValidationResult = "";
            if (sslPolicyErrors == SslPolicyErrors.None)
                return true;

            //If there are errors in the certificate chain, look at each error to determine the cause.
            strValidationResult += string.Format("Certificate error: {0} <BR/>", sslPolicyErrors);

            // Chain details are collected only when chain errors are the only policy error,
            // because this test uses equality rather than a flag check.
            if (sslPolicyErrors == SslPolicyErrors.RemoteCertificateChainErrors)
            {
                foreach (X509ChainStatus ccStatus in chain.ChainStatus)
                {
                    strValidationResult += string.Format("Chain error: {0}: {1} <BR/>", ccStatus.Status, ccStatus.StatusInformation);
                }
            }
            // Any policy error rejects the certificate, which fails the TLS handshake.
            return false;
        }
    }



}
