/*
 * Delivers progress callbacks from a parallel process to an action supplied by the caller. The
 * action runs directly when the process is synchronous; otherwise it is posted to the process's
 * parent synchronization context. After each post the cancel signal is checked, and the pause
 * signal is checked unless cancellation was signalled.
 */
using System;

namespace Selnorix
{
    public class ParallelCallback<TParameter>
        where   TParameter : struct
    {
        private     ParallelProcess     _Process;
        private     Action<TParameter>  _Callback;

        /// <summary>
        /// Create reference for parallel process
        /// during process creation
        /// </summary>
        internal    ParallelProcess     Process
        {
            // Reading this before a process is assigned throws, so SetCallback and PostCallback
            // fail until the process sets it.
            get
            {
                if (_Process == null)
                {
                    throw new NullReferenceException("ParallelCallback is not associated with a process");
                }

                return _Process;
            }
            set
            {
                _Process = value;
            }
        }
        /// <summary>
        /// Add Action delegate for callback event
        /// </summary>
        public  void SetCallback (Action<TParameter> callback)
        {
            // The callback can only be replaced while VerifyNotRunning accepts the process state.
            Process.VerifyNotRunning();
            this._Callback = callback;
        }

        /// <summary>
        /// Call Action callback method
        /// </summary>
        /// <param name="parameter"></param>
        public  void PostCallback (TParameter parameter)
        {
            this.PostCallback(parameter, true);
        }

        /// <summary>
        /// Passing false for pauseCheck skips the pause check, but the cancel check still runs.
        /// Both checks run even when no callback is set.
        /// </summary>
        internal    void PostCallback (TParameter parameter, bool pauseCheck)
        {
            Action<TParameter>      callbackMethod = _Callback;
            
            if (callbackMethod != null)
            {
                if (Process.IsSynchronous)
                {
                    callbackMethod (parameter);
                }
                else
                {
                    Process.ParentContext.Post(AsynchronousCallback,parameter);
                }
            }

            if (Process.CheckCancelSignal() == false)
            {
                if (pauseCheck)
                {
                    Process.CheckPauseSignal();
                }
            }
        }

        /// <summary>
        /// This is the target of the context post. It re-reads the current callback and casts the
        /// boxed parameter back to TParameter.
        /// </summary>
        private void AsynchronousCallback (object parameter)
        {
            Action<TParameter>      callbackMethod = _Callback;
            
            if (callbackMethod != null)
            {
                callbackMethod((TParameter)parameter);
            }
        }
    }
}
