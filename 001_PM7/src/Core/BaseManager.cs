/*
 * Base for service task screens: it holds a task's kind, running flag, status message, percentage
 * progress and summaries as bindable properties whose setters raise PropertyChanged. Setting
 * ServiceKind sets both the caption and the prefix used when the log is first opened, so it should
 * be set before anything logs. The log is created on first use, and Startup_Log then runs once for
 * subclasses. Subclasses supply Run and report through UpdateMessage and UpdateProcessed. They
 * also write confirmation files and summaries to the log. Completion is judged from IsRunning and
 * the summary count.
 */
using PM7.Service;
using PM7.ViewModel;
using System;
using PublishingManager6;
using Selnorix;
using ViewService = PM7.Service.ViewService;
using System.Threading.Tasks;

namespace PM7.Core
{
    public class BaseManager : BaseViewModel, IViewModelState
    {
        public string Image { get; set; }

        private ServiceKinds _ServiceKind;
        public ServiceKinds ServiceKind
        {
            get { return _ServiceKind; }
            set
            {
                _ServiceKind = value;
                // The prefix only matters before the first Log access, because the log file name
                // is fixed when the log is opened.
                _LogPrefix = value.ToString();
                Caption = value.ToString();

                RaisePropertyChanged();
            }
        }

        public Manifest Manifest { get; set; }

        protected string _LogPrefix = "";


        private bool _IsRunning = false;
        public bool IsRunning
        {
            get { return _IsRunning; }
            set
            {
                _IsRunning = value;
                RaisePropertyChanged();
            }
        }


        protected string _Caption;
        public string Caption
        {
            get { return _Caption; }
            set
            {
                _Caption = value;
                RaisePropertyChanged();
            }
        }


        public string _Message;
        public string Message
        {
            get { return _Message; }
            set
            {
                _Message = value;
                RaisePropertyChanged();
            }
        }

        private double _Processed = 0;
        public double Processed
        {
            get { return _Processed; }
            set
            {
                _Processed = value;
                RaisePropertyChanged();
            }
        }

        private LogManager _Log;
        protected LogManager Log
        {
            get
            {
                // The log is opened on first access only. Startup_Log runs after _Log is assigned,
                // so an override that writes to Log reuses this instance instead of recursing.
                if (_Log == null)
                {
                    _Log = new LogManager();
                    _Log.CreateErrorLog = false;
                    _Log.Open(ApplicationParameters.LogPath, ApplicationParameters.AppStartTime + " " + _LogPrefix);
                    Startup_Log();
                }
                return _Log;
            }
        }


        


        private TaskSummary _Summaries = new TaskSummary();
        public TaskSummary TaskSummary
        {
            get { return _Summaries; }
            set
            {
                _Summaries = value;
                RaisePropertyChanged();
            }
        }

        private RelayCommand _SummaryCommand;
        public RelayCommand SummaryCommand
        {
            get
            {
                if (_SummaryCommand == null)
                {
                    // The bound parameter, not this instance, decides which task's summary is
                    // shown.
                    _SummaryCommand = new RelayCommand(i => ShowUploadSummary(i));
                }
                return _SummaryCommand;
            }
            set
            {
                _SummaryCommand = value;
                RaisePropertyChanged();
            }
        }
        private void ShowUploadSummary(Object parameter)
        {
            Core.BaseManager task = parameter as Core.BaseManager;
            // Any parameter that is not a BaseManager, null included, is ignored.
            if (task != null)
            {
                ViewService _ViewService = Selnorix.ServiceLocator.Current.GetInstance<ViewService>();
                _ViewService.ChangeView(task);
            }
        }

        /// <summary>
        /// The summary's caption heads the screen that shows the task's summary.
        /// </summary>
        public override string GetCaption()
        {
            return TaskSummary.Caption;
        }

        protected virtual void Startup_Log()
        {  
        }

        /// <summary>
        /// Complete once it has run: a run adds its summary and ends with IsRunning false.
        /// </summary>
        public override bool IsProcessComplete()
        {
            // This is false while running, and also before the first summary is added.
            return !IsRunning && TaskSummary.Summaries.Count > 0;
        }

        #region IViewModelState
        /// <summary>
        /// Reading Log here opens the log if nothing has written to it yet.
        /// </summary>
        public void LogCloseProgram()
        {
            Log.WriteStatus("Program Closed", false);
        }

        public bool IsParallelProcessRunning()
        {
            return IsRunning;
        }

        /// <summary>
        /// A service runs to its end; it has nothing to pause, resume or cancel.
        /// </summary>
        public void PauseProcess()
        {
        }

        public void ResumeProcess()
        {
        }

        public Task CancelProcessAsync()
        {
            return Task.CompletedTask;
        }
        #endregion

        public virtual void Run()
        {

        }



        protected void CreateConfirmFile(ManifestRecord record, ProcessKind processKind)            
        {
            //Build the Confirmation File
            string confirmationPath = "";
            // Success and failure are both logged with whatever path came back, followed by a line
            // break.
            if (record.TryCreateConfirmationFile(processKind, out confirmationPath))
            {
                Log.WriteMessage("Confirmation File Created", confirmationPath, false);
            }
            else
            {
                Log.WriteMessage("Unable to Create Confirmation File", confirmationPath, false);
            }
            Log.WriteLineBreak(false);
        }

        public void UpdateMessage(string text)
        {
            Message = text;
        }

        public void UpdateProcessed(int processed, int total)
        {
            // Converting to double keeps the division from being integer division. For example, 3
            // of 8 gives 37.5, which rounds to even as 38. A total of zero gives infinity, or NaN
            // when processed is also zero.
            double pct = (processed * 1.0);           
            Processed = Math.Round(pct / total * 100.0);
        }

        public void LogProcessSummary(ProcessSummary summary)
        {
            // Writes the total candidates and the processed, failed and skipped counts from the
            // summary between two line breaks.
            Log.WriteLineBreak(true);
            Log.WriteHeader(summary.Label + " summary", true);
            Log.LogDateTime(true);
            Log.WriteMessage("Candidates", summary.Total.ToString(), true);
            Log.WriteMessage("Processed", summary.Count(ProcessOutcome.Processed).ToString(), true);
            Log.WriteMessage("Failed", summary.Count(ProcessOutcome.Failed).ToString(), true);
            Log.WriteMessage("Skipped", summary.Count(ProcessOutcome.Skipped).ToString(), true);
            Log.WriteLineBreak(true);
        }

    }
}
