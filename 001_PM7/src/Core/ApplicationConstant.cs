/*
 * Holds the fixed user-facing text for the application: its name and release, progress messages
 * for the manifest, upload, email and removal steps, and a long set of short labels. Almost every
 * member is a compile-time const string. The title is built on each read from two of them, and one
 * busy-server message is a static readonly field. No member holds state or does any work.
 */
using System;
using System.Linq;

namespace PM7.Core
{
    public  static class ApplicationConstant
    {
        public const string ApplicationName = "Publishing Manager 7";
        public const string ApplicationRelease = "2017.1 Beta 1";
        /// <summary>
        /// Joins the name and the release with one space on every read, so it always matches the
        /// two constants above; a name "A" and a release "B" give "A B".
        /// </summary>
        static public string ApplicationTitle
        {
            get
            {
                return ApplicationName + " " + ApplicationRelease;
            }
        }
        /// <summary>
        /// A const string is copied into every assembly that refers to it, so changing this or any
        /// other const here means rebuilding the code that uses it.
        /// </summary>
        public const string RootSubstitution = "$ROOT";
        public const string WelcomeMessage = "Welcome to Publishing Manager";
        /// <summary>
        /// These messages are complete phrases with no format placeholders, so any file name or
        /// count has to be joined on by the code that shows them.
        /// </summary>
        public const string DefaultSystemMessage= "Click Start to begin processing";
        public const string ManifestInProcess ="Reading manifest";
        public const string ManifestProcessComplete = "Manifest processed";
        public const string ManifestProcessError = "Error occured while processing the manifest";
        public const string ManifestErrorHeaderOnLogFile = "Manifest Error";
        public const string HeroUploadInProcess = "Uploading files to Hero";

        public const string EOTFileName = "System.eot.txt";
        public const string EmailSendingInProcess = "Sending emails";
        public const string EmailSendingComplete = "Emails sent";
         public const string EMAIL_PAUSED = "Emails paused";
        public const string CannotConnectEmailServer= "Connect to mail server failed";
        public const string ProcessComplete = "Processing Complete";
        public const string UploadPause = "Upload paused";
        public const string UploadResume = "Upload resume";
        public const string UploadRetry = "Upload retry";
        /// <summary>
        /// This is the only entry phrased as a question.
        /// </summary>
        public const string ExitMessage = "The program is still running now. Are you sure to exit this program?";
        public const string InvalidCredential = "Invalid email username or password.";
        public const string ProgramVersionLabel = "Program Version";
        public const string LaunchedFromLabel = "Launched From";
        public const string ManifestPathLabel = "Manifest";
        /// <summary>
        /// This and FileNotExist further down end with a trailing space, so text joined directly
        /// after them stays one space apart.
        /// </summary>
        public const string ManifestNotExist = "System.Manifest.txt was not found ";
        public const string ManifestRevisionLabel = "Manifest Revision";
        public const string FileNameLabel = "File";
        public const string WarningLabel = "Warning";
        public const string StatusLabel = "Status";
        public const string ActionLabel = "Action";
        public const string ServerURL = "Server URL";
        public const string FTPServerURL = "FTP Server URL";
        public const string FTPTokenRequestLabel = "FTP Token Request";
        public const string WebConnectionError  ="Web Connection Error"; 
        public const string ServerResponseLabel = "Server Response";
        public const string ErrorTypeLabel = "Error Type";
        public const string ResponseHeader = "Response Header";
        public const string BannderMessage = "Banner Message";
        public const string WelcomeLabel = "Welcome Message";
        public const string StatusCode = "Status Code";
        public const string StatusDescription = "Status Description";
        public const string ConnectionError = "Connection Error";
        public const string UploadErrorLabel = "Upload error";
        public const string ErrorLabel = "Error";
        /// <summary>
        /// Has the same text as SelnorixConstant.ExceptionType, but the two are separate constants,
        /// so editing one leaves the other unchanged.
        /// </summary>
        public const string ExceptionType = "Exception Type";
        public const string ErrorCode = "Error Code";
        public const string ConfirmationFileCreatedLabel = "Confirmation File Created";
        public const string UnabletoCreateConfirmationFileLabel = "Unable to Create Confirmation File";
        public const string UnableconnecttoHeroServerLabel = "Unable connect to Hero Server";
        public const string ProgramStartLabel = "Program Start";
        public const string ReadingManifestLabel = "Reading Manifest";
        public const string HeroStartLabel = "Hero Start";
        public const string EmailStartLabel = "Email Start";
        public const string RemoveStartLabel = "Remove Documents Start";
        public const string CloseProgramLabel = "Program Closed";
        public const string EmailSettingLabel = "Email Settings";
        public const string SMTPLabel = "SMTP Server";
        public const string PortLabel = "Port";
        public const string EmailAccountLabel = "Email Account";
        public const string EmailPauseLabel = "Email Paused";
        public const string EmailResumeLabel = "Email Resumed";
        public const string HeroSettingLabel = "Hero Settings";
        public const string HeroUsernameLabel = "Process User Name";
        public const string ProcessTokenRequstURLTokenLabel = "Process Request URL";
        public const string FileTokenRequstURLTokenLabel = "File Request URL";
        public const string FileTransferBaseURLLabel = "File Transfer URL";
        public const string UnableUploadFileToHeroLabel = "Unable upload file to Hero Server";
        public const string CandidateLabel = "Candidates";
        public const string ProcessedLabel = "Processed";
        public const string FailedLabel = "Failed";
        public const string SkippedLabel = "Skipped";
        public const string ConnectionReTryLabel = "Connection Retry";
        public const string IgnoredLabel = "Ignored";
        public const string ConfirmedLabel = "Confirmed";
        public const string RemovedLabel = "Removed";
        /// <summary>
        /// Unlike the short labels around it, this is a full sentence giving why a file was not
        /// uploaded.
        /// </summary>
        public const string FileModifiedLabel = "This file can not be upload since has been modified by another process";
        public const string HeroUploadLabel = "Hero upload";
        public const string HeroUploadFailedLabel = "Hero upload failed";
        public const string UnableCreateEOTLabel = "Unable to create End of Tranmission file";
        public const string FileNotExist = "File does not exist ";
        public const string FTPLabel = "FTP";
        public const string EmailLabel = "Email";
        public const string MailFromLabel = "Mail From";
        public const string MailToLabel = "Mail To";
        public const string NoResponserError = "Empty response from server";
        /// <summary>
        /// The only field here declared static readonly instead of const, so its value is read at
        /// run time and not copied into calling assemblies; the text stops after "in " with a
        /// trailing space, so a retry interval can follow it directly.
        /// </summary>
        public  static readonly string BusyServerLabel = "The Hero server is processing your data. Will retry in ";
        public const string IncorrectFormatError = "The server response is not in correct format.";
        /// <summary>
        /// Covers two failure cases in one message: a token reply holding non-numeric data, and an
        /// empty reply.
        /// </summary>
        public const string UnknowFileTokenError = "Cannnot resolve upload authorization token - the server's response contains non-numeric data or response is empty. ";
        /// <summary>
        /// The summary labels below repeat text already held above (Skipped, Failed and Email match
        /// SkippedLabel, FailedLabel and EmailLabel), yet each is its own constant, so changing one
        /// set does not change the other.
        /// </summary>
        public const string SucceededSumaryLabel = "Successful";
        public const string SkippedSumaryLabel = "Skipped";
        public const string FailedSumaryLabel = "Failed";
        public const string TotalSumaryLabel = "Total";
        public const string UploadSumaryLabel = "Upload";
        public const string EmailSumaryLabel = "Email";
        public const string ConfirmUploadSummaryLabel = "Confirm Upload";
        public const string RemoveSumaryLabel = "Remove";
    }
}
