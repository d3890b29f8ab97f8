/*
 * Holds a snapshot of a parallel process: its state, percent completed, description, error details
 * and the methods it runs. The derived properties read State, whose getter turns any stored state
 * other than Wait into Failed once HasError is set. ProcessTerminated and ProcessRunning therefore
 * treat an errored process as finished. Description and ErrorMessage supply default text when none
 * has been set.
 */
namespace Selnorix
{
    public struct ParallelProcessStatus
    {
        private ParallelProcessState _State;
        private string _Description;
        private string _ErrorMessage;

        //return completion callback param
        public ParallelProcessMethod CallbackMethod { get; internal set; }

        //return process param
        public ParallelProcessMethod ProcessMethod { get; internal set; }
     
        /// <summary>
        ///  Returns an enumerated value corresponding to the current process state.
        /// </summary>
        public ParallelProcessState State
        {
            // Example: with HasError true and _State Completed, the getter stores and returns
            // Failed. With _State Wait, it returns Wait unchanged. Without an error, the stored
            // state is returned as is.
            get
            {
                if (HasError)
                {
                    if (_State == ParallelProcessState.Wait)
                    {
                        return _State;
                    }
                    else
                    {
                        _State = ParallelProcessState.Failed;
                        return _State;
                    }
                }
                else
                {
                    return _State;
                }
            }
            set
            {
                _State = value;
            }
        }

        /// <summary>
        /// percent of completion
        /// </summary>
        public int PercentCompleted { get; internal set; }
        /// <summary>
        /// Get status about weater or not the process is stopped
        /// </summary>
        public bool ProcessTerminated
        {
            // Canceling counts as terminated even though cancellation is still under way. Any
            // other state, including Wait and Error, reads as not terminated.
            get
            {
                switch (State)
                {
                    case ParallelProcessState.Canceling:
                    case ParallelProcessState.Cancelled:
                    case ParallelProcessState.Failed:
                    case ParallelProcessState.Completed:                    
                        return true;
                    default:              
                        return false;
                }
            }
        }

        /// <summary>
        /// get State status.
        /// </summary>
        public bool ProcessRunning
        {
            // Running means not Error, not Wait and not terminated. Because State reports an
            // errored process as either Wait or Failed, this is false whenever HasError is set.
            get
            {
                return State != ParallelProcessState.Error 
                    && State != ParallelProcessState.Wait 
                    && ProcessTerminated == false;
            }
        }
    
        /// <summary>
        /// get current process description
        /// </summary>
        public string Description
        {
            // With no description set, the text is built from the state and the ToString output of
            // both methods, for example "Completed Executing A Callback B".
            get
            {
                if (_Description == null)
                {
                    return State.ToString() + " Executing " + ProcessMethod.ToString() + 
                           " Callback " + CallbackMethod.ToString();
                }
                else
                {
                    return _Description;
                }
            }
            internal set
            {
                _Description = value;
            }
        }
        /// <summary>
        /// check error
        /// </summary>
        public bool HasError { get; internal set; }

        /// <summary>
        /// error code
        /// </summary>
        public int ErrorCode { get; internal set; }

        /// <summary>
        /// get Expected time for process
        /// </summary>
        public int WaitingTime { get; internal set; }

        /// <summary>
        /// get Error message
        /// </summary>
        public string ErrorMessage
        {
           
            // Returns an empty string whenever HasError is false, even if a message was stored.
            // Returns "Process Failed" when an error is flagged but no message was set.
            get
            {
                if (HasError  == false)
                {
                    return "";
                }
                else if (_ErrorMessage == null)
                {
                    return "Process Failed";
                }
                else
                {
                    return _ErrorMessage;
                }
            }
            internal set
            {
                _ErrorMessage = value;
            }
        }

    } 
  }
