/*
 * Writes email-delivery entries to the program log through the base log helper's header, message
 * and line-break calls. One method prints the configured SMTP server, port and sender address, and
 * uses placeholder text when the server or address setting is empty. The others record the outcome
 * of one mail-out for an upload record: sent, failed, skipped, or a fatal error. Successful sends
 * pass the flag false and get no closing line break. Every failure, skip and fatal entry passes
 * true and ends with a line break.
 */
using System;
using System.IO;
using System.Net.Sockets;
using System.Net.Mail;

namespace PublishingManager5
{
    public class EmailLog : BaseLogHelper
    {
        public void WriteEmailServerSummary()
        {
            WriteLineBreak(true);
            WriteHeader("Email Settings",true);
            // The placeholders remain unless the matching setting is non-empty. The port has no
            // fallback and is printed as whatever number is stored.
            string smtp="SMTP server is not set";
            string EmailAddress="Email account is not set";
            if (!string.IsNullOrEmpty(SetupManager.Settings.SMTP))
            {
                smtp = (SetupManager.Settings.SMTP);
            }
            if (!string.IsNullOrEmpty(SetupManager.Settings.EmailAddress))
            {
                EmailAddress = SetupManager.Settings.EmailAddress;
            }
            WriteMessage("SMTP Server", smtp, true );
            WriteMessage("Port", SetupManager.Settings.Port.ToString(), true);
            WriteMessage("Mail From", EmailAddress,  true);
            WriteLineBreak(true);
        }


        public override void WriteSucceededFile(UploadRecord record, string message)
        {
            WriteHeader("Email", false);
            WriteMessage("Time", System.DateTime.Now.ToString(DateTimeFormat), false);
            WriteMessage("File", record.FileName, false);
            WriteMessage("Mail To", record.MailTo, false);
            // The status of a success entry is the literal text "sent", not the message passed in.
            WriteMessage("Status", "sent", false);
        }

        public override void WriteFailedFile(UploadRecord record, string message)
        {
            WriteHeader("Email",true);
            WriteMessage("Time", System.DateTime.Now.ToString(DateTimeFormat), true);
            WriteMessage("File", record.FileName, true);
            WriteMessage("Mail To", record.MailTo, true);
            WriteMessage("Status", message, true);
            WriteLineBreak(true);
        }
        /// <summary>
        /// This overload adds the sender address to a failure entry. The error-code line appears
        /// only when the code is not the string "0", so "0" is treated as no code at all.
        /// </summary>
        public void WriteFailedFile(UploadRecord record, string ErrorType, string message, string ErrorCode)
        {
             WriteHeader("Email",true);
             WriteMessage("Time", System.DateTime.Now.ToString(DateTimeFormat), true);
             WriteMessage("File", record.FileName, true);
             WriteMessage("Mail To", record.MailTo, true);
             WriteMessage("Mail From", SetupManager.Settings.EmailAddress, true);
             WriteMessage("Error", message, true);
             if (ErrorCode != "0")
             {
                 WriteMessage("Error Code", ErrorCode, true);
             }
           WriteLineBreak(true);
        }

        public override void WriteSkippedFile(UploadRecord record, string message)
        {
            WriteHeader("Email",true);
            WriteMessage("Time", System.DateTime.Now.ToString(DateTimeFormat), true);
            WriteMessage("File", record.FileName, true);
            WriteMessage("Mail To", record.MailTo, true);
            WriteMessage("Mail From", SetupManager.Settings.EmailAddress, true);
            WriteMessage("Skipped", message, true);
            WriteLineBreak(true);
        }

        public override void FatalError(string message)
       {
            WriteHeader("Email",true);
            WriteMessage("Time", System.DateTime.Now.ToString(DateTimeFormat), true);
            WriteMessage("Status", message, true);
            WriteLineBreak(true);
       }
    }
}
