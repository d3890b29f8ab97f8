using System;
using System.Threading.Tasks;
using PM7.Tools;
using Selnorix;

namespace PublishingManager6
{
    /// <summary>
    /// A task tile on the upload screen. It runs one process on the shared manifest, shows the
    /// progress the process reports and calls CompelteAction with the state the process ends in.
    /// </summary>
    public abstract class ProcessViewModel : TileViewModel, IViewModelState
    {
        string _Label;
        string _ProgressText;
        int _CompletePercentage;

        public Manifest Manifest { get; set; }

        public Action<ParallelProcessState> CompelteAction { get; set; }

        /// <summary>
        /// The process the tile runs.
        /// </summary>
        protected abstract BaseParallelProcess Process { get; }

        public string Label
        {
            get { return _Label; }
            set
            {
                _Label = value;
                RaisePropertyChanged();
            }
        }

        public string ProgressText
        {
            get { return _ProgressText; }
            set
            {
                _ProgressText = value;
                RaisePropertyChanged();
            }
        }

        public int CompletePercentage
        {
            get { return _CompletePercentage; }
            set
            {
                _CompletePercentage = value;
                RaisePropertyChanged();
            }
        }

        public void Run()
        {
            Process.Manifest = Manifest;
            Process.FileProgressCallback.SetCallback(ShowProgress);
            Process.Run(ShowStatus, true);
        }

        /// <summary>
        /// Shows one progress report; a busy server's countdown comes as the message.
        /// </summary>
        void ShowProgress(TaskSummary summary)
        {
            Label = StringTool.SplitUpperCaseText(summary.ProcessKind);
            TaskStatus = summary.Status;
            Message = summary.Message;
            ProgressText = summary.ProgressText;
            CompletePercentage = summary.CompletePercentage;
        }

        void ShowStatus(ParallelProcessStatus status)
        {
            TaskStatus = status.State.ToString();
            if (status.ProcessTerminated)
            {
                if (status.HasError)
                {
                    Message = status.ErrorMessage;
                }
                if (CompelteAction != null)
                {
                    CompelteAction(status.State);
                }
            }
        }

        public override bool IsProcessComplete()
        {
            return Process.Status.ProcessTerminated;
        }

        #region IViewModelState
        public void LogCloseProgram()
        {
            Process.Log.WriteStatus("Program Closed", false);
        }

        public bool IsParallelProcessRunning()
        {
            return Process.Status.ProcessRunning;
        }

        public void PauseProcess()
        {
            Process.Pause();
        }

        public void ResumeProcess()
        {
            Process.Resume();
        }

        /// <summary>
        /// Marks the process cancelled; Cancel also releases it if it is paused, so it is not left
        /// waiting.
        /// </summary>
        public Task CancelProcessAsync()
        {
            return Task.Run(() => Process.Cancel());
        }
        #endregion
    }
}
