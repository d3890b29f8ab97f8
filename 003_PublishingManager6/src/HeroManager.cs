/*
 * Drives uploads of manifest files to a remote server in three stages: a session token is
 * requested by HTTP POST, then each candidate record gets its own file token and is sent by FTP to
 * a path built from that token, and at the end an end-of-transmission text file is written and
 * sent the same way before the session token is cleared. A confirm pass asks for file tokens again
 * and counts a file as done only when the server says it has already received and processed it.
 * The entry points set the shared current process and the kind used in status updates. The retry
 * counter, session token and FTP credential live on the instance and carry over between calls.
 * Outcomes are counted in ProcessSummary objects and written to the process's full and error logs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using System.Net;
using Selnorix;
using PM7.Core;
using PM7.Tools;
using Settings = PM7.Core.DefaultSettings;
using LogManager = Selnorix.LogManager;


namespace PublishingManager6
{
    /// <summary>
    /// One instance holds the state for a run: the session token, the try count shared by all
    /// session requests, the current process and the ProcessKind used in every status update from
    /// the upload helpers.
    /// </summary>
    public class HeroManager
    {
        #region fields
        /// <summary>
        /// Number of FTP attempts per file: the loop runs while attemptCounter goes from 1 to 3, so
        /// each file is sent at most three times.
        /// </summary>
        private const int _MaxFileUploadRetry = 3;
        /// <summary>
        /// These two constants are passed unchanged as the user name and password of the FTP
        /// credential built on the first successful file token.
        /// </summary>
        private const string FTPUsername = "FTP_USERNAME";
        private const string FTPPassword = "FTP_PASSWORD";
        // The server's addresses come from the settings file. They are read once, when the
        // manager is made for a run.
        public readonly string UserAuthorizeURL = SetupManager.SetupHelper.Load<string, Settings>(Settings.UserAuthorizeURL, "http://upload.example/UP/tokenrequest.mvc");
        /// <summary>
        /// Per-file token requests are posted here with the session token and the record's file id.
        /// </summary>
        public readonly string FileAuthorizeURL = SetupManager.SetupHelper.Load<string, Settings>(Settings.FileAuthorizeURL, "http://upload.example/UP/uploadrequest.mvc");
        /// <summary>
        /// GetUploadPath adds "/" and the file token to this base to get each file's FTP target.
        /// </summary>
        public readonly string UploadUrlBase = SetupManager.SetupHelper.Load<string, Settings>(Settings.UploadUrlBase, "ftp://upload.example/www");

        /// <summary>
        /// Set by UploadCandidatesToHero, ConfirmUploadCandidatesToHero and TryRequestSessionToken;
        /// until one of them runs, the Process getter throws.
        /// </summary>
        private BaseParallelProcess _Process;
        private string _HeroUserName;
        private string _HeroPassword;
        private string _SessionToken;
        /// <summary>
        /// Created lazily and reused for every session answer, so WaitingTime and TokenPassFailCode
        /// always describe the latest parsed response.
        /// </summary>
        private HeroSessionResponse _SessionTokenResponse;
        /// <summary>
        /// ProcessKind passed to UpdateUploadProcess by the per-file helpers; each entry point sets
        /// it before it uploads anything.
        /// </summary>
        private ProcessKind _Kind;

        #endregion fields

        #region properties
        /// <summary>
        /// Throws "Session not opened" while no process has been set; Log and every logging helper
        /// below go through this getter, so writing a log entry before a session or upload call
        /// throws.
        /// </summary>
        public BaseParallelProcess Process
        {
            get {
                if (_Process == null)
                {
                    throw new Exception("Session not opened");
                }
                
                return _Process; }
            set { _Process = value; }
        }

        /// <summary>
        /// Goes through Process, so it throws under the same condition.
        /// </summary>
        LogManager Log
        {
            get
            {
                return Process.Log;
            }
        }

        public string HeroUserName
        {
            get { return _HeroUserName; }
            set { _HeroUserName = value; }
        }

        public string HeroPassword
        {
            get { return _HeroPassword; }
            set { _HeroPassword = value; }
        }

        /// <summary>
        /// Writes take a lock on the manager itself, and reads do not.
        /// </summary>
        public string SessionToken
        {
            get 
            {
                return _SessionToken; 
            
            }
            set 
            {
                lock (this)
                {
                    _SessionToken = value;
                }
            
            }
        }

        /// <summary>
        /// Minutes to wait, as given by the last parsed session answer; before any answer it reads
        /// from a freshly made empty response.
        /// </summary>
        public int WaitingTime
        {
            get { return SessionTokenResponse.WaitingTime; }
        }

        // The end of transmission file is used to let MAS90 know that the file is complete upon upload
        public string EOTPath
        {
            // Worked out again on every read, so it always sits in the current manifest's folder
            // with the fixed name System.eot.txt.
            get
            {
                string folder = Path.GetDirectoryName(ApplicationParameters.ManifestPath);
                return Path.Combine(folder, "System.eot.txt");
            }
        }

        /// <summary>
        /// Lazily made once and then shared by TryRequestSessionToken, WaitingTime and the logging.
        /// </summary>
        public HeroSessionResponse SessionTokenResponse
        {
            get 
            {
                if (_SessionTokenResponse == null)
                {
                    _SessionTokenResponse = new HeroSessionResponse();
                }
                
                return _SessionTokenResponse; 
            }
        }

        

        #region properties

        /// <summary>
        /// Stays null until a file token comes back PASS, is then built once and reused by every
        /// TryFTPFile call; a caller can set it first to use other credentials.
        /// </summary>
        public NetworkCredential FTPNetworkCredential { get; set; }
        #endregion properties
        #endregion properties
        #region method
        /// <summary>
        /// Returns false at once if an earlier request already used up all tries, because the count
        /// is only reset by a PASS answer.
        /// </summary>
        public bool OpenSession(HeroProcess process)
        {
            return TryRequestSessionToken(process);
        }

        /// <summary>
        /// Writes the end-of-transmission file from the process's manifest records and uploads it
        /// like any candidate. The summary used for it is a throwaway object that is never added to
        /// process.Summary, so its result shows only in the logs.
        /// </summary>
        public void UploadEotFile(HeroProcess process)
        {
            _Kind = ProcessKind.EotUploadToHero;
            ManifestRecord eotRecord;
            if (TryCreateEOT(out eotRecord, ApplicationParameters.ManifestPath, process.Manifest.Revision, process.ManifestRecords))
            {
                ProcessSummary summary = new ProcessSummary();
                summary.ProcessKind = ProcessKind.EotUploadToHero;
                UploadFileToHero(process, eotRecord, summary);
            }

            // Marks the whole upload Complete whether or not the end-of-transmission file was made
            // or uploaded.
            ProcessSummary allUploadSummary = new ProcessSummary();
            allUploadSummary.Label = "Upload Complete";
            process.UpdateUploadProcess(ProcessKind.UploadToHero, TaskStatus.Complete, "Upload Complete", allUploadSummary);

        }

        /// <summary>
        /// Does something only while a token is held. Because the token is cleared after the
        /// end-of-transmission upload, a second call returns false and does not upload again.
        /// </summary>
        public bool CloseSession(HeroProcess process)
        {
            if (!string.IsNullOrEmpty(SessionToken))
            {

                UploadEotFile(process);

                SessionToken = "";
                return true;
            }
            return false; 
        }

        /// <summary>
        /// Overwrites the file at EOTPath with one line per record whose
        /// GenerateEOTMessage(HeroUserName) is non-empty. If anything throws, the failure is logged
        /// through WriteFailedEOT and false is returned with eotRecord left as a blank record. On
        /// success the record describes the new file so UploadFileToHero can send it.
        /// </summary>
        public bool TryCreateEOT(out ManifestRecord eotRecord, string manifestPath, int manifestRevision, List<ManifestRecord> records)
        {
            eotRecord = new ManifestRecord();
            // FileInfo loads file attributes when a property is first read, and that happens after
            // the writer is closed, so the dates and length below describe the newly written file.
            FileInfo fileInfo = new FileInfo(EOTPath);
            
            try
            {
                TextWriter writer = new StreamWriter(EOTPath);

                // Records with an empty message add no line, so an empty records list gives an
                // empty file that is still uploaded.
                foreach (ManifestRecord manifestRecord in records)
                {
                    string message = manifestRecord.GenerateEOTMessage(HeroUserName);
                    if (!string.IsNullOrEmpty(message))
                    {
                        writer.WriteLine(message);
                    }

                }
                writer.Close();
                
            }
            catch (Exception exception)
            {
                WriteFailedEOT(exception.Message);
                return false;
            }

            // These fields make the file look like an ordinary manifest entry for the upload and
            // logging code.
            eotRecord.FileType = "System";
            eotRecord.Revision = manifestRevision;
            eotRecord.TagSerial = "";
            eotRecord.FileDate = fileInfo.LastWriteTime.ToString("yyyy-MM-dd");
            // Times use a 24-hour clock, so five seconds past two in the afternoon is written
            // "14:00:05".
            eotRecord.FileTime = fileInfo.LastWriteTime.ToString("HH:mm:ss");
            eotRecord.FileUTCDate = fileInfo.LastWriteTimeUtc.ToString("yyyy-MM-dd");
            eotRecord.FileUTCTime = fileInfo.LastWriteTimeUtc.ToString("HH:mm:ss");
            eotRecord.FilePath = EOTPath;
            eotRecord.FileName = "System.eot.txt";

            int size = 0;
            // The long length goes through a string into int; a length above int.MaxValue, such as
            // 3,000,000,000 bytes, fails the parse and leaves the size at 0.
            int.TryParse(fileInfo.Length.ToString(), out size);
            eotRecord.FileSize = size;
            return true;
        }


        /// <summary>
        /// Sets the shared process and kind, takes the candidates and their summary for this kind,
        /// and uploads the records one after another on this thread. The summary is added to
        /// process.Summary.Summaries only when there was at least one candidate.
        /// </summary>
        public void UploadCandidatesToHero(BaseParallelProcess process, ProcessKind kind)
        {
            // Upload user documents
            Process = process;
            // This is important in order to identify what process
            _Kind = kind;

            List<ManifestRecord> candidateList = process.CandidateList(kind);
            
            ProcessSummary summary = process.SummaryRecord(kind);
            LogStartOfProcess(summary);

            // With no candidates the start and summary are logged and the method returns before
            // the summary is registered.
            if (candidateList.Count == 0)
            {
                LogProcessSummary(summary);
                return;
            }

            // Gets the full list and the summary before any file is sent.
            process.CheckUploadAction(UploadAction.Hero, candidateList, summary);

            foreach (ManifestRecord record in candidateList)
            {
                UploadFileToHero(process, record, summary);

            }
            LogProcessSummary(summary);
            // Register documents summary to the allUploadSummary
            process.Summary.Summaries.Add(summary);
        }

        /// <summary>
        /// Same order of steps as UploadCandidatesToHero, but each record only gets a file token
        /// request and no file is sent.
        /// </summary>
        public void ConfirmUploadCandidatesToHero(BaseParallelProcess process, ProcessKind kind)
        {
            // Upload user documents
            Process = process;
            // This is important in order to identify what process
            _Kind = kind;

            List<ManifestRecord> candidateList = process.CandidateList(kind);

            ProcessSummary summary = process.SummaryRecord(kind);
            LogStartOfProcess(summary);

            if (candidateList.Count == 0)
            {
                LogProcessSummary(summary);
                return;
            }

            process.CheckUploadAction(UploadAction.Hero, candidateList, summary);

            foreach (ManifestRecord record in candidateList)
            {
                ConfirmUploadedFileToHero(process, record, summary);

            }
            LogProcessSummary(summary);
            // Register documents summary to the allUploadSummary
            process.Summary.Summaries.Add(summary);
        }


        /// <summary>
        /// Posts the user name and password until the server answers PASS, a non-waiting failure,
        /// or the shared count reaches 99. A Waiting answer pauses for the given minutes and counts
        /// as one try, and so do a failed request or an unparsable answer. A PASS stores the token
        /// and resets the count. Any other code sets the count to the maximum, so this call and
        /// every later one return false.
        /// </summary>
        public bool TryRequestSessionToken(HeroProcess process)
        {
            // The count is kept between calls, so once it reaches 99 no request is sent until a
            // caller resets HTTPConnectionRetry.
            if (HTTPConnectionRetry == _MaxHTTPConnection)
            {
                return false;
            }
                Process = process;
                ProcessSummary summary = new ProcessSummary();
                _Kind = ProcessKind.ConnectionToHeroServer;
                process.UpdateUploadProcess(_Kind, TaskStatus.Processing, "Connecting to Hero server", summary);

                // Example: a server that always answers Waiting with a two-minute wait makes each
                // try last about two minutes, so 99 tries take roughly 198 minutes before the loop
                // gives up.
                while(HTTPConnectionRetry < _MaxHTTPConnection)
                {
                    // Form values are escaped, so a '&', '+' or '=' in the password reaches the
                    // server as typed.
                    string input = "pmid=" + Uri.EscapeDataString(HeroUserName) + "&pswd=" + Uri.EscapeDataString(HeroPassword);
                    // Filled through ref by TryWebRequest with the live response stream, which is
                    // then handed straight to the parser.
                    Stream response = null;

                    if (TryWebRequest(UserAuthorizeURL, input, ref response))
                    {
                        if (SessionTokenResponse.TryParse(response))
                        {
                            switch (SessionTokenResponse.TokenPassFailCode) 
                            {
                                case ConnectionCase.Waiting:
                                    LogSessionTokenResponse(SessionTokenResponse);
                                    PauseUploading(SessionTokenResponse.WaitingTime);
                                    
                                    break;
                                case ConnectionCase.PASS:
                                    SessionToken = SessionTokenResponse.Token;
                                    LogSessionTokenResponse(SessionTokenResponse);
                                    // Reset so a later session request starts again with all 99
                                    // tries.
                                    HTTPConnectionRetry = 0;
                                    return true;
                                default:
                                    // Setting the count to the maximum makes the check at the top
                                    // reject every later call as well.
                                    HTTPConnectionRetry = _MaxHTTPConnection;
                                    LogSessionTokenResponse(SessionTokenResponse);
                                    process.UpdateUploadProcess(_Kind, TaskStatus.Stop, "Unable connect to Hero Server", summary);
                                    Process.Log.WriteStatus("Skip HTTP Connection");
                                    return false;
                            }
                        }
                        else
                        {
                            // An answer that does not parse counts as a try, so the tries run out.
                            CalculateRetry();
                        }
                    }
                    else
                    {
                        // The status stays Processing because the loop will try again;
                        // TryWebRequest has already logged the exception.
                        process.UpdateUploadProcess(_Kind, TaskStatus.Processing, "Unable connect to Hero Server", summary);
                        CalculateRetry();
                    }
                }

                // Only reached when the loop ran out of tries, since the PASS and failure cases
                // return from inside it.
                if (HTTPConnectionRetry == _MaxHTTPConnection)
                {
                    process.UpdateUploadProcess(_Kind, TaskStatus.Stop, "Unable connect to Hero Server", summary);
                    Process.Log.WriteStatus("Skip HTTP Connection. Reach maximum connection retry ("+ HTTPConnectionRetry + "/" +_MaxHTTPConnection+")");
                }

            
            
            return false;

        }

        
        
        /// <summary>
        /// Limit shared by the session loop, the early-exit check and the retry caption.
        /// </summary>
        int _MaxHTTPConnection = 99;
        /// <summary>
        /// Public and shared across calls; only a PASS answer sets it back to 0.
        /// </summary>
        public int HTTPConnectionRetry = 0;
        /// <summary>
        /// Rebuilt by CalculateRetry, for example "Retry(3/99)", and added to the end of every
        /// paused-status message; it stays empty until the first counted try.
        /// </summary>
        string ResumeCaption = "";
        static readonly string Retry_CAPTION = "Retry";
        /// <summary>
        /// Counts the wait down one second at a time and posts a Paused status with the time left
        /// each second. With a debugger attached, each second takes 60 off, so every minute passes
        /// in one second. It then counts one try in every case.
        /// </summary>
        void PauseUploading(int time)
        {
            if (time > 0)
            {
                // 1 minute = 60 seconds

                int countDown = time * 60;
                string message="";
                while (countDown > 0)
                {
                    TimeSpan ts = TimeSpan.FromSeconds(countDown);
                    string minSecPart = ts.ToMinutesAndSeconds();

                    message = ApplicationConstant.BusyServerLabel + minSecPart + ". " + ResumeCaption ;

                    // Similar to updateProcess in baseProcess but it is hardcoded
                    // since the kind is know
                    ProcessSummary summary = new ProcessSummary();
                    summary.ProcessKind = ProcessKind.ConnectionToHeroServer;
                    Process.UpdateUploadProcess(ProcessKind.ConnectionToHeroServer, TaskStatus.Paused, message, summary);

                    if (System.Diagnostics.Debugger.IsAttached)
                    {
                        countDown -= 60; 
                    }
                    else
                    {
                        countDown -= 1;
                    }
                    System.Threading.Thread.Sleep(1000);
                }
            }

            // Every Waiting answer counts as a try, a wait of zero minutes too.
            CalculateRetry();
        }

        /// <summary>
        /// Adds one try and rebuilds the caption: after four tries the next call makes the count 5
        /// and the caption "Retry(5/99)".
        /// </summary>
        private void CalculateRetry()
        {
            HTTPConnectionRetry++;
            ResumeCaption = Retry_CAPTION + "(" + HTTPConnectionRetry + "/" + _MaxHTTPConnection + ")";
        }

        /// <summary>
        /// Posts the session token and the record's file id. When the answer parses, it stores the
        /// token, code and raw text on the record. PASS returns true with the token;
        /// ReceivedAndProcessed and every other case return false. Callers choose what to do from
        /// uploadRecord.UploadServerCode, not from the return value.
        /// </summary>
        public bool TryRequestFileToken(ManifestRecord uploadRecord, out string fileToken, string overwriteCaption="")
        {
            fileToken = "";

            string fileId = uploadRecord.FileId; //get from CandaidateRecord
            string input = "token=" + SessionToken + "&fileid=" + fileId;


            Stream output = null;
            if (TryWebRequest(FileAuthorizeURL, input, ref output))
            {
                HeroFileResponse response = new HeroFileResponse();
                if (response.TryParse(output))
                {
                    // Stored before the switch so the caller's own switch sees the server's code
                    // even when this method returns false.
                    uploadRecord.FileToken = response.FileToken;
                    uploadRecord.UploadServerCode = (int)response.FileTokenCode;
                    uploadRecord.ServerMessage = response.RawData;

                    switch (response.FileTokenCode) 
                    {

                        case FileTokenCase.PASS:
                            fileToken = response.FileToken;
                            WriteFileTokenConnectionResult(FileAuthorizeURL, uploadRecord, response.ShortRawData, false);


                                        // The path is built here only to be logged; the caller
                                        // builds it again for the transfer.
                                        string uploadPath = GetUploadPath(fileToken);
                                        // add message to mark the start of upload
                                        Log.WriteMessage("Server URL", uploadPath);
                                        Log.WriteLineBreak();



                            return true;
                            
                        // Written only to the full log, under overwriteCaption or "Hero upload"
                        // when that is empty.
                        case FileTokenCase.ReceivedAndProcessed:
                            WriteFileTokenConnectionResult(FileAuthorizeURL, uploadRecord, response.ShortRawData, false, overwriteCaption);
                            Log.WriteLineBreak();
                            return false;

                            

                    }


                }

                // Reached both when the answer does not parse and when it parses to a code other
                // than PASS or ReceivedAndProcessed; both go to the error log under "Upload
                // error".
                uploadRecord.ServerMessage = response.RawData;
                WriteFileTokenConnectionResult(FileAuthorizeURL, uploadRecord, response.RawData, true, "Upload error");
                Log.WriteLineBreak();

                return false;

                    
            }
            else
            {
                
                // The failed request was already logged by TryWebRequest, and the record's token
                // fields are left as they were.
                return false;
            }



            
        }

        /// <summary>
        /// Handles one record: a file changed since the manifest was made is counted Failed without
        /// contacting the server. Otherwise a file token is requested and, on PASS, the file is
        /// sent by FTP up to three times. The server code then decides whether it counts as
        /// Processed, Skipped or Failed.
        /// </summary>
        private void UploadFileToHero(BaseParallelProcess process, ManifestRecord manifestRecord, ProcessSummary summary)
        {

            process.UpdateUploadProcess(_Kind, TaskStatus.Processing, "Uploading files to HERO", summary);

            manifestRecord.ResetFileToken();

            string url = "";
            string fileTokenFailureMessage = "";
            // Starts at 1. After the loop it holds the attempt that worked (1 to 3), or 4 when all
            // three failed, and the PASS case below reads 4 as failure.
            int attemptCounter = 1;

            // The result switch and the final status update sit inside the else branch, so a
            // modified file is counted once here and skips them.
            if (manifestRecord.FileModified())
            {
                string message = "File deleted or modified after manifest was created";
                summary.Increment(ProcessOutcome.Failed);
                WriteFailedFile(manifestRecord, message);
                process.UpdateUploadProcess(_Kind, TaskStatus.Processing, "Unable to upload. " + message, summary);
                
            }
            else
            {

                string overwriteCaption = "";
                string fileToken; // This is the inner file token unique to the file in the server

                if (TryRequestFileToken(manifestRecord, out fileToken, overwriteCaption))
                {

                    // Once we get the file token we can construct the URL for the FTP
                    url = GetUploadPath(fileToken);

                    //initialie only once
                    if (FTPNetworkCredential == null)
                    {
                        FTPNetworkCredential = new NetworkCredential(FTPUsername, FTPPassword);

                    }

                    // Example: attempts 1 and 2 fail and 3 works, so the count stays 3 and the
                    // file counts as Processed; three failures leave it at 4.
                    while (attemptCounter <= _MaxFileUploadRetry)
                    {
                        string attemptStatus = attemptCounter + "/" + _MaxFileUploadRetry;

                        // Create a ftpWebRequest
                        // we need to pass the other properties for TryFTPFile
                        if (TryFTPFile(url, manifestRecord.FilePath, manifestRecord.GetFileId(), attemptStatus))
                        {
                            break;
                        }

                        attemptCounter++;
                    }
                }


            // Decides by the code stored on the record by TryRequestFileToken, not by whether an
            // FTP attempt ran.
            switch (manifestRecord.UploadServerCode)
            { 
                case (int)FileTokenCase.PASS:
                    // All FTP attempts failed: the file counts as Failed, and the break skips the
                    // Processed count below.
                    if (attemptCounter > _MaxFileUploadRetry)
                    {
                        Log.WriteHeader("Unable upload file to Hero Server", false);
                        Log.LogDateTime(false);
                        Log.WriteMessage("File", manifestRecord.FileName);
                        Log.WriteLineBreak();
                        summary.Increment(ProcessOutcome.Failed);
                        break;
                    }
                    else
                    {
                        WriteSucceededFile(manifestRecord, url); 
                    }
                    summary.Increment(ProcessOutcome.Processed);
                    break;
                // The server already has this file, so it counts as Skipped and a confirmation
                // file is made for the document-upload kind, whatever _Kind is.
                case (int)FileTokenCase.ReceivedAndProcessed: //the upload server already processed the file. Continue without upload
                    summary.Increment(ProcessOutcome.Skipped);
                    string confirmationFilePath="";
                    if (manifestRecord.TryCreateConfirmationFile(ProcessKind.DocumentUploadToHero, out confirmationFilePath))
                    {
                        Log.WriteMessage("Confirmation File Created", confirmationFilePath);
                    }
                    else
                    {
                        Log.WriteMessage("Unable to Create Confirmation File", confirmationFilePath, true);
                    }
                    break;
                // Covers other server codes and failed token requests, where the record keeps
                // whatever code it had before.
                default:
                    // the server's answer to the file token request
                    fileTokenFailureMessage = manifestRecord.ServerMessage;
                    // add sub header
                    process.Summary.SubHeader = fileTokenFailureMessage;
                    summary.Increment(ProcessOutcome.Failed);
                    WriteFailedFile(manifestRecord, fileTokenFailureMessage);
                    break;
            }

            process.UpdateUploadProcess(_Kind, TaskStatus.Processing, "Uploading files to HERO", summary);

            }
        }

        /// <summary>
        /// Same checks as UploadFileToHero but nothing is sent: a file counts as confirmed only
        /// when its token request answers ReceivedAndProcessed, and any other outcome counts as
        /// Failed.
        /// </summary>
        private void ConfirmUploadedFileToHero(BaseParallelProcess process, ManifestRecord manifestRecord, ProcessSummary summary)
        {

            process.UpdateUploadProcess(_Kind, TaskStatus.Processing, "Confirming uploaded files to HERO", summary);

            manifestRecord.ResetFileToken();

            string url = "";
            string fileTokenFailureMessage = "";

            if (manifestRecord.FileModified())
            {
                string message = "File deleted or modified after manifest was created";
                summary.Increment(ProcessOutcome.Failed);
                WriteFailedFile(manifestRecord, message);
                process.UpdateUploadProcess(_Kind, TaskStatus.Processing, "Unable to confirm. " + message, summary);

            }
            else
            {

                string overwriteCaption = "";
                string fileToken; // This is the inner file token unique to the file in the server

                if (TryRequestFileToken(manifestRecord, out fileToken, overwriteCaption))
                {

                    // Once we get the file token we can construct the URL for the FTP
                    url = GetUploadPath(fileToken);

                    //initialie only once
                    if (FTPNetworkCredential == null)
                    {
                        FTPNetworkCredential = new NetworkCredential(FTPUsername, FTPPassword);

                    }
                }


                // The token request's return value does not matter here; only the stored server
                // code decides the result.
                switch (manifestRecord.UploadServerCode)
                {
                    case (int)FileTokenCase.ReceivedAndProcessed:
                        summary.Increment(ProcessOutcome.Processed);
                        string confirmationFilePath = "";
                        if (manifestRecord.TryCreateConfirmationFile(ProcessKind.DocumentUploadToHero, out confirmationFilePath))
                        {
                            Log.WriteMessage("Confirmation File Created", confirmationFilePath);
                        }
                        else
                        {
                            Log.WriteMessage("Unable to Create Confirmation File", confirmationFilePath, true);
                        }
                       break; 
                    // A PASS answer means the server would still accept an upload, so here it
                    // counts as not confirmed, as do other codes and failed requests.
                    default:
                        // add sub header
                        process.Summary.SubHeader = fileTokenFailureMessage;
                        summary.Increment(ProcessOutcome.Failed);

                        WriteFailedFile(manifestRecord, "Expected confirmation not received");
                        break;
                }

                process.UpdateUploadProcess(_Kind, TaskStatus.Processing, "Confirming uploaded files to HERO", summary);

            }
        }

        /// <summary>
        /// For token abc the result is UploadUrlBase followed by "/abc"; an empty token gives the
        /// base with a trailing slash.
        /// </summary>
        public string GetUploadPath(string fileToken)
        {
            return UploadUrlBase + "/" + fileToken; 
        }


        // Virtual so that it can be overridden for testing
        public virtual bool TryWebRequest(string url, string inputData, ref System.IO.Stream response)
        {
            // Posts inputData as an ASCII form body with a ten-second timeout and hands back the
            // response stream for the caller to read. Any exception, including a timeout or an
            // HTTP error status, is logged and gives false. ASCIIEncoding turns characters above
            // 127 into '?', which is why the session request escapes its values first.
            try
            {
                //Create the HTTP request instance
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);

                // 1000 * 10 = 10,000 milliseconds.
                request.Timeout = 1000*10;//10 s
                request.Method = "POST";

                //Encode ASCII
                System.Text.ASCIIEncoding encoding = new System.Text.ASCIIEncoding();
                //The data we are sending in bytes
                byte[] data = encoding.GetBytes(inputData);
                //Lenghth of Data Encoded
                request.ContentType = "application/x-www-form-urlencoded";
                request.ContentLength = data.Length;

                //Now send the data to the web
                System.IO.Stream newStream = request.GetRequestStream();
                newStream.Write(data, 0, data.Length);
                // GetResponse throws a WebException for an error status, so that status and the
                // server's body are logged through LogException in the catch.
                HttpWebResponse webResponse = (HttpWebResponse)request.GetResponse();
                response = webResponse.GetResponseStream();
                
                return true;
            }
            catch (Exception exception)
            {
                WriteWebConnectionError(url, exception);
                return false;
            }
        }


        /// <summary>
        /// Opens the local file, starts a passive STOR request with no proxy, copies the file in
        /// 4096-byte blocks, and then reads the server's response to complete the transfer. Any
        /// exception, such as a missing file, login failure or lost connection, is logged with the
        /// attempt label and gives false so the caller can try again.
        /// </summary>
        public virtual bool TryFTPFile(string Url, string filePath, string fileId, string attempt)
        {
            FtpWebResponse response = null;
            try
            {


                // Example: a 10,000-byte file is read as 4096, 4096 and 1808 bytes, and the fourth
                // read returns 0 and ends the loop.
                int bufferSize = 4096; // 4 k

                int valueRead = 0;

                byte[] buffer = new byte[bufferSize];

                FileInfo fileInfo = new FileInfo(filePath);

                // Create a reader to read the file
                using FileStream fileStream = fileInfo.OpenRead();
                // Create a request to upload the file to the specified destination

                FtpWebRequest request = (FtpWebRequest)WebRequest.Create(Url);
                request.Credentials = FTPNetworkCredential;
                request.Method = "STOR";
                request.UsePassive = true;
                request.Proxy = null; //v5 fix default null for network issue

                // The FTPNewConnection setting chooses whether the control connection stays open
                // after this request.
                request.KeepAlive = SetupManager.SetupHelper.Load<bool, Settings>(Settings.FTPNewConnection);
                // We want open the request and then send data until we are done so that we reuse the distination server connection
                // The request will remain open until the status results the data is done being sent
                // we also need to close the response 

                using Stream writeStream = request.GetRequestStream();

                while (true)
                {
                    //valueRead will return >0 for each block
                    valueRead = fileStream.Read(buffer, 0, bufferSize);

                    if (valueRead > 0)
                    {
                        // write this block to the request stream
                        writeStream.Write(buffer, 0, valueRead);
                    }
                    else break;
                }

                // close the stream when complete
                writeStream.Close();
                // close the file
                fileStream.Close();
                // works like stream close the remote connection



                 response = (FtpWebResponse)request.GetResponse();
                // The GetResponse call just above is where the server accepts or rejects the
                // transfer; a failure there throws before this line.
                response.Close();
                request.Abort();

                return true;
            }
            catch (Exception exception)
            {
                
                // response is only non-null when Close or Abort threw after a reply arrived, so
                // the reply details are usually absent from this entry.
                WriteFTPConnectionError(Url, fileId, response, exception, attempt);
               
                return false;
            }
            
        }
        #endregion method




        #region Logging
        // ====== Log Upload Start
        #region Hero-Connection Logging
        // Logging
        public void LogSessionTokenResponse(HeroSessionResponse response)
        {

            // An answer with any error message is treated as an error and also goes to the error
            // log.
            bool isError = !string.IsNullOrEmpty(response.ErrorMessage);

            LogManager log = Process.Log;

            log.WriteHeader("Session Token Request", isError); // isError

            log.LogDateTime(isError);

            // The raw answer is logged only for errors or waits; a PASS logs just "Received", so
            // the token text itself is not written.
            if (isError || response.TokenPassFailCode == ConnectionCase.Waiting)
            {
                log.WriteMessage("Hero Server Response", response.RawData, isError);
            }
            else
            {
                log.WriteMessage("Hero Session Token", "Received", isError);
            }

            log.WriteLineBreak(true);

        }

        /// <summary>
        /// Always writes to the full log, and to the error log as well when logtoErrorFile is true;
        /// an empty overwriteCaption falls back to "Hero upload".
        /// </summary>
        public void WriteFileTokenConnectionResult(string url, ManifestRecord record, string responseFromServer, bool logtoErrorFile, string overwriteCaption = "")
        {
                Log.WriteLineBreak(logtoErrorFile);

            string header = overwriteCaption;
            if (string.IsNullOrEmpty(header))
            {
                header = "Hero upload";
            }
            Log.WriteHeader(header, logtoErrorFile);
            Log.LogDateTime(logtoErrorFile);
            Log.WriteMessage("File", record.PhysicalFileName, logtoErrorFile);
            Log.WriteMessage("FTP Token Request", record.FileId, logtoErrorFile);
            Log.WriteMessage("Server URL", url, logtoErrorFile);
            Log.WriteMessage("Server Response", responseFromServer, logtoErrorFile);
        }

        // Need to log the errors
        public void WriteWebConnectionError(string url, Exception exception)
        {
            // Every line goes to both logs; LogException adds the exception, its inner message and
            // any HTTP reply.
            Log.WriteLineBreak(true);
            Log.WriteHeader("Web Connection Error", true);
            Log.LogDateTime(true);
            Log.WriteMessage("Server URL", url, true);
            Log.LogException(exception);
            Log.WriteLineBreak(true);
        }

        public void WriteFTPConnectionError(string uploadURL, string fileId, FtpWebResponse ftpWebResponse, Exception exception, string attempt)
        {


            // The header goes only to the full log while the detail lines go to both, so in the
            // error log the details appear without this header.
            Log.WriteHeader("Hero upload failed", false);
            Log.LogDateTime(true);
            Log.WriteMessage("Connection Retry", attempt, true);
            Log.WriteMessage("FTP Server URL", uploadURL, true);
            Log.WriteMessage("FTP Token Request", fileId, true);

            // Reply details are written only when a reply object exists.
            if (ftpWebResponse != null)
            {
                Log.WriteMessage("Response Header", ftpWebResponse.Headers.ToString().Trim(), true);
                Log.WriteMessage("Banner Message", ftpWebResponse.BannerMessage, true);
                Log.WriteMessage("Welcome Message", ftpWebResponse.WelcomeMessage, true);
                Log.WriteMessage("Status Code", ftpWebResponse.StatusCode.ToString(), true);
                Log.WriteMessage("Status Description", ftpWebResponse.StatusDescription, true);

            }

            Log.LogException(exception);
        }

        /// <summary>
        /// Writes the completion line to the full log and a blank line to both logs; the record and
        /// message are not written.
        /// </summary>
        public void WriteSucceededFile(ManifestRecord record, string message)
        {

            Log.WriteMessage("FTP", "Processing Complete");
            Log.WriteLineBreak(true);
        }



        /// <summary>
        /// The server's answer is included only when the record holds a non-empty one.
        /// </summary>
        public void WriteFailedFile(ManifestRecord record, string message)
        {
            Log.WriteHeader("Hero upload failed", true);
            Log.LogDateTime(true);
            Log.WriteMessage("File", record.PhysicalFileName, true);
            Log.WriteMessage("FTP Token Request", record.FileId, true);
            if (!string.IsNullOrEmpty(record.ServerMessage))
            {
                Log.WriteMessage("Server Response", record.ServerMessage, true);
            }
            
            Log.WriteMessage("Error", message, true);
            Log.WriteLineBreak(true);
        }

        // Confirm was finished
        public void WriteConfirmSucceedLog(ManifestRecord record, string message)
        {
            string caption = "Confirm file";
            Log.WriteHeader(caption, false);
            Log.LogDateTime(false);
            Log.WriteMessage("File", record.FileName);
            Log.WriteMessage("FTP Token Request", record.GetFileId());
            Log.WriteMessage("Server Response", message);
        }

        public void WriteComfirmFailedLog(ManifestRecord record, string message)
        {
            string caption = "Confirm file Error";
            Log.WriteHeader(caption, true);
            Log.LogDateTime(true);
            Log.WriteMessage("File", record.FileName, true);
            Log.WriteMessage("FTP Token Request", record.GetFileId(), true);
            Log.WriteMessage("Server Response", record.ServerMessage, true);
            Log.WriteMessage("Confirmed", message, true);
            Log.WriteLineBreak(true);
        }

        public void WriteConfirmSkipFile(ManifestRecord record, string message)
        {
            string caption = "Hero confirmation skipped";
            Log.WriteHeader(caption, true);
            Log.LogDateTime(true);
            Log.WriteMessage("File", record.FileName, true);
            Log.WriteMessage("Status", message, true);
            Log.WriteLineBreak(true);
        }

        /// <summary>
        /// Everything goes to both logs.
        /// </summary>
        public void WriteFailedEOT(string message)
        {
            Log.WriteHeader("Unable to create End of Tranmission file", true);
            Log.LogDateTime(true);
            Log.WriteMessage("Failed", message, true);
            Log.WriteLineBreak(true);
        }
        //Summary

        public void LogStartOfProcess(ProcessSummary summary)
        {
            // The candidate count comes from summary.Total before any file is processed.
            Log.WriteLineBreak(true);
            string caption = summary.Label + " start";

            Log.WriteHeader(caption, true);
            Log.LogDateTime(true);
            Log.WriteMessage("Candidates", summary.Total.ToString(), true);
            Log.WriteLineBreak(true);
        }

        public void LogProcessSummary(ProcessSummary summary)
        {
            Log.WriteLineBreak(true);
            string summaryCaption = summary.Label + " summary";

            Log.WriteHeader(summaryCaption, true);
            Log.LogDateTime(true);

            // Processed, Failed and Skipped are the counts added by the per-file helpers; together
            // they need not equal Total, for example when a file fails before the counting step.
            Log.WriteMessage("Candidates", summary.Total.ToString(), true);
            Log.WriteMessage("Processed", summary.Count(ProcessOutcome.Processed).ToString(), true);
            Log.WriteMessage("Failed", summary.Count(ProcessOutcome.Failed).ToString(), true);
            Log.WriteMessage("Skipped", summary.Count(ProcessOutcome.Skipped).ToString(), true);
            Log.WriteLineBreak(true);
        }
        #endregion Hero-Logging
        #endregion Logging
    }
}
