/*
 * Holds the fixed text used for status messages and log entries: the application name and release,
 * status and error messages, and the labels that sit beside values in log lines. Every member
 * except two is a compile-time constant. ApplicationTitle is built on each read, and
 * BusyServerLabel is a static readonly field. The manifest process uses these texts when it posts
 * status to the UI and when it writes headers and label–value pairs to the log.
 */
namespace PublishingManager6
{
    public static class ApplicationConstant
    {
        public static string ApplicationTitle
        {
            // Joins the name and the release with one space, giving "Publishing Manager 6 2018.1
            // Build 1". The text is rebuilt on each read, but both parts are constants, so the
            // result never changes.
            get { return ApplicationName + " " + ApplicationRelease; }
        }

        /// <summary>
        /// These are const, so a referencing assembly keeps the value it was compiled with until it
        /// is rebuilt.
        /// </summary>
        public const string ApplicationName = "Publishing Manager 6";
        /// <summary>
        /// Changing the name or the release changes ApplicationTitle, and with it the Publisher
        /// line that the manifest process writes to the log at startup.
        /// </summary>
        public const string ApplicationRelease = "2018.1 Build 1";
        public const string RootSubstitution = "$ROOT";
        public const string WelcomeMessage = "Welcome to Publishing Manager";
        public const string DefaultSystemMessage = "Click Start to begin processing";
        /// <summary>
        /// The manifest process posts this as the status header while it reads the manifest.
        /// </summary>
        public const string ManifestInProcess = "Reading manifest";
        public const string ManifestProcessComplete = "Manifest processed";
        /// <summary>
        /// On a failed read, this becomes the header of the shared manifest summary before that
        /// summary is posted.
        /// </summary>
        public const string ManifestProcessError = "Error occured while processing the manifest";
        /// <summary>
        /// This heads the log block that records why the manifest could not be read.
        /// </summary>
        public const string ManifestErrorHeaderOnLogFile = "Manifest Error";
        public const string HeroUploadInProcess = "Uploading files to Hero";
        public const string EOTFileName = "System.eot.txt";
        public const string EmailSendingInProcess = "Sending emails";
        public const string EmailSendingComplete = "Emails sent";
        public const string EMAIL_PAUSED = "Emails paused";
        public const string CannotConnectEmailServer = "Connect to mail server failed";
        public const string ProcessComplete = "Processing Complete";
        public const string UploadPause = "Upload paused";
        public const string UploadResume = "Upload resume";
        public const string UploadRetry = "Upload retry";
        /// <summary>
        /// Unlike the members around it, this is static readonly, so it is read at run time rather
        /// than copied into callers. The text ends with "retry in " and a trailing space.
        /// </summary>
        public readonly static string BusyServerLabel = "The Hero server is processing your data. Will retry in ";

        public const string ExitMessage = "The program is still running now. " +
                  "Are you sure to exit this program?";
        public const string InvalidCredential = "Invalid email username or password.";
        //LOG
        public const string ProgramVersionLabel = "Program Version";
        public const string LaunchedFromLabel = "Launched From";
        public const string ManifestPathLabel = "Manifest";
        /// <summary>
        /// Ends with a space because TryParseManifest appends the manifest path directly to it.
        /// </summary>
        public const string ManifestNotExist = "System.Manifest.txt was not found ";
        /// <summary>
        /// Logged next to the numeric Revision value read from the manifest header.
        /// </summary>
        public const string ManifestRevisionLabel = "Manifest Revision";
        public const string FileNameLabel = "File";
        public const string WarningLabel = "Warning";
        public const string StatusLabel = "Status";
        public const string ActionLabel = "Action";

        public const string ServerURL = "Server URL";
        public const string FTPServerURL = "FTP Server URL";
        public const string FTPTokenRequestLabel = "FTP Token Request";
        public const string WebConnectionError = "Web Connection Error";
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
        public const string ErrorCounterLabel = "Error Counter";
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
        /// <summary>
        /// The candidate, processed, failed and skipped labels give the per-outcome counts in the
        /// start and summary log blocks. Candidates is the summary's total.
        /// </summary>
        public const string CandidateLabel = "Candidates";
        public const string ProcessedLabel = "Processed";
        public const string FailedLabel = "Failed";
        public const string SkippedLabel = "Skipped";
        public const string ConnectionReTryLabel = "Connection Retry";

        public const string IgnoredLabel = "Ignored";
        /// <summary>
        /// ConfirmedLabel is logged as the status of each removed file. RemovedLabel is both the
        /// action text and the start of the "Removed Documents" summary label.
        /// </summary>
        public const string ConfirmedLabel = "Confirmed";
        public const string RemovedLabel = "Removed";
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
        public const string IncorrectFormatError = "The server response is not in correct format.";
        public const string UnknowFileTokenError = "Cannnot resolve upload authorization token - the server's response contains non-numeric data or response is empty. ";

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
