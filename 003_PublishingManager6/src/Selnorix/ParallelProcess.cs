using System;
using System.Linq;
using System.Threading;

namespace Selnorix
{
    /// <summary>
    /// Defines a process that runs asynchronously
    /// </summary>
    public abstract class ParallelProcess
    {
        /// <summary>
        /// Runs the process
        /// </summary>
        /// <remarks>Derived classes must provide an implementation for this method.</remarks>
        protected abstract void InternalRun();

        // *** Backing Fields ***

        private LogManager _Log;
        private ParallelCallback<ParallelProcessStatus> _StatusCallback;
        private ParallelProcessStatus _Status;
        private bool _ReportProgress;
        private SynchronizationContext _SynchronizationContext;
        private ParallelProcessMethod _RunMethod;
        /// <summary>
        /// Starts signalled so the process runs unpaused; Pause resets it and Resume sets it, and
        /// CheckPauseSignal blocks on it.
        /// </summary>
        private ManualResetEvent _PauseSignal = new ManualResetEvent(true);

        //******************
        // Properties

        // The parent context that the process was started in.
        internal SynchronizationContext ParentContext
        {
            get => _SynchronizationContext;
            private set => _SynchronizationContext = value;
        }

        /// <summary>
        /// Set from SynchronizationContext.Current in PrepareForRun and cleared in RunSynchronous,
        /// so a process started with no context never pauses, cancels or reports progress.
        /// </summary>
        internal bool IsSynchronous { get { return (ParentContext == null); } }

        /// <summary>
        /// Log manager for the LogProgress object
        /// </summary>
        public LogManager Log { get { if (_Log == null) { _Log = new LogManager(); } return _Log; } }

        /// <summary>
        /// Marks the process as Canceling and releases it if it waits in a pause; the run stops
        /// only when InternalRun calls CheckCancelSignal, or RunCompleted turns the state into
        /// Cancelled.
        /// </summary>
        public void Cancel()
        {
            lock (this)
            {
                if (_Status.ProcessTerminated)
                    return;
                _Status.State = ParallelProcessState.Canceling;
                _PauseSignal.Set();
            }
            DoStatusCallback();
        }

        /// <summary>
        /// Call this from InternalRun at safe points; a true result means the state is now
        /// Cancelled and the caller should return. A synchronous run always gets false.
        /// </summary>
        internal bool CheckCancelSignal()
        {
            lock (this)
            {
                if (IsSynchronous)
                    return false;

                // See if a cancel has been signaled
                if (_Status.State != ParallelProcessState.Canceling)
                    return false;

                // Cancel has been signaled, so kill ourselves off
                _Status.State = ParallelProcessState.Cancelled;

                // Set completion status
                DoInternalStatusCallback(false);
            }
            return true;
        }

        protected bool ProcessTerminated
        {
            get { lock (this) { return _Status.ProcessTerminated; } }
        }



        /// <summary>
        /// Blocks the calling worker thread while paused, so call it only from InternalRun, never
        /// from the thread that calls Pause or Resume. It returns true if it waited.
        /// </summary>
        internal bool CheckPauseSignal()
        {
            lock (this)
            {
                if (IsSynchronous)
                    return false;

                // If pause hasn't been signaled, nothing to pause
                if (_PauseSignal.WaitOne(0, false))
                    return false;

                // If pause hasn't been requestews, don't pause
                if (_Status.State != ParallelProcessState.Pausing)
                    return false;

                // Pause the process
                _Status.State = ParallelProcessState.Paused;
            }

            // Signal paused status
            DoInternalStatusCallback(false);

            // Wait
            _PauseSignal.WaitOne();

            // Get out of paused status
            lock (this)
            {
                // A Cancel made while paused leaves the state Canceling, so the process must not
                // go back to Running here.
                if (_Status.State != ParallelProcessState.Paused)
                    return true;

                _Status.State = ParallelProcessState.Running;
            }

            // Signaled start of running again
            DoInternalStatusCallback(false);

            return true;
        }

        public void Pause()
        {
            // Do status callback
            lock (this)
            {
                if (IsSynchronous)
                    return;
                // Pause takes effect only from Running, so a second Pause, or one made after
                // completion or during a cancel, does nothing.
                if (_Status.State != ParallelProcessState.Running)
                    return;

                _Status.State = ParallelProcessState.Pausing;
                _PauseSignal.Reset();
            }

            DoInternalStatusCallback(false);
        }

        public void Resume()
        {
            lock (this)
            {
                if (IsSynchronous)
                    return;

                // Releases the waiting thread; CheckPauseSignal then moves the state from Paused
                // back to Running. A pause the worker has not reached yet is simply withdrawn.
                if (_Status.State == ParallelProcessState.Pausing)
                    _Status.State = ParallelProcessState.Running;
                _PauseSignal.Set();
            }
        }


        public ParallelCallback<ParallelProcessStatus> StatusCallback
        {
            get { if (_StatusCallback == null) { _StatusCallback = new ParallelCallback<ParallelProcessStatus>(); _StatusCallback.Process = this; } return _StatusCallback; }
        }
        /// <summary>
        /// A denominator of zero or less reports 0 percent instead of dividing. Example: 3 of 8
        /// gives 37.5, which Convert.ToInt32 rounds half to even, so 38.
        /// </summary>
        public void DoProgressCallback(decimal numerator, decimal denominator)
        {
            decimal value;
            if (denominator <= 0)
                value = 0;
            else
                value = numerator / denominator * 100;
            DoProgressCallback(Convert.ToInt32(value));
        }

        public void DoProgressCallback(int percentComplete)
        {
            lock (this) { _Status.PercentCompleted = percentComplete; }
            DoStatusCallback();
        }

        public void DoStatusCallback()
        {
            // A pending pause is honored here, and the paused and resumed states are reported in
            // place of this update.
            if (CheckPauseSignal())
                return;
            DoInternalStatusCallback(false);
        }

        private void DoInternalStatusCallback(bool completed)
        {
            // Progress updates are dropped after termination or when ReportProgress is off, but
            // the completion update (completed == true) is always posted.
            if (completed == false)
            {
                if (ProcessTerminated)
                    return;
                if (ReportProgress == false)
                    return;
            }
            StatusCallback.PostCallback(Status, false);
        }

        /// <summary>
        /// Current status of the process
        /// </summary>
        /// <returns><see cref="ParallelProcessStatus">Best guess status of the process</see></returns>
        /// <remarks>Returns the latest status of the process.  Due to the nature of threading, 
        /// this may or may not represent the absolute current status of the process.  Do not use this
        /// method for high-precision process management.</remarks>
        public ParallelProcessStatus Status { get { lock (this) return _Status; } }

        /// <summary>
        /// Description of the status
        /// </summary>
        /// <returns>Description property</returns>
        /// <remarks>This can be set by the user, or through the <see cref="DoProgressCallback(int)">DoProgressCallback</see>
        /// method.</remarks>
        public string StatusDescription { get { lock (this) return _Status.Description; } set { lock (this) _Status.Description = value; } }
        /// <summary>
        /// Execution method to use when the process is run
        /// </summary>
        /// <value><see cref="ParallelProcessMethod" /> indicating how the process will run</value>
        /// <returns>Processing method that the process will use when it is run</returns>
        public ParallelProcessMethod ProcessMethod { get { return Status.ProcessMethod; } internal set { lock (this) _Status.ProcessMethod = value; } }

        /// <summary>
        /// Determines how the process should be run when Run() is called.  Default is <see cref="ParallelProcessMethod.WorkerThread">WorkerThread</see>
        /// </summary>
        /// <returns>Backing field for RunMethod</returns>
        /// <remarks>If RunMethod is <see cref="ParallelProcessMethod.Default">Default</see>, the process will be started asynchronously.</remarks>
        public ParallelProcessMethod RunMethod { get => _RunMethod; set => _RunMethod = value; }


        public bool ReportProgress { get { lock (this) return _ReportProgress; } set { lock (this) _ReportProgress = value; } }

        private void RunProtected()
        {
            try
            {
                InternalRun();
            }
            catch (Exception e)
            {
                lock (this)
                {
                    // The exception is swallowed so RunAsynchronousEnd still runs RunCompleted;
                    // callers see the failure only through HasError and ErrorMessage.
                    _Status.ErrorMessage = e.Message;
                    _Status.HasError = true;
                }
            }
        }

        private void PrepareForRun(ParallelProcessMethod method)
        {
            // Ensure the process is not already running
            VerifyNotRunning();

            // Capture the parent synchronization context
            ParentContext = SynchronizationContext.Current;

            // If the parent context is null, we have no synchronization context
            // so we can't callback the callers thread
            if (ParentContext == null)
                method = ParallelProcessMethod.Synchronous;

            if (method == ParallelProcessMethod.Default)
                method = ParallelProcessMethod.WorkerThread;

            // Reset state
            ParallelProcessStatus newStatus = new ParallelProcessStatus
            {
                ProcessMethod = method,
                CallbackMethod = ParallelProcessMethod.Default,
                State = ParallelProcessState.Running
            };

            // The status is replaced as a whole, which clears any error, progress and description
            // left from an earlier run.
            lock (this)
                _Status = newStatus;
        }

        internal void VerifyNotRunning()
        {
            if (Status.ProcessRunning)
                throw new InvalidOperationException("Cannot perform operation while process is running");
        }

        public void Run()
        {
            PrepareForRun(RunMethod);

            // Run the process
            ParallelProcessStatus status = Status;
            switch (status.ProcessMethod)
            {
                case ParallelProcessMethod.Asynchronous:
                    RunAsynchronous();
                    break;
                case ParallelProcessMethod.WorkerThread:
                    RunWorkerThread();
                    break;
                default:
                    RunSynchronous();
                    break;
            }
        }

        public void Run(Action<ParallelProcessStatus> statusCallback, bool reportProgress)
        {
            StatusCallback.SetCallback(statusCallback);
            // Written without the lock, but before Run starts any worker, so the worker reads the
            // new value.
            _ReportProgress = reportProgress;
            Run();
        }

        // *****
        // Methods
        private delegate void RunProcess();

        private void RunAsynchronous()
        {
            RunProcess run = new RunProcess(RunProtected);
            // RunProtected runs on a thread-pool task, and the continuation runs RunCompleted once
            // it finishes.
            System.Threading.Tasks.Task.Run(() => run()).ContinueWith(RunAsynchronousEnd);
        }

        private void RunAsynchronousEnd(IAsyncResult result)
        {
            RunCompleted();
        }

        /// <summary>
        /// Runs the process
        /// </summary>
        private void RunSynchronous()
        {
            ParentContext = null;

            // No worries, already have a thread
            try
            {
                InternalRun();
            }
            catch
            {
                // Keeps an error that InternalRun already reported with ReportError, and sets a
                // generic one only if none was reported.
                if (Status.HasError == false)
                    ReportError("Process Failed on Exception: Exception Message Here", -1);
            }

            // Process is complete, do the completed callback to signal process done
            RunCompleted();
        }

        /// <summary>
        /// Runs the process in a worker thread
        /// </summary>
        /// <remarks>The process does not start executing until the thread pool decides it's your
        /// turn.  This method returns immediately!</remarks>
        private void RunWorkerThread()
        {
            RunAsynchronous();
        }
        /// <summary>
        /// Reports an error condition in the process
        /// </summary>
        /// <param name="errorMessage">Text description of the error</param>
        /// <param name="ErrorCode">Integer error code</param>
        /// <remarks>Use this from within the InternalRun routine to report errors back to the StatusCallback routine.  You can forcefully stop the process
        /// if appropriate by calling cancel</remarks>
        public void ReportError(string errorMessage, int ErrorCode)
        {
            lock (this)
            {
                _Status.HasError = true;
                _Status.ErrorCode = ErrorCode;
                _Status.ErrorMessage = errorMessage;
            }
        }

        /// <summary>
        /// Directly update the state of the background process
        /// </summary>
        /// <param name="state"></param>
        public void UpdateStatus(ParallelProcessState state)
        {
            lock (this)
            {
                _Status.State = state;
            }
            DoInternalStatusCallback(false);
        }

        private void RunCompleted()
        {
            lock (this)
            {
                switch (_Status.State)
                {
                    case ParallelProcessState.Canceling:
                        _Status.State = ParallelProcessState.Cancelled;
                        break;

                    default:
                        // A run that was Paused, Pausing or otherwise still running is recorded as
                        // Completed at 100 percent. A state set through UpdateStatus that is no
                        // longer running is left alone.
                        if (_Status.ProcessRunning)
                        {
                            _Status.State = ParallelProcessState.Completed;
                            _Status.PercentCompleted = 100;
                        }
                        break;
                }

            }
            DoInternalStatusCallback(true);
        }
    }
}
