/*
 * Drives the upload screen: it owns an UploadProcess, turns that process's manifest and per-file
 * progress callbacks into bindable properties, and exposes each button as a RelayCommand. Manifest
 * updates fill TaskStatus and Summaries, while file updates refresh the matching task row, the
 * header and the tile. A Waiting status starts a one-second DispatcherTimer that counts
 * SecondsLeft down; at zero it resumes the upload and advances a retry counter up to
 * _MaxConnectionRetry. Pause, Resume, Help and Setup flip the Show flags and pause or resume the
 * process, and Close asks for confirmation before exiting.
 */
namespace PublishingManager5
{
	using PublishingManager5.Tool;
	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.Diagnostics;
	using System.IO;
	using System.Linq;
	using System.Windows.Threading;

	public class UploadViewModel : BaseViewModel
	{
		/// <summary>
		/// Created by the first Waiting status in UpdateTileview and reused for every later wait.
		/// </summary>
		private DispatcherTimer timer;

		/// <summary>
		/// Header prefix saved when a Waiting status arrives, so each tick can rebuild the header
		/// as this label plus the remaining time.
		/// </summary>
		private string _PauseTypeLabel = "";

		/// <summary>
		/// Remaining wait in seconds; set from the file summary's waiting time times 60 and lowered
		/// on each timer tick.
		/// </summary>
		public int SecondsLeft;

		/// <summary>
		/// Attempt number shown in ResumeCaption; starts at 1, goes up after each timed resume and
		/// returns to 1 once it reaches _MaxConnectionRetry or the wait is stopped.
		/// </summary>
		private int _CurrentRetry = 1;

		private int _MaxConnectionRetry = 99;

		public UploadProcess _UploadProcess;

		private EmailSetupViewModel _EmailSetupViewModel;
		private HelpViewModel _HelpViewModel;
		private RelayCommand _RunCommand;

		private RelayCommand _CloseCommand;

		private RelayCommand _PauseCommand;

		private RelayCommand _ResumeCommand;

		private RelayCommand _SkipWaitingCommand;
		private RelayCommand _StopWaitingCommand;
		private RelayCommand _EmailSetupCommand;

		private RelayCommand _SetupCommand;

		private RelayCommand _ViewLogCommand;
		private RelayCommand _ViewErrorLogCommand;

		private RelayCommand _HelpCommand;

		private ManifestSummary _ManifestSummary;

		private ObservableCollection<TaskViewModel> _TaskStatus;

		private readonly string RESUME_CAPTION = "Resume";
		private string _ResumeCaption = "Resume";

		private bool _ShowSummary;

		private string _Header = "Welcome to Publishing Manager";

		private string _SubHeader = "Click Start to begin processing";

		private bool _ShowStart = true;

		private bool _ShowClock;

		private bool _ShowResume;

		private bool _ShowPause;

		private bool _ShowClose;

		private bool _ShowLog;

		private bool _ShowSetup = true;

		private bool _ShowErrorLog;

		private ObservableCollection<SummaryReport> _Summaries;

		private TileStatusViewModel _TileStatus;

		public string ResumeCaption
		{
			get
			{
				return this._ResumeCaption;
			}
			set
			{
				this._ResumeCaption = value;
				this.RaisePropertyChanged();
			}
		}

		public string Header
		{
			get
			{
				return this._Header;
			}
			set
			{
				this._Header = value;
				this.RaisePropertyChanged();
			}
		}

		public string SubHeader
		{
			get
			{
				return this._SubHeader;
			}
			set
			{
				this._SubHeader = value;
				this.RaisePropertyChanged();
			}
		}

		public UploadProcess UploadProcess
		{
			get
			{
				// Creating the process and wiring both callbacks in one place means any fresh
				// instance, including the one Run forces by clearing this field, reports its
				// progress back to this view model.
				if (this._UploadProcess == null)
				{
					this._UploadProcess = new UploadProcess();
					this._UploadProcess.ManifestProgressCallback.SetCallback(this.UploadManifestStatusChanged);
					this._UploadProcess.FileProgressCallback.SetCallback(this.UploadFileProgressChanged);
				}
				return this._UploadProcess;
			}
			set
			{
				this._UploadProcess = value;
				this.RaisePropertyChanged();
			}
		}

		public EmailSetupViewModel EmailSetupViewModel
		{
			get
			{
				if (this._EmailSetupViewModel == null)
				{
					this._EmailSetupViewModel = new EmailSetupViewModel();
				}
				return this._EmailSetupViewModel;
			}
			set
			{
				this._EmailSetupViewModel = value;
				this.RaisePropertyChanged();
			}
		}

		public HelpViewModel HelpViewModel
		{
			get
			{
				if (this._HelpViewModel == null)
				{
					this._HelpViewModel = new HelpViewModel();
				}
				return this._HelpViewModel;
			}
			set
			{
				this._HelpViewModel = value;
				this.RaisePropertyChanged();
			}
		}

		public RelayCommand RunCommand
		{
			get
			{
				if (this._RunCommand == null)
				{
					this._RunCommand = new RelayCommand(this.ManuallyRun);
				}
				return this._RunCommand;
			}
			set
			{
				this._RunCommand = value;
				this.RaisePropertyChanged();
			}
		}

		public RelayCommand CloseCommand
		{
			get
			{
				if (this._CloseCommand == null)
				{
					this._CloseCommand = new RelayCommand(this.Close);
				}
				return this._CloseCommand;
			}
			set
			{
				this._CloseCommand = value;
				this.RaisePropertyChanged();
			}
		}

		public RelayCommand PauseCommand
		{
			get
			{
				if (this._PauseCommand == null)
				{
					this._PauseCommand = new RelayCommand(this.Pause);
				}
				return this._PauseCommand;
			}
			set
			{
				this._PauseCommand = value;
				this.RaisePropertyChanged();
			}
		}

		public RelayCommand ResumeCommand
		{
			get
			{
				if (this._ResumeCommand == null)
				{
					this._ResumeCommand = new RelayCommand(this.Resume);
				}
				return this._ResumeCommand;
			}
			set
			{
				this._ResumeCommand = value;
				this.RaisePropertyChanged();
			}
		}

		public RelayCommand SkipWaitingCommand
		{
			get
			{
				if (this._SkipWaitingCommand == null)
				{
					this._SkipWaitingCommand = new RelayCommand(this.SkipWaiting);
				}
				return this._SkipWaitingCommand;
			}
			set
			{
				this._SkipWaitingCommand = value;
				this.RaisePropertyChanged();
			}
		}

		public RelayCommand StopWaitingCommand
		{
			get
			{
				if (this._StopWaitingCommand == null)
				{
					this._StopWaitingCommand = new RelayCommand(this.StopWaiting);
				}
				return this._StopWaitingCommand;
			}
			set
			{
				this._StopWaitingCommand = value;
				this.RaisePropertyChanged();
			}
		}

		public RelayCommand EmailSetupCommand
		{
			get
			{
				if (this._EmailSetupCommand == null)
				{
					this._EmailSetupCommand = new RelayCommand(this.SetupEmail);
				}
				return this._EmailSetupCommand;
			}
			set
			{
				this._EmailSetupCommand = value;
				this.RaisePropertyChanged();
			}
		}

		public RelayCommand SetupCommand
		{
			get
			{
				if (this._SetupCommand == null)
				{
					this._SetupCommand = new RelayCommand(this.Setup);
				}
				return this._SetupCommand;
			}
			set
			{
				this._SetupCommand = value;
				this.RaisePropertyChanged();
			}
		}

		public RelayCommand ViewLogCommand
		{
			get
			{
				if (this._ViewLogCommand == null)
				{
					this._ViewLogCommand = new RelayCommand(this.Viewlog);
				}
				return this._ViewLogCommand;
			}
			set
			{
				this._ViewLogCommand = value;
				this.RaisePropertyChanged();
			}
		}

		public RelayCommand ViewErrorLogCommand
		{
			get
			{
				if (this._ViewErrorLogCommand == null)
				{
					this._ViewErrorLogCommand = new RelayCommand(this.ViewErrorLog);
				}
				return this._ViewErrorLogCommand;
			}
			set
			{
				this._ViewErrorLogCommand = value;
				this.RaisePropertyChanged();
			}
		}

		public RelayCommand HelpCommand
		{
			get
			{
				if (this._HelpCommand == null)
				{
					this._HelpCommand = new RelayCommand(this.Help);
				}
				return this._HelpCommand;
			}
			set
			{
				this._HelpCommand = value;
				this.RaisePropertyChanged();
			}
		}

		public ManifestSummary ManifestSummary
		{
			get
			{
				return this._ManifestSummary;
			}
			set
			{
				this._ManifestSummary = value;
				this.RaisePropertyChanged();
			}
		}

		public ObservableCollection<TaskViewModel> TaskStatus
		{
			get
			{
				if (this._TaskStatus == null)
				{
					this._TaskStatus = new ObservableCollection<TaskViewModel>();
				}
				return this._TaskStatus;
			}
			set
			{
				this._TaskStatus = value;
				this.RaisePropertyChanged();
			}
		}

		public bool ShowSummary
		{
			get
			{
				return this._ShowSummary;
			}
			set
			{
				this._ShowSummary = value;
				this.RaisePropertyChanged();
			}
		}

		public bool ShowStart
		{
			get
			{
				return this._ShowStart;
			}
			set
			{
				this._ShowStart = value;
				this.RaisePropertyChanged();
			}
		}

		public bool ShowClock
		{
			get
			{
				return this._ShowClock;
			}
			set
			{
				this._ShowClock = value;
				this.RaisePropertyChanged();
			}
		}

		public bool ShowResume
		{
			get
			{
				return this._ShowResume;
			}
			set
			{
				this._ShowResume = value;
				this.RaisePropertyChanged();
			}
		}

		public bool ShowPause
		{
			get
			{
				return this._ShowPause;
			}
			set
			{
				this._ShowPause = value;
				this.RaisePropertyChanged();
			}
		}

		public bool ShowClose
		{
			get
			{
				return this._ShowClose;
			}
			set
			{
				this._ShowClose = value;
				this.RaisePropertyChanged();
			}
		}

		public bool ShowLog
		{
			get
			{
				return this._ShowLog;
			}
			set
			{
				this._ShowLog = value;
				this.RaisePropertyChanged();
			}
		}

		public bool ShowSetup
		{
			get
			{
				return this._ShowSetup;
			}
			set
			{
				this._ShowSetup = value;
				this.RaisePropertyChanged();
			}
		}

		public bool ShowErrorLog
		{
			get
			{
				return this._ShowErrorLog;
			}
			set
			{
				this._ShowErrorLog = value;
				this.RaisePropertyChanged();
			}
		}

		public ObservableCollection<SummaryReport> Summaries
		{
			get
			{
				return this._Summaries;
			}
			set
			{
				this._Summaries = value;
				this.RaisePropertyChanged();
			}
		}

		public TileStatusViewModel TileStatus
		{
			get
			{
				return this._TileStatus;
			}
			set
			{
				this._TileStatus = value;
				this.RaisePropertyChanged();
			}
		}

		private void RefreshCountDownTimer(object sender, EventArgs e)
		{
			// With a debugger attached each tick takes off a whole minute instead of one second.
			if (Debugger.IsAttached)
			{
				this.SecondsLeft = this.SecondsLeft - 60;
			}
			else
			{
				this.SecondsLeft--;
			}
			// For SecondsLeft 125 the span gives 2 minutes and 5 seconds; for 60 it gives 1 minute
			// and 0 seconds, so the seconds part stays empty.
			TimeSpan timeSpan = TimeSpan.FromSeconds(this.SecondsLeft);
			string minutesText = "";
			if (timeSpan.Minutes > 0)
			{
				minutesText = StringTool.PuralString(timeSpan.Minutes, "minute", "");
			}
			string secondsText = "";
			if (timeSpan.Seconds > 0)
			{
				secondsText = StringTool.PuralString(timeSpan.Seconds, "second", "");
			}
			this.Header = string.Concat(this._PauseTypeLabel, minutesText, " ", secondsText);
			this.TileStatus.TileMessage = this.Header;
			// At zero or below the wait is over; CalculateRetry stops the timer, so no more ticks
			// fire until the next Waiting status starts it again.
			if (this.SecondsLeft <= 0)
			{
				this.CalculateRetry();
			}
		}

		/// <summary>
		/// Ends a wait by stopping the clock and resuming the process, and keeps the retry count.
		/// Below the limit the caption shows the current attempt before it is raised, e.g. with
		/// _CurrentRetry 3 and a limit of 99 it reads "Resume (3/99)" and the counter becomes 4. At
		/// the limit, UploadProcess.Retry is set to the limit, the caption goes back to plain
		/// "Resume" and the counter restarts at 1.
		/// </summary>
		private void CalculateRetry()
		{
			this.UploadProcess.LogHelper.WriteStatus("HTTP connection retry");
			if (this._CurrentRetry >= this._MaxConnectionRetry)
			{
				this.ShowClock = false;
				this.timer.Stop();
				this.ShowPause = true;
				this.UploadProcess.LogHelper.WriteStatus("Stop hero confirmation");
				this.UploadProcess.Retry = this._MaxConnectionRetry;
				this.ResumeCaption = this.RESUME_CAPTION;
				this._CurrentRetry = 1;
			}
			else
			{
				this.ResumeCaption = string.Concat(new object[] { this.RESUME_CAPTION, " (", this._CurrentRetry, "/", this._MaxConnectionRetry, ")" });
				this._CurrentRetry++;
				this.ShowClock = false;
				this.timer.Stop();
				this.ShowPause = true;
				this.UploadProcess.LogHelper.WriteStatus("Upload resume");
			}
			this.UploadProcess.Resume();
		}

		/// <summary>
		/// Copies a status onto the single unfinished row of the same task type. Rows at 100
		/// percent are ignored, and nothing changes if there are no rows or more than one
		/// unfinished match. A status at 100 switches the row off and marks it Complete, which also
		/// drops it from later matches.
		/// </summary>
		private void UpdateTaskView(TaskViewModel status)
		{
			IEnumerable<TaskViewModel> taskViewModels;
			TaskViewModel taskViewModel;
			if (this.TaskStatus.Count > 0)
			{
				taskViewModels = this.TaskStatus.Where(s => {
					if (s.TaskType != status.TaskType)
					{
						return false;
					}
					return s.CompletePercentage != 100;
				});
				if (taskViewModels.Count() == 1)
				{
					taskViewModel = taskViewModels.FirstOrDefault();
					taskViewModel.CompletePercentage = status.CompletePercentage;
					taskViewModel.TaskStatus = status.TaskStatus;
					taskViewModel.TileMessage = status.TileMessage;
					taskViewModel.ProgressText = status.ProgressText;
					if (status.CompletePercentage != 100)
					{
						taskViewModel.IsOn = true;
					}
					else
					{
						taskViewModel.IsOn = false;
						taskViewModel.TaskStatus = "Complete";
					}
				}
			}
		}

		/// <summary>
		/// Rebuilds the tile from the status and reacts to the Complete and Waiting task types. A
		/// status at 100 percent only updates SubHeader, and any other task type only replaces the
		/// tile.
		/// </summary>
		private void UpdateTileview(TaskViewModel status, string header, string subheader)
		{
			this.SubHeader = subheader;
			if (status.CompletePercentage != 100)
			{
				this.TileStatus = new TileStatusViewModel()
				{
					TileColor = status.TileColor,
					TileMessage = status.TileMessage,
					ImagePath = status.ImagePath
				};
				switch (status.TaskType)
				{
					case TaskType.Complete:
					{
						// Complete clears the task rows, moves the header onto the tile and swaps
						// the Pause button for Close and the summary.
						this.TaskStatus.Clear();
						this.Header = header;
						this.TileStatus.TileMessage = header;
						this.SubHeader = "";
						this.ShowClose = true;
						this.ShowPause = false;
						this.ShowSummary = true;
						break;
					}
					case TaskType.Waiting:
					{
						this._PauseTypeLabel = header;
						this.ShowClock = true;
						this.ShowPause = false;
                        this.Header = this._PauseTypeLabel;
						// The timer is built only once and just restarted on later waits, so the
						// Tick handler is attached a single time.
						if (this.timer == null)
						{
							this.timer = new DispatcherTimer();
							this.timer.Interval = TimeSpan.FromSeconds(1);
							this.timer.Tick += this.RefreshCountDownTimer;
						}
						this.timer.Start();
						// Shows the attempt that the coming timed resume will count, e.g.
						// "Resume(1/99)" on the first wait.
						this.ResumeCaption = string.Concat(new object[] { this.RESUME_CAPTION, "(", this._CurrentRetry, "/", this._MaxConnectionRetry, ")" });
						break;
					}
				}
			}
		}

		/// <summary>
		/// Ignores summaries without a task. SecondsLeft is set before UpdateTileview so that a
		/// Waiting status starts its countdown from the new value, e.g. a WaitingTime of 2 gives
		/// 120 seconds.
		/// </summary>
		private void UploadFileProgressChanged(FileSummary fileSummary)
		{
			if (fileSummary.TaskViewModel != null)
			{
				this.Header = fileSummary.Header;
				this.SecondsLeft = fileSummary.WaitingTime * 60;
				this.UpdateTaskView(fileSummary.TaskViewModel);
				this.UpdateTileview(fileSummary.TaskViewModel, fileSummary.Header, fileSummary.Subheader);
			}
		}

		/// <summary>
		/// Called by the process for manifest updates. Reveals both log buttons, appends the
		/// summary's tasks to TaskStatus, and stores the summary and its report list for binding.
		/// </summary>
		private void UploadManifestStatusChanged(ManifestSummary summary)
		{
			this.ShowLog = true;
			this.ShowErrorLog = true;
			if (summary.TaskList != null && summary.TaskList.Count() > 0)
			{
				if (this.TaskStatus == null)
				{
					this.TaskStatus = new ObservableCollection<TaskViewModel>();
				}
				if (summary.TaskList != null)
				{
					foreach (TaskViewModel task in summary.TaskList)
					{
						this.TaskStatus.Add(task);
					}
				}
			}
			this.ManifestSummary = summary;
			this.Summaries = summary.Summaries;
		}

		/// <summary>
		/// Ends the current wait at once and counts it as a retry, just like an expired countdown.
		/// </summary>
		private void SkipWaiting(object parameter)
		{
			this.CalculateRetry();
		}

		/// <summary>
		/// Ends the wait the same way CalculateRetry does at its limit: sets UploadProcess.Retry to
		/// the maximum, resets the counter and caption, then resumes.
		/// </summary>
		private void StopWaiting(object parameter)
		{
			this.ShowClock = false;
			this.timer.Stop();
			this.ShowPause = true;
			this.UploadProcess.LogHelper.WriteStatus("Stop hero confirmation");
			this.UploadProcess.Retry = this._MaxConnectionRetry;
			this.ResumeCaption = this.RESUME_CAPTION;
			this._CurrentRetry = 1;
			this.UploadProcess.Resume();
		}

		/// <summary>
		/// Pauses before switching views so the upload is held while the help view is shown.
		/// </summary>
		private void Help(object parameter)
		{
			this.Pause(null);
			SiteService.ChangeView(this.HelpViewModel);
		}

		/// <summary>
		/// Buttons and header change in every case, but the process is paused only when it is
		/// Running.
		/// </summary>
		private void Pause(object parameter)
		{
			this.ShowPause = false;
			this.ShowResume = true;
			if (this.UploadProcess.UploadingState == ParallelProcessState.Running)
			{
				this.UploadProcess.Pause();
				this.UploadProcess.LogHelper.WriteStatus("Upload paused");
			}
			this.Header = "Upload paused";
			this.SubHeader = "";
		}

		/// <summary>
		/// Counterpart of Pause: the process is resumed only from the Paused state.
		/// </summary>
		private void Resume(object parameter)
		{
			this.ShowPause = true;
			this.ShowResume = false;
			if (this.UploadProcess.UploadingState == ParallelProcessState.Paused)
			{
				this.UploadProcess.Resume();
				this.UploadProcess.LogHelper.WriteStatus("User resume");
			}
		}

		/// <summary>
		/// Starts the existing UploadProcess from the Start button; unlike Run, it keeps the
		/// current instance.
		/// </summary>
		private void ManuallyRun(object parameter)
		{
			this.ShowStart = false;
			this.ShowPause = true;
			this.ShowSetup = false;
			this.UploadProcess.Run();
			this.SubHeader = "";
		}

		/// <summary>
		/// Opens the log in Notepad only if the file exists; otherwise the command does nothing.
		/// </summary>
		private void Viewlog(object parameter)
		{
			string fullLogPath = LogTool.GetFullLogPath();
			if (File.Exists(fullLogPath))
			{
				Process.Start("notepad.exe", fullLogPath);
			}
		}

		private void ViewErrorLog(object parameter)
		{
			string errorLogPath = LogTool.GetErrorLogPath();
			if (File.Exists(errorLogPath))
			{
				Process.Start("notepad.exe", errorLogPath);
			}
		}

		private void SetupEmail(object parameter)
		{
			SiteService.ChangeView(this.EmailSetupViewModel);
		}

		/// <summary>
		/// Pauses first, then shows a newly built SetupViewModel each time.
		/// </summary>
		private void Setup(object parameter)
		{
			this.Pause(null);
			SetupViewModel setupViewModel = new SetupViewModel();
			SiteService.ChangeView(setupViewModel);
		}

		/// <summary>
		/// Starts a new upload: clearing UploadProcess makes the next read of the property build a
		/// fresh process with its callbacks attached, and that instance is the one run.
		/// </summary>
		public void Run()
		{
			this.ShowLog = true;
			this.ShowErrorLog = true;
			this.ShowStart = false;
			this.ShowPause = true;
			this.ShowSetup = false;
			this.UploadProcess = null;
			this.UploadProcess.Run();
			this.SubHeader = "";
		}

		/// <summary>
		/// Exits the whole process with code 0 only when the user answers Yes, after writing a line
		/// break and a status line to the log.
		/// </summary>
		private void Close(object parameter)
		{
			ViewService viewService = new ViewService();
			if (viewService.ShowDialog() == (int)System.Windows.MessageBoxResult.Yes)
			{
				this.UploadProcess.LogHelper.WriteLineBreak(true);
				this.UploadProcess.LogHelper.WriteStatus("User close the program");
				Environment.Exit(0);
			}
		}
	}
}
