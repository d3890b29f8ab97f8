/*
 * Runs the email sending pass on the shared process base. InternalRun opens a log named after the
 * application start time with an Email suffix, then writes the program and SMTP settings. Only
 * when the manifest plan marks Email as Run does it hand this process to EmailManager to send the
 * DocumentSendByEmail candidates. Errors from that step are logged and rethrown, and the log is
 * closed in every case.
 */
using System;
using System.Xml.XPath;
using System.Security.Cryptography.X509Certificates;
using static PM7.Core.SetupManager;
using PM7.Core;
using Settings = PM7.Core.DefaultSettings;

namespace PublishingManager6
{
    public class EmailProcess : BaseParallelProcess
    {
        private EmailManager _EmailManager;
        /// <summary>
        /// Created lazily and bound to this process on first use; a value assigned through the
        /// setter is used as it is.
        /// </summary>
        public EmailManager EmailManager
        {
            get
            {
                if (_EmailManager == null)
                {
                    _EmailManager = new EmailManager();
                    _EmailManager.Process = this;

                }
                return _EmailManager;
            }
            set
            {
                _EmailManager = value;
            }
        }

        /// <summary>
        /// True only when the plan contains Email with the value Run; a missing key counts as not
        /// requested.
        /// </summary>
        bool EmailRequested
        {
            get
            {
                if (this.Manifest.UploadTaskDefinition.ContainsKey(UploadAction.Email))
                {
                    if (this.Manifest.UploadTaskDefinition[UploadAction.Email] == UploadTaskAction.Run)
                    {
                        return true;
                    }
                }
                return false;
            }
        }


        protected override void InternalRun()
        {
            Log.CreateErrorLog = true;
            Log.Open(ApplicationParameters.LogPath, ApplicationParameters.AppStartTime + " Email");
            LogProgramInfo();
            LogEmailSettings();

            try
            {
                if (EmailRequested)
                {
                    EmailManager.EmailCandidates(this, ProcessKind.DocumentSendByEmail);
                }
            }
            catch (Exception e)
            {
                Log.LogException(e);
                // Rethrown after logging so the run methods of the base class still record the
                // failure in Status.
                throw e;
            }
            finally
            {
                Log.Close();
            }
        }

        public void LogEmailSettings()
        {
            Log.WriteLineBreak(true);
            Log.WriteHeader("Email Settings", true);
            // Placeholder texts are written when a setting loads as null or empty; the port has no
            // placeholder and is written as loaded.
            string serverText = "SMTP server is not set";
            string mailFromText = "Email account is not set";

            string server = SetupHelper.Load<string, Settings>(Settings.SMTP);
            string emailAddress = SetupHelper.Load<string, Settings>(Settings.EmailAddress);

            if (string.IsNullOrEmpty(server) == false)
            {
                serverText = server;
            }
            if (string.IsNullOrEmpty(emailAddress) == false)
            {
                mailFromText = emailAddress;
            }

            Log.WriteMessage("SMTP Server", serverText, true);
            string port = SetupHelper.Load<string, Settings>(Settings.SMTPPort);

            Log.WriteMessage("Port", port, true);
            Log.WriteMessage("Mail From", mailFromText, true);
            Log.WriteLineBreak(true);
        }


    }
}
