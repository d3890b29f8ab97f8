/*
 * Runs one publishing job from a manifest. It reads the manifest, uploads system files and
 * documents to the Hero server under a user token, and sends emails over SMTP. It then confirms
 * the uploaded documents in a second token session and removes files whose completion has been
 * recorded. InternalRun drives these stages in a fixed order, and each stage builds a
 * SummaryReport from ManifestManager, walks its candidate records, counts every outcome, logs it
 * and appends the report to the shared Summary. The lazily created managers share one LogHelper
 * and ManifestManager, and progress reaches the UI only as FileSummary or ManifestSummary posts
 * through the two ParallelCallback objects.
 */
using PublishingManager5.Tool;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Mail;
using System.Windows;

namespace PublishingManager5
{
    /// <summary>
    /// Does its work in InternalRun, overriding ParallelProcess; Status and Pause are inherited
    /// members, not defined here.
    /// </summary>
    public class UploadProcess : ParallelProcess
    {

        #region Variables
        /// <summary>
        /// Counts waits for a busy server across both token loops. UploadFilesToHero resets it to
        /// zero after its loop, while ConfirmDocuments continues from whatever value it finds and
        /// does not reset it.
        /// </summary>
        public int Retry = 0;
        /// <summary>
        /// Cap on Retry for both token loops. Once Retry reaches 99, the upload loop stops waiting
        /// and the confirm loop gives up, skipping every confirm candidate.
        /// </summary>
        private int _MaxReConnection = 99;
        /// <summary>
        /// Static base path of the upload target; in this class it is only written into the server
        /// summary log.
        /// </summary>
        public static string UploadUrlBase = "ftp://upload.publisher.example/www";

        //Account token authorization url
        private const string UserAuthorizeURL = "http://upload.publisher.example/UP/tokenrequest.mvc";       
        // Document token authorization
        private string FileAuthorizeURL {
            // Chooses the endpoint from the manifest protocol: 1 selects the versioned endpoint
            // and any other value selects the plain one. Here the result is only written to the
            // log.
            get {
               if(ManifestManager.Protocol ==1)
                {
                    return "http://upload.publisher.example/UP/uploadrequest_v200.mvc";
                }
                else
                    return "http://upload.publisher.example/UP/uploadrequest.mvc";
            }
        }

        private string _HeroUserName;
        /// <summary>
        /// Caches the user name on the first read that returns a non-empty value; while it stays
        /// empty, each read asks ApplicationParameters again.
        /// </summary>
        private string HeroUserName { get {
                if (string.IsNullOrEmpty(_HeroUserName))
                {
                    _HeroUserName =  ApplicationParameters.UserName;
                }
                return _HeroUserName;
            } }
        /// <summary>
        /// Unlike the user name, the password is read from ApplicationParameters on every access.
        /// </summary>
        private string HeroPassword { get { return  ApplicationParameters.Password; } }

        private EmailSetupViewModel _EmailSetupViewModel;
        /// <summary>
        /// Created on demand; its CheckFields result decides whether the email setup view must be
        /// shown before any sending.
        /// </summary>
        public EmailSetupViewModel EmailSetupViewModel
        {
            get
            {
                if(_EmailSetupViewModel ==null)
                {
                    _EmailSetupViewModel = new EmailSetupViewModel();
                }
                return _EmailSetupViewModel;
            }
            set { _EmailSetupViewModel = value; }
        }


        private LogHelper _LogHelper;
        /// <summary>
        /// One LogHelper is shared with ManifestManager; its LogTool is set at creation, and
        /// InternalRun also writes to that LogTool directly.
        /// </summary>
        public LogHelper LogHelper {
            get
            {
                if (_LogHelper == null)
                {
                    _LogHelper = new LogHelper();
                    _LogHelper.LogTool = new Tool.LogTool();
                }
              return _LogHelper;
            }
        }


        private ManifestManager _ManifestManager;
        /// <summary>
        /// Built on first use with this class's LogHelper, so manifest reading and this class log
        /// to the same helper. A value set from outside replaces it, along with whatever LogHelper
        /// that value carries.
        /// </summary>
        public ManifestManager ManifestManager
        {
            get
            {
                if (_ManifestManager == null)
                {
                    _ManifestManager = new ManifestManager();
                    _ManifestManager.LogHelper = LogHelper;
                }
                return _ManifestManager;
            }
            set { _ManifestManager = value; }
        }


        private HeroManager _HeroManager;
        /// <summary>
        /// User name and password are assigned to HeroManager once, when it is created; HeroManager
        /// is first touched by UploadFilesToHero, WriteLogHeader or UpdateTaskStatus.
        /// </summary>
        public HeroManager HeroManager
        {
            get
            {
                if(_HeroManager == null)
                {
                    _HeroManager = new HeroManager();
                    _HeroManager.HeroUserName = HeroUserName;
                    _HeroManager.HeroPassword = HeroPassword;
                }
                return _HeroManager ;
            }
        }

        private EmailManager _EmailManager;
        /// <summary>
        /// Holds the SMTP client that UploadEmails disposes once its sending pass ends.
        /// </summary>
        public EmailManager EmailManager
        {
            get
            {
                if (_EmailManager == null)
                {    _EmailManager = new EmailManager();     }
                return _EmailManager;
            }
        }

        private RemoveManager _RemoveManager;
        /// <summary>
        /// Every read points AllCandidates at the current ManifestManager.UploadRecords, so removal
        /// works on the present record list even after ManifestManager has been replaced.
        /// </summary>
        public RemoveManager RemoveManager
        {
            get
            {
                if (_RemoveManager == null)
                { _RemoveManager = new RemoveManager();     }
                _RemoveManager.AllCandidates = ManifestManager.UploadRecords;
                return _RemoveManager;
            }        	
        }

        /// <summary>
        /// Run-wide result: each stage that processes records appends its SummaryReport here, and
        /// error paths overwrite SubHeader with the latest message. InternalRun posts it once at
        /// the end.
        /// </summary>
        public ManifestSummary Summary = new ManifestSummary();

        #endregion


        #region Events

        private ParallelCallback<FileSummary> _FileProgressCallback;
        private ParallelCallback<ManifestSummary> _ManifestProgressCallback;
        /// <summary>
        /// Reads the state held by the inherited Status.
        /// </summary>
        public ParallelProcessState UploadingState { get { return Status.State; } }

        /// <summary>
        /// Created on first use with Process set to this instance; every FileSummary post goes
        /// through it.
        /// </summary>
        public ParallelCallback<FileSummary> FileProgressCallback
        {
            get {
                if (_FileProgressCallback == null) {
                    _FileProgressCallback = new ParallelCallback<FileSummary>();
                    _FileProgressCallback.Process = this;                
                }
                return _FileProgressCallback;
            }
        }


        /// <summary>
        /// Same lazy setup as FileProgressCallback, used for ManifestSummary posts such as the task
        /// list and the final Summary.
        /// </summary>
        public ParallelCallback<ManifestSummary> ManifestProgressCallback
        {
            get
            {
                if (_ManifestProgressCallback == null)
                {
                    _ManifestProgressCallback = new ParallelCallback<ManifestSummary>();
                    _ManifestProgressCallback.Process = this;
                }
                return _ManifestProgressCallback;
            }
        }
        #endregion

        /// <summary>
        /// True only when the manifest has emails and the setup fields fail their check; with no
        /// emails, the settings are never checked.
        /// </summary>
        private bool NeedSetupEmail()
        {
            if (ManifestManager.EmailNumber > 0)
            {
                if (!EmailSetupViewModel.CheckFields())
                {

                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Stages run in a fixed order: manifest, optional email setup, system files before
        /// documents, emails, then confirmation, each gated by a ManifestManager flag. If
        /// TryReadManifest returns false, nothing else runs and no completion is posted.
        /// </summary>
        protected override void InternalRun()
        {
            if (TryReadManifest()) { 

            //first to check the email settings
            if (NeedSetupEmail())
            { 
                // Shows the setup view and calls Pause; the empty FileSummary is posted only after
                // Pause returns.
                PublishingManager5.Tool.SiteService.ChangeView(EmailSetupViewModel);
                Pause();
                DoFileProgressCallBack(new FileSummary());
            }

            if (ManifestManager.CanUploadToHero) {
                UploadFilesToHero(TaskType.SystemFile);
                UploadFilesToHero(TaskType.Hero);
            }

            if (ManifestManager.CanEmail) {
                UploadEmails(); }

            if (ManifestManager.CanConfirmHero) {
                HeroManager.ResetUserToken(); //this will enforce to request account token
                ConfirmDocuments();
            }
            // Posts the accumulated Summary once before marking the whole job complete.
            DoManifestProgressCallBack(Summary);
            LogHelper.LogTool.WriteMessage("Processing Complete", true);
            UpdateTaskStatus(TaskType.Complete, TaskStatus.Complete, "Processing Complete");

           }
        }

        /// <summary>
        /// Returns true only when this call read the manifest. If it was already read, it returns
        /// false, so a second InternalRun on the same ManifestManager does nothing. A read failure
        /// is logged and reported through Summary, and also returns false.
        /// </summary>
        private bool TryReadManifest()
        {
            if (ManifestManager.HasReadManifest() == false)
            {
                Summary.SubHeader = "";
                try
                {
                    // The manifest tile is added first so its status can be shown during reading;
                    // QueueTasks adds the remaining tiles only after a successful read.
                    AddUITasks(new ObservableCollection<TaskViewModel>() { this.ManifestManager.StatusModelDictionary[TaskType.Manifest] });
                    UpdateTaskStatus(TaskType.Manifest, TaskStatus.Processing, "Reading manifest", "It may take couple minutes depends on file size");
                    ManifestManager.ReadManifest(ApplicationParameters.ManifestPath);
                    AddUITasks(ManifestManager.QueueTasks());
                    // Uses the counts filled in by ReadManifest, so it must come after that call.
                    WriteLogHeader();
                    FinishATask(TaskType.Manifest, "Manifest processed");
                    return true;
                }
                catch (IndexOutOfRangeException e)
                {
                    // An index error is reported with ManifestManager.ErrorRowIndicator placed
                    // alongside the exception text.
                    string warningMessage = "manifest file is not correct foramt " + ManifestManager.ErrorRowIndicator + ": " + e.Message;
                    LogHelper.WriteHeader("Manifest error!", true);
                    LogHelper.WriteMessage("Status", warningMessage, true);
                    Summary.Header = "Error occured while processing the manifest";
                    Summary.SubHeader = warningMessage;
                    DoManifestProgressCallBack(Summary);
                    return false;
                }
                catch (Exception e)
                {
                    // Any other failure is reported by its exception type and message.
                    LogHelper.WriteHeader("Manifest error!", true);
                    LogHelper.WriteMessage("Status", e.GetType().ToString(), true);
                    Summary.Header = "Error occured while processing the manifest";
                    Summary.SubHeader = e.GetType().ToString() + ": " + e.Message;
                    DoManifestProgressCallBack(Summary);
                    return false;
                }

            }
            return false;
        }

        private void WriteLogHeader()
        {
            // Writes the run header first; the server summaries below are written only for stages
            // that have work, and for email only when the settings also pass their check.
            LogHelper.WriteLogHeader(ManifestManager, ManifestManager.TotalHeroFiles, ManifestManager.EmailNumber);                                   

            if (ManifestManager.TotalHeroFiles > 0)
            {
                HeroManager.HeroLog.WriteHeroServerSummary(HeroUserName, UserAuthorizeURL, FileAuthorizeURL, UploadUrlBase);
            }
            if (ManifestManager.EmailNumber > 0 && NeedSetupEmail() == false)
            { EmailManager.EmailLog.WriteEmailServerSummary(); }
        }



        #region Upload documents

        /// <summary>
        /// Connect to Hero server and token authorization for uploading files to Hero
        /// </summary>
        /// <param name="task">Task Type, could be SystemFile or HeroFile </param>
        public void UploadFilesToHero(TaskType task)
        {
            string warningMessage = "";
            // Stays empty for any task other than SystemFile or Hero, which then takes the
            // no-candidate branch.
            List <UploadRecord> installFileCanadidate = new List<UploadRecord>(); 
            switch (task){
                case TaskType.SystemFile: 
                    installFileCanadidate = ManifestManager.SystemFileCandidates;
                    break;              
                case TaskType.Hero: 
                    installFileCanadidate = ManifestManager.DocumentCandidates;
                    break;   
            }

            SummaryReport summary = ManifestManager.CreateSummary(task);
            //if no system file or document only change
            if (installFileCanadidate.Count == 0)
            {
                // With nothing to upload, the task is marked complete at once. For Hero documents
                // an EOT is still sent, but only if a user token is already held, for example from
                // the system file stage, because this branch never requests one.
                FinishATask(task, "Upload complete");

                if (string.IsNullOrEmpty(HeroManager.UserToken) == false)
                {
                    if (task == TaskType.Hero)
                    {
                        UploadRecord eofRecord;
                        if(HeroManager .TryCreateEOT(out eofRecord, _ManifestManager.Revision, ManifestManager.UploadRecords))
                        {
                                UploadFileFileToHero(eofRecord, summary, task, out warningMessage, true);
                        }
                        else
                        {
                            // A failed EOT build counts as one error, but this branch never adds
                            // its summary to Summary.
                            summary.AddErorr();
                        }
                    }
                }
            }
            else
            {
                LogHelper.WriteStartProcess(summary);
                UpdateTaskStatus(task, TaskStatus.Processing, "Hero Upload Process Started");
                // Requests a token until one is granted or the server stops answering Waiting,
                // with each Waiting answer incrementing Retry and pausing. For example, 99 Waiting
                // answers in a row end the loop, and if no token is held the else branch records a
                // fatal error.
                do {
                    if (HeroManager.TryRequestUserToken(out warningMessage) == false)
                    {
                        if (HeroManager.UserTokenResolver.TokenPassFailCode == ConnectionCase.Waiting ){
                            Retry++;
                            Pause();
                            UpdateTaskStatus(TaskType.Waiting, TaskStatus.Waiting, "Server is busy. The upload process will begin in ");
                        }                      
                    }
                }while (HeroManager.UserTokenResolver.TokenPassFailCode == ConnectionCase.Waiting && Retry < _MaxReConnection);
                // Reset so the confirmation stage starts with the full allowance of waits.
                Retry = 0;
                if (string.IsNullOrEmpty(HeroManager.UserToken) == false)
                {
                    // Every candidate is attempted even after earlier failures; each outcome is
                    // counted inside UploadFileFileToHero.
                    foreach (UploadRecord inProcess in installFileCanadidate)
                    {
                        UploadFileFileToHero(inProcess, summary, task, out warningMessage);
                    }

                    //upload EOT
                    if (task == TaskType.Hero)
                    {
                        UploadRecord eofRecord;
                        // The EOT is built from all UploadRecords, not just the candidates, and is
                        // sent with isEOT so the counts stay unchanged.
                        if (HeroManager.TryCreateEOT( out eofRecord, _ManifestManager.Revision, ManifestManager.UploadRecords ))
                        {
                                UploadFileFileToHero(eofRecord, summary, task, out warningMessage, true);
                        }
                        else
                        {
                            summary.AddErorr();
                        }
                    }
                }
                else
                {
                    // Without a token no file is attempted, and the whole task is recorded as a
                    // single fatal error.
                    summary.ErrorMessage = warningMessage;
                    summary.AddFatalError(warningMessage);
                }
                LogHelper.LogTaskSummary(summary);

                Summary.Summaries.Add(summary);
                FinishATask(task, "Upload complete");
            }
            // Runs for Hero documents in both branches, removing records that carry the Hero
            // completion prefix.
            if(task ==TaskType.Hero)
            {
                List<UploadRecord> removeProcessList = ManifestManager.RemoveCandidates(ApplicationParameters.HeroCompleteFilePrefix);
                RemoveFiles(TaskType.RemoveHero, removeProcessList);
            }
        }


        public void UploadEmails()
        {
            SummaryReport emailupload = ManifestManager.CreateSummary(TaskType.Email);
            // Sending is skipped and the task simply marked complete when there are no emails or
            // the task definition does not set Email to Run. In that case no summary is added and
            // no removal runs.
            if(emailupload.TotalNumber == 0 || ManifestManager.UploadTaskDefinition.ContainsKey(UploadAction.Email) == false ||
                ManifestManager.UploadTaskDefinition[UploadAction.Email] != UploadTaskAction.Run)
            {
                FinishATask(TaskType.Email, "Emails sent");
            }
            else
            {
                LogHelper.WriteStartProcess(emailupload);
                UpdateTaskStatus(TaskType.Email, TaskStatus.Processing, "Email Process Started");
                foreach (UploadRecord emailRecord in ManifestManager.EmailCandidates)
                {
                    string warningMessage = "";
                    try
                    {
                        UpdateTaskProgress(TaskType.Email, emailRecord.DisplayName, emailupload, "Sending emails", "Email to " + emailRecord.MailTo);
                        // A record whose email extension already exists counts as skipped and is
                        // not sent.
                        if (emailRecord.IsEmailExtensionExist)
                        {
                            emailupload.AddSkipped();                           
                            EmailManager.EmailLog.WriteSkippedFile(emailRecord, "Email already sent");
                        }
                        else if (EmailManager.TryEmail(emailRecord, out warningMessage))
                        {
                            emailupload.AddSucceed();
                            LogEmailSucceed(emailRecord);
                        }
                        else
                        {
                            // Failure handling depends on the SMTP status code left by the failed
                            // attempt.
                            switch (EmailManager.StautsCode)
                            {
                                // Insufficient storage is logged, then retried exactly once, and
                                // the second result decides between success and error.
                                case SmtpStatusCode.InsufficientStorage:
                                    this.EmailManager.EmailLog.WriteFailedFile(emailRecord, "", warningMessage, EmailManager.StautsCode.ToString() );
                                    this.EmailManager.EmailLog.WriteHeader("Email Retry", true);
                                    if(EmailManager.TryEmail(emailRecord, out warningMessage))
                                    {
                                        LogEmailSucceed(emailRecord);
                                        emailupload.AddSucceed();
                                    }
                                    else
                                    {
                                        LogEmailError(warningMessage, EmailManager.StautsCode.ToString().SplitUpperCaseText(), emailRecord);
                                        emailupload.AddErorr();
                                    }
                                    break;

                                case SmtpStatusCode.GeneralFailure:
                                // Both codes are taken as bad credentials: the summary gets a
                                // fatal error instead of a per-email error, and the email is not
                                // logged as failed.
                                case SmtpStatusCode.LocalErrorInProcessing:
                                    Summary.SubHeader = "Invalid email username or password.";
                                    emailupload.AddFatalError("Invalid email username or password.");
                                    break;
                                default:
                                    LogEmailError(warningMessage, EmailManager.StautsCode.ToString().SplitUpperCaseText(), emailRecord);
                                    emailupload.AddErorr();
                                    break;
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        // An exception counts as an error and is logged with an empty code.
                        LogEmailError(e.Message, "", emailRecord);
                        emailupload.AddErorr();
                    }
                    // Bad credentials fail every later email too, so sending stops.
                    if (EmailManager.StautsCode == SmtpStatusCode.LocalErrorInProcessing || EmailManager.StautsCode == SmtpStatusCode.GeneralFailure)
                    { break; }

                    UpdateTaskProgress(TaskType.Email, emailRecord.DisplayName, emailupload, "Sending emails", "");
                }
                // Disposed after the loop, including after an early break.
                if (this.EmailManager.SMTPClient != null)
                {
                    this.EmailManager.SMTPClient.Dispose();
                }
                LogHelper.LogTaskSummary(emailupload);

                Summary.Summaries.Add(emailupload);
                FinishATask(TaskType.Email, "Emails sent");
                // Removal runs only after a real send pass, using the email completion prefix.
                List<UploadRecord> removeProcessList = ManifestManager.RemoveCandidates(ApplicationParameters.EmailCompleteFilePrefix);
                RemoveFiles(TaskType.RemoveEmail, removeProcessList);
            }
        }


        /// <summary>
        /// Connect to Hero server and token authorization for confirming the uploaded files
        /// </summary>
        public void ConfirmDocuments()
        {
            string warningMessage = "";
            SummaryReport summaryConfirm = ManifestManager.CreateSummary(TaskType.Confirm);
            LogHelper.WriteStartProcess(summaryConfirm);
            // With no confirm candidates, the empty summary is still logged and added, and the
            // removal step below still runs.
            if (summaryConfirm.TotalNumber == 0)
            {
                FinishATask(TaskType.Confirm, "File confirmation complete");
                LogHelper.LogTaskSummary(summaryConfirm);
                Summary.Summaries.Add(summaryConfirm);
            }
            else
            {
                UpdateTaskStatus(TaskType.Confirm, TaskStatus.Processing, "Confirming uploaded files");
                
                // On a granted token, every candidate is confirmed and an EOT built from the
                // confirm candidates is sent, then the loop stops. A refusal with a positive
                // WaitingTime increments Retry and pauses before the next try. Any other refusal
                // marks the task as an error and stops.
                while (Retry < _MaxReConnection )
                {
                    if (HeroManager.TryRequestUserToken(out warningMessage) == true)
                    {
                        foreach (UploadRecord manifestRecord in ManifestManager.ConfirmCandidates)
                        {
                            ConfirmFileToHero(manifestRecord, summaryConfirm);
                        }

                        UploadRecord eofRecord;
                        // A failed EOT build is not counted here.
                        if (HeroManager.TryCreateEOT(out eofRecord, _ManifestManager.Revision, ManifestManager.ConfirmCandidates))
                        {
                            UploadFileFileToHero(eofRecord, summaryConfirm, TaskType.Confirm, out warningMessage, true);
                        }
                        break;
                    }
                    else if (HeroManager.WaitingTime > 0 ){
                        Retry++;
                        Pause();
                        UpdateTaskStatus(TaskType.Waiting, TaskStatus.Waiting, "Phase two will begin in ", "Local MIRAVEL processing is complete.");
                    }
                                    
                    else
                    {
                        UpdateTaskStatus(TaskType.Confirm, TaskStatus.Error, warningMessage);
                        break;                    
                    }


                }
                // Both break paths leave Retry below 99, so this runs only when Retry is at least
                // 99, and then every candidate is logged and counted as skipped. For example, 99
                // refusals with a positive WaitingTime bring Retry to 99 and skip all candidates.
                if (!(Retry < _MaxReConnection))
                {
                    UpdateTaskStatus(TaskType.Confirm, TaskStatus.Stop, "User forced confirmation");
                    foreach (UploadRecord manifestRecord in ManifestManager.ConfirmCandidates)
                    {
                        HeroManager.ConfirmLog.WriteSkippedFile(manifestRecord, "Skip confirmation");
                        summaryConfirm.AddSkipped();
                    }
                }
                LogHelper.LogTaskSummary(summaryConfirm);
                Summary.Summaries.Add(summaryConfirm);
                FinishATask(TaskType.Confirm, "File confirmation complete");
            }
            // Runs whether or not there were candidates, using the Hero completion prefix.
            List<UploadRecord> removeProcessList = ManifestManager.RemoveCandidates(ApplicationParameters.HeroCompleteFilePrefix);
            RemoveFiles(TaskType.RemoveConfirm, removeProcessList);

        }
       
        /// <summary>
        /// Uploads one record and counts the result in summary unless isEOT is set; an EOT is
        /// logged like any file but never counted. A failure with server code 1 is logged as
        /// skipped, gets a completion file and counts as skipped. Any other failure counts as an
        /// error and copies its message into Summary.SubHeader.
        /// </summary>
        private void UploadFileFileToHero(UploadRecord manifestRecord, SummaryReport summary, TaskType task, out string warningMessage, bool isEOT = false)
        {
            warningMessage = "";
            // Posted both before and after the attempt, so the tile first shows the file and then
            // the updated count.
            UpdateTaskProgress(task, manifestRecord.FileName, summary, manifestRecord.FileName);
            if (HeroManager.TryUploadFileToHero(manifestRecord, out warningMessage) == true)
            {
                this.HeroManager.HeroLog.WriteSucceededFile(manifestRecord, "Processing Complete");
                if (isEOT == false)
                    summary.AddSucceed();
            }
            else
            {
                if (manifestRecord.UploadServerCode == 1)
                {
                    this.HeroManager.HeroLog.WriteSkippedFile(manifestRecord, warningMessage);
                    // Overwrites warningMessage, so the caller receives the completion file
                    // message instead of the server's.
                    manifestRecord.TryCreateCompleteFile(task, out warningMessage);
                    if (isEOT == false)
                        summary.AddSkipped();
                }
                else
                {
                    Summary.SubHeader = warningMessage;
                    this.HeroManager.HeroLog.WriteFailedFile(manifestRecord, warningMessage);
                    if (isEOT == false)
                        summary.AddErorr();
                }
            }
            UpdateTaskProgress(task, manifestRecord.FileName, summary, manifestRecord.FileName);
        }

        private void ConfirmFileToHero(UploadRecord manifestRecord, SummaryReport summary)
        {
            // Clears the server code and message left by the upload pass and marks the record as a
            // confirm request before resending it.
            manifestRecord.UploadServerCode = 0;
            manifestRecord.ServerMessage = "";
            manifestRecord.IsConfirmProcess = true;
            string warningMessage = "";
            UpdateTaskProgress(TaskType.Confirm, manifestRecord.FileName, summary, manifestRecord.FileName);
            // Outcomes map differently from uploading. A plain success counts as skipped, and a
            // failure with server code 1 counts as success and creates the confirm completion
            // file. Anything else is an error.
            if (HeroManager.TryUploadFileToHero(manifestRecord, out warningMessage) == true)
            {
                summary.AddSkipped();
                HeroManager.ConfirmLog.WriteSkippedFile(manifestRecord, "Upload Complete");
            }
            else
            {
                if (manifestRecord.UploadServerCode == 1)
                {
                    summary.AddSucceed();
                    this.HeroManager.ConfirmLog.WriteSucceededFile(manifestRecord, manifestRecord.ServerMessage);
                    manifestRecord.TryCreateCompleteFile(TaskType.Confirm, out warningMessage);
                }
                else
                {
                    Summary.SubHeader = warningMessage;
                    summary.AddErorr();
                    this.HeroManager.ConfirmLog.WriteFailedFile(manifestRecord, warningMessage);
                }
            }

          UpdateTaskProgress(TaskType.Confirm, manifestRecord.FileName, summary, manifestRecord.FileName);    
        }
        #endregion


        public void RemoveFiles(TaskType task, List<UploadRecord> candidates)
        {            
            // SetSummary fixes the total at the candidate count before any removal starts.
            SummaryReport summary = ManifestManager.CreateSummary(task);
            summary.SetSummary(candidates.Count);
            LogHelper.WriteStartProcess(summary);
            // With no candidates, the summary is logged at the start but never added to Summary.
            if (candidates.Count == 0) { FinishATask(task, "Cleanup complete"); }
            else
            {
                foreach (UploadRecord confirmedRecord in candidates)
                {
                    string warningMessage = "";
                    if (RemoveManager.TryRemoveConfirmedFile(confirmedRecord, out warningMessage) == true)
                    {
                        summary.AddSucceed();
                        RemoveManager.RemoveLog.WriteSucceededFile(confirmedRecord, "Removed");
                    }
                    else
                    {
                        // A failed removal counts as skipped, not as an error, and its message is
                        // logged.
                        summary.AddSkipped();
                        RemoveManager.RemoveLog.WriteSkipMessage(confirmedRecord, warningMessage);
                    }
                    UpdateTaskProgress(task, "", summary, "Removed");   
                }
                LogHelper.LogTaskSummary(summary);

                Summary.Summaries.Add(summary);
                FinishATask(task, "Cleanup complete");
            }
        }

        private void LogEmailSucceed(UploadRecord email)
        { 
            // Marks an email as sent: it logs the email, writes its completion file while
            // discarding that call's message, and sets UploadStatus to Emailed.
            string warningMessage = "";
            this.EmailManager.EmailLog.WriteSucceededFile(email, "");
            email.TryCreateCompleteFile(TaskType.Email, out warningMessage);
            email.UploadStatus = UploadStatus.Emailed;     
        }


        private void LogEmailError(string errorMessage, string errorCode, UploadRecord email)
        {
            // Marks the record as failed, logs it with the code text and makes the message the
            // run's latest SubHeader.
            email.UploadStatus = UploadStatus.EmailError;
            this.EmailManager.EmailLog.WriteFailedFile(email, "", errorMessage, errorCode);
            Summary.SubHeader = errorMessage;
        }
      
        #region Callback
        public void DoFileProgressCallBack(FileSummary fileSummary)
        {
            // All file-level UI progress passes through here.
            this.FileProgressCallback.PostCallback(fileSummary);
        }

        public void DoManifestProgressCallBack(ManifestSummary ManifestSummary)
        {
            this.ManifestProgressCallback.PostCallback(ManifestSummary);
        }

        public void AddUITasks(ObservableCollection<TaskViewModel> taskList)
        {
            // Wraps the tiles in a fresh ManifestSummary, so only TaskList is sent and the
            // run-wide Summary is left untouched.
            ManifestSummary summary = new ManifestSummary();
            summary.TaskList = taskList;
            DoManifestProgressCallBack(summary);
        }

        private void UpdateTaskStatus(TaskType taskType, TaskStatus status, string header, string subheader = "")
        {
            // Image, color and tile message come from the status model for taskType, so every task
            // type passed in must be present in StatusModelDictionary.
            FileSummary summary = new FileSummary();
            summary.TaskViewModel = new TaskViewModel();
            summary.TaskViewModel.TaskType = taskType;
            summary.TaskViewModel.ImagePath = ManifestManager.StatusModelDictionary[taskType].ImagePath;
            summary.TaskViewModel.TileColor = ManifestManager.StatusModelDictionary[taskType].TileColor;
            summary.TaskViewModel.TaskStatus = status.ToString();
            summary.TaskViewModel.TileMessage = ManifestManager.StatusModelDictionary[taskType].TileMessage;
            // Copied from the token resolver, so waiting tiles carry the server's wait; this also
            // creates HeroManager if it does not exist yet.
            summary.WaitingTime = HeroManager.UserTokenResolver.WaitingTime;
            summary.Header = header;
            summary.Subheader = subheader;
            DoFileProgressCallBack(summary);
        }

        private void UpdateTaskProgress(TaskType taskType, string fileName, SummaryReport summary, string header = "", string subHeader = "")
        {
            // Posts progress for a running task; fileName goes into the tile message, not the
            // header.
            FileSummary fileSummary = new FileSummary();
            fileSummary.TaskViewModel = new TaskViewModel();
            fileSummary.TaskViewModel.ImagePath = ManifestManager.StatusModelDictionary[taskType].ImagePath;
            fileSummary.TaskViewModel.TileColor = ManifestManager.StatusModelDictionary[taskType].TileColor;
            fileSummary.TaskViewModel.TaskStatus = TaskStatus.Processing.ToString();
            fileSummary.TaskViewModel.TaskType = taskType;
            fileSummary.Header = header;
            fileSummary.Subheader = subHeader;
            fileSummary.TaskViewModel.TileMessage = fileName;
            // The done count is total minus remaining: with TotalNumber 10 and RemainingNumber 3,
            // the text reads 7/10.
            fileSummary.TaskViewModel.ProgressText = (summary.TotalNumber - summary.RemainingNumber) + "/" + summary.TotalNumber;
            fileSummary.TaskViewModel.CompletePercentage = summary.GetPercentage();
            DoFileProgressCallBack(fileSummary);
        }

        private void FinishATask(TaskType taskType, string header)
        {
            // Posts a finished tile at 100 percent, with the header as its only text.
            FileSummary fileSummary = new FileSummary();
            fileSummary.TaskViewModel = new TaskViewModel();
            fileSummary.TaskViewModel.ImagePath = ManifestManager.StatusModelDictionary[taskType].ImagePath;
            fileSummary.TaskViewModel.TileColor = ManifestManager.StatusModelDictionary[taskType].TileColor;
            fileSummary.TaskViewModel.TaskType = taskType;
            fileSummary.TaskViewModel.TaskStatus = TaskStatus.Complete.ToString();
            fileSummary.TaskViewModel.TaskStatus = TaskStatus.Complete.SplitUpperCaseText();
            fileSummary.TaskViewModel.CompletePercentage = 100;
            fileSummary.Header = header;           
            DoFileProgressCallBack(fileSummary);
        }   

        #endregion

  
        
    }
}
