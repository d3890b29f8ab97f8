/*
 * Sends each manifest candidate as an email attachment over SMTP, spacing sends with a batch pause
 * and an hourly or daily quota kept in the settings. Run walks the candidate list and skips
 * records that already have an email confirm file. It waits in PauseEmail after each batch of
 * successful sends and in LongPauseEmail when HasEmailRemainingQuota reports the quota spent, then
 * calls TryEmail. TryEmail builds one shared SmtpClient on first use through TrySetupSMTPClient
 * and fills the message through TrySetupEmail and SetupAddressee. Each outcome is counted in the
 * process summary and logged, and a success lowers the stored quota and writes a confirm file; the
 * client is disposed when Run ends.
 */
using PM7.ViewModel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Security.Authentication;
using System.Net;
using System.Net.Mail;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using PM7.Tools;
using System.IO;
using System.Diagnostics;
using System.Threading.Tasks;
using PublishingManager6;

namespace PM7.Core
{
    /// <summary>
    /// One instance holds the SMTP client and the sender address between TryEmail calls, so every
    /// send within a Run reuses the same client setup.
    /// </summary>
    public class EmailManager : BaseManager
    {
        /// <summary>
        /// Shown as the status both when there is nothing to send and when the send loop finishes.
        /// </summary>
        const string EMAIL_COMPLETE_MESSAGE = "Transfer to Email Server Complete";



        /// <summary>
        /// Sender address stored by TrySetupSMTPClient and used as the From address in
        /// TrySetupEmail; it is null until a client has been set up.
        /// </summary>
        private string _EmailUserName = null;
        private SmtpClient _SMTPClient;
        /// <summary>
        /// Chooses which manifest candidates and summary record Run works on.
        /// </summary>
        ProcessKind _Kind = ProcessKind.DocumentSendByEmail;
        private string _AdditionalRecipients;
        private string _ReplyTo;

        /// <summary>
        /// Status code of the last SmtpException caught in TryEmail; other failures leave it
        /// unchanged, so it keeps the most recent SMTP failure.
        /// </summary>
        public SmtpStatusCode SmtpStatusCode = SmtpStatusCode.Ok;

        /// <summary>
        /// Status text written by the SendCompleted handler attached in TrySetupSMTPClient.
        /// </summary>
        public string EmailMessage { get; set; } = null;
        private string _SMTPErrorMessage { get; set; }
        public SmtpClient SMTPClient { get { return _SMTPClient; } set { _SMTPClient = value; } }

        /// <summary>
        /// Falls back to the settings value whenever the field is null or empty and caches it, so
        /// assigning an empty string brings back the configured list on the next read.
        /// </summary>
        public string AdditionalRecipients { get { if (string.IsNullOrEmpty(_AdditionalRecipients)) _AdditionalRecipients = SetupManager.Settings.AdditionalRecipients; return _AdditionalRecipients; } set { _AdditionalRecipients = value; } }
        /// <summary>
        /// Same fallback and caching as AdditionalRecipients; TrySetupEmail reads Settings.ReplyTo
        /// directly rather than this property.
        /// </summary>
        public string ReplyTo { get { if (string.IsNullOrEmpty(_ReplyTo)) _ReplyTo= SetupManager.Settings.ReplyTo; return _ReplyTo; } set { _ReplyTo = value; } }
         /// <summary>
         /// Read from settings on every access, so the existence checks in TrySetupEmail always see
         /// the current path.
         /// </summary>
         private string ExternalHtmlPath { get { return SetupManager.Settings.ExternalHTMLPath; } }

        private string _HtmlEmailBody;
        /// <summary>
        /// Read from the external HTML file on first access and cached for the life of this
        /// instance, so later edits to the file are not picked up; while the file is missing the
        /// field stays null and each access tries again.
        /// </summary>
        public string HTmlEmailBody
        {
            get
            {
                if (string.IsNullOrEmpty(_HtmlEmailBody))
                {
                    if (ExternalHtmlPath.IsFileExist())
                    {
                        // File.OpenText reads the file as UTF-8 text.
                        var objReader = File.OpenText(ExternalHtmlPath);
                        _HtmlEmailBody = objReader.ReadToEnd();
                        objReader.Close();
                    }
                }
                return _HtmlEmailBody;
            }
        }
        /// <summary>
        /// Plain-text body, used by TrySetupEmail only when no external HTML path is configured.
        /// </summary>
        public string TextEmailBody
        {
            get
            {
                return SetupManager.Settings.Body;
            }
        }
        /// <summary>
        /// Configured subject; when non-empty it overrides the per-document subject passed to
        /// TrySetupEmail.
        /// </summary>
        public string EmailSubject
        {
            get
            {
                return SetupManager.Settings.Subject;
            }
        }

        /// <summary>
        /// Set to true when LongPauseEmail starts waiting for the quota window to expire.
        /// </summary>
        public bool HasExeededQuota { get; set; }
        /// <summary>
        /// Lowers the remaining quota by one after a successful send and writes it to the config
        /// file, so the count survives a restart. At zero it leaves the value alone instead of
        /// going negative, and HasEmailRemainingQuota then reports the quota spent until the expiry
        /// time passes.
        /// </summary>
        private void UpdateRemaingQuota ()
        {
            var remainingquota = SetupManager.Settings.RemaingQutoa;
            if (remainingquota > 0)
            {
                remainingquota--;
                SetupManager.Settings.RemaingQutoa = remainingquota;
                SetupManager.Settings.SetValue(DefaultSettings.RemaingQutoa, SetupManager.Settings.RemaingQutoa.ToString(), SetupManager.GetConfigFilePath());
            }
        }

        /// <summary>
        /// Marks this manager as the email service and sets the caption and icon shown for its task
        /// summary.
        /// </summary>
        public EmailManager() : base()
        {
            ServiceKind = ServiceKinds.Email;
            TaskSummary.Caption = "Email Detail";
            Image = "email.png";
        }

        /// <summary>
        /// async void, so callers cannot await it; IsRunning and the status messages are how
        /// progress and completion are observed.
        /// </summary>
        public async override void Run()
        {

            // Points the task summary at the log file before any entries are written.
            TaskSummary.LogPath = Log.GetFullLogPath();
            IsRunning = true;
            var candidates = Manifest.CandidateList(_Kind);
            var summary = Manifest.SummaryRecord(_Kind);

            // Added before processing starts, so anything showing the summaries sees the counts
            // change as the loop increments them.
            TaskSummary.Summaries.Add(summary);

            string errorMessage = "";
            // With no candidates the run ends at once with the complete message and writes no
            // start or summary block.
            if (candidates.Count == 0)
            {
                Log.WriteStatus(EMAIL_COMPLETE_MESSAGE, false);
                Log.WriteMessage("Message", "No candidate exists", false);

                IsRunning = false;
                UpdateMessage(EMAIL_COMPLETE_MESSAGE);
                return;
            }

            UpdateMessage("Start Email files");
            LogStartOfProcess(summary);
            // Counts only successful sends in this run; PauseEmail uses it to place the batch
            // pauses.
            var emailed = 0;
            foreach (var candidate in candidates)
            {
                // IndexOf finds the position by scanning the list; with three candidates the
                // second shows "Sending emails (2/3)". Duplicate records would all report the
                // first match's position.
                var index = candidates.IndexOf(candidate) + 1;
                UpdateMessage("Sending emails (" + index + "/" + candidates.Count + ")");
                UpdateProcessed(index, candidates.Count);
                try
                {
                    // Already-emailed records are counted as skipped and change neither the quota
                    // nor the batch count.
                    if (IsEmailed(candidate, summary)) continue;

                     // The message is shown again after the pause because the countdown replaced
                     // it.
                     await PauseEmail(emailed, summary);
                    UpdateMessage("Sending emails (" + index + "/" + candidates.Count + ")");
                    // When the quota is spent the loop waits out the window and then sends this
                    // record; LongPauseEmail refills the quota before returning, and TryEmail
                    // overwrites errorMessage.
                    if (!HasEmailRemainingQuota(out errorMessage))
                    {
                        await LongPauseEmail(summary);
                        UpdateMessage("Sending emails (" + index + "/" + candidates.Count + ")");
                    }
                    // Success updates the Processed count, the quota and the confirm file; failure
                    // updates only the Failed count and the log.
                    if (TryEmail(candidate, out errorMessage))
                    {
                        summary.Increment(ProcessOutcome.Processed);
                        // errorMessage may hold non-blocking notes from TrySetupEmail, such as
                        // skipped invalid addresses, and is logged as a warning.
                        WriteEmailSucceededLog(candidate, "Emails sent", errorMessage);
                        emailed += 1;
                        UpdateRemaingQuota();
                        // This confirm file is what IsEmailed checks on later runs to skip the
                        // record.
                        CreateConfirmFile(candidate, ProcessKind.DocumentSendByEmail);
                    }
                    else
                    {
                        summary.Increment(ProcessOutcome.Failed);
                        WriteEmailFailedLog(candidate, errorMessage, "");
                    }

                }
                catch (Exception ex)
                {
                    // An SmtpException rethrown by TryEmail lands here, after TryEmail has already
                    // written its own failure entry.
                    summary.Increment(ProcessOutcome.Failed);
                    WriteEmailFailedLog(candidate, ex.Message, "");
                }
            }


            UpdateMessage(EMAIL_COMPLETE_MESSAGE);
            // Disposing the client and clearing the field makes the next Run rebuild it from the
            // current settings.
            if (SMTPClient != null)
            {
                SMTPClient.Dispose();
                SMTPClient = null;
            }
            LogProcessSummary(summary);
            IsRunning = false;
        }

        /// <summary>
        /// Waits PausedSeconds with a countdown message whenever the number of successful sends is
        /// a positive multiple of EmailBatch; a PausedSeconds of zero never pauses.
        /// </summary>
        private async Task PauseEmail(int emailed, ProcessSummary summary)
        {
            var batch = SetupManager.Settings.EmailBatch;
            var pausedSeconds = SetupManager.Settings.PausedSeconds;

            // Only successful sends are counted, so skipped and failed documents do not advance
            // the batch. With EmailBatch 50 the pause comes before the 51st, 101st and later
            // sends. An EmailBatch of zero never pauses.
            if ((emailed != 0 && batch > 0 && emailed % batch == 0) && pausedSeconds > 0)
            {
                // PuralString turns the batch size and noun into the phrase shown in the message.
                var caption = $"Email service pauses every {batch.PuralString("email")} sent. The next email will start in ";
                var message = $"{caption}{(new TimeSpan(0, 0, pausedSeconds)).ToMinutesAndSeconds()}";
                Log.WriteHeader("Email Paused", false);
                Log.LogDateTime(false);
                Log.WriteMessage("Message", message, false);
                Log.WriteLineBreak(false);
                // Post-decrement: the loop runs pausedSeconds times, about one second each. With 3
                // it shows 2, 1 and 0 seconds left, then stops.
                while (pausedSeconds-- != 0)
                {
                    message = $"{caption}{(new TimeSpan(0, 0, pausedSeconds)).ToMinutesAndSeconds()}";
                    UpdateMessage(message);

                    await Task.Delay(1000);
                    
                    // True only on the last pass, after its delay, so "Email Resumed" is logged
                    // once; the assignment after it runs on every pass.
                    if (pausedSeconds == 0)
                    Log.WriteStatus("Email Resumed", false);
                    IsRunning = false;
                }

            }


            
            // Set true on every exit, whether or not a pause happened.
            IsRunning = true;
        }

        /// <summary>
        /// Counts down to the stored quota expiry time, then refills the quota and sets a new
        /// expiry one hour or one day ahead, writing both to the config file.
        /// </summary>
        private async Task LongPauseEmail(ProcessSummary summary)
        {
            HasExeededQuota = true;
            string timeFrequency = "hour.";
            if (SetupManager.Settings.TimeFrequency == TimeFrequency.Daily) timeFrequency = "day.";
            var expireDateTime = SetupManager.Settings.EmailQuotaExprireationDateTime;

            // Measured once from the clock; the loop then subtracts from this value each second
            // instead of reading the time again.
            TimeSpan timeToExpire = expireDateTime.Subtract(DateTime.Now);
            var message = " The next email will resume in " + timeToExpire.ToMinutesAndSeconds();
            message = $"You have exceeded the maximum number of emails ({SetupManager.Settings.EmailQuota}) " +
                $"that can be sent per {timeFrequency}{message}.";


            Log.WriteHeader("Pause Email", false);
            Log.LogDateTime(false);
            Log.WriteMessage("Message", message, false);
            Log.WriteLineBreak(false);

            // If the expiry has already passed the span is zero or negative, the loop is skipped
            // and the quota is refilled at once.
            while (timeToExpire.TotalSeconds > 0)
            {
                IsRunning = false;
                message = " The next email will resume in " + timeToExpire.ToMinutesAndSeconds();
                message = $"You have exceeded the maximum number of emails ({SetupManager.Settings.EmailQuota}) " +
                    $"that can be sent per {timeFrequency}{message}.";

                // With a debugger attached each one-second pass takes 120 seconds off the
                // remaining time, shortening the wait.
                if (Debugger.IsAttached)
                {
                    timeToExpire = timeToExpire.Subtract(new TimeSpan(0, 0, 120));
                }
                else
                {
                    timeToExpire = timeToExpire.Subtract(new TimeSpan(0, 0, 1));
                }

                await Task.Delay(1000);

            }
            IsRunning = true;
            // Refills the quota to the full EmailQuota for the new window.
            SetupManager.Settings.RemaingQutoa = SetupManager.Settings.EmailQuota;
            var timeAddition = 1;
            if (SetupManager.Settings.TimeFrequency == TimeFrequency.Daily) timeAddition = 24;
            // The new expiry is measured from now, after the wait, not from the old expiry: 24
            // hours ahead when daily, one hour otherwise.
            SetupManager.Settings.EmailQuotaExprireationDateTime = DateTime.Now.Add(new TimeSpan(timeAddition, 0, 0));
            SetupManager.Settings.SetValue(DefaultSettings.RemaingQutoa, SetupManager.Settings.RemaingQutoa.ToString(), SetupManager.GetConfigFilePath());
            // The expiry is stored with DateTime.ToString, which uses the current culture's date
            // format.
            SetupManager.Settings.SetValue(DefaultSettings.EmailQuotaExprireationDateTime, SetupManager.Settings.EmailQuotaExprireationDateTime.ToString(), SetupManager.GetConfigFilePath());

        }


        /// <summary>
        /// Decides whether a send may go ahead. Past the expiry it opens a new window with a full
        /// quota and returns true; before the expiry it needs a remaining quota above zero;
        /// otherwise it returns false with a message naming the expiry. Overridable, so subclasses
        /// can replace the rule.
        /// </summary>
        protected virtual bool HasEmailRemainingQuota(out string errorMessage)
        {
            errorMessage = "";
            var now = DateTime.Now;
            var ExprireationDateTime = SetupManager.Settings.EmailQuotaExprireationDateTime;
            var remainingquota = SetupManager.Settings.RemaingQutoa;

            // A time exactly equal to the expiry matches neither of the first two branches and
            // counts as out of quota.
            if (now > ExprireationDateTime)
            {
                var nextExpireDateTime = now;

                
                string nextExpiredtime = "";
                // For any frequency other than daily or hourly the new expiry stays at now and the
                // stored expiry text stays empty.
                switch (SetupManager.Settings.TimeFrequency)
                {
                    case TimeFrequency.Daily:
                        nextExpireDateTime = now.AddDays(1);
                        nextExpiredtime = nextExpireDateTime.ToString();
                        break;
                    case TimeFrequency.Hourly:
                        nextExpireDateTime = now.AddHours(1);
                        nextExpiredtime = nextExpireDateTime.ToString();
                        break;

                }   
                SetupManager.Settings.SetValue(DefaultSettings.EmailQuotaExprireationDateTime.ToString(), nextExpiredtime, SetupManager.GetConfigFilePath());
                SetupManager.Settings.SetValue(DefaultSettings.RemaingQutoa, SetupManager.Settings.EmailQuota.ToString(), SetupManager.GetConfigFilePath());
                // The in-memory settings are updated to match what was just written to the config
                // file.
                SetupManager.Settings.RemaingQutoa = SetupManager.Settings.EmailQuota;
                SetupManager.Settings.EmailQuotaExprireationDateTime = nextExpireDateTime;
                return true;

            }
            else if (now < ExprireationDateTime && remainingquota > 0)
            {
                return true;
            }
            else
            {
                errorMessage = "Email out of quota until " + ExprireationDateTime;
                return false;
            }
        }

        /// <summary>
        /// Returns true if the document is previously emailed.
        /// </summary>
        private bool IsEmailed(ManifestRecord record, ProcessSummary summary)
        {
            // Skip if file is already emailed.
            if (record.ProcessFileExists(ProcessKind.DocumentSendByEmail))
            {
                // Counted here so Run can move straight to the next candidate.
                summary.Increment(ProcessOutcome.Skipped);
                WriteSkipEmailLog(record, "email sent already");
                return true;
            }

            return false;
        }
        /// <summary>
        /// Returns true if connection error occurs.
        /// </summary>
        private bool ConnectionError(ProcessSummary summary, ManifestRecord record)
        {
            // The status name split at its capital letters, logged as the error code.
            string status = SmtpStatusCode.SplitUpperCaseText();

            // Only ServiceReady and Ok return false. InsufficientStorage and the default case log
            // a failure; LocalErrorInProcessing marks the remaining records skipped without a log
            // entry.
            switch (SmtpStatusCode)
            {
                case SmtpStatusCode.ServiceReady:
                case SmtpStatusCode.Ok:
                    return false;

                case SmtpStatusCode.InsufficientStorage:
                    summary.Increment(ProcessOutcome.Failed);
                    WriteEmailFailedLog(record, SmtpStatusCode.InsufficientStorage.ToString(), status);
                    break;

                case SmtpStatusCode.LocalErrorInProcessing:
                    summary.SkipRemaining();
                    break;

                default:
                    summary.Increment(ProcessOutcome.Failed);
                    WriteEmailFailedLog(record, "", status);
                    break;
            }

            return true;
        }

        /// <summary>
        /// Sends single email.  Returns true if succeeded.
        /// </summary>
        public virtual bool TryEmail(ManifestRecord emailRecord, out string errorMessage)
        {
            string displayName = emailRecord.DisplayName;
            string mailTo = emailRecord.MailTo;
            string filePath = emailRecord.FilePath;
            // Extension appended to the attachment name in TrySetupEmail.
            string attachmentExtension = emailRecord.FileInformationParser.FileExtension;
            errorMessage = "";
            // Checked before any SMTP work, so a record with no recipient fails even when the
            // send-only mode would ignore mailTo.
            if (string.IsNullOrEmpty(mailTo))
            {
                errorMessage = "The email address is empty";
                return false;
            }
            MailMessage email = new MailMessage();

            try
            {
                // The client is built on the first send of a run and reused. If TrySetupSMTPClient
                // rejects the settings before creating a client, SMTPClient stays null and the
                // next record tries the setup again.
                if (SMTPClient == null)
                {
                    string EmailAddress = SetupManager.Settings.EmailAddress;
                    string SMTPServer = SetupManager.Settings.SMTPServer;
                    string SMTPUsername = SetupManager.Settings.SMTPUsername;
                    int Port = SetupManager.Settings.Port;
                    string Password = SetupManager.Settings.Password;
                    bool EnableSSL = SetupManager.Settings.EnableSSL;
                    bool enableSMTPAuthorization = SetupManager.Settings.SMTPAuthorization;

                    if (!TrySetupSMTPClient(EmailAddress, SMTPServer, SMTPUsername, Port, Password, EnableSSL, enableSMTPAuthorization))
                    {
                        errorMessage = "SMTP setup failed. Email:" + EmailAddress + " SMTP Server:" + SMTPServer + " Port:" + Port;
                        return false;
                    }
                }

                // The display name serves as the fallback subject and as the attachment name.
                if (!TrySetupEmail(email, displayName, mailTo, filePath, attachmentExtension, out errorMessage))
                {
                    return false;
                }

                // Send is synchronous, so each record finishes before the loop moves on.
                SMTPClient.Send(email);
                // Disposing the attachments releases the file each Attachment opened; every exit
                // path below does the same.
                email.Attachments.Dispose();
                return true;
            }
            catch (AuthenticationException aex)
            {
                errorMessage = aex.Message;
                email.Attachments.Dispose();
                return false;
            }
            catch (SmtpException smtpException)
            {
                // The status code is kept in the field and the exception is rethrown, so Run also
                // counts it as failed in its own catch.
                SmtpStatusCode = smtpException.StatusCode;

                // Uses the inner exception's message when one is present, otherwise the
                // SmtpException's own.
                if (smtpException.InnerException != null)
                {
                    errorMessage = smtpException.InnerException.Message;
                }
                else
                {
                    errorMessage = smtpException.Message;
                }

                email.Attachments.Dispose();
                WriteEmailFailedLog(emailRecord, errorMessage, "");
                throw smtpException;
            }
            catch (Exception ex)
            {
                errorMessage = ex.Message;
                email.Attachments.Dispose();
                return false;
            }

        }



        /// <summary>
        /// Creates the shared client from the given settings and records the sender address.
        /// Returns false without creating anything when the server or sender is empty or the port
        /// is 0; any exception while configuring also returns false.
        /// </summary>
        public bool TrySetupSMTPClient(string MailFrom, string SMTPServer,
            string SMTPUsername, int SMTPPort, string Password, bool EnableSSL, bool enableSMTPAuthorization)
        {
            if (string.IsNullOrEmpty(SMTPServer) || string.IsNullOrEmpty(MailFrom) || SMTPPort == 0)
            {
                return false;
            }
            try
            {
                SMTPClient = new SmtpClient()
                {
                    Host = SMTPServer,
                    Port = SMTPPort,
                    UseDefaultCredentials = false,
                    DeliveryMethod = SmtpDeliveryMethod.Network,
                };
                // Credentials are set only when authorization is enabled; otherwise the client
                // sends with no credentials, since UseDefaultCredentials is false.
                if (enableSMTPAuthorization)
                {
                    SMTPClient.UseDefaultCredentials = false;
                    SMTPClient.Credentials = new System.Net.NetworkCredential(SMTPUsername, Password);
                }
                SMTPClient.EnableSsl = EnableSSL;
                SMTPClient.SendCompleted += SMTPClient_SendCompleted;
                // Stored for TrySetupEmail, which uses it as the From address.
                _EmailUserName = MailFrom;
                // ServicePointManager's callback is process-wide, so it applies to other TLS
                // connections made through it in the process, not only this client.
                ServicePointManager.ServerCertificateValidationCallback = ValidateServerCertificate;
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Adds each entry without validation, unlike SetupAddressee; MailAddressCollection.Add
        /// throws on an entry it cannot parse.
        /// </summary>
        private void AddEmails(MailAddressCollection collection, List<string> emails)
        {
            foreach (var item in emails)
            {
                collection.Add(item);
            }
        }

        /// <summary>
        /// Sends a plain message with an optional CC list through the existing client. It never
        /// creates the client, so SMTPClient must already be set, for example by
        /// TrySetupSMTPClient.
        /// </summary>
        async public Task<bool> TryEmail(string mailTo, string mailFrom, string subject, string body, string cc = "", string external_html = "")
        {
            bool isSucceeded = false;
            try
            {
                // The MailMessage constructor parses mailFrom and mailTo and throws if either is
                // malformed.
                MailMessage email = new MailMessage(mailFrom, mailTo, subject, body);
                var ccLst = cc.ParseEmailList();
                AddEmails(email.CC, ccLst);
                await SMTPClient.SendMailAsync(email);


                isSucceeded = true;
            }
            catch (Exception ex)
            {
                throw ex;
            }
            // Returns true only after SendMailAsync completes; failures reach the caller as
            // exceptions rather than as false.
            return isSucceeded;
        }
        /// <summary>
        /// Records an error's message, or "Email sent" when there is none, in EmailMessage.
        /// </summary>
        private void SMTPClient_SendCompleted(object sender, AsyncCompletedEventArgs e)
        {
            if (e.Cancelled)
            {
                EmailMessage = "Cancelled!";
            }
            if (e.Error != null)
            {
                EmailMessage = e.Error.Message;
            }
            else
            {
                EmailMessage = "Email sent";
            }
        }

        /// <summary>
        /// Fills subject, body, sender, recipients, CC, reply-to and attachment. Blocking problems
        /// return false with errorMessage; non-blocking ones, such as some invalid addresses, are
        /// appended to errorMessage while the method still returns true, and Run logs them as a
        /// warning.
        /// </summary>
        public bool TrySetupEmail(MailMessage email, string mailSubject, string mailTo, string filePath, string attachmentExtension, out string errorMessage)
        {
            var htmlFileNotExistsErrorMessage = "Can not find the html file at ";
            errorMessage = "";
            // The configured subject wins over the per-document one; if both are empty the subject
            // is left unset.
            if (!string.IsNullOrEmpty(EmailSubject))
            {
                email.Subject = EmailSubject;
            }
            else if (!string.IsNullOrEmpty(mailSubject))
            {
                email.Subject = mailSubject;
            }
            // When an HTML path is set the file must exist; a missing file fails the message
            // instead of falling back to the text body.
            if (!string.IsNullOrEmpty(ExternalHtmlPath))
            {
                if (ExternalHtmlPath.IsFileExist())
                {
                    email.IsBodyHtml = true;
                    email.Body = HTmlEmailBody;
                }
                else
                {
                    errorMessage = htmlFileNotExistsErrorMessage + ExternalHtmlPath;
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
                // With neither HTML nor text configured the message is sent with an empty body.
                email.IsBodyHtml = false;
                email.Body = "";
            }

            try
            {
                // _EmailUserName comes from TrySetupSMTPClient; a null or malformed sender makes
                // MailAddress throw, and the catch below turns that into false.
                email.From = new MailAddress(_EmailUserName);


                string invalidEmails = "";
                // CC modes are compared as exact strings; any other value sends to mailTo only,
                // with no CC.
                if (SetupManager.Settings.CCMode == "Send only to additional recipients")
                {
                    if (string.IsNullOrEmpty(AdditionalRecipients))
                    {
                        errorMessage = "The send only email is empty.";
                        return false;
                    }
                    else
                  if (!SetupAddressee(email.To, AdditionalRecipients, out invalidEmails))
                    {
                        errorMessage = "Invalid send only email  " + AdditionalRecipients;
                        return false;
                    }
                    if (!string.IsNullOrEmpty(invalidEmails))
                    {
                        errorMessage = errorMessage + "Please check send only address. " + invalidEmails;
                    }

                }

                else
                {

                    if (string.IsNullOrEmpty(mailTo))
                    {
                        errorMessage = "email adddress is empty ";
                        return false;
                    }

                    if (!SetupAddressee(email.To, mailTo, out invalidEmails))
                    {
                        errorMessage = "Invalid email adddress " + mailTo;
                        return false;
                    }
                    if (!string.IsNullOrEmpty(invalidEmails))
                    {
                        errorMessage = errorMessage + "Please check invalid email adddress " + invalidEmails;
                    }
                }
                // First pass over the CC list; the switch below rebuilds it for the same mode.
                if (SetupManager.Settings.CCMode == "CC to additional recipients")
                {
                    if (!string.IsNullOrEmpty(AdditionalRecipients))
                    {
                        SetupAddressee(email.CC, AdditionalRecipients, out invalidEmails);
                        if (!string.IsNullOrEmpty(invalidEmails))
                        {
                            errorMessage = errorMessage + "Invalid cc email adddress " + AdditionalRecipients;
                        }
                    }
                }
                // Reads ReplyTo from settings directly, so a value assigned to the ReplyTo
                // property is not used here.
                if (!string.IsNullOrEmpty(SetupManager.Settings.ReplyTo))
                {
                    SetupAddressee(email.ReplyToList, SetupManager.Settings.ReplyTo, out invalidEmails);
                    if (!string.IsNullOrEmpty(invalidEmails))
                    {
                        errorMessage = errorMessage + "Invalid reply to email adddress " + invalidEmails;
                    }
                }

                // Second pass per mode rebuilds the CC or To list from AdditionalRecipients.
                switch (SetupManager.Settings.CCMode)
                {
                    case "CC to additional recipients":
                        {
                            if (!string.IsNullOrEmpty(AdditionalRecipients))
                            {
                                // Clearing CC first keeps the addresses added above from being
                                // listed twice.
                                email.CC.Clear();
                                if (!SetupAddressee(email.CC, AdditionalRecipients, out invalidEmails))
                                {
                                    errorMessage = errorMessage + "Invalid cc email adddress " + AdditionalRecipients;
                                }
                            }

                            break;
                        }


                    case "Send only to additional recipients":
                        if (!string.IsNullOrEmpty(AdditionalRecipients))
                        {
                            // To was already filled from the same list above; clearing it first
                            // keeps each address once.
                            email.To.Clear();
                            if (!SetupAddressee(email.To, AdditionalRecipients, out invalidEmails))
                            {
                                
                                if (email.To.Count == 0)
                                {
                                    errorMessage = "Invalid send only email  " + AdditionalRecipients;
                                    return false;
                                }
                                else
                                {
                                    errorMessage = errorMessage + "Please check send only address. " + invalidEmails;
                                }
                            }
                        }
                        else
                        {
                            errorMessage = "Invalid send only email is empty";
                            return false;
                        }
                        break;
                }
                string attachmentFilePath = filePath;
                // An empty path means no attachment. A null path is not equal to string.Empty, so
                // it reaches File.Exists, which returns false, and the message fails.
                if (attachmentFilePath != string.Empty)
                {
                    if (File.Exists(attachmentFilePath))
                    {
                        Attachment attachment = new Attachment(attachmentFilePath);
                        // The attachment is named after the display name plus the parser's
                        // extension, so "Invoice 42" and "pdf" give "Invoice 42.pdf", rather than
                        // the file's name on disk.
                        attachment.Name = mailSubject;
                        if (!string.IsNullOrEmpty(attachmentExtension))
                        {
                            attachment.Name = attachment.Name + "." + attachmentExtension;
                        }
                        email.Attachments.Add(attachment);
                    }
                    else
                    {
                        errorMessage = "Attachment file does not exist at " + attachmentFilePath;
                        return false;
                    }
                }

            }
            catch (Exception ex)
            {
                // Any exception while building the message becomes a false result with its
                // message.
                errorMessage = ex.Message;
                return false;
            }



            return true;
        }

        /// <summary>
        /// Splits the addressee text with ParseEmailList, adds each entry that passes IsValidEmail
        /// and collects the rest, space-separated, in invalid_emails. Returns false only when the
        /// collection is empty afterwards, so addresses already in it before the call also count.
        /// </summary>
        private bool SetupAddressee(MailAddressCollection mailto, string addressee, out string invalid_emails)
        {
            List<string> emails = addressee.ParseEmailList();
            invalid_emails = "";
            foreach (var em in emails)
            {
                if (em.IsValidEmail())
                {
                    mailto.Add(em);
                }
                else
                {
                    invalid_emails = invalid_emails + em + " ";
                }
            }
            if (mailto.Count == 0) return false;
            return true;
        }

        /// <summary>
        /// Writes header, file, recipient, an optional warning and the status; unlike the failure
        /// entry it ends without a line break.
        /// </summary>
        public void WriteEmailSucceededLog(ManifestRecord record, string message, string warning_message = "")
        {
            Log.WriteHeader("Email", false);
            Log.LogDateTime(true);
            Log.WriteMessage("File", record.FileName, false);
            Log.WriteMessage("Mail To", record.MailTo, false);
            if (!string.IsNullOrEmpty(warning_message))
            {
                Log.WriteMessage("Warning", warning_message, false);
            }
            Log.WriteMessage("Status", message, false);
        }

        /// <summary>
        /// An ErrorCode of "0" is left out; an empty string, as Run passes, is still written as an
        /// Error Code line.
        /// </summary>
        public void WriteEmailFailedLog(ManifestRecord record, string message, string ErrorCode)
        {
            Log.WriteHeader("Email", true);
            Log.LogDateTime(true);
            Log.WriteMessage("File", record.FileName, true);
            Log.WriteMessage("Mail To", record.MailTo, true);
            Log.WriteMessage("Error", message, true);
            if (ErrorCode != "0")
            {
                Log.WriteMessage("Error Code", ErrorCode, true);
            }

            Log.WriteLineBreak(true);
        }
        /// <summary>
        /// General error entry with no file or recipient.
        /// </summary>
        public void WriteErrorLog(string message)
        {
            Log.WriteHeader("Email", true);
            Log.LogDateTime(true);
            Log.WriteMessage("Status", message, true);
            Log.WriteLineBreak(true);
        }

        /// <summary>
        /// Writes only the skip reason, without the file name or recipient.
        /// </summary>
        public void WriteSkipEmailLog(ManifestRecord record, string message)
        {
            Log.WriteHeader("Email", false);
            Log.LogDateTime(true);
            Log.WriteMessage("Skipped", message, true);
            Log.WriteLineBreak(true);
        }

        /// <summary>
        /// Written once, after the empty-candidate check, so a run with nothing to send has no
        /// start block.
        /// </summary>
        public void LogStartOfProcess(ProcessSummary summary)
        {
            Log.WriteLineBreak(true);
            Log.WriteHeader(summary.Label + " start", true);
            Log.LogDateTime(true);
            Log.WriteMessage("Candidates", summary.Total.ToString(), true);
            Log.WriteLineBreak(true);
        }

        /// <summary>
        /// The processed, failed and skipped counts are the increments made during Run and
        /// ConnectionError.
        /// </summary>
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
        /// Accepts a server certificate only when there are no SSL policy errors; any error returns
        /// false, which fails the TLS handshake and so the send.
        /// </summary>
        public bool ValidateServerCertificate(
        object sender,
        X509Certificate certificate,
        X509Chain chain,
        SslPolicyErrors sslPolicyErrors)
        {
            String strMessage = "";
            if (sslPolicyErrors == SslPolicyErrors.None)
                return true;
            else
            {
                // The message text is built up here and in the chain loop below.
                strMessage += String.Format("Certificate error: {0} <BR/>", sslPolicyErrors);

                // Do not allow this client to communicate with unauthenticated servers.
                if (sslPolicyErrors == SslPolicyErrors.RemoteCertificateChainErrors)
                {
                    foreach (X509ChainStatus chainStatus in chain.ChainStatus)
                    {
                        strMessage += String.Format("Chain error: {0}: {1} <BR/>",
                                              chainStatus.Status,
                                              chainStatus.StatusInformation);
                    }
                }

                return false;
            }
        }
    }


}
