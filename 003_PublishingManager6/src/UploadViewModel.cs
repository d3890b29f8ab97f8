/*
 * Runs one publishing session from a WPF view model. Run opens the main log, reads the manifest as
 * a separate task, and then starts the Hero, e-mail and PMW tasks for whichever process kinds have
 * records. Each started task is kept in Tasks, and its completion calls CheckAllThreadComplete,
 * which waits until every listed task reports complete and, if the settings ask for it, cleans up
 * and exits. Hero, Email and PMW all work on the records of the one lazily created Manifest. The
 * Close command pauses the tasks in Tasks and asks the user, then cancels or resumes them before
 * cleanup and exit. The remaining members bind the view's visibility flags and commands, and run a
 * logged pass that deletes source files whose completion markers exist.
 */
using Selnorix;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using System.Xml.Serialization;
using System.Collections.ObjectModel;
using PM7.ViewModel;
using PM7.Core;
using PM7.Selnorix;
using LogManager = Selnorix.LogManager;
using PM7.Service;

namespace PublishingManager6
{
    /// <summary>
    /// Drives one publishing run: it reads the manifest, starts the Hero upload task, the e-mail
    /// task and the PMW task when the manifest has records for them, and on close deletes source
    /// files whose processing has been confirmed.
    /// </summary>
    public class UploadViewModel : BaseViewModel
    {
        /// <summary>
        /// Shared navigation host: Header and SubHeader forward to it, and the views opened by
        /// Help, SetupEmail and Setup are pushed onto it. It must be set before any of these are
        /// used, since none of them checks it for null.
        /// </summary>
        public WorkspaceViewModel Workspace { get; set; }
        public string Header
        {
            get
            {
                return Workspace.Header;
            }
            set
            {
                Workspace.Header = value;
            }
        }

        public string SubHeader
        {
            get
            {
                return Workspace.SubHeader;
            }
            set
            {
                Workspace.SubHeader = value;
            }
        }

        #region Properties
        /// <summary>
        /// Created on first read and never replaced afterwards, so Hero, Email, PMW and the removal
        /// code all see the same records.
        /// </summary>
        Manifest _Manifest;
        public Manifest Manifest
        {
            get
            {
                if (_Manifest == null)
                {
                    _Manifest = new Manifest();
                }
                return _Manifest;
            }
        }

        ManifestViewModel _ManifestViewModel;
        public ManifestViewModel ManifestViewModel
        {
            get
            {
                if (_ManifestViewModel == null)
                {
                    _ManifestViewModel = new ManifestViewModel();
                }
                return _ManifestViewModel;
            }
        }

        /// <summary>
        /// Created on first read with the shared Manifest; a value given through the setter keeps
        /// whatever Manifest it already has.
        /// </summary>
        HeroViewModel _Hero;
        public HeroViewModel Hero
        {
            get
            {
                if(_Hero == null)
                {
                    _Hero = new HeroViewModel();
                    _Hero.Manifest = this.Manifest;
                }
                return _Hero;
            }
            set
            {
                _Hero = value;
                RaisePropertyChanged();
            }
        }

        EmailViewModel _Email;
        public EmailViewModel Email
        {
            get
            {
                if (_Email == null)
                {
                    _Email = new EmailViewModel();
                    _Email.Manifest = this.Manifest;
                }
                return _Email;
            }
            set
            {
                _Email = value;
            }
        }
       
        PMWService _PMW;
        public PMWService PMW
        {
            get
            {
                if (_PMW == null)
                {
                    // The PMW task reads the same records as Hero and Email, through PM7's
                    // manifest.
                    _PMW = new PMWService();
                    _PMW.Manifest = new PM7.Core.Manifest();
                    _PMW.Manifest.ManifestRecords = this.Manifest.ManifestRecords;
                }
                return _PMW;
            }
        }

        /// <summary>
        /// Main session log, opened by Run. Error-log creation is turned off for it, as it is for
        /// the separate Remove log.
        /// </summary>
        LogManager _MainLog;
        public LogManager MainLog
        {
            get
            {
                if(_MainLog == null)
                {
                    _MainLog = new LogManager();
                    _MainLog.CreateErrorLog = false;
                }
                return _MainLog;
            }
        }

        /// <summary>
        /// Holds the view models shown as running work. CheckAllThreadComplete, Close and its
        /// helpers act on exactly the entries listed here, so a task left out of it is neither
        /// waited for, paused nor cancelled.
        /// </summary>
        ObservableCollection<BaseViewModel> _Tasks;
        public ObservableCollection<BaseViewModel> Tasks
        {
            get
            {
                if(_Tasks == null)
                {
                    _Tasks = new ObservableCollection<BaseViewModel>();
                }
                return _Tasks;
            }
            set
            {
                _Tasks = value;
                RaisePropertyChanged();
            }
        }

        #endregion

        /// <summary>
        /// Called through RunCommand. As an async void method its caller can't await it, and
        /// control goes back to the caller at the first await, while the manifest is still being
        /// read.
        /// </summary>
        public async void Run()
        {
            MainLog.Open(ApplicationParameters.LogPath, ApplicationParameters.AppStartTime + " Main");
            MainLog.WriteStatus("Program Start", false);
            // Hides Start and shows Log, Setup and Close before the manifest read, so Close can be
            // reached even when the read fails.
            EnableCommandButtons();

            MainLog.WriteStatus("Reading Manifest", false);
            bool readManifestIsSuccessfull = await ReadManifestAsync();

            if (readManifestIsSuccessfull)
            {
                // Removes the ManifestViewModel added by ReadManifestAsync, so from here Tasks
                // lists only the tasks started below. If no kind has records, Tasks stays empty
                // and CheckAllThreadComplete is never called, so no automatic close happens.
                Tasks.Clear();
                if (Manifest.HasRecords(ProcessKind.SystemUploadToHero) || Manifest.HasRecords(ProcessKind.DocumentUploadToHero))
                {
                    MainLog.WriteStatus("Hero Start", false);
                    // Each task is added before its Run is called, so it is already listed when
                    // its completion callback checks Tasks. Hero and Email are not awaited, so
                    // they run alongside the PMW task below.
                    Tasks.Add(Hero);
                    Hero.CompelteAction = CheckAllThreadComplete;
                    Hero.Run();
                }
                if (Manifest.HasRecords(ProcessKind.DocumentSendByEmail))
                {
                    MainLog.WriteStatus("Email Start", false);
                    Tasks.Add(Email);
                    Email.CompelteAction = CheckAllThreadComplete;
                    Email.Run();
                }
                if (Manifest.HasRecords(ProcessKind.DocumentUploadPMW))
                {
                    MainLog.WriteStatus("PMW Start", false);
                    Tasks.Add(PMW);
                    // The PMW service runs to its end on a worker thread, then reports back as
                    // the other tasks do.
                    await Task.Run(() => PMW.Run());
                    // Passes Completed without looking at PMW's outcome. The check still returns
                    // early if Hero or Email is not yet complete.
                    CheckAllThreadComplete(ParallelProcessState.Completed);
                }
            }
            else
            {
                // On a failed read no task is started, the ManifestViewModel stays in Tasks, and
                // it is stopped with the manifest's error message.
                ManifestViewModel.StopProcess(Manifest.ErrorMessage);
                MainLog.WriteHeader("Unable to read manifest file", false);
                MainLog.LogDateTime(false);
                MainLog.WriteMessage("Error", Manifest.ErrorMessage, false);
                MainLog.WriteLineBreak(false);
                
            }
        }

        /// <summary>
        /// Completion callback for every started task. It returns at the first task not yet
        /// complete, so normally only the last task to finish gets past the loop. For example, with
        /// Hero and Email running, Hero finishing first returns early, and Email's later call goes
        /// on to the close check.
        /// </summary>
        private void CheckAllThreadComplete(ParallelProcessState status)
        {
            foreach (BaseViewModel task in Tasks)
            {
                bool taskIsRunning = !task.IsProcessComplete();
                if (taskIsRunning) return;
            }
            // Without automatic close the program stays open after all tasks finish, and the user
            // ends it through the Close command.
            if (SetupManager.Settings.AutomaticallyCloseProgram == true)
            {
                // Confirmed files are removed first, as on a close through the Close command.
                // Automatic close exits with code -1. A close through the Close command exits with
                // 0.
                Manifest.Cleanup.Run();
                Environment.Exit(-1);
            }
        }

        /// <summary>
        /// Lists the ManifestViewModel in Tasks while TryReadManifest runs as a separate task. The
        /// bool it returns decides in Run whether any upload task starts.
        /// </summary>
        async Task<bool> ReadManifestAsync()
        {
            Tasks.Add(ManifestViewModel);
            return await Task.Factory.StartNew(() => Manifest.TryReadManifest());
        }

        #region Properties binding
        /// <summary>
        /// Initial button layout: Start, Setup and More are shown and the rest hidden, until
        /// EnableCommandButtons or ViewMore change them.
        /// </summary>
        bool _ShowStart = true;
        public bool ShowStart
        {
            get
            {
                return _ShowStart;
            }
            set
            {
                _ShowStart = value;
                RaisePropertyChanged();
            }
        }

        bool _ShowClock = false;
        public bool ShowClock
        {
            get
            {
                return _ShowClock;
            }
            set
            {
                _ShowClock = value;
                RaisePropertyChanged();
            }
        }

        bool _ShowResume = false;
        public bool ShowResume
        {
            get
            {
                return _ShowResume;
            }
            set
            {
                _ShowResume = value;
                RaisePropertyChanged();
            }
        }

        bool _ShowPause = false;
        public bool ShowPause
        {
            get
            {
                return _ShowPause;
            }
            set
            {
                _ShowPause = value;
                RaisePropertyChanged();
            }
        }

        bool _ShowClose = false;
        public bool ShowClose
        {
            get
            {
                return _ShowClose;
            }
            set
            {
                _ShowClose = value;
                RaisePropertyChanged();
            }
        }

        bool _ShowLog = false;
        public bool ShowLog
        {
            get
            {
                return _ShowLog;
            }
            set
            {
                _ShowLog = value;
                RaisePropertyChanged();
            }
        }

        bool _ShowSetup = true;
        public bool ShowSetup
        {
            get
            {
                return _ShowSetup;
            }
            set
            {
                _ShowSetup = value;
                RaisePropertyChanged();
            }
        }

        bool _ShowErrorLog = false;
        public bool ShowErrorLog
        {
            get
            {
                return _ShowErrorLog;
            }
            set
            {
                _ShowErrorLog = value;
                RaisePropertyChanged();
            }
        }

        bool _ShowSummary = false;
        public bool ShowSummary
        {
            get
            {
                return _ShowSummary;
            }
            set
            {
                _ShowSummary = value;
                RaisePropertyChanged();
            }
        }

        bool _ShowMore = true;
        public bool ShowMore
        {
            get
            {
                return _ShowMore;
            }
            set
            {
                _ShowMore = value;
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Turned on by ViewMore, which also hides the More button, so the extra buttons appear
        /// with one click.
        /// </summary>
        bool _EnableMoreButtons = false;
        public bool EnableMoreButtons
        {
            get
            {
                return _EnableMoreButtons;
            }
            set
            {
                _EnableMoreButtons = value;
                RaisePropertyChanged();
            }
        }

        #endregion

        #region Actions

        /// <summary>
        /// Each command is created on first read around its handler; the setters let a caller
        /// replace it and notify the view.
        /// </summary>
        RelayCommand _RunCommand;
        public RelayCommand RunCommand
        {
            get
            {
                if (_RunCommand == null)
                {
                    _RunCommand = new RelayCommand(ManuallyRun);
                }
                return _RunCommand;
            }
            set
            {
                _RunCommand = value;
                RaisePropertyChanged();
            }
        }

        RelayCommand _CloseCommand;
        public RelayCommand CloseCommand
        {
            get
            {
                if (_CloseCommand == null)
                {
                    _CloseCommand = new RelayCommand(Close);
                }
                return _CloseCommand;
            }
            set
            {
                _CloseCommand = value;
                RaisePropertyChanged();
            }
        }

        RelayCommand _EmailSetupCommand;
        public RelayCommand EmailSetupCommand
        {
            get
            {
                if (_EmailSetupCommand == null)
                {
                    _EmailSetupCommand = new RelayCommand(SetupEmail);
                }
                return _EmailSetupCommand;
            }
            set
            {
                _EmailSetupCommand = value;
                RaisePropertyChanged();
            }
        }

        RelayCommand _SetupCommand;
        public RelayCommand SetupCommand
        {
            get
            {
                if (_SetupCommand == null)
                {
                    _SetupCommand = new RelayCommand(Setup);
                }
                return _SetupCommand;
            }
            set
            {
                _SetupCommand = value;
                RaisePropertyChanged();
            }
        }

        RelayCommand _ViewLogCommand;
        public RelayCommand ViewLogCommand
        {
            get
            {
                if (_ViewLogCommand == null)
                {
                    _ViewLogCommand = new RelayCommand(OpenLogFolder);
                }
                return _ViewLogCommand;
            }
            set
            {
                _ViewLogCommand = value;
                RaisePropertyChanged();
            }
        }

        RelayCommand _HelpCommand;
        public RelayCommand HelpCommand
        {
            get
            {
                if (_HelpCommand == null)
                {
                    _HelpCommand = new RelayCommand(Help);
                }
                return _HelpCommand;
            }
            set
            {
                _HelpCommand = value;
                RaisePropertyChanged();
            }
        }

        RelayCommand _ViewMoreCommand;
        public RelayCommand ViewMoreCommand
        {
            get
            {
                if (_ViewMoreCommand == null)
                {
                    _ViewMoreCommand = new RelayCommand(ViewMore);
                }
                return _ViewMoreCommand;
            }
            set
            {
                _ViewMoreCommand = value;
                RaisePropertyChanged();
            }
        }
        #endregion

        /// <summary>
        /// Help, SetupEmail and Setup each create a fresh view on every call, hand it this
        /// Workspace so it can navigate, and push it on top of the current view.
        /// </summary>
        void Help(object parameter)
        {
            HelpViewModel view = new HelpViewModel();  
            view.Workspace = Workspace;
            Workspace.PushView(view);
        }

        void ManuallyRun(object parameter)
        {
            Run();
        }

        /// <summary>
        /// Switches the buttons to the running layout once Run begins: Start is hidden while Log,
        /// Setup and Close are shown, and the sub-header is cleared.
        /// </summary>
        void EnableCommandButtons()
        {
            SubHeader = "";
            ShowLog = true;
            ShowStart = false;
            ShowSetup = true;
            ShowClose = true;
        }

        /// <summary>
        /// Opens Explorer with the main log file selected, using the '/select,' argument followed
        /// by the full log path. Any exception while starting Explorer is caught and ignored, so
        /// the command then does nothing.
        /// </summary>
        void OpenLogFolder(object parameter)
        {
            try
            {
                string arguments = "/select, " + MainLog.GetFullLogPath();
                System.Diagnostics.Process.Start("explorer.exe", arguments);
            }
            catch (Exception)
            {
            }
        }

        void SetupEmail(object parameter)
        {
            EmailSetupViewModel view = new EmailSetupViewModel();
            view.Workspace = Workspace;
            Workspace.PushView(view);
        }

        void Setup(object parameter)
        {
            SetupViewModel view = new SetupViewModel();
            view.Workspace = Workspace;
            Workspace.PushView(view);
        }

        void ViewMore(object parameter)
        {
            ShowMore = false;
            EnableMoreButtons = true;
        }


        public override string GetCaption()
        {
            return "Welcome to Publishing Manager";
        }

        /// <summary>
        /// Running tasks are paused while the question is shown. "No" resumes them and keeps the
        /// program open. "Yes" cancels them and, once they are cancelled, removes confirmed files,
        /// logs the close and exits.
        /// </summary>
        async void Close(object parameter)
        {

            // If no IViewModelState task reports a running parallel process, the dialog is skipped
            // and the program goes straight to removal and exit.
            if (IsProcessRunning())
            {
                // Pausing first keeps the tasks from moving on while the modal question waits for
                // an answer.
                PauseRunningProcess();
                UserDecision decision = ServiceLocator.Current.GetService<IDialogService>().ShowYesNoDialog("Warning", "The process is still running. Are you sure to terminate the program?");
                if (decision == UserDecision.Yes)
                {
                    // Cancellation is awaited, so files are removed only after every task has been
                    // cancelled.
                    await CancelRunningProcess();
                }
                else
                {
                    ResumePausedProcess();
                    return;
                }
            }
            // RunRemove is async void and hands control back here at its first await, so
            // LogProgramClose normally runs while the removal is still going on.
            // Environment.Exit(0) inside RunRemove then ends the program once the removal has
            // finished.
            RunRemove();
            LogProgramClose();
        }

        /// <summary>
        /// Lets each task write its own close entry. Every entry in Tasks is cast with as and used
        /// directly, so each one must implement IViewModelState.
        /// </summary>
        private void LogProgramClose()
        {
            foreach (BaseViewModel tsk in Tasks)
            {
                IViewModelState state = tsk as IViewModelState;
                state.LogCloseProgram();
            }
        }

        /// <summary>
        /// Entries that don't implement IViewModelState are skipped. The first running one ends the
        /// search with true, and an empty Tasks gives false.
        /// </summary>
        private bool IsProcessRunning()
        {
            foreach (BaseViewModel tsk in Tasks)
            {
                IViewModelState status = tsk as IViewModelState;
                if (status != null)
                {
                    if (status.IsParallelProcessRunning())
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        private void PauseRunningProcess()
        {
            foreach (BaseViewModel tsk in Tasks)
            {
                if (tsk is IViewModelState)
                {
                    ((IViewModelState)tsk).PauseProcess();
                }
            }
        }

        private void ResumePausedProcess()
        {
            foreach (BaseViewModel tsk in Tasks)
            {
                if (tsk is IViewModelState)
                {
                    ((IViewModelState)tsk).ResumeProcess();
                }
            }
        }

        /// <summary>
        /// Cancels the tasks one after another in list order, awaiting each before the next, so the
        /// total wait is the sum of their cancellation times.
        /// </summary>
        private async Task CancelRunningProcess()
        {
            foreach (BaseViewModel tsk in Tasks)
            {
                if (tsk is IViewModelState)
                {
                    await ((IViewModelState)tsk).CancelProcessAsync();
                }
            }
        }

        /// <summary>
        /// Runs the file removal (the manifest's Cleanup) off the UI thread, logs the close and then
        /// ends the process with exit code 0.
        /// </summary>
        async void RunRemove()
        {
            MainLog.WriteStatus("Remove Documents Start", false);
            // Cleanup runs on the thread pool so the UI stays responsive while files are deleted;
            // the exit below waits for it to finish.
            await Task.Run(() => Manifest.Cleanup.Run());
            MainLog.WriteStatus("Program Closed", false);
            Environment.Exit(0);
        
        }

        /// <summary>
        /// Runs RemoveProcessedFiles as a separate task and returns the number of records removed.
        /// </summary>
        async Task<int> RemoveProcessedFileAsync()
        {
            return await Task.Factory.StartNew<int>(()=>RemoveProcessedFiles());
        }
        #region RemoveProcessClass
        /// <summary>
        /// Removal pass with its own log file, named after the start time plus ' Remove' in the
        /// main log folder. It picks the candidates, tries each one and writes a summary. For
        /// example, three candidates of which two are fully marked give Processed 2, Skipped 1 and
        /// a return value of 2.
        /// </summary>
        int RemoveProcessedFiles()
        {
            LogManager log = new LogManager();
            log.CreateErrorLog = false;
            log.Open(ApplicationParameters.LogPath, ApplicationParameters.AppStartTime + " Remove");
            LogProgramInfo(log);

            //Initialize removed items summary..
            ProcessKind kind = ProcessKind.DocumentRemove;
            List<ManifestRecord> candidates = CandidateList();

            //Initilize summary
            ProcessSummary summary = new ProcessSummary();
            summary.ProcessKind = kind;
            summary.Initialize(candidates.Count);
            summary.Label = "Removed Documents";

            // With no candidates, the log is closed after the program info alone, with no start or
            // summary section, and 0 is returned.
            if (candidates.Count == 0)
            {
                log.Close();
                return 0;
            }

            summary.Initialize(candidates.Count);
            LogStartOfProcess(log, summary);

            string warningMsg = "";
            foreach (ManifestRecord record in candidates)
            {
                warningMsg = "";
                // A failed attempt counts only as Skipped and leaves the record's IsFileRemoved
                // unchanged; warningMsg carries the reason into the skip log.
                if (TryRemoveConfirmedFile(record, out warningMsg))
                {
                    record.IsFileRemoved = true;
                    summary.Increment(ProcessOutcome.Processed);
                    log.WriteRemoveSucceededLog(record.PhysicalFileName, "Removed");
                }
                else
                {
                    summary.Increment(ProcessOutcome.Skipped);
                    log.WriteRemoveSkipLog(record.PhysicalFileName, warningMsg);
                }
            }

            LogProcessSummary(log, summary);
            log.Close();
            return summary.Processed;
        }

        /// <summary>
        /// Only records still carrying a Hero-confirm or e-mail process kind are considered, and
        /// records with neither are never removed. Each record is added at most once, and an empty
        /// manifest gives an empty list.
        /// </summary>
        protected List<ManifestRecord> CandidateList()
        {
            List<ManifestRecord> candidates = new List<ManifestRecord>();
            foreach (ManifestRecord record in this.Manifest.ManifestRecords)
            {
                //Check if any process left
                if (record.ProcessList.Contains(ProcessKind.DocumentConfirmToHero) ||
                        record.ProcessList.Contains(ProcessKind.DocumentSendByEmail))
                {
                    candidates.Add(record);
                }
            }
            return candidates;
        }

        /// <summary>
        /// Deletes a record's completion marker files and its source file, but only if every marker
        /// required by its IsHeroRequired and IsEmailRequired flags exists. The out message says
        /// why a record was left alone.
        /// </summary>
        public bool TryRemoveConfirmedFile(ManifestRecord record, out string warningMessage)
        {
            warningMessage = "";

            //Get required extension
            List<string> extension = new List<string>();

            // Builds the list of marker prefixes. Both flags give the e-mail and Hero prefixes,
            // one flag gives its own prefix, and neither gives an empty list, in which case no
            // marker is checked and the source file is deleted directly.
            if (record.IsEmailRequired && record.IsHeroRequired)
            {
                extension.Add(ApplicationParameters.EmailCompleteFilePrefix);
                extension.Add(ApplicationParameters.HeroCompleteFilePrefix);
            }
            else if (record.IsHeroRequired)
            {
                extension.Add(ApplicationParameters.HeroCompleteFilePrefix);
            }
            else if (record.IsEmailRequired)
            {
                extension.Add(ApplicationParameters.EmailCompleteFilePrefix);
            }


            //Check if all file exist..
            foreach (string prefix in extension)
            {
                // All markers are checked before any file is deleted, so a partly processed record
                // keeps every file. For example, with both flags set and only the e-mail marker
                // present, the message names the Hero marker path and nothing is deleted.
                string filePath = record.GetExtensionFilePath(prefix);
                bool exist = File.Exists(filePath);
                if (!exist)
                {
                    warningMessage = "File not fully processed (" + record.GetExtensionFilePath(prefix) + ")";
                    return false;
                }
            }

            //If success remove files..
            try
            {
                // Markers are deleted before the source file. If a delete throws partway, the
                // files already deleted stay deleted and the exception message is returned as the
                // warning.
                foreach (string prefix in extension)
                {
                    string filePath = record.GetExtensionFilePath(prefix);
                    File.Delete(filePath);
                }
                File.Delete(record.FilePath);
                return true;
            }
            catch (Exception ex)
            {
                warningMessage = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Writes the header block of the Remove log: the time, the application title, the
        /// manifest's Version under 'Initiated By', its revision and the manifest location.
        /// </summary>
        public void LogProgramInfo(LogManager log)
        {
            log.LogDateTime(true);
            log.WriteMessage("Publisher", ApplicationConstant.ApplicationTitle, true);
            log.WriteMessage("Initiated By", Manifest.Version, true);
            log.WriteMessage("Manifest Revision", Manifest.Revision.ToString(), true);
            log.WriteMessage("Manifest Location", ApplicationParameters.ManifestPath, true);
            log.WriteLineBreak(true);
        }

        /// <summary>
        /// Start section of a pass, with the summary's Label in the header and its Total as the
        /// candidate count.
        /// </summary>
        public void LogStartOfProcess(LogManager log, ProcessSummary summary)
        {
            log.WriteLineBreak(true);
            log.WriteHeader(summary.Label + " start", true);
            log.LogDateTime(true);
            log.WriteMessage("Candidates", summary.Total.ToString(), true);
            log.WriteLineBreak(true);
        }

        /// <summary>
        /// Closing section with the candidate total and the Processed, Failed and Skipped counts
        /// taken from the summary.
        /// </summary>
        public void LogProcessSummary(LogManager log, ProcessSummary summary)
        {
            log.WriteLineBreak(true);
            log.WriteHeader(summary.Label + " summary", true);
            log.LogDateTime(true);
            log.WriteMessage("Candidates", summary.Total.ToString(), true);
            log.WriteMessage("Processed", summary.Count(ProcessOutcome.Processed).ToString(), true);
            log.WriteMessage("Failed", summary.Count(ProcessOutcome.Failed).ToString(), true);
            log.WriteMessage("Skipped", summary.Count(ProcessOutcome.Skipped).ToString(), true);
            log.WriteLineBreak(true);
        }

        #endregion

       
    }
}
