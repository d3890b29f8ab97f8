/*
 * Reads a pipe-delimited manifest, turns its header lines into settings and an action table, and
 * turns the remaining lines into records that the later stages act on. InternalRun opens the log,
 * copies the manifest into it and calls TryReadManifest, which relies on TryParseManifest and
 * ReadManifestHeader, then calls PublishDocuments. UploadTaskDefinition, filled from the headers,
 * decides which stages are requested. CandidateList filters the records by ProcessKind, and
 * QueueTasks, SummaryRecord and RemoveProcessedFiles all build on it. Status and progress reach
 * the UI only through three lazily created callbacks bound to this instance, while log output goes
 * through the shared Log. Candidates, tasks and summaries are computed from ManifestRecords, so
 * the manifest must be parsed first.
 */
using Selnorix;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Media;

namespace PublishingManager6
{
    /// <summary>
    /// Overrides InternalRun as the run entry point and uses the base class's Pause and Status.
    /// </summary>
    public class ManifestProcess : ParallelProcess
    {
        /// <summary>
        /// In this class the process token address is only written to the log. FileAuthorizeURL
        /// chooses between the two file authorization addresses below.
        /// </summary>
        private const string UserAuthorizeURL = "http://uploads.example/UP/tokenrequest.mvc";

        private const string FILE_AUTH_URL = @"http://uploads.example/UP/uploadrequest.mvc";

        public const string UploadUrlBase = @"ftp://uploads.example/www";
        private const string FILE_AUTH_URL_200 = @"http://uploads.example/UP/uploadrequest_v200.mvc";

        /// <summary>
        /// A line counts as a header only while it starts with this character. Header fields are
        /// split on the pipe character.
        /// </summary>
        private const string HeaderCharacter = "#";
        private const char ManifestSplitterChar = '|';

        private const string AlphaTestHeader = "AlphaTest";
        private const string RevisionHeader = "Revision";
        private const string VersionHeader = "Version";
        private const string SourceHeader = "Source";
        private const string DestinationHeader = "Destination";
        private const string ProtocolHeader = "Protocol";
        /// <summary>
        /// Name pattern for the per-run backup subfolder: year-month-day hour-minute-second,
        /// sortable and free of colons, so it is a valid Windows folder name.
        /// </summary>
        private const string BackupFolderFormat = "yyyy-MM-dd HH-mm-ss";
        /// <summary>
        /// A WPF pack path prefix for images inside this assembly. CreateStatusViewModel appends
        /// the file name to it.
        /// </summary>
        private const string ImageBase = @"/PublishingManager6;component/Images/";
        private const string RemoveHeader = "Cleanup";

        /// <summary>
        /// Shared result object. TryReadManifest sets its header when reading fails, and
        /// RemoveProcessedFiles appends its ProcessSummary to Summaries.
        /// </summary>
        public ManifestSummary Summary = new ManifestSummary();
        public bool SkipConnection { get; set; }
        private EmailSetupViewModel _SetupViewModel;

        private string _HeroUserName;
        private string HeroUserName
        {
            get
            {
                // Cached on the first non-empty read. An empty parameter is read again next time,
                // but a non-empty one is kept even if the parameter changes later.
                if (string.IsNullOrEmpty(_HeroUserName))
                {
                    _HeroUserName = ApplicationParameters.UserName;
                }
                return _HeroUserName;
            }
        }

        /// <summary>
        /// Not cached, unlike the user name. HeroManager still copies it only once, when it is
        /// created.
        /// </summary>
        private string HeroPassword
        {
            get
            {
                return ApplicationParameters.Password;
            }
        }

        /// <summary>
        /// Protocol 1 selects FILE_AUTH_URL_200. Any other value, including 0 when the manifest has
        /// no Protocol header, selects FILE_AUTH_URL.
        /// </summary>
        private string FileAuthorizeURL
        {
            get
            {
                // Protocol comes from the manifest's Protocol header.
                return (Protocol == 1) ? FILE_AUTH_URL_200 : FILE_AUTH_URL;
            }
        }
        /// <summary>
        /// Created on first use if nothing was assigned. CheckEmailSettings validates it and hands
        /// it to the UI when its fields fail.
        /// </summary>
        public EmailSetupViewModel SetupViewModel
        {
            get
            {
                if (_SetupViewModel == null)
                {
                    _SetupViewModel = new EmailSetupViewModel();
                }
                return _SetupViewModel;
            }
            set
            {
                _SetupViewModel = value;
            }
        }

        private HeroManager _HeroManager;
        /// <summary>
        /// Created on first access with the credentials current at that moment and a new
        /// HeroProcess. Later credential changes do not reach an existing instance.
        /// UpdateApplicationStatus reads its SessionTokenResponse, so the first status update
        /// creates it.
        /// </summary>
        public HeroManager HeroManager
        {
            get
            {
                if (_HeroManager == null)
                {
                    _HeroManager = new HeroManager();
                    _HeroManager.HeroUserName = HeroUserName;
                    _HeroManager.HeroPassword = HeroPassword;

                    // set hero process
                    _HeroManager.Process = new HeroProcess();
                }
                return _HeroManager;
            }
            set
            {
                _HeroManager = value;
            }
        }

        private EmailManager _EmailManager;
        /// <summary>
        /// Created on first access with a new EmailProcess. The setter lets a caller supply a ready
        /// instance.
        /// </summary>
        public EmailManager EmailManager
        {
            get
            {
                if (_EmailManager == null)
                {
                    _EmailManager = new EmailManager();
                    _EmailManager.Process = new EmailProcess();
                }
                return _EmailManager;
            }
            set
            {
                _EmailManager = value;
            }
        }
        public ParallelProcessState UploadingState
        {
            get
            {
                return Status.State;
            }
        }

        /// <summary>
        /// One-based number of the record line being parsed, used only in parse error text. It
        /// counts record lines after the header block, not header lines.
        /// </summary>
        private int ErrorRowIndex = 1;

        private ParallelCallback<FileSummary> _FileProgressCallback;
        /// <summary>
        /// Each of the three callbacks is built on first use and bound to this process through its
        /// Process property. The Do...CallBack methods below post through them.
        /// </summary>
        public ParallelCallback<FileSummary> FileProgressCallback
        {
            get
            {
                if (_FileProgressCallback == null)
                {
                    _FileProgressCallback = new ParallelCallback<FileSummary>();
                    _FileProgressCallback.Process = this;
                }
                return _FileProgressCallback;
            }
        }

        private ParallelCallback<ViewContext> _ViewContextCallback;
        public ParallelCallback<ViewContext> ViewContextCallback
        {
            get
            {
                if (_ViewContextCallback == null)
                {
                    _ViewContextCallback = new ParallelCallback<ViewContext>();
                    _ViewContextCallback.Process = this;
                }
                return _ViewContextCallback;
            }
        }

        private ParallelCallback<ManifestSummary> _ManifestProgressCallback;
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

        public void DoViewContextCallBack(ViewContext viewContext)
        {
            ViewContextCallback.PostCallback(viewContext);
        }

        public void DoFileProgressCallBack(FileSummary fileSummary)
        {
            FileProgressCallback.PostCallback(fileSummary);
        }



        public void DoManifestProgressCallBack(ManifestSummary ManifestSummary)
        {
            ManifestProgressCallback.PostCallback(ManifestSummary);
        }

        private List<ManifestRecord> _ManifestRecords;
        /// <summary>
        /// Records kept after parsing, in manifest order, with Ignore records left out. Once this
        /// list is non-empty, TryReadManifest refuses to read again.
        /// </summary>
        public List<ManifestRecord> ManifestRecords
        {
            get
            {
                if (_ManifestRecords == null)
                {
                    _ManifestRecords = new List<ManifestRecord>();
                }
                return _ManifestRecords;
            }
            set { _ManifestRecords = value; }
        }

        public bool IsAlphaTest { get; set; }
        /// <summary>
        /// Set only from the Protocol header, so it stays 0 when that header is absent.
        /// </summary>
        public int Protocol { get; set; }
        /// <summary>
        /// Stays 0 unless a numeric Revision header is present. With 0 and no action headers, Hero
        /// upload is added by default.
        /// </summary>
        public int Revision { get; set; }
        public string Source { get; set; }
        public string Version { get; set; }
        public string Destination { get; set; }

        private Dictionary<UploadAction, UploadTaskAction> _UploadTaskDefinition;
        /// <summary>
        /// Maps each action named in the headers to a task action. The first entry for an action
        /// wins, because later headers are ignored once the key exists.
        /// </summary>
        public Dictionary<UploadAction, UploadTaskAction> UploadTaskDefinition
        {
            get
            {
                if (_UploadTaskDefinition == null)
                {
                    _UploadTaskDefinition = new Dictionary<UploadAction, UploadTaskAction>();
                }
                return _UploadTaskDefinition;
            }
            set
            {
                _UploadTaskDefinition = value;
            }
        }

        /// <summary>
        /// True only when Hero is in the table and set to Run. A missing key or any other task
        /// action gives false.
        /// </summary>
        private bool HeroRequested
        {
            get
            {
                if (UploadTaskDefinition.ContainsKey(UploadAction.Hero))
                {
                    if (UploadTaskDefinition[UploadAction.Hero] == UploadTaskAction.Run)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Same test as HeroRequested, applied to Email.
        /// </summary>
        private bool EmailRequested
        {
            get
            {
                if (UploadTaskDefinition.ContainsKey(UploadAction.Email))
                {
                    if (UploadTaskDefinition[UploadAction.Email] == UploadTaskAction.Run)
                    {
                        return true;
                    }
                }
                return false;
            }
        }

        /// <summary>
        /// Opens the log first so the read and any failure are recorded. An exception from reading
        /// or publishing is logged and rethrown to the caller, and the finally block closes the log
        /// in every case.
        /// </summary>
        protected override void InternalRun()
        {
            Log.Open(ApplicationParameters.LogPath, "");

            try
            {
                Log.WriteStatus("Processing Manifest", false);
                // The raw manifest is copied into the log before parsing, so even a manifest that
                // fails to parse is kept there.
                Log.CopyFileToLog(ApplicationParameters.ManifestPath);
                // TryReadManifest has already logged and posted the failure. This exception stops
                // the run and goes through the catch below.
                if (!TryReadManifest())
                {
                    throw new FileLoadException("Unable to read manifest.");
                }
                PublishDocuments();
            }

            catch (Exception e)
            {
                Log.LogException(e);
                throw e;
            }
            finally
            {
                Log.Close();
            }
        }

        protected void PublishDocuments()
        {
        }

        /// <summary>
        /// Acts only when email candidates exist. If the setup fields fail their check, the process
        /// is paused first and only then is the setup view model posted through the view context
        /// callback.
        /// </summary>
        private void CheckEmailSettings()
        {
            if (CandidateList(ProcessKind.DocumentSendByEmail).Count > 0)
            {
                if (!SetupViewModel.CheckFields())
                {
                    ViewContext viewContext = new ViewContext();
                    viewContext.ViewDataContext = SetupViewModel;
                    Pause();
                    DoViewContextCallBack(viewContext);
                }
            }
        }

        /// <summary>
        /// Returns false at once, without logging or posting, when records are already loaded. On
        /// success it queues the UI tasks and logs the program, Hero and email settings. When
        /// parsing returns false or anything throws, it logs the message, puts the manifest error
        /// text in the shared Summary header and posts Summary.
        /// </summary>
        private bool TryReadManifest()
        {
            string errorMessage = "";
            if (ManifestRecords.Count > 0)
            {
                return false;
            }
            Summary.SubHeader = "";
            try
            {
                // This status update reads HeroManager.SessionTokenResponse, so HeroManager is
                // created here if it does not exist yet.
                UpdateApplicationStatus(AppStatus.Reading, ApplicationConstant.ManifestInProcess);
                if (TryParseManifest(out errorMessage))
                {
                    // The tasks are built from the records and the action table just parsed, so
                    // this must follow a successful parse.
                    AddUITasks(QueueTasks());
                    LogProgramInfo();
                    LogHeroServerInfo(HeroUserName, UserAuthorizeURL, FileAuthorizeURL, UploadUrlBase);
                    LogEmailSetup();
                    return true;
                }
            }
            catch (Exception e)
            {
                errorMessage = e.Message;
            }
            LogReadingManifestFailed(errorMessage);
            Summary.Header = ApplicationConstant.ManifestProcessError;
            DoManifestProgressCallBack(Summary);
            return false;
        }

        public bool TryParseManifest(out string errorMessage)
        {
            errorMessage = "";
            string path = ApplicationParameters.ManifestPath;
            if (File.Exists(path))
            {
                // The reader is closed on both return paths, and disposed if ReadManifestHeader or
                // ReadLine throws.
                using TextReader reader = new StreamReader(path);
                string line = ReadManifestHeader(reader);
                ManifestRecord record;
                while (!string.IsNullOrEmpty(line))
                {
                    record = new ManifestRecord();
                    try
                    {
                        // Each record is parsed with the manifest's Destination and Revision and
                        // the configured user name as context.
                        record.Parse(line, Destination, Revision, ApplicationParameters.UserName);
                    }
                    catch (Exception e)
                    {
                        reader.Close();
                        errorMessage = e.Message + " at line " + ErrorRowIndex;
                        return false;
                    }
                    ErrorRowIndex++;
                    // Ignore records still advance the line counter, but they are not kept.
                    if (record.Action == UploadAction.Ignore)
                    {
                        // do nothing
                    }
                    else
                    {
                        ManifestRecords.Add(record);
                    }
                    line = reader.ReadLine();
                }

                // Default only for a revision 0 manifest that named no action at all: Hero runs
                // and Email stays unrequested. A manifest with any action header, or with a
                // non-zero revision, gets no default.
                if (UploadTaskDefinition.Count == 0)
                {
                    if (Revision == 0)
                    {
                        UploadTaskDefinition.Add(UploadAction.Hero, UploadTaskAction.Run);
                    }
                }

                reader.Close();

                // backup file
                bool enableBackup = SetupManager.SetupHelper.Load<bool, Settings>(Settings.BackupUpload);
                if (enableBackup)
                {
                    string fullDir = Path.GetDirectoryName(path);

                    //dir/backup
                    string backupDir = Path.Combine(fullDir, "Backup");


                    //dir/backup/backupdate
                    string backupTimeDir =
                        Path.Combine(backupDir, DateTime.Now.ToString(BackupFolderFormat));



                    // create backup dir
                    if (!Directory.Exists(backupDir))
                    {
                        Directory.CreateDirectory(backupDir);

                    }
                    if (!Directory.Exists(backupTimeDir))
                    {
                        Directory.CreateDirectory(backupTimeDir);
                    }


                    string currentFilePath;
                    string backupFilePath;
                    // Each file is copied under its file name alone and overwrites an existing
                    // copy, so records whose files share a name in different folders leave only
                    // the last copy. Missing files are passed over.
                    foreach (ManifestRecord manifestRecord in ManifestRecords)
                    {
                        // copy
                        currentFilePath = manifestRecord.FilePath;
                        backupFilePath =
                            Path.Combine(backupTimeDir, Path.GetFileName(currentFilePath));
                        if (File.Exists(currentFilePath))
                        {
                            File.Copy(currentFilePath,
                                backupFilePath, true);
                        }

                    }
                }
                return true;
            }

            errorMessage = ApplicationConstant.ManifestNotExist + path;
            return false;
        }



        /// <summary>
        /// Consumes the header block and returns the first non-header line, or null at the end of
        /// the file. TryParseManifest treats that line as the first record. Given a null reader, it
        /// opens the manifest itself.
        /// </summary>
        private string ReadManifestHeader(TextReader textReader)
        {
            if (textReader == null)
            {
                textReader = new StreamReader(ApplicationParameters.ManifestPath);
            }
            string line = textReader.ReadLine();

            // Ends at the first line that is not a header, or at the end of the file.
            while (line != null && line.StartsWith(HeaderCharacter))
            {

                // The leading "#" and "-" characters are removed before splitting on "|", so
                // "# Revision | 3" becomes " Revision " and " 3"; the surrounding spaces remain, so
                // such a line matches no case. A "-" inside a value is kept.
                string[] headerArray =
                    line.TrimStart(HeaderCharacter[0], '-').Split(new char[] { ManifestSplitterChar }, StringSplitOptions.RemoveEmptyEntries);
                // Lines without exactly two non-empty fields are passed over, such as "#Source" or
                // "#A|B|C". "#Version||2" still counts as two fields because empty entries are
                // dropped.
                if (headerArray.Length != 2)
                {
                    line = textReader.ReadLine();
                    continue;
                }
                // Matching is exact and case-sensitive. "#Revision|3" sets Revision to 3, while
                // "#revision|3" goes to the default branch and ReadManifestTask.
                switch (headerArray[0])
                {
                    case AlphaTestHeader:
                        // Any value other than "false", compared after trimming and ignoring case,
                        // turns AlphaTest on, including "no" or "0".
                        IsAlphaTest = !"false".Equals(headerArray[1].Trim(), StringComparison.OrdinalIgnoreCase);
                        break;
                    case RevisionHeader:
                        int revision = 0;
                        // A non-numeric value leaves Revision unchanged. int.TryParse accepts
                        // surrounding spaces, so "3 " still gives 3.
                        if (int.TryParse(headerArray[1], out revision))
                        {
                            Revision = revision;
                        }
                        break;
                    case VersionHeader:
                        Version = headerArray[1];
                        break;
                    case SourceHeader:
                        Source = headerArray[1];
                        break;
                    // Adds the named action to the table as Run. A name that does not parse is
                    // ignored, and an action already present keeps its earlier task action.
                    case DestinationHeader:
                        if (headerArray.Count() == 2)
                        {
                            UploadAction action = UploadAction.Hero;
                            // This overload is case-sensitive, and it also accepts a numeric
                            // string, which maps to the matching enum value.
                            if (Enum.TryParse(headerArray[1], out action))
                            {
                                if (!UploadTaskDefinition.ContainsKey(action))
                                {
                                    UploadTaskDefinition.Add(action, UploadTaskAction.Run);
                                }

                            }
                        }

                        break;
                    case ProtocolHeader:
                        int protocol = 0;
                        // A present but non-numeric value gives 1, which selects the _v200 file
                        // authorization address.
                        if (!int.TryParse(headerArray[1], out protocol))
                        {
                            protocol = 1; // default
                        }
                        Protocol = protocol;
                        break;
                    default:
                        // Any other header name is tried as an action whose value names a task
                        // action.
                        ReadManifestTask(headerArray[0], headerArray[1]);
                        break;
                }

                line = textReader.ReadLine();

            }

            return line;
        }

        /// <summary>
        /// Both the name and the value must parse as enum members, otherwise nothing is added. For
        /// example, "#Email|Run" adds Email mapped to Run, unless Email is already in the table.
        /// </summary>
        private void ReadManifestTask(string task, string value)
        {
            UploadAction uploadAction = UploadAction.Hero;
            UploadTaskAction taskAction = UploadTaskAction.Run;

            if (Enum.TryParse<UploadAction>(task, out uploadAction))
                if (Enum.TryParse<UploadTaskAction>(value, out taskAction))
                {
                    if (!UploadTaskDefinition.ContainsKey(uploadAction))
                    {
                        UploadTaskDefinition.Add(uploadAction, taskAction);
                    }
                }

        }

        /// <summary>
        /// Returns a new list on each call, in manifest order. Callers may clear or change it
        /// without affecting ManifestRecords.
        /// </summary>
        public List<ManifestRecord> CandidateList(ProcessKind process)
        {
            List<ManifestRecord> candidateList = new List<ManifestRecord>();
            foreach (ManifestRecord record in ManifestRecords)
            {
                if (record.ProcessList.Contains(process))
                {
                    candidateList.Add(record);
                }
            }
            return candidateList;
        }

        /// <summary>
        /// Builds the UI tiles in a fixed order: system Hero upload, document Hero upload, email,
        /// Hero confirm, then remove. A tile is added only when its kind has candidates. The Hero
        /// and email tiles also need their action requested, but the remove tile needs only
        /// document upload or email candidates.
        /// </summary>
        public ObservableCollection<TaskViewModel> QueueTasks()
        {
            ObservableCollection<TaskViewModel> taskList = new ObservableCollection<TaskViewModel>();

            if (HeroRequested)
            {
                if (CandidateList(ProcessKind.SystemUploadToHero).Count > 0)
                {
                    taskList.Add(CreateUITask(ProcessKind.SystemUploadToHero));
                }
                if (CandidateList(ProcessKind.DocumentUploadToHero).Count > 0)
                {
                    taskList.Add(CreateUITask(ProcessKind.DocumentUploadToHero));
                }
            }

            if (EmailRequested)
            {
                if (CandidateList(ProcessKind.DocumentSendByEmail).Count > 0)
                {
                    taskList.Add(CreateUITask(ProcessKind.DocumentSendByEmail));
                }
            }

            if (HeroRequested)
            {
                if (CandidateList(ProcessKind.DocumentConfirmToHero).Count > 0)
                {
                    taskList.Add(CreateUITask(ProcessKind.DocumentConfirmToHero));
                }

            }

            if ((CandidateList(ProcessKind.DocumentUploadToHero).Count > 0)
                 || (CandidateList(ProcessKind.DocumentSendByEmail).Count > 0))
            {
                taskList.Add(CreateUITask(ProcessKind.DocumentRemove));
            }


            return taskList;
        }


        /// <summary>
        /// Sizes a summary to the candidate count of the kind and gives it a display label. A kind
        /// missing from the switch keeps the default label.
        /// </summary>
        public ProcessSummary SummaryRecord(ProcessKind process)
        {
            ProcessSummary summary = new ProcessSummary();
            summary.ProcessKind = process;
            List<ManifestRecord> candidates = CandidateList(process);
            summary.Initialize(candidates.Count);
            switch (process)
            {
                case ProcessKind.SystemUploadToHero:
                    summary.Label = "Hero Sync";
                    break;
                case ProcessKind.DocumentUploadToHero:
                    summary.Label = "Hero Documents";
                    summary.Initialize(candidates.Count);
                    break;

                case ProcessKind.DocumentConfirmToHero:
                    summary.Label = "Hero Documents Confirmed";
                    summary.Initialize(candidates.Count);
                    break;

                case ProcessKind.DocumentSendByEmail:
                    summary.Label = "Email Documents";
                    break;
                case ProcessKind.DocumentRemove:
                    summary.Label = "Removed Documents";
                    break;
            }

            return summary;
        }

        /// <summary>
        /// The three Hero kinds share the FTP image and one tile color. Email and remove each have
        /// their own image and RGB color. A kind not listed gets a plain TaskViewModel with no
        /// image or color set.
        /// </summary>
        public TaskViewModel CreateUITask(ProcessKind process)
        {
            TaskViewModel task = new TaskViewModel();
            switch (process)
            {
                case ProcessKind.SystemUploadToHero:
                case ProcessKind.DocumentUploadToHero:
                case ProcessKind.DocumentConfirmToHero:
                    task = CreateStatusViewModel("FTP.png", 41, 57, 85, process);
                    break;

                case ProcessKind.DocumentSendByEmail:
                    task = CreateStatusViewModel("Email.png", 27, 161, 226, process);
                    break;

                case ProcessKind.DocumentRemove:
                    task = CreateStatusViewModel("trash.png", 153, 0, 0, process);
                    break;
            }
            return task;
        }

        private TaskViewModel CreateStatusViewModel(string imageName, byte red, byte green, byte blue, ProcessKind process)
        {
            return new TaskViewModel()
            {
                Kind = process,
                ImagePath = ImageBase + imageName,
                TileColor = Color.FromRgb(red, green, blue)
            };
        }
        /// <summary>
        /// WaitingTime is copied from the Hero session token response on every status update.
        /// </summary>
        public void UpdateApplicationStatus(AppStatus appStatus, string header, string subheader = "", string message = "")
        {
            FileSummary fileSummary = new FileSummary();

            fileSummary.Header = header;
            fileSummary.Subheader = subheader;
            fileSummary.Message = message;
            fileSummary.AppStatus = appStatus;
            fileSummary.WaitingTime = HeroManager.SessionTokenResponse.WaitingTime;
            DoFileProgressCallBack(fileSummary);
        }

        public void UpdateProcessKindUI(ProcessKind process, TaskStatus status)
        {
            FileSummary fileSummary = new FileSummary();

            fileSummary.process = process;
            fileSummary.ProcessStatus = status;
            DoFileProgressCallBack(fileSummary);
        }

        /// <summary>
        /// Progress text is "Processed/Total"; for example, 3 of 10 gives "3/10". This overload
        /// always reports Processing.
        /// </summary>
        public void UpdateProcessKindUI(ProcessKind process, string message, ProcessSummary summary, string header = "", string subHeader = "")
        {
            FileSummary fileSummary = new FileSummary();

            fileSummary.process = process;
            fileSummary.ProcessStatus = TaskStatus.Processing;
            fileSummary.Header = header;
            fileSummary.Subheader = subHeader;
            fileSummary.Message = message;
            fileSummary.ProgressText = summary.Processed + @"/" + summary.Total;
            fileSummary.CompletePercentage = summary.PercentCompleted();
            DoFileProgressCallBack(fileSummary);
        }


        /// <summary>
        /// Same as the overload above, but the caller sets the task status.
        /// </summary>
        public void UpdateProcessKindUI(ProcessKind process, string message, ProcessSummary summary, TaskStatus taskStatus, string header = "", string subHeader = "")
        {
            FileSummary fileSummary = new FileSummary();

            fileSummary.process = process;
            fileSummary.ProcessStatus = taskStatus;
            fileSummary.Header = header;
            fileSummary.Subheader = subHeader;
            fileSummary.Message = message;
            fileSummary.ProgressText = summary.Processed + @"/" + summary.Total;
            fileSummary.CompletePercentage = summary.PercentCompleted();
            DoFileProgressCallBack(fileSummary);
        }

        /// <summary>
        /// Posts a new ManifestSummary that carries only the task list, separate from the shared
        /// Summary field.
        /// </summary>
        public void AddUITasks(ObservableCollection<TaskViewModel> taskList)
        {
            ManifestSummary mSummary = new ManifestSummary();
            mSummary.TaskList = taskList;
            DoManifestProgressCallBack(mSummary);
        }

        /// <summary>
        /// When the action is not set to Run, marks the rest of the summary as skipped and empties
        /// the caller's candidate list in place, so a later loop over that list does nothing.
        /// </summary>
        public void CheckUploadAction(UploadAction action, List<ManifestRecord> candidates, ProcessSummary summary)
        {
            if (!HasRunAction(action))
            {
                summary.SkipRemaining();
                candidates.Clear();
            }
        }

        private bool HasRunAction(UploadAction action)
        {
            if (!UploadTaskDefinition.ContainsKey(action))
            {
                return false;
            }
            UploadTaskAction taskAction = UploadTaskDefinition[action];
            if (taskAction == UploadTaskAction.Run)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Deletes the files of DocumentRemove candidates whose required confirmation files all
        /// exist. With no candidates it returns before any logging, and its summary is not added to
        /// Summary. Each record counts as Processed when removed and Skipped otherwise, and the UI
        /// is updated after each record. For example, 4 candidates with 1 unconfirmed end at 3
        /// processed, 1 skipped, "4/4".
        /// </summary>
        public void RemoveProcessedFiles()
        {
            string statusMessage = "Cleaning up confirmed files";
            ProcessKind process = ProcessKind.DocumentRemove;

            List<ManifestRecord> candidates = CandidateList(process);

            ProcessSummary summary = SummaryRecord(process);
            // Gives "Removed Documents", the same text SummaryRecord sets for this kind.
            summary.Label = ApplicationConstant.RemovedLabel + @" Documents";
            if (!(candidates.Count > 0))
            {
                return;
            }

            LogStartOfProcess(summary);

            summary.Initialize(candidates.Count);

            foreach (ManifestRecord record in candidates)
            {
                string message = "";
                if (TryRemoveConfirmedFile(record, out message))
                {
                    record.IsFileRemoved = true;
                    summary.Increment(ProcessOutcome.Processed);
                    WriteRemoveSucceededLog(record, ApplicationConstant.RemovedLabel);
                }
                else
                {
                    summary.Increment(ProcessOutcome.Skipped);
                    WriteRemoveSkipLog(record, message);
                }
                // This call resolves to the overload with a header parameter, so the status stays
                // Processing and the header shows RemovedLabel.
                UpdateProcessKindUI(ProcessKind.DocumentRemove, statusMessage, summary, ApplicationConstant.RemovedLabel);
            }

            LogProcessSummary(summary);
            Summary.Summaries.Add(summary);
        }

        /// <summary>
        /// Needs the email confirmation file when email was required and the Hero one when Hero was
        /// required. Every needed file is checked before anything is deleted, so one missing file
        /// leaves all files in place. For example, with both required and only the Hero file
        /// present, it returns false naming the email confirmation path. With neither required, the
        /// list is empty and the document is deleted with no check.
        /// </summary>
        public bool TryRemoveConfirmedFile(ManifestRecord record, out string warningMessage)
        {
            warningMessage = "";
            List<string> extensionList = new List<string>();

            if (record.IsEmailRequired && record.IsHeroRequired)
            {
                extensionList.Add(ApplicationParameters.EmailCompleteFilePrefix);
                extensionList.Add(ApplicationParameters.HeroCompleteFilePrefix);
            }
            else if (record.IsHeroRequired)
            {
                extensionList.Add(ApplicationParameters.HeroCompleteFilePrefix);
            }
            else if (record.IsEmailRequired)
            {
                extensionList.Add(ApplicationParameters.EmailCompleteFilePrefix);
            }

            string confirmationFile;
            bool exist;
            foreach (string extension in extensionList)
            {
                confirmationFile = record.GetExtensionFilePath(extension);
                exist = File.Exists(confirmationFile);
                if (!exist)
                {
                    warningMessage = "File not fully processed (" + record.GetExtensionFilePath(extension) + ")";
                    return false;
                }
            }
            // Confirmation files are deleted first and the document last. If a delete throws,
            // files already deleted stay deleted and the exception message is returned.
            try
            {
                foreach (string extension in extensionList)
                {
                    confirmationFile = record.GetExtensionFilePath(extension);
                    File.Delete(confirmationFile);

                }
                File.Delete(record.FilePath);
                return true;
            }
            catch (Exception e)
            {
                warningMessage = e.Message;
                return false;
            }
        }


        /// <summary>
        /// Counts the outcome in the summary before logging the file name and outcome.
        /// </summary>
        public void ProcessingCompleted(ManifestRecord record, ProcessSummary summary, ProcessOutcome outcome)
        {
            summary.Increment(outcome);
            Log.WriteHeader(outcome.ToString(), false);
            Log.WriteMessage(ApplicationConstant.FileNameLabel, record.PhysicalFileName, false);
            Log.WriteMessage(ApplicationConstant.StatusLabel, outcome.ToString(), false);
            Log.WriteLineBreak(false);
        }

        public void LogReadingManifestFailed(string errorMessage)
        {
            Log.WriteHeader(ApplicationConstant.ManifestErrorHeaderOnLogFile, true);
            Log.WriteMessage(ApplicationConstant.StatusLabel, errorMessage, true);
            Log.WriteLineBreak(true);
        }

        /// <summary>
        /// Logs the Version header value under "Initiated By" and the Revision header value under
        /// the revision label.
        /// </summary>
        public void LogProgramInfo()
        {
            Log.LogDateTime(true);
            Log.WriteMessage("Publisher", ApplicationConstant.ApplicationTitle, true);
            Log.WriteMessage("Initiated By", Version, true);
            Log.WriteMessage(ApplicationConstant.ManifestRevisionLabel, Revision.ToString(), true);
            Log.WriteMessage("Manifest Location", ApplicationParameters.ManifestPath, true);
            Log.WriteLineBreak(true);
        }

        public void LogHeroServerInfo(string heroUserName, string userAuthorizeURL, string fileAuthorizeURL, string uploadUrlBase)
        {
            Log.WriteLineBreak(true);
            Log.WriteHeader(ApplicationConstant.HeroSettingLabel, true);
            Log.WriteMessage(ApplicationConstant.HeroUsernameLabel, heroUserName, true);
            Log.WriteMessage(ApplicationConstant.ProcessTokenRequstURLTokenLabel, userAuthorizeURL, true);
            Log.WriteMessage(ApplicationConstant.FileTokenRequstURLTokenLabel, fileAuthorizeURL, true);
            Log.WriteMessage(ApplicationConstant.FileTransferBaseURLLabel, uploadUrlBase, true);
            Log.WriteLineBreak(true);
        }


        /// <summary>
        /// Falls back to fixed "not set" text when the SMTP server or the account is empty. The
        /// port is logged as loaded, even when empty.
        /// </summary>
        public void LogEmailSetup()
        {
            Log.WriteLineBreak(true);
            Log.WriteHeader(ApplicationConstant.EmailSettingLabel, true);
            // EmailSetup
            string smtp = "SMTP server is not set";
            string emailAccount = "Email account is not set";
            string smtpSetting = SetupManager.SetupHelper.Load<string, Settings>(Settings.SMTP);
            string emailAccountSetting = SetupManager.SetupHelper.Load<string, Settings>(Settings.EmailAddress);

            if (!string.IsNullOrEmpty(smtpSetting))
            {
                smtp = smtpSetting;
            }
            if (!string.IsNullOrEmpty(emailAccountSetting))
            {
                emailAccount = emailAccountSetting;
            }

            Log.WriteMessage(ApplicationConstant.SMTPLabel, smtp, true);
            string smtpPort = SetupManager.SetupHelper.Load<string, Settings>(Settings.SMTPPort);
            Log.WriteMessage(ApplicationConstant.PortLabel, smtpPort, true);
            Log.WriteMessage(ApplicationConstant.MailFromLabel, emailAccount, true);
            Log.WriteLineBreak(true);
        }

        /// <summary>
        /// Candidates is the summary's total, so the summary must be sized before this is called.
        /// </summary>
        public void LogStartOfProcess(ProcessSummary summary)
        {
            Log.WriteLineBreak(true);
            Log.WriteHeader(summary.Label + " start", true);
            Log.LogDateTime(true);
            Log.WriteMessage(ApplicationConstant.CandidateLabel, summary.Total.ToString(), true);
            Log.WriteLineBreak(true);

        }

        /// <summary>
        /// Writes the per-outcome counts, each read from the summary, after the candidate total.
        /// </summary>
        public void LogProcessSummary(ProcessSummary summary)
        {
            Log.WriteLineBreak(true);
            Log.WriteHeader(summary.Label + " summary", true);
            Log.LogDateTime(true);
            Log.WriteMessage(ApplicationConstant.CandidateLabel, summary.Total.ToString(), true);
            Log.WriteMessage(ApplicationConstant.ProcessedLabel, summary.Count(ProcessOutcome.Processed).ToString(), true);
            Log.WriteMessage(ApplicationConstant.FailedLabel, summary.Count(ProcessOutcome.Failed).ToString(), true);
            Log.WriteMessage(ApplicationConstant.SkippedLabel, summary.Count(ProcessOutcome.Skipped).ToString(), true);
            Log.WriteLineBreak(true);
        }

        /// <summary>
        /// Success entries record the status Confirmed and the action passed in, which
        /// RemoveProcessedFiles sets to RemovedLabel.
        /// </summary>
        public void WriteRemoveSucceededLog(ManifestRecord record, string action)
        {
            Log.WriteHeader(RemoveHeader, false);
            Log.LogDateTime(false);
            Log.WriteMessage(ApplicationConstant.FileNameLabel, record.PhysicalFileName, false);
            Log.WriteMessage(ApplicationConstant.StatusLabel, ApplicationConstant.ConfirmedLabel, false);
            Log.WriteMessage(ApplicationConstant.ActionLabel, action, false);
            Log.WriteLineBreak(false);
        }

        public void WriteRemoveFailedLog(ManifestRecord record, string message)
        {
            Log.WriteHeader(RemoveHeader, true);
            Log.LogDateTime(true);
            Log.WriteMessage(ApplicationConstant.FileNameLabel, record.PhysicalFileName, true);
            Log.WriteMessage(ApplicationConstant.StatusLabel, message, true);
            Log.WriteLineBreak(false);
        }

        /// <summary>
        /// Records why the file was kept, such as the missing confirmation path reported by
        /// TryRemoveConfirmedFile.
        /// </summary>
        public void WriteRemoveSkipLog(ManifestRecord record, string message)
        {
            Log.WriteHeader(RemoveHeader, true);
            Log.LogDateTime(true);
            Log.WriteMessage(ApplicationConstant.FileNameLabel, record.PhysicalFileName, true);
            Log.WriteMessage(ApplicationConstant.StatusLabel, message, true);
            Log.WriteLineBreak(false);
        }

    }
    // end of class ManifestProcess
}
